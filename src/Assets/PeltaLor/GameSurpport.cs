using UnityEngine;

namespace Assets.PeltaLor
{
    /// <summary>
    /// Measures how long the app last stayed in the background (for example while an app link
    /// was opened). It lives on a persistent object such as "PeltaLor".
    /// </summary>
    public class GameSurpport : MonoBehaviour
    {
        /// <summary>
        /// Seconds of the last pause; 0 until the app has been paused once.
        /// </summary>
        public static float PauseTime;
        private float pauseStart;

        void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                pauseStart = Time.realtimeSinceStartup;
            }
            else
            {
                PauseTime = Time.realtimeSinceStartup - pauseStart;
            }
        }
    }
}
