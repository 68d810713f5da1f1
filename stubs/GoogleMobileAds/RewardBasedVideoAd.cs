// Stand-in for Google Mobile Ads' RewardBasedVideoAd, the one shared rewarded video, with no
// network: LoadAd ends at once in OnAdLoaded (or OnAdFailedToLoad when the host set
// FailNextLoad), and Show raises OnAdRewarded then OnAdClosed.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class RewardBasedVideoAd
    {
        /// <summary>
        /// Host: makes the next LoadAd of the rewarded video fail.
        /// </summary>
        public static bool FailNextLoad;

        /// <summary>
        /// A new game (Engine.Reset) gets a fresh one, without the old game's handlers.
        /// </summary>
        public static RewardBasedVideoAd Instance { get; private set; } = new RewardBasedVideoAd();

        static RewardBasedVideoAd()
        {
            Engine.Resetting += () =>
            {
                Instance = new RewardBasedVideoAd();
                FailNextLoad = false;
            };
        }

        private bool isLoaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<Reward> OnAdRewarded;

        private RewardBasedVideoAd()
        {
        }

        public void LoadAd(AdRequest request, string adUnitId)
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
            OnAdRewarded?.Invoke(this, new Reward { Type = "coins", Amount = 1 });
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
