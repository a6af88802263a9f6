// Stand-in for UnityEngine.Input: the host (or a test) sets the primary button state for the next
// frame; it is cleared when the frame ends.
namespace UnityEngine
{
    public static class Input
    {
        static bool up;

        public static int touchCount { get { return 0; } }

        /// <summary>Presses and releases the primary button within the next frame.</summary>
        public static void Tap()
        {
            up = true;
        }

        internal static void EndFrame()
        {
            up = false;
        }

        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
    }
}
