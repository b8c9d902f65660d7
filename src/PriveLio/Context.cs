/*
 * Static holder of shared platform and service helpers kept as public fields; each starts null and
 * can be read or replaced from anywhere.
 */
using UnityEngine;

namespace PriveLio {
    public static class Context
    {
        public static PlatformContext BMPlatform;
        public static UncleBillContext UncleBill;
        public static SocialPlatformContext SocialPlatformBase;
        public static FlurryHelper Flurry;
        public static DWATTHelper DWATT;
        public static AdManagerV3 AdManager;
        public static AppsFlyerManager AppsFlyerHelper;
    }
}
