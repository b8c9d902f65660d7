// Stand-in for the Google Mobile Ads SDK types that the fragments in src/GoogleMobileAds name but do not hold.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest { }
    public class AdFailedToLoadEventArgs : EventArgs { }
    public class CustomNativeEventArgs : EventArgs { }
}
