// A plain stand-in for Unity (not the engine): input set by the host, the screen, the system, random numbers,
// PlayerPrefs kept in a file, resources, sound and the types the scripts only name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode { W, A, S, D, Space, LeftArrow, RightArrow, UpArrow, DownArrow }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>What the host sets before a frame: keys held, the mouse and the touches of the frame.</summary>
    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
        static bool button, buttonDown, buttonPressed;
        static List<Touch> touches = new List<Touch>(), nextTouches = new List<Touch>();

        public static Vector3 mousePosition { get; set; }
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButton(int b) => b == 0 && button;
        public static bool GetMouseButtonDown(int b) => b == 0 && buttonDown;
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];

        /// <summary>Holds or releases a key; a key newly held is down in the next frame.</summary>
        public static void SetKey(KeyCode key, bool hold)
        {
            if (!hold) held.Remove(key);
            else if (held.Add(key)) pressed.Add(key);
        }

        /// <summary>Presses or releases the left button; a press is down in the next frame.</summary>
        public static void SetMouseButton(bool hold)
        {
            buttonPressed |= hold && !button;
            button = hold;
        }

        /// <summary>A touch for the next frame.</summary>
        public static void AddTouch(Touch touch) => nextTouches.Add(touch);

        internal static void BeginFrame()
        {
            (down, pressed) = (pressed, new HashSet<KeyCode>());
            (buttonDown, buttonPressed) = (buttonPressed, false);
            (touches, nextTouches) = (nextTouches, new List<Touch>());
        }
    }

    public static class Screen
    {
        public static int width => 1280;
        public static int height => 720;
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get; set; } = "Windows 11 (10.0.22631) 64bit";
    }

    public static class Application
    {
        /// <summary>Set by Quit; the host ends when it is.</summary>
        public static bool quitRequested { get; private set; }
        public static void Quit() => quitRequested = true;
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        public static void InitState(int seed) => rng = new System.Random(seed);
        /// <summary>max excluded.</summary>
        public static int Range(int min, int max) => min < max ? rng.Next(min, max) : min;
        /// <summary>max included.</summary>
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
    }

    /// <summary>Ints and strings kept in a file beside the program.</summary>
    public static class PlayerPrefs
    {
        static readonly string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        static Dictionary<string, object> values;

        static Dictionary<string, object> Values => values ??= !File.Exists(file) ? new Dictionary<string, object>() :
            File.ReadAllLines(file).Select(l => l.Split('\t', 3))
                .ToDictionary(p => p[0], p => p[1] == "i" ? int.Parse(p[2]) : (object)p[2]);

        static void Set(string key, object value)
        {
            Values[key] = value;
            File.WriteAllLines(file, values.Select(p => p.Key + (p.Value is int ? "\ti\t" : "\ts\t") + p.Value));
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => Set(key, value);

        public static void DeleteAll()
        {
            Values.Clear();
            File.Delete(file);
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>Reads Resources/path.* beside the program; null when there is none.</summary>
        public static Object Load(string path, Type type)
        {
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, path + ".*").FirstOrDefault() : null;
            return file != null && type == typeof(TextAsset) ? new TextAsset { name = path, text = File.ReadAllText(file) } : null;
        }
    }

    public class AudioClip : Object
    {
        public float length;
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    /// <summary>Plays its clip for clip.length seconds.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        float end;
        public bool isPlaying => clip != null && Time.time < end;
        public void Play() => end = clip == null ? end : Time.time + clip.length;
    }

    public class ScriptableObject : Object { }

    public class Texture2D : Object { }

    [AttributeUsage(AttributeTargets.Field)]
    public class TextAreaAttribute : Attribute { }

    /// <summary>Only named by a using static.</summary>
    public class GraphicsBuffer { }
}

namespace UnityEngine.Serialization
{
    /// <summary>Only here so that the namespace, named by a using, exists.</summary>
    public class FormerlySerializedAsAttribute : Attribute { }
}
