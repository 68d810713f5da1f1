// Stand-in for Google Mobile Ads' Reward: what a watched rewarded video pays.
using System;

namespace GoogleMobileAds.Api
{
    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }
}
