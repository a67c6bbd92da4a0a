/*
 * Shows AdMob banner, interstitial and rewarded video ads, with AppLovin initialized alongside,
 * and reports ad starts and completions to AppEventManager. The SDK callbacks only log or raise
 * boolean flags. Update reads those flags on a later frame and does the real work there: loading
 * the next ad, sending analytics and running the caller's handlers. Start must run first, since it
 * creates the interstitial and registers the rewarded callbacks that every show depends on.
 * AdFree, restored in Start and saved by SetAdFree, stops banners and interstitials but leaves
 * rewarded videos available.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using GoogleMobileAds.Api;
using DG.Tweening;
using GoogleMobileAds.Api.Mediation.AppLovin;

using CodeStage.AntiCheat.ObscuredTypes;

public class AdNetworkManager : MonoSingleton<AdNetworkManager>
{
    /// <summary>
    /// Caller handlers for the rewarded video being shown: eventAdClose runs when a reward was
    /// earned, eventAdCancel when the video closed without one.
    /// </summary>
    private System.Action eventAdClose;
    private System.Action eventAdCancel;

    private RewardBasedVideoAd rewardBasedVideo;
    private InterstitialAd interstitial;
    private BannerView bannerView;
    /// <summary>
    /// Raised by SDK callbacks and consumed in Update, so the follow-up work happens in Unity's
    /// frame loop rather than inside the callback.
    /// </summary>
    private bool readyRewardedVideoClosed = false;
    private bool readyRewardedVideoReward = false;
    private bool readyInterstitalClosed = false;
    private bool readyInterstitalFailed = false;

    private void Start()
    {
        string appID = "YOUR_ADMOB_APP_ID";

        // Restores the purchase flag written by SetAdFree; it is false when nothing was stored.
        AdFree =  ObscuredPrefs.GetBool("AdFree", false);

        MobileAds.Initialize(appID);
        AppLovin.Initialize();

        // Creates the first interstitial; IsInterstitialReady and ShowInterstitial dereference it,
        // so they rely on Start having run.
        InitInterstitial();
        InitRewarded();
    }

    private void Update()
    {
        // This flag is also raised by a failed rewarded load. A failure therefore requests again
        // and reports Closed, with no handler left to run once the show's result was handled.
        if(readyRewardedVideoClosed)
        {
            // Loads the next video as soon as the last one is gone, so one can be ready for the
            // following ShowRewardVideoAd.
            RequestRewardBasedVideo();

            readyRewardedVideoClosed = false;

            // Example: a Rewarded callback before the close sets both flags, giving Rewarded and
            // running eventAdClose; a close with no Rewarded callback gives Closed and runs
            // eventAdCancel.
            if (readyRewardedVideoReward == true)
            {
                // Cleared with the payout, so a failed reload after it pays nothing again.
                readyRewardedVideoReward = false;
                HandleShowResult(AdNetworkState.Rewarded);
            }
            else
            {
                HandleShowResult(AdNetworkState.Closed);
            }
            // A show's handlers run once.
            eventAdClose = null;
            eventAdCancel = null;
        }

        // A failed interstitial load only repeats the request.
        if(readyInterstitalFailed)
        {
            readyInterstitalFailed = false;
            RequestInterstitial();
        }

        // Every closed interstitial is counted: interstitialPlayCount is incremented in place and
        // the new value goes to the launch funnel event, then completion and exit events follow,
        // always tagged with the GameResult placement.
        if(readyInterstitalClosed == true)
        {
            RequestInterstitial();
            readyInterstitalClosed = false;
            MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel(
                8,
                ++AppEventManager.m_TempBox.interstitialPlayCount);

            MonoSingleton<AppEventManager>.Inst.SendAppEventAdInterstitialWatchingCompleted();
            MonoSingleton<AppEventManager>.Inst.SendAppsFlyerEventInterstitalADExit(AppEventManager.InterstitialADPlcacement.GameResult);
        }
    }

    private void OnApplicationPause(bool isPaused)
    {
   
    }

    private void OnDestroy()
    {
       
    }

    // Returns an ad request with custom ad targeting.
    private AdRequest CreateAdRequest()
    {
        // Every banner, interstitial and rewarded request goes through here, so all of them are
        // tagged for child-directed treatment.
        return new AdRequest.Builder()
                .TagForChildDirectedTreatment(true)
                .Build();

    }

    /// <summary>
    /// Hidden in the Inspector; its value comes from saved prefs in Start and from SetAdFree, not
    /// from the scene.
    /// </summary>
    [HideInInspector]
    public bool AdFree;

    private void InitInterstitial()
    {
        RequestInterstitial();
    }

    private void InitRewarded()
    {
        // Get singleton reward based video ad reference.
        this.rewardBasedVideo = RewardBasedVideoAd.Instance;

        // RewardBasedVideoAd is a singleton, so e handlers should only be registered once.
        this.rewardBasedVideo.OnAdLoaded += this.HandleRewardBasedVideoLoaded;
        this.rewardBasedVideo.OnAdFailedToLoad += this.HandleRewardBasedVideoFailedToLoad;
        this.rewardBasedVideo.OnAdOpening += this.HandleRewardBasedVideoOpened;
        this.rewardBasedVideo.OnAdStarted += this.HandleRewardBasedVideoStarted;
        this.rewardBasedVideo.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
        this.rewardBasedVideo.OnAdClosed += this.HandleRewardBasedVideoClosed;
        this.rewardBasedVideo.OnAdLeavingApplication += this.HandleRewardBasedVideoLeftApplication;

        RequestRewardBasedVideo();
    }

    private void InitBanner()
    {
        // No banner is created for an ad-free player; ShowBanner checks the same flag before
        // calling in.
        if (AdFree == true)
        {
            return;
        }

		string adUnitId = "YOUR_BANNER_AD_UNIT_ID";

        // Destroying the previous view first means each ShowBanner replaces the banner instead of
        // adding a second one.
        if (bannerView != null)
        {
            bannerView.Destroy();
        }

        // Create a smart banner at the bottom of the screen.
        bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Bottom);

        // Load a banner ad.
        bannerView.LoadAd(CreateAdRequest());
    }

    public void RequestInterstitial()
    {
        string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";

        // Clean up interstitial before using it
        if (interstitial != null)
        {
            interstitial.Destroy();
        }

        // A fresh InterstitialAd is created for every request, so the five handlers below are
        // attached to each new instance.
        interstitial = new InterstitialAd(adUnitId);

        // Called when an ad request has successfully loaded.
        interstitial.OnAdLoaded += HandleInterstitialLoaded;
        // Called when an ad request failed to load.
        interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
        // Called when an ad is shown.
        interstitial.OnAdOpening += HandleInterstitialOpened;
        // Called when the ad is closed.
        interstitial.OnAdClosed += HandleInterstitialClosed;
        // Called when the ad click caused the user to leave the application.
        interstitial.OnAdLeavingApplication += HandleInterstitialLeftApplication;

        // Create an ad request.
        AdRequest request = CreateAdRequest();

        // Load the interstitial with the request.
        interstitial.LoadAd(request);
    }

    /// <summary>
    /// The rewarded object is one shared instance whose handlers were attached once in
    /// InitRewarded, so a reload only issues a new LoadAd.
    /// </summary>
    private void RequestRewardBasedVideo()
    {
		string adUnitId = "YOUR_REWARDED_AD_UNIT_ID";

        // Create an ad request.
        AdRequest request = CreateAdRequest();

        // Load the rewarded video ad with the request.
        this.rewardBasedVideo.LoadAd(request, adUnitId);
    }

    public void SetAdFree()
    {
        // The banner is removed at once; later ShowBanner and ShowInterstitial calls return early,
        // and the saved flag lets Start restore this on the next launch.
        HideBanner();
        ObscuredPrefs.SetBool("AdFree", true);
        AdFree = true;
    }

    public bool IsInterstitialReady()
    {
        return interstitial.IsLoaded();
    }

    public void ShowInterstitial()
    {
        if (AdFree == true)
        {
            return;
        }


        if (interstitial.IsLoaded() == true)
        {
            Debug.Log("Showed Interstitial");
            // Clears a leftover close flag so Update reports only the close of this show.
            readyInterstitalClosed = false;
            MonoSingleton<AppEventManager>.Inst.SendAppEventAdInterstitialWatchingStarted();
            interstitial.Show();
        }
        else
        {
            // Nothing is shown on this call; a fresh request starts so a later call can find an ad
            // loaded.
            RequestInterstitial();
            print("Interstitial is not ready yet");
        }
    }

    /// <summary>
    /// Placement of the last rewarded video shown, reported by the Rewarded result; it stays ETC
    /// until the first show.
    /// </summary>
    private static AppEventManager.AdPlacement currentAdPlacement = AppEventManager.AdPlacement.ETC;

    /// <summary>
    /// Rewarded videos ignore AdFree. The initiated event is always sent; the request event and the
    /// show happen only when a video is loaded, otherwise the out-of-ads popup opens and no handler
    /// is kept.
    /// </summary>
    public void ShowRewardVideoAd(AppEventManager.AdPlacement placement, System.Action closeHandler = null, System.Action cancelHandler = null)
    {
        MonoSingleton<AppEventManager>.Inst.SendAppsFlyerEventRewardADInitiated(placement);
        

        if (IsEnableFullAVIBanner() == true)
        {
            MonoSingleton<AppEventManager>.Inst.SendAppsFlyerEventRewardADRequest(placement);
            // Both flags are cleared so a reward or close left from an earlier video cannot be
            // paid out for this one.
            readyRewardedVideoReward = false;
            readyRewardedVideoClosed = false;
            Debug.Log("ShowFullAVIBanner Loaded");

            currentAdPlacement = placement;

            rewardBasedVideo.Show();
            // Storing the handlers after Show() still works because the callbacks only raise
            // flags, and Update, which runs the handlers, reads them on a later frame.
            eventAdClose = closeHandler;
            eventAdCancel = cancelHandler;
        }
        else
        {
            Debug.Log("ShowFullAVIBanner not loaded");
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupOutOfAds);
        }
    }

    // Show the ad after it has been loaded.
    public void ShowBanner()
    {
        if (AdFree == false)
        {
            InitBanner();
        }
    }

    // Hide the ad if shown.
    public void HideBanner()
    {
        if (bannerView != null)
        {
            bannerView.Destroy();
        }
    }

    /// <summary>
    /// True when the rewarded video has finished loading; ShowRewardVideoAd uses it to choose
    /// between showing and the out-of-ads popup.
    /// </summary>
    public bool IsEnableFullAVIBanner()
    {
        return rewardBasedVideo.IsLoaded();
    }

    /// <summary>
    /// Update calls this once per finished rewarded video to run the caller's handler and record
    /// the result.
    /// </summary>
    private void HandleShowResult(AdNetworkState result)
    {
        switch (result)
        {
            case AdNetworkState.Rewarded:
                {
                    Debug.Log("The ad was successfully shown.");

                    if (eventAdClose != null)
                    {
                        eventAdClose();
                    }

                    // RewardAdCount is incremented in place and saved under the total-reward key;
                    // for example, 4 becomes 5 both in memory and in prefs.
                    PlayerPrefsX.SetInt(MonoSingleton<AppEventManager>.Inst.KEY_PLAYER_TOTAL_REWARD_AD_COUNT, ++AppEventManager.m_TempBox.RewardAdCount);
                    MonoSingleton<AppEventManager>.Inst.SendAppEventAdRewardWatchingCompleted(currentAdPlacement);
                    MonoSingleton<AppEventManager>.Inst.SendAppsFlyerEventRewardADCompleted(currentAdPlacement);
                    
                    // Marks the first rewarded view ever; after that the check skips the write.
                    if (!PlayerPrefsX.GetBool(MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_WATCH_REWARD_AD, false))
                    {
                        PlayerPrefsX.SetBool(MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_WATCH_REWARD_AD, true);
                    }
                }
                break;
            case AdNetworkState.Closed:
                {
                    Debug.Log("HandleOnAdClosed event received.");

                    if (eventAdCancel != null)
                    {
                        eventAdCancel();
                    }
                }
                break;
            case AdNetworkState.Failed:
                {
                    Debug.Log("The ad failed to be shown.");
                }
                break;
        }
    }

    //Reward
    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoLoaded event received");
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);
        readyRewardedVideoClosed = true;
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoOpened event received");
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoStarted event received");
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoClosed event received");
        readyRewardedVideoClosed = true;
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        // Only records that a reward was earned; the payout waits until Update handles the close.
        readyRewardedVideoReward = true;
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoLeftApplication event received");
    }

    //Interstitial
    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdLoaded event received");
    }

    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        MonoBehaviour.print("HandleFailedToReceiveAd event received with message: " + args.Message);
        readyInterstitalFailed = true;
    }

    public void HandleInterstitialOpened(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdOpened event received");
    }

    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        readyInterstitalClosed = true;
        MonoBehaviour.print("HandleAdClosed event received");
    }

    public void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdLeavingApplication event received");
    }
}
