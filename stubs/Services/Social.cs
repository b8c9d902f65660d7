// Stand-in for the maker's sign-in service (SocialPlatformContext, AchievementReporter): a local sign-in that succeeds; leaderboard and achievement screens are printed.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;

public class SocialPlatformContext
{
    public void Authenticate(Action<bool> callback)
    {
        Debug.Log("[social] Authenticate");
        Social.localUser.Authenticate(success =>
        {
            Debug.Log("[social] signed in: " + success);
            if (callback != null) callback(success);
        });
    }

    public void UnAuthenticate()
    {
        Debug.Log("[social] UnAuthenticate");
        ((LocalUser)Social.localUser).SetAuthenticated(false);
    }

    public void ShowAchievementsUI()
    {
        Debug.Log("[social] ShowAchievementsUI");
        // The screen sends the app to the background and back.
        Host.Pause(true);
        Host.Pause(false);
    }

    public void ShowLeaderboardUI()
    {
        Debug.Log("[social] ShowLeaderboardUI");
        // The screen sends the app to the background and back.
        Host.Pause(true);
        Host.Pause(false);
    }
}

public static class AchievementReporter
{
    public static void SyncSocial(Action done)
    {
        Debug.Log("[social] SyncSocial");
        if (done != null) done();
    }
}
