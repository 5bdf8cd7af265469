/*
 * When this object's particles hit something, calls Extinguish on every ExtinguishableFire found
 * on the collided components of that object.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleCollision : MonoBehaviour
{
    private ParticleSystem m_ParticleSystem;
    /// <summary>
    /// Buffer reused on every collision callback; GetCollisionEvents refills it and returns how
    /// many entries are valid.
    /// </summary>
    private List<ParticleCollisionEvent> m_CollisionEvents = new List<ParticleCollisionEvent>();
    void Start()
    {
        m_ParticleSystem = GetComponent<ParticleSystem>();
    }
    void OnParticleCollision(GameObject other)
    {
        int numCollisionEvents = m_ParticleSystem.GetCollisionEvents(other, m_CollisionEvents);

        for (int i = 0; i < numCollisionEvents; i++) {
            ExtinguishableFire extinguishableFire = m_CollisionEvents[i].colliderComponent.GetComponent<ExtinguishableFire>();
            if (extinguishableFire != null) {
                extinguishableFire.Extinguish();
            }
        }
    }
}
