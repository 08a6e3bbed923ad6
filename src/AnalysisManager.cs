using ByteDance.Union;
using SeldaDex.Utils;

/// <summary>
/// Requests the game's ads from the ad SDK and relays what happens to them as GameSystem's
/// advertise broadcasts (SplashAdvertise, RewardVideo, InteractionAd).
/// </summary>
public class AnalysisManager : IAdListener {
    public const string SPLASH_CODE_ID = "splash";
    public const string REWARD_VIDEO_CODE_ID = "reward_video";
    public const string INTERSTITIAL_CODE_ID = "express_interstitial";

    public static AnalysisManager Instance { get; } = new AnalysisManager();

    private AdNative adNative = new AdNative();
    private AdSlot splashSlot = new AdSlot(SPLASH_CODE_ID, AdKind.Splash);
    private AdSlot rewardSlot = new AdSlot(REWARD_VIDEO_CODE_ID, AdKind.RewardVideo);
    private AdSlot interstitialSlot = new AdSlot(INTERSTITIAL_CODE_ID, AdKind.ExpressInterstitial);
    private bool isRewardLoaded;
    private bool isInterstitialLoaded;

    private AnalysisManager() { }

    /// <summary>A loaded splash ad is shown at once.</summary>
    public void LoadSplashAdvertise() {
        adNative.LoadAd(splashSlot, this);
    }

    public void LoadRewardVideoAdvertise() {
        isRewardLoaded = false;
        adNative.LoadAd(rewardSlot, this);
    }

    /// <summary>A video that has not loaded is reported as an error.</summary>
    public void ShowRewardVideoAdvertise() {
        if (isRewardLoaded) {
            adNative.ShowAd(rewardSlot, this);
        }
        else {
            GameSystem.BroadcastRewardVideoError();
        }
    }

    public void LoadExpressIntersititialAdvertise() {
        isInterstitialLoaded = false;
        adNative.LoadAd(interstitialSlot, this);
    }

    public void ShowExpressIntersititialAdvertise() {
        if (isInterstitialLoaded) {
            adNative.ShowAd(interstitialSlot, this);
        }
        else {
            GameSystem.BroadcastInteractionAdError();
        }
    }

    public void OnAdLoaded(AdSlot slot) {
        if (slot.kind == AdKind.Splash) {
            adNative.ShowAd(slot, this);
        }
        else if (slot.kind == AdKind.RewardVideo) {
            isRewardLoaded = true;
        }
        else {
            isInterstitialLoaded = true;
        }
    }

    public void OnAdShow(AdSlot slot) {
        if (slot.kind == AdKind.Splash) {
            GameSystem.BroadcastSplashAdvertiseShow();
        }
        else if (slot.kind == AdKind.RewardVideo) {
            GameSystem.BroadcastRewardVideoShow();
        }
        else {
            GameSystem.BroadcastInteractionAdShow();
        }
    }

    /// <summary>A reward video closed before the reward counts as an error, not as watched.</summary>
    public void OnAdClosed(AdSlot slot, bool rewarded) {
        if (slot.kind == AdKind.Splash) {
            GameSystem.BroadcastSplashAdvertiseDone();
        }
        else if (slot.kind == AdKind.RewardVideo) {
            isRewardLoaded = false;
            if (rewarded) {
                GameSystem.BroadcastRewardVideoDone();
            }
            else {
                GameSystem.BroadcastRewardVideoError();
            }
        }
        else {
            isInterstitialLoaded = false;
            GameSystem.BroadcastInteractionAdDone();
        }
    }

    public void OnAdError(AdSlot slot, int code, string message) {
        LogUtils.LogNotice(string.Format("Advertise {0} error {1}: {2}", slot.codeId, code, message));
        if (slot.kind == AdKind.Splash) {
            GameSystem.BroadcastSplashAdvertiseError();
        }
        // A load error only leaves the ad unloaded (showing it then reports the error); only an
        // ad that fails while shown is reported at once.
        else if (slot.kind == AdKind.RewardVideo) {
            if (isRewardLoaded) {
                isRewardLoaded = false;
                GameSystem.BroadcastRewardVideoError();
            }
        }
        else if (isInterstitialLoaded) {
            isInterstitialLoaded = false;
            GameSystem.BroadcastInteractionAdError();
        }
    }
}
