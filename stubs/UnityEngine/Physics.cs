// A plain stand-in for Unity (not the engine): bodies, box colliders, the physics step, rays, the camera and particles.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1, drag;
        public bool useGravity = true;
        Vector3 force;

        public void AddForce(Vector3 f) => force += f;

        internal void Step(float dt)
        {
            if (useGravity) velocity += Physics.gravity * dt;
            velocity += force / mass * dt;
            velocity *= Math.Max(0, 1 - drag * dt);
            force = new Vector3(0, 0, 0);
            transform.position += velocity * dt;
        }
    }

    /// <summary>An axis-aligned box of size times the scale, around the object's position.</summary>
    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public Vector3 size = Vector3.one;

        internal bool Overlaps(Collider o)
        {
            // Boxes here stay axis-aligned and ignore the object's rotation, unlike Unity's
            // BoxCollider, which turns with its transform.
            Vector3 d = transform.position - o.transform.position, h = (Extent() + o.Extent()) / 2;
            return Math.Abs(d.x) < h.x && Math.Abs(d.y) < h.y && Math.Abs(d.z) < h.z;
        }

        internal Vector3 Extent()
        {
            var s = Vector3.Scale(size, transform.lossyScale);
            return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
        }
    }

    public class Collision
    {
        public GameObject gameObject { get; }
        internal Collision(GameObject gameObject) { this.gameObject = gameObject; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        /// <summary>The mesh's size before scaling.</summary>
        public Vector3 size = Vector3.one;
        public Bounds bounds => new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale));
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>Moves the bodies, then sends OnTriggerEnter or OnCollisionEnter for each pair of colliders
        /// that starts to overlap where one has a Rigidbody, and OnParticleCollision for playing particles.</summary>
        internal static void Step()
        {
            var bodies = Engine.Live<Rigidbody>();
            foreach (var rb in bodies) rb.Step(Time.deltaTime);
            var moving = bodies.Select(rb => rb.gameObject).ToHashSet();
            var colliders = Engine.Live<Collider>().Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject || (!moving.Contains(a.gameObject) && !moving.Contains(b.gameObject)) || !a.Overlaps(b)) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    if (a.isTrigger || b.isTrigger)
                    {
                        a.gameObject.SendMessage("OnTriggerEnter", b);
                        b.gameObject.SendMessage("OnTriggerEnter", a);
                    }
                    else
                    {
                        a.gameObject.SendMessage("OnCollisionEnter", new Collision(b.gameObject));
                        b.gameObject.SendMessage("OnCollisionEnter", new Collision(a.gameObject));
                    }
                }
            touching = now;
            foreach (var ps in Engine.Live<ParticleSystem>().Where(p => p.isPlaying))
            {
                var reach = ps.GetComponent<Collider>();
                if (!reach) continue;
                foreach (var other in colliders.Where(c => c.gameObject != ps.gameObject && reach.Overlaps(c)).Select(c => c.gameObject).Distinct().ToList())
                    ps.gameObject.SendMessage("OnParticleCollision", other);
            }
        }

        /// <summary>The nearest non-trigger collider on the ray.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            float best = float.MaxValue;
            foreach (var c in Engine.Live<Collider>().Where(c => c.enabled && !c.isTrigger))
            {
                Vector3 lo = c.transform.position - c.Extent() / 2, hi = c.transform.position + c.Extent() / 2;
                float enter = 0, exit = float.MaxValue;
                for (int k = 0; k < 3; k++)
                {
                    float o = ray.origin[k], d = ray.direction[k], l = lo[k], h = hi[k];
                    if (Math.Abs(d) < 1e-8f)
                    {
                        if (o < l || o > h) exit = -1;
                        continue;
                    }
                    float t1 = (l - o) / d, t2 = (h - o) / d;
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                // A box that contains the ray's origin gives enter 0 and counts as a hit here,
                // unlike Unity, whose Raycast does not detect a collider the ray starts inside.
                if (enter <= exit && enter < best) best = enter;
            }
            hit = new RaycastHit { point = ray.origin + ray.direction * best };
            return best < float.MaxValue;
        }
    }

    /// <summary>A perspective camera onto Screen.width by Screen.height pixels, origin bottom left.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        /// <summary>
        /// Here main is the first enabled camera, unlike Unity, which takes an enabled camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main =>
            Engine.Live<Camera>().FirstOrDefault(c => c.enabled);

        float Focal => Screen.height / 2f / MathF.Tan(fieldOfView * MathF.PI / 360);

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(Screen.width / 2f + v.x * Focal / v.z, Screen.height / 2f + v.y * Focal / v.z, v.z);
        }

        public Ray ScreenPointToRay(Vector3 s) => new Ray(transform.position,
            transform.rotation * new Vector3((s.x - Screen.width / 2f) / Focal, (s.y - Screen.height / 2f) / Focal, 1));
    }

    public struct ParticleCollisionEvent
    {
        public Component colliderComponent;
    }

    /// <summary>Its particles reach as far as the Collider on its object.</summary>
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; } = true;
        public void Stop() => isPlaying = false;

        /// <summary>One event for each collider of other that the particles touch.</summary>
        public int GetCollisionEvents(GameObject other, List<ParticleCollisionEvent> events)
        {
            events.Clear();
            var reach = GetComponent<Collider>();
            events.AddRange(other.components.OfType<Collider>().Where(c => c.enabled && reach.Overlaps(c))
                .Select(c => new ParticleCollisionEvent { colliderComponent = c }));
            return events.Count;
        }
    }
}
