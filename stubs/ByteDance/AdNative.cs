// Stand-in for the ByteDance ad SDK (ByteDance.Union): there is no ad network here, so every
// request answers with a load error and no ad is ever shown or watched. Only the members the game
// calls.
using UnityEngine;

namespace ByteDance.Union
{
    public interface IDislikeInteractionListener
    {
        void OnSelected(int position, string value);
        void OnCancel();
    }

    public sealed class DislikeInteractionCallback : AndroidJavaProxy
    {
        readonly IDislikeInteractionListener listener;
        public DislikeInteractionCallback(IDislikeInteractionListener listener) : base("DislikeInteractionCallback") { this.listener = listener; }
    }

    public enum AdKind { Splash, RewardVideo, ExpressInterstitial }

    public sealed class AdSlot
    {
        public readonly string codeId;
        public readonly AdKind kind;
        public AdSlot(string codeId, AdKind kind) { this.codeId = codeId; this.kind = kind; }
    }

    /// <summary>What the SDK tells about one ad: loaded, shown, closed (with the reward for a
    /// watched video), or failed.</summary>
    public interface IAdListener
    {
        void OnAdLoaded(AdSlot slot);
        void OnAdShow(AdSlot slot);
        void OnAdClosed(AdSlot slot, bool rewarded);
        void OnAdError(AdSlot slot, int code, string message);
    }

    public sealed class AdNative
    {
        public const int ERROR_NO_FILL = 20001;

        public void LoadAd(AdSlot slot, IAdListener listener)
        {
            listener.OnAdError(slot, ERROR_NO_FILL, "no ad network in this build");
        }

        public void ShowAd(AdSlot slot, IAdListener listener)
        {
            listener.OnAdError(slot, ERROR_NO_FILL, "no loaded ad");
        }
    }
}
