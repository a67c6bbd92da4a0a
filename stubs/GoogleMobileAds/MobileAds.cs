// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api, + AppLovin mediation): no ad network here. An ad loads
// as soon as it is requested (OnAdLoaded at once), or with no network fails a frame later (OnAdFailedToLoad); Show raises
// opening, (rewarded: started, OnAdRewarded) and closed at once.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
            Debug.Log("MobileAds.Initialize");
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public Builder TagForChildDirectedTreatment(bool tag)
            {
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition { Bottom }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
    }

    public class BannerView
    {
        private readonly AdPosition position;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.position = position;
        }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("Ads: banner shown at " + position);
        }

        public void Destroy()
        {
            Debug.Log("Ads: banner removed");
        }
    }

    // What the interstitial and the rewarded video share: loaded at once when requested (OnAdLoaded), and Show plays
    // the ad through, from opening to close. (Not an SDK type.)
    public abstract class FullScreenAd
    {
        private readonly string kind;
        private bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        internal FullScreenAd(string kind)
        {
            this.kind = kind;
        }

        protected void Load()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                PluginLoop.Post(() => OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "Network Error" }));
                return;
            }
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            Debug.Log("Ads: " + kind + " shown");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            Play();
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void Play()
        {
        }
    }

    public class InterstitialAd : FullScreenAd
    {
        public InterstitialAd(string adUnitId) : base("interstitial")
        {
        }

        public void LoadAd(AdRequest request)
        {
            Load();
        }

        // The game makes a new one after this.
        public void Destroy()
        {
        }
    }

    public class RewardBasedVideoAd : FullScreenAd
    {
        private static RewardBasedVideoAd instance;

        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;

        static RewardBasedVideoAd()
        {
            EngineHost.ResetHooks += () => instance = null;
        }

        private RewardBasedVideoAd() : base("rewarded video")
        {
        }

        public static RewardBasedVideoAd Instance
        {
            get { return instance ?? (instance = new RewardBasedVideoAd()); }
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            Load();
        }

        // The video is watched to the end: the reward comes before the close.
        protected override void Play()
        {
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            OnAdRewarded?.Invoke(this, new Reward());
        }
    }
}

namespace GoogleMobileAds.Api.Mediation.AppLovin
{
    public static class AppLovin
    {
        public static void Initialize()
        {
            Debug.Log("AppLovin.Initialize");
        }
    }
}
