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
        Input.mousePosition = new Vector3(640, 360, 0);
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

    public static GameManager Manager => Find("GameManager").GetComponent<GameManager>();

    /// <summary>Stops the computer tanks, so that only a test's own moves happen.</summary>
    public static void Quiet()
    {
        foreach (var enemy in Engine.Walk().SelectMany(g => g.GetComponents<ScrEnemy>())) enemy.enabled = false;
    }

    /// <summary>A shell fired by the shooter's own gun, put where the target is, and the frame of its hit.</summary>
    public static void Shoot(string shooter, GameObject target)
    {
        if (shooter == "player") Find("player").transform.Find("转台").GetComponent<SrcRoll>().shut();
        else Find(shooter).SendMessage("shut");
        All(shooter + "_ballet").Last().transform.position = target.transform.position;
        Engine.Frame();
    }

    /// <summary>The width of a tank's health bar, which is its health.</summary>
    public static float Health(GameObject tank) =>
        ((RectTransform)(tank.GetComponent<TankControlor>()?.bloodView ?? tank.GetComponent<ScrEnemy>().bloodView)).sizeDelta.x;

    /// <summary>The signed difference of two angles in degrees, in -180..180.</summary>
    public static float Turn(float from, float to) => ((to - from) % 360 + 540) % 360 - 180;
}
