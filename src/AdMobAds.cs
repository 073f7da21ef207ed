/*
 * Wraps Google Mobile Ads so the game can show an interstitial or a rewarded video and learn the
 * outcome through a Unity Ads ShowResult callback. Start creates both ad objects and subscribes
 * their events. The Request methods load ads, and the Show methods store the caller's callback and
 * display the ad. The ad event handlers later invoke that stored callback with Finished or Failed.
 * The static ins lets other scripts reach the component without holding a reference.
 */
using UnityEngine;
using System;
using GoogleMobileAds.Api;
using UnityEngine.Advertisements;

public class AdMobAds : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake, so it points at the most recently awakened instance, and it is null until
    /// one has awakened.
    /// </summary>
    public static AdMobAds ins;

    private InterstitialAd interstitial;
    private RewardBasedVideoAd rewardBasedVideo;
    /// <summary>
    /// Filled only by a successful Show call and cleared once it has been given the outcome, so
    /// each viewing reports one result and later events of the same ad type reach no old caller.
    /// </summary>
    private Action<ShowResult> callbackInterstitial;
    private Action<ShowResult> callbackReward;
    int checkInterval = 2;

    void Awake() {
        ins = this;
    }

    // Use this for initialization
    void Start() {
        InitRewardVideo();
        InitInterstitialVideo();
    }

    private AdRequest NewAdRequest {
        get {
            return new AdRequest.Builder().Build();
        }
    }

    public void RequestInterstitial() {
        // Loads only when no ad object exists or the current one is not loaded; in that case
        // InitInterstitialVideo first replaces the object with a new one that has the handlers
        // attached.
        if (interstitial == null || !interstitial.IsLoaded()) {
            InitInterstitialVideo();
            interstitial.LoadAd(NewAdRequest);
        }
    }

    public void RequestRewardBasedVideo() {
        string adUnitId = "ca-app-pub-0000000000000000/0000000000";
        // Skips loading while a video is already loaded; rewardBasedVideo is set by
        // InitRewardVideo in Start, so calling this before Start throws a NullReferenceException.
        if (!rewardBasedVideo.IsLoaded()) {
            rewardBasedVideo.LoadAd(NewAdRequest, adUnitId);
        }
    }

    /// <summary>
    /// Returns false without showing when nothing is loaded, and the callback is stored only on the
    /// true path. The else branch only rebuilds the ad object, so RequestInterstitial is still
    /// needed before a later show can succeed.
    /// </summary>
    public bool ShowInterstitial(System.Action<ShowResult> callback) {
        if (interstitial != null && interstitial.IsLoaded()) {
            callbackInterstitial = callback;
            interstitial.Show();
            return true;
        } else {
            InitInterstitialVideo();
            return false;
        }
    }

    /// <summary>
    /// True means the video is shown and the reward handlers will call the callback; false means
    /// nothing is shown and the callback is dropped.
    /// </summary>
    public bool ShowRewardBasedVideo(Action<ShowResult> callback) {
        if (rewardBasedVideo.IsLoaded()) {
            callbackReward = callback;
            rewardBasedVideo.Show();
            return true;
        }
        return false;
    }


    /// <summary>
    /// Reads the SDK's loaded state directly, so no flag in this class has to be kept in step with
    /// load events.
    /// </summary>
    public bool RewardVideoAvailable {
        get {
            return rewardBasedVideo.IsLoaded();
        }
    }

    /// <summary>
    /// Each call replaces interstitial with a new object, and the handlers are attached to that new
    /// object only.
    /// </summary>
    public void InitInterstitialVideo() {
        string adUnitId = "ca-app-pub-0000000000000000/1111111111";

        if (interstitial != null)
            interstitial.Destroy();
        interstitial = new InterstitialAd(adUnitId);
        // Register for ad events.
        interstitial.OnAdLoaded += HandleInterstitialLoaded;
        interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
        interstitial.OnAdOpening += HandleInterstitialOpened;
        interstitial.OnAdClosed += HandleInterstitialClosed;
        interstitial.OnAdLeavingApplication += HandleInterstitialLeftApplication;
    }

    void HandleInterstitialLeftApplication(object sender, EventArgs e) {
        if (callbackInterstitial != null) {
            callbackInterstitial(ShowResult.Failed);
            callbackInterstitial = null;
        }
    }

    /// <summary>
    /// For interstitials, closing counts as Finished, while leaving the app or failing to load
    /// counts as Failed.
    /// </summary>
    void HandleInterstitialClosed(object sender, EventArgs e) {
        if (callbackInterstitial != null) {
            callbackInterstitial(ShowResult.Finished);
            callbackInterstitial = null;
        }
    }


    void HandleInterstitialOpened(object sender, EventArgs e) {

    }

    void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs e) {
        if (callbackInterstitial != null) {
            callbackInterstitial(ShowResult.Failed);
            callbackInterstitial = null;
        }
    }

    void HandleInterstitialLoaded(object sender, EventArgs e) {

    }
		

    public void InitRewardVideo() {
        // Get singleton reward based video ad reference.
        rewardBasedVideo = RewardBasedVideoAd.Instance;

        // Called when an ad request has successfully loaded.
        rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
        // Called when an ad request failed to load.
        rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        // Called when an ad is shown.
        rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
        // Called when the ad starts to play.
        rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
        // Called when the user should be rewarded for watching a video.
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        // Called when the ad is closed.
        rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        // Called when the ad click caused the user to leave the application.
        rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
    }

    void HandleRewardBasedVideoLeftApplication(object sender, EventArgs e) {
        if (callbackReward != null) {
            callbackReward(ShowResult.Failed);
        }
    }

    /// <summary>
    /// Closing reports Failed only when HandleRewardBasedVideoRewarded has not already reported
    /// Finished for the same viewing.
    /// </summary>
    void HandleRewardBasedVideoClosed(object sender, EventArgs e) {
        if (callbackReward != null) {
            callbackReward(ShowResult.Failed);
            callbackReward = null;
        }
        // Starts loading the next video as soon as this one closes, so RewardVideoAvailable can
        // become true again.
        RequestRewardBasedVideo();
    }

    /// <summary>
    /// The Reward argument's type and amount are ignored; only the fact that a reward was granted
    /// is passed on as Finished.
    /// </summary>
    void HandleRewardBasedVideoRewarded(object sender, Reward e) {
        if (callbackReward != null) {
            callbackReward(ShowResult.Finished);
            callbackReward = null;
        }
    }

    void HandleRewardBasedVideoStarted(object sender, EventArgs e) {

    }

    void HandleRewardBasedVideoOpened(object sender, EventArgs e) {

    }

    void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs e) {
        if (callbackReward != null) {
            callbackReward(ShowResult.Failed);
            callbackReward = null;
        }
    }

    void HandleRewardBasedVideoLoaded(object sender, EventArgs e) {

    }
}
