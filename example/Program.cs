// The host: starts scene "001" and plays the scenes from console input, one command a line
// (`android` as the first argument makes the system report Android, so the touch path runs).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        // The scripts pick the touch path from this string, so it is set before the first scene is
        // built.
        if (args.FirstOrDefault() == "android") SystemInfo.operatingSystem = "Android OS 14 / API-34";
        // The builders must be registered before Load asks for "001".
        Scenes.Register();
        Engine.Load("001");
        Engine.Frame();
        string line;
        // Stops when a script requests quit, when input ends, or on a line "quit".
        while (!Application.quitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            // Missing words, bad numbers and unknown key or phase names only print a message; any
            // other exception ends the program.
            try
            {
                // At most three words, the third keeping the rest of the line: "touch 0 Began 10
                // 20" gives "touch", "0" and "Began 10 20". A blank line gives no words.
                Run(line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries));
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("bad command: " + line);
            }
        }
    }

    /// <summary>
    /// Invariant culture, so "1.5" reads the same whatever the machine's locale.
    /// </summary>
    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static void Run(string[] w)
    {
        switch (w.FirstOrDefault())
        {
            case null: break;
            case "frames":
                // Stops early once a script requests quit.
                for (int i = int.Parse(w[1]); i > 0 && !Application.quitRequested; i--) Engine.Frame();
                break;
            case "key": Input.SetKey(Enum.Parse<KeyCode>(w[1]), true); break;
            case "release": Input.SetKey(Enum.Parse<KeyCode>(w[1]), false); break;
            case "mouse":
                Input.mousePosition = new Vector3(Number(w[1]), Number(w[2]), 0);
                break;
            case "mousedown": Input.SetMouseButton(true); break;
            case "mouseup": Input.SetMouseButton(false); break;
            // The button is down for exactly one frame; the release is seen at the next frame.
            case "click":
                Input.SetMouseButton(true);
                Engine.Frame();
                Input.SetMouseButton(false);
                break;
            case "touch":
                // Phase, then x and y, as in "Began 10 20".
                var t = w[2].Split(' ');
                Input.AddTouch(new Touch { fingerId = int.Parse(w[1]), phase = Enum.Parse<TouchPhase>(t[0]), position = new Vector2(Number(t[1]), Number(t[2])) });
                break;
            case "press":
                // A UI button: the method of the object's scripts, with the rest of the line as its argument if any.
                var call = w[2].Split(' ', 2);
                // With no active object of that name, nothing happens.
                GameObject.Find(w[1])?.SendMessage(call[0], call.Length > 1 ? call[1] : null);
                break;
            case "show": Show(); break;
            case "find":
                foreach (var go in Engine.Walk().Where(g => g.activeInHierarchy && g.name == w[1]))
                    Console.WriteLine($"{PathOf(go.transform)} at {go.transform.position} children={go.transform.childCount}");
                break;
            default: Console.WriteLine("unknown command: " + w[0]); break;
        }
    }

    static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

    /// <summary>The screen: each shown text and image, and each sound that plays.</summary>
    static void Show()
    {
        foreach (var go in Engine.Walk().Where(g => g.activeInHierarchy))
        {
            var path = PathOf(go.transform);
            foreach (var text in go.GetComponents<Text>().Where(x => x.enabled))
                Console.WriteLine($"{path}: {text.text}");
            foreach (var image in go.GetComponents<Image>().Where(x => x.enabled))
                Console.WriteLine(FormattableString.Invariant($"{path}: image w={image.rectTransform.rect.width:0.#} alpha={image.color.a:0.##} scale={image.transform.localScale.x:0.##}"));
            foreach (var sound in go.GetComponents<AudioSource>().Where(x => x.isPlaying))
                Console.WriteLine($"{path}: playing {sound.clip.name}");
        }
    }
}
