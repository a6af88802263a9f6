using System;
using UnityEngine;

namespace Assets.PeltaLor.advertise
{
    /// <summary>
    /// Rewarded video, hosted on the "PeltaLor" object. No ad network is linked in this build, so
    /// no video is ever ready: each ShowAd answers the callback with Failed a frame later, as an ad
    /// would, so a callback set right after ShowAd still gets it.
    /// </summary>
    public class GPVideoAd : MonoBehaviour
    {
        private Action<ShowResult> callback;

        public void ShowAd()
        {
            Invoke("NoAd", 0f);
        }

        public void SetCallback(Action<ShowResult> showCallback)
        {
            callback = showCallback;
        }

        private void NoAd()
        {
            Debug.Log("GPVideoAd: no video ad available");
            if (callback != null)
            {
                callback(ShowResult.Failed);
            }
        }
    }
}
