// Stand-in for Google Mobile Ads' AdFailedToLoadEventArgs: why a load failed.
using System;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }
}
