// Stand-ins for Unity's rendering, animation and audio components: they record what was asked
// (state only) and draw, animate or sound nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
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
    }

    public class Renderer : Component
    {
        public int sortingOrder { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public bool isInitialized { get { return isActiveAndEnabled; } }

        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && (bool)v; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
    }

    public class Animation : Behaviour
    {
        public bool Play(string animation) { return true; }
        public void Stop() { }
    }

    public class ParticleSystem : Component
    {
        public void Play() { }
        public void Stop() { }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
        }

        public void Stop() { isPlaying = false; }
    }

    public static class GUILayout
    {
        /// <summary>Label -> how many buttons of that label are still to be drawn before the pressed one.</summary>
        static readonly Dictionary<string, int> pressed = new Dictionary<string, int>();

        /// <summary>The host's `gui LABEL#N`: the Nth button with that label drawn in the next frame answers true.</summary>
        public static void Press(string label, int nth)
        {
            pressed[label] = nth;
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            if (!pressed.TryGetValue(text, out int left)) return false;
            pressed[text] = left - 1;
            return left == 1;
        }

        /// <summary>The end of the frame: a press that no button took is gone, as in Unity.</summary>
        internal static void EndFrame()
        {
            pressed.Clear();
        }
    }

    public sealed class GUILayoutOption { }

    /// <summary>The clipboard, kept in memory.</summary>
    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }
}
