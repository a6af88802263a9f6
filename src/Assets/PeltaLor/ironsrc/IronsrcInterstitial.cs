using System;
using UnityEngine;

namespace Assets.PeltaLor.ironsrc
{
    /// <summary>
    /// Interstitial ads. No ad network is linked in this build, so no interstitial is ever loaded:
    /// a request shows nothing and ShowResult reports false at once.
    /// </summary>
    public static class IronsrcInterstitial
    {
        public static event Action<bool> ShowResult;

        public static void ShowInterstitialButtonClicked(string placement)
        {
            Debug.Log("Interstitial " + placement + ": no ad available");
            if (ShowResult != null)
            {
                ShowResult(false);
            }
        }
    }
}
