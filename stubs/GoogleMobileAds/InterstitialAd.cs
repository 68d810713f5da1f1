// Stand-in for Google Mobile Ads' InterstitialAd, with no network: LoadAd ends at once in
// OnAdLoaded (or OnAdFailedToLoad when the host set FailNextLoad), and Show ends in OnAdClosed.
using System;

namespace GoogleMobileAds.Api
{
    public class InterstitialAd
    {
        /// <summary>
        /// Host: makes the next LoadAd of an interstitial fail.
        /// </summary>
        public static bool FailNextLoad;

        public readonly string AdUnitId;
        private bool isLoaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId)
        {
            AdUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            if (FailNextLoad)
            {
                FailNextLoad = false;
                OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
                return;
            }
            isLoaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded()
        {
            return isLoaded;
        }

        public void Show()
        {
            if (!isLoaded)
                return;
            isLoaded = false;
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            isLoaded = false;
        }
    }
}
