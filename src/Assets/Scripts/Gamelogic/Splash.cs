/*
 * Logs the end of the splash and loads the Init scene, deferring Load through Invoke instead of
 * calling it directly inside Start.
 */
using Assets.PeltaLor.Analysis;
using Assets.Scripts.define;
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.Gamelogic
{
    public class Splash : MonoBehaviour
    {
        public Animator Animator;

        void Start()
        {
            Invoke("Load", 0f);
        }

        public void Load()
        {
            EventTracker.Instance().LogEvent("Funel_EndSplash");
            GameSceneManager.Instance.LoadScene(Constants.Scene.Init);
        }
    }
}
