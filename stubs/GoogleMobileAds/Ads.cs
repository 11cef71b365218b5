// Stand-in for the Google Mobile Ads SDK and its AppLovin mediation, an ad service that is not
// rebuilt: prints what it does. A load succeeds unless a test's own call makes loads fail; showing
// an interstitial ends with it closed; showing a rewarded video rewards, then closes.
// Not the SDK: written from how the game calls it. AdFailedToLoadEventArgs is the project's own.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top, Bottom }

    public class AdSize
    {
        public AdSize(int width, int height) { this.width = width; this.height = height; }
        public int width { get; }
        public int height { get; }
        public static readonly AdSize Banner = new AdSize(320, 50);
        public static readonly AdSize MediumRectangle = new AdSize(300, 250);
        public static readonly AdSize Leaderboard = new AdSize(728, 90);
        public static readonly AdSize SmartBanner = new AdSize(-1, -2);
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public static class MobileAds
    {
        internal static bool loadsFail;

        /// <summary>For a test's own call only: every load from now on fails (or succeeds again).</summary>
        public static void FailLoadsForTest(bool fail) => loadsFail = fail;

        public static void SetiOSAppPauseOnBackground(bool pause) { }

        public static void Initialize(string appId) => Debug.Log($"ads: initialized {appId}");
    }

    /// <summary>What the three ad kinds share: load, show, hide, destroy and their events.</summary>
    public abstract class Ad
    {
        private readonly string _kind;
        private bool _loaded, _destroyed;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        protected Ad(string kind) { _kind = kind; }

        protected void Load(string unitId)
        {
            if (_destroyed) return;
            Debug.Log($"ads: {_kind} load {unitId} -> {(MobileAds.loadsFail ? "failed" : "loaded")}");
            _loaded = !MobileAds.loadsFail;
            if (!_loaded) OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs {Message = "No fill"});
        }

        public bool IsLoaded() => _loaded && !_destroyed;

        public void Show()
        {
            if (!IsLoaded()) return;
            Debug.Log($"ads: {_kind} shown");
            _loaded = false;
            Shown();
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void Shown() { }

        public void Hide() => Debug.Log($"ads: {_kind} hidden");

        public void Destroy()
        {
            _destroyed = true;
            Debug.Log($"ads: {_kind} destroyed");
        }
    }

    public class BannerView : Ad
    {
        private readonly string _unitId;
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) : base("banner") { _unitId = adUnitId; }
        public void LoadAd(AdRequest request) => Load(_unitId);
    }

    public class InterstitialAd : Ad
    {
        private readonly string _unitId;
        public InterstitialAd(string adUnitId) : base("interstitial") { _unitId = adUnitId; }
        public void LoadAd(AdRequest request) => Load(_unitId);
    }

    public class RewardBasedVideoAd : Ad
    {
        private RewardBasedVideoAd() : base("rewarded video") { }
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();
        public event EventHandler<Reward> OnAdRewarded;
        public void LoadAd(AdRequest request, string adUnitId) => Load(adUnitId);
        protected override void Shown() => OnAdRewarded?.Invoke(this, new Reward {Type = "coins", Amount = 1});
    }
}

namespace GoogleMobileAds.Api.Mediation.AppLovin
{
    public static class AppLovin
    {
        public static void Initialize() => Debug.Log("ads: AppLovin initialized");
    }
}
