using UnityEngine;

/// <summary>
/// Interstitial ad after a level. No ad network is linked in this build, so no ad is shown.
/// </summary>
public class GalriTraUtils
{
    public static readonly GalriTraUtils THIS = new GalriTraUtils();

    public void ShowAdsInterstitial()
    {
        Debug.Log("ShowAdsInterstitial: no ad available");
    }
}
