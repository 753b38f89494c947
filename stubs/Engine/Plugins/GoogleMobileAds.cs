// Stand-in for Google Mobile Ads (AdMob, namespace GoogleMobileAds.Api): a rewarded video that loads while
// the network is reachable and, shown, opens, starts, rewards and closes.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) { Debug.Log("[GoogleMobileAds] initialize " + appId); }
    }

    public class AdRequest
    {
        public class Builder { public AdRequest Build() { return new AdRequest(); } }
    }

    public class AdFailedToLoadEventArgs : EventArgs { public string Message { get; set; } }

    public class Reward : EventArgs { }

    public class RewardBasedVideoAd
    {
        public static readonly RewardBasedVideoAd Instance = new RewardBasedVideoAd();
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdStarted, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;
        bool mLoaded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            Debug.Log("[GoogleMobileAds] load rewarded video " + adUnitId);
            // Whether a load succeeds depends only on network reachability when the deferred call
            // runs. Unlike AdMob, no ad is fetched.
            EngineHost.Later(() =>
            {
                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    mLoaded = true;
                    if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
                }
                else if (OnAdFailedToLoad != null)
                    OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "Network Error" });
            });
        }

        public bool IsLoaded() { return mLoaded; }

        public void Show()
        {
            Debug.Log("[GoogleMobileAds] show rewarded video" + (mLoaded ? "" : ": none loaded"));
            if (!mLoaded) return;
            mLoaded = false;
            if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
            if (OnAdStarted != null) OnAdStarted(this, EventArgs.Empty);
            // The reward depends only on reachability. Unlike AdMob, no video plays and every
            // event fires at once inside Show.
            bool watched = Application.internetReachability != NetworkReachability.NotReachable;
            if (!watched) Debug.Log("[GoogleMobileAds] the video cannot play: no network");
            if (watched && OnAdRewarded != null) OnAdRewarded(this, new Reward());
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }
    }
}
