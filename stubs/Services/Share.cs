// Stand-in for the maker's share helper (SeltaVex.Share): the support mail is printed.
using UnityEngine;

namespace SeltaVex
{
    public static class Share
    {
        public static void SendFeedback()
        {
            Debug.Log("[share] SendFeedback: support mail for " + PriveLio.Platform.Info.storeType + " " + PriveLio.NativeInterface.GetBundleVersion());
        }
    }
}
