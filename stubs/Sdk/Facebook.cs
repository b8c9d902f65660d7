// Stand-in for the Facebook SDK (Facebook.Unity.FB): Init completes at once, ActivateApp is printed.
using System;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Action onInitComplete = null)
        {
            IsInitialized = true;
            Debug.Log("[facebook] Init");
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp()
        {
            Debug.Log("[facebook] ActivateApp");
        }

        internal static void ResetStandIn() { IsInitialized = false; }
    }
}
