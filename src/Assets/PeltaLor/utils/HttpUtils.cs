using System;
using System.Collections;
using UnityEngine;

namespace Assets.PeltaLor.utils
{
    /// <summary>
    /// Connectivity probe: Detect tries up to outCount times, one frame apart, and raises
    /// PingPass(connectivity, pingCode) once. Without a network no address can be reached, so a
    /// try fails at once and no request is sent.
    /// </summary>
    public class HttpUtils
    {
        public static event Action<bool, int> PingPass;

        public static IEnumerator Detect(string url, int pingCode, int outCount)
        {
            bool connectivity = false;
            for (int i = 0; i < outCount && !connectivity; i++)
            {
                yield return null;
                connectivity = Application.internetReachability != NetworkReachability.NotReachable;
            }
            Debug.Log("Detect " + url + ": " + connectivity);
            if (PingPass != null)
            {
                PingPass(connectivity, pingCode);
            }
        }
    }
}
