// The host: plays Unity's part and no more. It registers the scene table, sets the data folder,
// loads the first scene, runs frames and reads commands from standard input, one a line:
//   wait S          run S seconds of frames at 30 a second
//   tap             press and release the primary button within one frame
//   click PATH      a pointer click on the object at hierarchy path PATH (Root/Child/...; Name#N
//                   is the Nth active sibling of that name, a plain name the first that holds
//                   the rest of the path)
//   drag PATH DX DY a drag on the object at PATH by DX, DY screen units in ten steps, then its end
//   set PATH TEXT   type TEXT into the InputField at PATH and end the edit
//   gui LABEL       the OnGUI button with that label answers true in the next frame (LABEL#N:
//                   the Nth button of that label drawn in it)
//   show [PATH]     print the active hierarchy under PATH (all roots without one), the second
//                   and later siblings of one name as Name#N
//   quit            OnApplicationQuit, then exit (the end of input does the same)
using System;
using System.Collections.Generic;
using System.Globalization;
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
        new[] { "Lobby", "CommonFront", "Assets.Scripts.UIController.MainFrontController" },
        new[] { "Lobby", "Shop", "Assets.Scripts.UIController.ShopController" },
        new[] { "Lobby", "CommonFront/Menu/Set", "Assets.Scripts.UIController.SetBool" },
        new[] { "Lobby", "CommonFront/ScorllList", "Assets.Scripts.UIController.ScrollView.TopScrollController" },
        new[] { "Lobby", "CommonFront/ScorllList/Content1/Panel", "OnDragMonoHandler3" },
        new[] { "Lobby", "CommonFront/ScorllList/Content1/Arrow", "DragUpDownMonoHandler3" },
        new[] { "Lobby", "CommonFront/ScorllList/Content2/Panel", "OnDragMonoHandler3" },
        new[] { "Lobby", "CommonFront/ScorllList/Content2/Arrow", "DragUpDownMonoHandler3" },
        new[] { "Lobby", "CommonFront/ScorllList/Bg", "BoardClickMonoHandler" },
        new[] { "Lobby", "Planet", "Assets.Scripts.UIController.GlobalController" },
        new[] { "Lobby", "Planet/MapCanvas", "Assets.Scripts.UIController.MapController" },
        new[] { "Lobby", "Loading", "Assets.Scripts.UIController.LoadingController" },
        new[] { "Main", "Canvas", "CardHandle" },
        new[] { "Main", "AstarPath", "Pathfinding.AstarPath" },
        new[] { "Main", "Test", "Framework.Tools.Test" },
        new[] { "Main", "AlgorithmTest", "AlgorithmTest" },
        new[] { "Main", "PoolsITest", "PoolsITest" },
        new[] { "Main", "TestParent", "TestParent" },
        new[] { "Main", "CardAnim", "CardAnim" },
        new[] { "Main", "Traget" },
    };

    /// <summary>
    /// Scene -> layout values that the scene gives its objects: object path, then "y" (its local
    /// position's y) or a field of its components, then the value.
    /// </summary>
    static readonly string[][] Layout =
    {
        new[] { "Lobby", "CommonFront/ScorllList/Content1/Arrow/DOWN", "y", "-300" },
        new[] { "Lobby", "CommonFront/ScorllList/Content1/Panel", "distance", "300" },
        new[] { "Lobby", "CommonFront/ScorllList/Content2/Arrow/DOWN", "y", "-300" },
        new[] { "Lobby", "CommonFront/ScorllList/Content2/Panel", "distance", "300" },
    };

    /// <summary>Prefab path -> the MonoBehaviour types that only the prefab carries (no code adds them).</summary>
    static readonly string[][] Prefabs =
    {
        new[] { "prefab/UI/Guide", "Assets.Scripts.UIController.GuideController" },
        new[] { "prefab/UI/ContactUs", "Assets.Scripts.UIController.ContactUsController" },
    };

    /// <summary>Prefab path -> objects inside it that the code counts by index rather than finds by name.</summary>
    static readonly string[][] PrefabChildren =
    {
        new[] { "prefab/UI/EmailBox" }.Concat(Enumerable.Range(1, 7).Select(d => "animator/root/DailyGift/Panel/Day" + d)).ToArray(),
    };

    /// <summary>
    /// Scene or prefab -> buttons that it wires to a method in the editor (Unity's persistent
    /// listeners, which no code adds): button path, the type of the component called, its method.
    /// </summary>
    static readonly string[][] Listeners =
    {
        new[] { "Lobby", "CommonFront/Menu/Button_Profile", "Assets.Scripts.UIController.MainFrontController", "OnProfileClick" },
        new[] { "Lobby", "CommonFront/Menu/Button_Map", "Assets.Scripts.UIController.MainFrontController", "OnBackToPlanetClick" },
        new[] { "prefab/UI/PlayBoard", "animator/Level_Info/Button_Close", "Assets.Scripts.UIController.PlayBoardController", "OnBoardClose" },
        new[] { "prefab/UI/Success", "animator/root/Level_Info/Button_Close", "Assets.Scripts.UIController.SuccessController", "OnCloseClick" },
        new[] { "prefab/UI/Heart", "animator/root/Button_fb", "Assets.Scripts.UIController.HeartController", "OnFbFriendRequest" },
    };

    static readonly HashSet<Button> wired = new HashSet<Button>();

    /// <summary>The object at Root/Child/... as the scene holds it, active or not (the first root of that name).</summary>
    static Transform InScene(string path)
    {
        int slash = path.IndexOf('/');
        return Engine.SceneObjects().First(g => g.transform.parent == null && g.name == path.Substring(0, slash)).transform.Find(path.Substring(slash + 1));
    }

    static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        foreach (string[] row in Layout.Where(r => r[0] == scene.name))
        {
            Transform t = InScene(row[1]);
            float value = float.Parse(row[3], CultureInfo.InvariantCulture);
            if (row[2] == "y") t.localPosition = new Vector3(t.localPosition.x, value, t.localPosition.z);
            else foreach (Component c in t.GetComponents<Component>()) c.GetType().GetField(row[2])?.SetValue(c, value);
        }
        foreach (string[] row in Listeners.Where(r => r[0] == scene.name))
        {
            Button button = InScene(row[1]).GetComponent<Button>();
            if (wired.Add(button)) button.onClick.AddPersistentListener(UnityEngine.Object.FindObjectOfType(typeof(GameManager).Assembly.GetType(row[2])), row[3]);
        }
    }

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
        foreach (string[] row in PrefabChildren) Resources.Register(row[0], row.Skip(1).ToArray());
        foreach (string[] row in Listeners.Where(r => r[0].StartsWith("prefab/"))) Resources.Register(row[0], row[1], typeof(GameManager).Assembly.GetType(row[2]), row[3]);
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneLoaded += OnSceneLoaded;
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

    /// <summary>
    /// The object at the hierarchy path Root/Child/..., or null. "Name#N" is the Nth active object
    /// of that name among its siblings; a plain name, the first through which the rest of the path leads.
    /// </summary>
    public static GameObject At(string path)
    {
        Transform found = At(Engine.SceneObjects().Select(g => g.transform).Where(r => r.parent == null), path.Split('/'), 0);
        return found == null ? null : found.gameObject;
    }

    static Transform At(IEnumerable<Transform> siblings, string[] parts, int i)
    {
        string[] part = parts[i].Split('#');
        var named = siblings.Where(t => t.name == part[0] && t.gameObject.activeSelf);
        if (part.Length > 1) named = named.Skip(int.Parse(part[1]) - 1).Take(1);
        return named.Select(t => i == parts.Length - 1 ? t : At(t.Cast<Transform>(), parts, i + 1)).FirstOrDefault(f => f != null);
    }

    public static string Show(string path)
    {
        var w = new StringWriter();
        var roots = path == null
            ? Engine.SceneObjects().Where(g => g.transform.parent == null).Select(g => g.transform)
            : new[] { At(path) }.Where(g => g != null).Select(g => g.transform);
        Show(roots, 0, w);
        return w.ToString();
    }

    /// <summary>The active objects among the siblings, the second and later of one name as Name#N.</summary>
    static void Show(IEnumerable<Transform> siblings, int depth, TextWriter w)
    {
        var seen = new Dictionary<string, int>();
        foreach (Transform t in siblings.Where(s => s.gameObject.activeSelf))
        {
            seen[t.name] = seen.TryGetValue(t.name, out int n) ? n + 1 : 1;
            string line = new string(' ', depth * 2) + t.name + (seen[t.name] > 1 ? "#" + seen[t.name] : "");
            foreach (Text text in t.GetComponents<Text>()) line += " \"" + text.text + "\"";
            foreach (Image image in t.GetComponents<Image>()) line += " fill=" + image.fillAmount.ToString("0.##");
            foreach (InputField field in t.GetComponents<InputField>()) line += " input=\"" + field.text + "\"";
            w.WriteLine(line);
            Show(t.Cast<Transform>(), depth + 1, w);
        }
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
                Wait(float.Parse(arg, CultureInfo.InvariantCulture));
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
            case "drag":
                string[] d = arg.Split(' ');
                string dragPath = string.Join(" ", d.Take(d.Length - 2));
                GameObject dragged = At(dragPath);
                var from = new Vector2(Screen.width / 2f, Screen.height / 2f);
                var by = new Vector2(float.Parse(d[d.Length - 2], CultureInfo.InvariantCulture), float.Parse(d[d.Length - 1], CultureInfo.InvariantCulture));
                if (dragged == null) output.WriteLine("no object at " + dragPath);
                else if (!EventSystem.Drag(dragged, from, from + by, 10)) output.WriteLine("nothing handles a drag at " + dragPath);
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
                string[] label = arg.Split('#');
                GUILayout.Press(label[0], label.Length > 1 ? int.Parse(label[1]) : 1);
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
