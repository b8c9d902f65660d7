// Stand-in for the maker's platform service (PriveLio.Platform, NativeInterface, PlatformContext): Google store, bundle version from GAME_BUNDLE_VERSION.
using System;
using UnityEngine;

namespace PriveLio
{
    public static class Platform
    {
        public enum StoreType { GOOGLE, APPLE }

        public class PlatformInfo
        {
            public StoreType storeType = StoreType.GOOGLE;
            public string bundleVersion;
        }

        static PlatformInfo info;

        public static PlatformInfo Info
        {
            get
            {
                if (info == null)
                {
                    string v = Environment.GetEnvironmentVariable("GAME_BUNDLE_VERSION");
                    info = new PlatformInfo();
                    info.bundleVersion = string.IsNullOrEmpty(v) ? "1.0.0" : v;
                }
                return info;
            }
        }

        // Fills the Context service slots; Director.Awake calls this first.
        public static void Init()
        {
            Debug.Log("[platform] Init: store " + Info.storeType + ", version " + Info.bundleVersion);
            Context.BMPlatform = new PlatformContext();
            Context.UncleBill = new UncleBillContext();
            Context.SocialPlatformBase = new SocialPlatformContext();
            Context.Flurry = new FlurryHelper();
            Context.DWATT = new DWATTHelper();
            Context.AdManager = new AdManagerV3();
            Context.AppsFlyerHelper = new AppsFlyerManager();
        }

        public static bool IsGDPRAgreed
        {
            get { return PlayerPrefs.GetInt(BMGDPR.AgreeKey, 0) == 1; }
        }

        public static void SetRecoverPoint(string point)
        {
            Debug.Log("[platform] SetRecoverPoint " + point);
        }

        internal static void ResetStandIn() { info = null; }
    }

    public static class NativeInterface
    {
        public static string GetBundleVersion() { return Platform.Info.bundleVersion; }

        public static void ApplicationQuit()
        {
            Debug.Log("[platform] ApplicationQuit");
            Application.Quit();
        }
    }
}

public class PlatformContext
{
    public string appID = "game";
    public bool isFirstRun;

    // The first start is the one that finds no launch mark saved.
    public PlatformContext()
    {
        isFirstRun = !PlayerPrefs.HasKey("PriveLio.Platform.launched");
        if (isFirstRun)
        {
            PlayerPrefs.SetInt("PriveLio.Platform.launched", 1);
            PlayerPrefs.Save();
        }
        Debug.Log("[platform] appID " + appID + ", first run " + isFirstRun);
    }
}
