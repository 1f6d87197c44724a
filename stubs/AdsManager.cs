// Stand-in for the ad service's AdsManager: no ad network is reached here, so a full-screen ad is
// only logged.
using UnityEngine;

public static class AdsManager
{
    public static void ShowFullscreenAd()
    {
        Debug.Log("AdsManager: a full-screen ad would show here");
    }
}
