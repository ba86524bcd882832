// Stand-in of the Google Mobile Ads SDK (GoogleMobileAds.Api, AdMob rewarded video): not the SDK. No ad
// ever loads: LoadAd ends in OnAdFailedToLoad, IsLoaded stays false, Show shows nothing, and nothing is
// rewarded or closed. Nothing goes to the network.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        AdRequest() { }

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class Reward : EventArgs
    {
        public double Amount { get; private set; }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; internal set; }
    }

    public class RewardBasedVideoAd
    {
        static readonly RewardBasedVideoAd instance = new RewardBasedVideoAd();

        RewardBasedVideoAd() { }

        public static RewardBasedVideoAd Instance { get { return instance; } }

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "No fill: no ad for " + adUnitId });
        }

        public bool IsLoaded()
        {
            return false;
        }

        public void Show() { }
    }
}
