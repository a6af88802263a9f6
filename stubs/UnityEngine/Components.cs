// Stand-ins for Unity's rendering, animation and audio components: they record what was asked
// (state only) and draw, animate or sound nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool overrideSorting { get; set; }
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.SceneObjects())
                {
                    if (go.activeInHierarchy && go.tag == "MainCamera") return go.GetComponent<Camera>();
                }
                return null;
            }
        }

        public static Camera[] allCameras { get { return FindObjectsOfType<Camera>(); } }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; }
        public float fieldOfView { get; set; } = 60f;
        public int depth { get; set; }
        public Color backgroundColor { get; set; }

        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Material material { get; set; } = new Material();
        public Material sharedMaterial { get { return material; } set { material = value; } }
    }

    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public readonly List<string> Played = new List<string>();
        public float speed { get; set; } = 1f;
        public bool isInitialized { get { return isActiveAndEnabled; } }

        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && (bool)v; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) ? (int)v : 0; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) ? (float)v : 0f; }
        public void SetTrigger(string name) { Played.Add("trigger:" + name); }
        public void ResetTrigger(string name) { }
        public void Play(string stateName) { Played.Add(stateName); }
        public void Play(string stateName, int layer) { Played.Add(stateName); }
        public void Play(string stateName, int layer, float normalizedTime) { Played.Add(stateName); }
    }

    public class Animation : Behaviour
    {
        public readonly List<string> Played = new List<string>();
        string playing;

        public bool isPlaying { get { return playing != null; } }
        public bool Play() { playing = ""; return true; }
        public bool Play(string animation) { playing = animation; Played.Add(animation); return true; }
        public void Stop() { playing = null; }
        public void Stop(string name) { playing = null; }
        public bool IsPlaying(string name) { return playing == name; }
    }

    public class ParticleSystem : Component
    {
        public struct TrailModule
        {
            public bool enabled { get; set; }
        }

        public struct MainModule
        {
            public bool loop { get; set; }
            public float duration { get { return 1f; } }
        }

        public bool isPlaying { get; private set; }
        public bool isStopped { get { return !isPlaying; } }
        public TrailModule trails { get; set; }
        public MainModule main { get; set; }

        public void Play() { isPlaying = true; }
        public void Play(bool withChildren) { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Stop(bool withChildren) { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void Clear() { }
        public void Simulate(float t) { }
    }

    public class AudioSource : Behaviour
    {
        public readonly List<string> Played = new List<string>();
        public AudioClip clip { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
            if (clip != null) Played.Add(clip.name);
        }

        public void PlayOneShot(AudioClip c)
        {
            if (c != null) Played.Add(c.name);
        }

        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public static class GUILayout
    {
        static readonly HashSet<string> pressed = new HashSet<string>();

        /// <summary>The host's `gui LABEL`: the button with that label answers true once.</summary>
        public static void Press(string label)
        {
            pressed.Add(label);
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return pressed.Remove(text);
        }

        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
    }

    public sealed class GUILayoutOption { }

    /// <summary>The clipboard, kept in memory.</summary>
    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }
}
