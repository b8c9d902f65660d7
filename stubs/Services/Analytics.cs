// Stand-in for the analytics SDKs (DWATTHelper, DWATTLight, FlurryHelper, AppsFlyerManager, Playtomic): each event is printed.
using System;
using UnityEngine;

public class DWATTHelper
{
    public static void logEvent(string eventName, params object[] args)
    {
        Debug.Log("[analytics] " + eventName + (args.Length > 0 ? " " + string.Join(" ", args) : ""));
    }

    public static void startStageEvent(string stage)
    {
        Debug.Log("[analytics] stage start " + stage);
    }

    public static void endStageEvent(bool cleared, int score)
    {
        Debug.Log("[analytics] stage end " + (cleared ? "cleared" : "left") + " " + score);
    }
}

public static class DWATTLight
{
    public static void logEvent(string eventName, string value, string tag)
    {
        Debug.Log("[analytics] " + eventName + " " + value + " " + tag);
    }
}

public class FlurryHelper
{
}

public class AppsFlyerManager
{
}

public static class Playtomic
{
    public static void Initialize(string gameId, string guid, string url)
    {
        Debug.Log("[analytics] Playtomic " + gameId + " " + guid + " " + url);
    }
}
