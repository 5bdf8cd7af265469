using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Opens the host's scenes and reads them, as the console does.</summary>
static class Game
{
    /// <summary>Loads a scene with the given stored values and fixed random numbers, and runs its first frame.</summary>
    public static void Open(string scene, bool android = false, params (string key, object value)[] prefs)
    {
        PlayerPrefs.DeleteAll();
        foreach (var (key, value) in prefs)
            if (value is int i) PlayerPrefs.SetInt(key, i);
            else PlayerPrefs.SetString(key, (string)value);
        SystemInfo.operatingSystem = android ? "Android OS 14" : "Windows 11";
        Random.InitState(7);
        Scenes.Register();
        Engine.Load(scene);
        Engine.Frame();
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++) Engine.Frame();
    }

    /// <summary>A UI button: the click, then the rest of its frame.</summary>
    public static void Press(string obj, string method)
    {
        GameObject.Find(obj).SendMessage(method);
        Engine.Frame();
    }

    public static GameObject Find(string name) => GameObject.Find(name);

    public static List<GameObject> All(string name) => Engine.Walk().Where(g => g.activeInHierarchy && g.name == name).ToList();

    public static string Text(string name) => Find(name).GetComponent<Text>().text;

    /// <summary>Whether the named text or image is shown.</summary>
    public static bool Shown(string name) => Find(name) && Find(name).GetComponent<Graphic>().enabled;

    /// <summary>The signed difference of two angles in degrees, in -180..180.</summary>
    public static float Turn(float from, float to) => ((to - from) % 360 + 540) % 360 - 180;
}
