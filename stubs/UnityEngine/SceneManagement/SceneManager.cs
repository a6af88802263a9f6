// Stand-in for UnityEngine.SceneManagement. Scene content is not written: LoadScene destroys the
// roots not kept by DontDestroyOnLoad and creates the scene's root objects from the table the host
// registers (scene name -> root object names with the MonoBehaviour types the code finds on them).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, List<KeyValuePair<string, Type[]>>> table = new Dictionary<string, List<KeyValuePair<string, Type[]>>>();
        static Scene active = new Scene { name = "" };

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Registers a root object of a scene with the components the scene gives it.</summary>
        public static void Register(string scene, string rootName, params Type[] components)
        {
            if (!table.ContainsKey(scene)) table[scene] = new List<KeyValuePair<string, Type[]>>();
            table[scene].RemoveAll(e => e.Key == rootName);
            table[scene].Add(new KeyValuePair<string, Type[]>(rootName, components));
        }

        public static Scene GetActiveScene()
        {
            return active;
        }

        /// <summary>Loads at the end of the current frame, as Unity does.</summary>
        public static void LoadScene(string sceneName)
        {
            Engine.pendingScene = sceneName;
        }

        internal static void Load()
        {
            string sceneName = Engine.pendingScene;
            Engine.pendingScene = null;
            if (!table.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (Transform t in Engine.rootTransforms.ToList())
            {
                if (!t.gameObject.dontDestroyOnLoad) Engine.DestroyNow(t.gameObject);
            }
            active = new Scene { name = sceneName };
            var roots = new List<GameObject>();
            foreach (var entry in table[sceneName])
            {
                // "Root/Child" names an object inside a root registered before it.
                int slash = entry.Key.IndexOf('/');
                GameObject go = slash < 0 ? new GameObject(entry.Key)
                    : roots.First(r => r.name == entry.Key.Substring(0, slash)).transform.Find(entry.Key.Substring(slash + 1)).gameObject;
                if (slash < 0) go.activeSelfValue = false;
                foreach (Type type in entry.Value) go.AddComponent(type, true);
                if (slash < 0) roots.Add(go);
            }
            // Every root of the scene is active before the first Awake runs, so Awake's lookups find them.
            foreach (GameObject go in roots) go.activeSelfValue = true;
            foreach (GameObject go in roots) Engine.Activate(go);
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
    }
}
