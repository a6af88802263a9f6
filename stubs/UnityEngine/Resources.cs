// Stand-in for UnityEngine.Resources and the asset types. Prefabs are one blank template object
// per path; Sprite, Texture, AudioClip and other art are blank placeholders; a TextAsset
// is the file under src/Assets/Resources; a ScriptableObject is read from
// src/Assets/Resources/<path>.json with the JsonUtility rules, or null when there is none.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            return (ScriptableObject)Activator.CreateInstance(type, true);
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        internal TextAsset(byte[] bytes)
        {
            data = bytes;
        }

        public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }
    }

    public class Texture : Object
    {
        public int width { get; set; } = 64;
        public int height { get; set; } = 64;
    }

    public class Texture2D : Texture
    {
        public Texture2D()
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; } = new Texture2D();
        public Rect rect { get { return new Rect(0, 0, texture.width, texture.height); } }
        public Rect textureRect { get { return rect; } }
    }

    public class AudioClip : Object
    {
    }

    public static class Resources
    {
        static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".sql", ".html", ".yaml" };
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        static readonly Dictionary<string, Type[]> prefabs = new Dictionary<string, Type[]>();
        static readonly Dictionary<string, string[]> prefabChildren = new Dictionary<string, string[]>();
        static readonly Dictionary<(string path, string button), (Type type, string method)> prefabCalls = new Dictionary<(string, string), (Type, string)>();

        internal static void Clear()
        {
            loaded.Clear();
        }

        /// <summary>Names the components a prefab carries (the host registers them as it does scene roots).</summary>
        public static void Register(string path, params Type[] components)
        {
            prefabs[path] = components;
        }

        /// <summary>Names objects a prefab holds that the code counts rather than finds ("Child/Grandchild", in sibling order).</summary>
        public static void Register(string path, string[] children)
        {
            prefabChildren[path] = children;
        }

        /// <summary>A button in the prefab that the editor wires to a method of a component the prefab carries (a persistent call).</summary>
        public static void Register(string path, string button, Type type, string method)
        {
            prefabCalls[(path, button)] = (type, method);
        }

        static string FindFile(string path, params string[] extensions)
        {
            string basePath = Path.Combine(Application.dataPath, "Resources", path);
            return extensions.Select(e => basePath + e).FirstOrDefault(File.Exists);
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + ":" + path;
            if (loaded.TryGetValue(key, out Object cached) && cached) return cached;
            Object asset = LoadNew(path, systemTypeInstance);
            if (asset != null) loaded[key] = asset;
            return asset;
        }

        static Object LoadNew(string path, Type type)
        {
            string name = path.Split('/').Last();
            if (type == typeof(TextAsset))
            {
                string file = FindFile(path, textExtensions);
                return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = name };
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type) && type.Assembly != typeof(Object).Assembly)
            {
                string file = FindFile(path, ".json");
                if (file == null) return null;
                var so = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                so.name = name;
                return so;
            }
            if (type == typeof(Object) || type == typeof(GameObject))
            {
                bool asset = Engine.creatingAsset;
                Engine.creatingAsset = true;
                var template = new GameObject(name);
                if (prefabChildren.TryGetValue(path, out string[] children)) foreach (string child in children) template.transform.Find(child).gameObject.SetActive(true);
                if (prefabs.TryGetValue(path, out Type[] types)) foreach (Type t in types) template.AddComponent(t, true);
                foreach (var call in prefabCalls.Where(c => c.Key.path == path))
                {
                    template.transform.Find(call.Key.button).GetComponent<UI.Button>().onClick.AddPersistentListener(template.GetComponent(call.Value.type), call.Value.method);
                }
                Engine.creatingAsset = asset;
                return template;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                return ((GameObject)Load(path, typeof(GameObject))).GetComponent(type);
            }
            return Placeholder(type, name);
        }

        /// <summary>
        /// A blank art asset (Sprite, Texture, AudioClip, SkeletonDataAsset, ...) where
        /// the project held one; the game's own asset types have no placeholder.
        /// </summary>
        internal static Object Placeholder(Type type, string name)
        {
            if (type.IsAbstract || type.Assembly != typeof(Object).Assembly) return null;
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
        }
    }
}
