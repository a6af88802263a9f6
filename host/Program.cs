// The host: plays Unity's part and no more. It registers the scene table, sets the data folder,
// loads the first scene, runs frames and reads commands from standard input, one a line:
//   wait S          run S seconds of frames at 30 a second
//   tap             press and release the primary button within one frame
//   click PATH      a pointer click on the object at hierarchy path PATH (Root/Child/...)
//   set PATH TEXT   type TEXT into the InputField at PATH and end the edit
//   gui LABEL       the OnGUI button with that label answers true once
//   show [PATH]     print the active hierarchy under PATH (all roots without one)
//   quit            OnApplicationQuit, then exit (the end of input does the same)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public const float FrameTime = 1f / 30f;

    /// <summary>
    /// Scene name -> root objects (or "Root/Child" objects inside them), each with the
    /// MonoBehaviour types the code finds on it.
    /// </summary>
    static readonly string[][] Scenes =
    {
        new[] { "Splash", "Splash", "Assets.Scripts.Gamelogic.Splash" },
        new[] { "Splash", "GameManager", "GameManager" },
        new[] { "Splash", "InitDontDestroyGo", "InitDontDestroyGo" },
        new[] { "Init", "Init", "Assets.Scripts.Gamelogic.Init" },
        new[] { "Tutorial", "Canvas", "CardHandleTutorial" },
        new[] { "Lobby", "Shop", "Assets.Scripts.UIController.ShopController" },
        new[] { "Lobby", "CommonFront", "Assets.Scripts.UIController.MainFrontController" },
        new[] { "Lobby", "CommonFront/Menu/Set", "Assets.Scripts.UIController.SetBool" },
        new[] { "Lobby", "Planet", "Assets.Scripts.UIController.GlobalController" },
        new[] { "Lobby", "Planet/MapCanvas", "Assets.Scripts.UIController.MapController" },
        new[] { "Main", "Canvas", "CardHandle" },
        new[] { "Main", "AstarPath", "Pathfinding.AstarPath" },
    };

    /// <summary>Prefab path -> the MonoBehaviour types that only the prefab carries (no code adds them).</summary>
    static readonly string[][] Prefabs =
    {
        new[] { "prefab/UI/Guide", "Assets.Scripts.UIController.GuideController" },
        new[] { "prefab/UI/ContactUs", "Assets.Scripts.UIController.ContactUsController" },
    };

    /// <summary>Registers the scenes; a root whose class is not in the build yet waits until it is.</summary>
    public static void RegisterScenes()
    {
        var assemblies = new[] { typeof(GameManager).Assembly, typeof(GameObject).Assembly };
        Func<IEnumerable<string>, Type[]> types = names => names.Select(n => assemblies.Select(a => a.GetType(n)).FirstOrDefault(t => t != null)).ToArray();
        foreach (string[] row in Scenes)
        {
            Type[] found = types(row.Skip(2));
            if (found.All(t => t != null)) SceneManager.Register(row[0], row[1], found);
        }
        foreach (string[] row in Prefabs) Resources.Register(row[0], types(row.Skip(1)));
    }

    /// <summary>Sets the data folder, registers the scenes and loads Splash.</summary>
    public static void Start(string dataPath)
    {
        Application.persistentDataPath = dataPath;
        RegisterScenes();
        SceneManager.LoadScene("Splash");
        Engine.Step(FrameTime);
    }

    public static void Wait(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds * 30); i++) Engine.Step(FrameTime);
    }

    /// <summary>The object at the hierarchy path Root/Child/..., or null.</summary>
    public static GameObject At(string path)
    {
        string[] parts = path.Split('/');
        Transform t = Engine.SceneObjects().Select(g => g.transform)
            .FirstOrDefault(r => r.parent == null && r.name == parts[0] && r.gameObject.activeSelf);
        foreach (string part in parts.Skip(1))
        {
            if (t == null) return null;
            t = t.Cast<Transform>().FirstOrDefault(c => c.name == part && c.gameObject.activeSelf);
        }
        return t == null ? null : t.gameObject;
    }

    public static string Show(string path)
    {
        var w = new StringWriter();
        var roots = path == null
            ? Engine.SceneObjects().Where(g => g.transform.parent == null && g.activeSelf)
            : new[] { At(path) }.Where(g => g != null);
        foreach (GameObject root in roots) Show(root.transform, 0, w);
        return w.ToString();
    }

    static void Show(Transform t, int depth, TextWriter w)
    {
        if (!t.gameObject.activeSelf) return;
        string line = new string(' ', depth * 2) + t.name;
        foreach (Text text in t.GetComponents<Text>()) line += " \"" + text.text + "\"";
        foreach (Image image in t.GetComponents<Image>()) line += " fill=" + image.fillAmount.ToString("0.##");
        foreach (InputField field in t.GetComponents<InputField>()) line += " input=\"" + field.text + "\"";
        w.WriteLine(line);
        foreach (Transform child in t) Show(child, depth + 1, w);
    }

    /// <summary>Runs one command line; false when the host should stop.</summary>
    public static bool Run(string line, TextWriter output)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        string arg = words.Length > 1 ? words[1] : null;
        switch (words[0])
        {
            case "wait":
                Wait(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
                break;
            case "tap":
                Input.Tap();
                Engine.Step(FrameTime);
                break;
            case "click":
                GameObject target = At(arg);
                if (target == null) output.WriteLine("no object at " + arg);
                else if (!EventSystem.Click(target)) output.WriteLine("nothing handles a click at " + arg);
                Engine.Step(FrameTime);
                break;
            case "set":
                string[] p = arg.Split(new[] { ' ' }, 2);
                GameObject field = At(p[0]);
                if (field == null) output.WriteLine("no object at " + p[0]);
                else field.GetComponent<InputField>().Type(p.Length > 1 ? p[1] : "");
                Engine.Step(FrameTime);
                break;
            case "gui":
                GUILayout.Press(arg);
                Engine.Step(FrameTime);
                break;
            case "show":
                output.Write(Show(arg));
                break;
            case "quit":
                return false;
            default:
                output.WriteLine("unknown command: " + words[0]);
                break;
        }
        return true;
    }

    public static void Main()
    {
        Start(Environment.GetEnvironmentVariable("GAME_DATA") ?? Path.Combine(Directory.GetCurrentDirectory(), "save"));
        string line;
        while ((line = Console.ReadLine()) != null && Run(line, Console.Out))
        {
        }
        Engine.Quit();
    }
}
