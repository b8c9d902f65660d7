// Stand-in for the maker's ad services (AdManagerV3, ResumeAdManager, Banner, BannerAnchor): a 50 dp banner, rewarded videos always available and watched to their end.
using System;
using System.Collections;
using UnityEngine;

public class AdManagerV3
{
    public static float VideoSeconds = 1f;   // simulated length of a rewarded video

    // A 50 dp banner on a 640 dp high screen.
    public static int GetBannerHeightInPixel()
    {
        return Mathf.RoundToInt(50f * Screen.height / 640f);
    }

    public void Run()
    {
        Debug.Log("[ads] Run");
        BannerAnchor.BannerActive = true;
    }

    public void Stop()
    {
        Debug.Log("[ads] Stop");
    }

    public void SkipInterstitial(float seconds)
    {
        Debug.Log("[ads] SkipInterstitial " + seconds + " s");
    }

    public bool IsPossibleToShowVideo()
    {
        return true;
    }

    public void ShowVideo(string zone, Action<bool> callback)
    {
        Debug.Log("[ads] ShowVideo " + zone);
        TaskManager.StartCoroutine(PlayVideo(zone, callback));
    }

    IEnumerator PlayVideo(string zone, Action<bool> callback)
    {
        yield return new WaitForSeconds(VideoSeconds);
        Debug.Log("[ads] video " + zone + " watched to the end");
        if (callback != null) callback(true);
    }
}

public static class ResumeAdManager
{
    public static string adUnitId;

    public static void Initialize(GameObject owner, string unitId)
    {
        adUnitId = unitId;
        Debug.Log("[ads] ResumeAdManager.Initialize " + unitId);
    }

    public static void DeInitialize(GameObject owner)
    {
        adUnitId = null;
        Debug.Log("[ads] ResumeAdManager.DeInitialize");
    }

    internal static void ResetStandIn() { adUnitId = null; }
}

public class Banner
{
}

public static class BannerAnchor
{
    static bool active;

    public static bool BannerActive
    {
        get { return active; }
        set
        {
            if (active != value) Debug.Log("[ads] banner " + (value ? "shown, " + AdManagerV3.GetBannerHeightInPixel() + " px" : "hidden"));
            active = value;
        }
    }

    internal static void ResetStandIn() { active = false; }
}
