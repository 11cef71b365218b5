/*
 * Wraps the Google Mobile Ads plugin behind AbstractAdSdk for banner, interstitial and
 * rewarded-video ads. Awake picks the per-platform id set and builds one shared AdRequest. Each
 * Init method then creates its ad, wires its events and starts the first load, so it must run
 * after Awake. Plugin callbacks never act directly: close, reward and reload work is queued
 * through MainThreadInvoke and run by Update. A failed load schedules a retry with Invoke after
 * the configured delay, and a closed ad is reloaded at once, so each ad keeps itself loaded until
 * it is destroyed.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System;
using System.Collections.Generic;
using GameFramework;

namespace HelixJump
{
    /// <summary>
    /// google admob 广告sdk
    /// </summary>
    public class AdMobSdk : AbstractAdSdk
    {
        /// <summary>
        /// Ad ids for one platform; an empty or null unit id makes the matching Init method skip
        /// that ad type entirely.
        /// </summary>
        [Serializable]
        public class IdConfig
        {
            public string appId;
            public string bannerUnitId;
            public string interstitialUnitId;
            public string rewardedVideoUnitId;
        }

        public enum BannerSizeType
        {
            BANNER,
            LARGE_BANNER,
            MEDIUM_RECTANGLE,
            FULL_BANNER,
            LEADERBOARD,
            SMART_BANNER
        }

        [SerializeField]
        private BannerSizeType _size = BannerSizeType.SMART_BANNER;
        [SerializeField]
        private IdConfig _androidIdConfig;
        [SerializeField]
        private IdConfig _iosIdConfig;
        [SerializeField]
        private AdPosition _bannerPos;

        /// <summary>
        /// Delays before a failed load of each ad type is retried, passed to Invoke, which takes
        /// them as seconds.
        /// </summary>
        [SerializeField]
        private int _bannerRetryInterval;
        [SerializeField]
        private int _interstitialRetryInterval;
        [SerializeField]
        private int _rewardedVideoRetryInterval;

        private BannerView _banner;
        private InterstitialAd _interstitial;
        private RewardBasedVideoAd _rewardBasedVideo;

        // reload 后需要从新指定此id
        private string _curRewardedVideoUnitId;
        private AdRequest _adReq;

        /// <summary>
        /// Queue of actions posted by ad callbacks. It is locked because MainThreadInvoke and
        /// Update may run on different threads, and Update drains it once per frame.
        /// </summary>
        private List<Action> _fnList = new List<Action>();
        /// <summary>
        /// Starts empty so that on platforms other than Android and iPhone its unit ids stay null
        /// and every Init method returns early.
        /// </summary>
        private IdConfig _curIdConfig = new IdConfig();


        /// <summary>
        /// False until InitInterstitial has created the ad, and again after DestroyInterstitial;
        /// otherwise it reports the plugin's loaded state.
        /// </summary>
        public override bool isInterstitialAdReady
        {
            get
            {
                if (_interstitial == null)
                {
                    return false;
                }

                return _interstitial.IsLoaded();
            }
        }

        public override bool isRewardBasedVideoAdReady
        {
            get
            {
                if (_rewardBasedVideo == null)
                {
                    return false;
                }

                return _rewardBasedVideo.IsLoaded();
            }
        }


        /// <summary>
        /// Only Android and iPhone choose a config. On any other platform, the editor included,
        /// _curIdConfig stays empty, so no ad is set up.
        /// </summary>
        private void Awake()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                _curIdConfig = _androidIdConfig;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                _curIdConfig = _iosIdConfig;
            }
            MobileAds.SetiOSAppPauseOnBackground(true);
            MobileAds.Initialize(_curIdConfig.appId);
            _adReq = CreateAdRequest();
        }

        private void OnDestroy()
        {
            if (_banner != null)
            {
                _banner.Destroy();
            }

            if (_interstitial != null)
            {
                _interstitial.Destroy();
            }
        }

        /// <summary>
        /// Maps the serialized choice to a plugin AdSize. LARGE_BANNER and FULL_BANNER are built
        /// from explicit 320x100 and 468x60 sizes, and a value outside the enum, such as one cast
        /// from a stale integer, throws.
        /// </summary>
        AdSize GetBannerSize(BannerSizeType bst)
        {
            switch (bst)
            {
                case BannerSizeType.BANNER:
                    return AdSize.Banner;
                case BannerSizeType.LARGE_BANNER:
                    return new AdSize(320, 100);
                case BannerSizeType.MEDIUM_RECTANGLE:
                    return AdSize.MediumRectangle;
                case BannerSizeType.FULL_BANNER:
                    return new AdSize(468, 60);
                case BannerSizeType.LEADERBOARD:
                    return AdSize.Leaderboard;
                case BannerSizeType.SMART_BANNER:
                    return AdSize.SmartBanner;
                default:
                    throw new ArgumentOutOfRangeException("bst", bst, null);
            }
        }


        /// <summary>
        /// 初始化视频激励广告
        /// </summary>
        public override void InitRewardBasedVideo()
        {

            if (string.IsNullOrEmpty(_curIdConfig.rewardedVideoUnitId))
            {
                return;
            }

            // The plugin hands out one shared rewarded-video object, and its LoadAd takes the unit
            // id on every call, so the id is kept here for each later reload.
            _rewardBasedVideo = RewardBasedVideoAd.Instance;
            _curRewardedVideoUnitId = _curIdConfig.rewardedVideoUnitId;

            // When the video closes it is reloaded straight away, so one is ready for the next
            // Show.
            _rewardBasedVideo.OnAdClosed += GenerateAdCloseHandler(RewardBasedVideoLoadAd);
            _rewardBasedVideo.OnAdRewarded += OnAdRewarded;
            _rewardBasedVideo.OnAdFailedToLoad += OnRewardAdFailToLoad;

            RewardBasedVideoLoadAd();
        }

        public override void InitInterstitial()
        {
            // Drops any earlier interstitial first, which also clears OnInterstitialAdClose, so
            // callers must subscribe to that callback after calling this.
            DestroyInterstitial();
            if (string.IsNullOrEmpty(_curIdConfig.interstitialUnitId))
            {
                return;
            }

            _interstitial = new InterstitialAd(_curIdConfig.interstitialUnitId);
            _interstitial.OnAdClosed += GenerateAdCloseHandler(InterstitialLoadAd);
            _interstitial.OnAdFailedToLoad += OnInterstitialAdFailToLoad;

            InterstitialLoadAd();
        }

        /// <summary>
        /// Retries by method name through Invoke.
        /// </summary>
        private void OnInterstitialAdFailToLoad(object sender, AdFailedToLoadEventArgs e)
        {
            Debug.LogFormat("-----> InterstitalAd load fail : {0}", e.Message);
            // After _interstitialRetryInterval seconds, ReloadInterstitialAd queues the load for
            // the next Update, so a failing interstitial keeps retrying at that pace until a load
            // succeeds.
            Invoke(nameof(ReloadInterstitialAd), _interstitialRetryInterval);
        }

        private void ReloadInterstitialAd()
        {
            MainThreadInvoke(InterstitialLoadAd);
        }

        public override void InitBanner()
        {
            if (string.IsNullOrEmpty(_curIdConfig.bannerUnitId))
            {
                return;
            }

            _banner = new BannerView(_curIdConfig.bannerUnitId, GetBannerSize(_size), _bannerPos);
            _banner.OnAdClosed += GenerateAdCloseHandler(BannerLoadAd);
            _banner.OnAdFailedToLoad += OnBannerAdFailToLoad;
            BannerLoadAd();
        }

        private void OnBannerAdFailToLoad(object sender, AdFailedToLoadEventArgs e)
        {
            Debug.LogFormat("-----> BannerAd load fail : {0}", e.Message);
            Invoke(nameof(ReloadBannerAd), _bannerRetryInterval);
        }

        private void ReloadBannerAd()
        {
            MainThreadInvoke(BannerLoadAd);
        }

        private void OnRewardAdFailToLoad(object sender, AdFailedToLoadEventArgs e)
        {
            Debug.LogFormat("-----> RewardBaseVideoAd load fail : {0}", e.Message);
            Invoke(nameof(ReloadRewardAd), _rewardedVideoRetryInterval);
        }

        private void ReloadRewardAd()
        {
            MainThreadInvoke(RewardBasedVideoLoadAd);
        }

        /// <summary>
        /// A granted reward is reported through the base class's OnRewardBasedVideoAdClose action,
        /// queued like every other callback; the video's own close event only triggers a reload.
        /// </summary>
        private void OnAdRewarded(object sender, Reward e)
        {
            MainThreadInvoke(OnRewardBasedVideoAdClose);
        }


        private void BannerLoadAd()
        {
            _banner.LoadAd(_adReq);
        }

        private void InterstitialLoadAd()
        {
            _interstitial.LoadAd(_adReq);
        }

        private void RewardBasedVideoLoadAd()
        {
            _rewardBasedVideo.LoadAd(_adReq, _curRewardedVideoUnitId);
        }




        /// <summary>
        /// Built once in Awake and reused by every load; no targeting or test-device options are
        /// added.
        /// </summary>
        AdRequest CreateAdRequest()
        {
            return new AdRequest.Builder()
            .Build();
        }



        /// <summary>
        /// Builds the OnAdClosed handler shared by all three ad types. Only an interstitial sender
        /// also queues OnInterstitialAdClose, and every sender then queues its own reload function;
        /// for example, a closed banner queues BannerLoadAd.
        /// </summary>
        private EventHandler<EventArgs> GenerateAdCloseHandler(Action loadFn)
        {
            return (object sender, EventArgs e) =>
            {
                // 只有关闭插页式广告的时候会触发插页式广告关闭的回调
                if (sender is InterstitialAd)
                {
                    if (OnInterstitialAdClose != null)
                    {
                        MainThreadInvoke(OnInterstitialAdClose);
                    }
                }

                if (loadFn == null)
                {
                    return;
                }

                MainThreadInvoke(loadFn);
            };
        }

        /// <summary>
        /// Shows the banner whether or not a load has finished; it is a no-op only when InitBanner
        /// never created one or DestroyBanner removed it.
        /// </summary>
        public override void ShowBanner()
        {
            if (_banner == null)
            {
                return;
            }
            _banner.Show();
        }

        /// <summary>
        /// Does nothing while the interstitial is missing or still loading, so a call made during a
        /// retry wait is simply dropped.
        /// </summary>
        public override void ShowInterstitial()
        {
            if (_interstitial == null || !_interstitial.IsLoaded())
            {
                return;
            }
            _interstitial.Show();
        }

        public override void ShowRewardBasedVideo()
        {
            if (_rewardBasedVideo == null || !_rewardBasedVideo.IsLoaded())
            {
                return;
            }
            _rewardBasedVideo.Show();
        }

        public override void DestroyBanner()
        {
            if (_banner == null)
            {
                return;
            }

            // The view is hidden before it is destroyed and the field is cleared, so ShowBanner
            // and HideBanner become no-ops until InitBanner runs again.
            _banner.Hide();
            _banner.Destroy();
            _banner = null;
        }

        public override void DestroyInterstitial()
        {
            if (_interstitial == null)
            {
                return;
            }

            OnInterstitialAdClose = null;
            _interstitial.Destroy();
            _interstitial = null;
        }

        public override void HideBanner()
        {
            if (_banner == null)
            {
                return;
            }

            _banner.Hide();
        }


        /// <summary>
        /// Null actions are ignored; anything else waits in _fnList until the next Update.
        /// </summary>
        private void MainThreadInvoke(Action fn)
        {
            if (fn == null)
            {
                return;
            }

            lock (_fnList)
            {
                _fnList.Add(fn);
            }
        }

        void Update()
        {
            lock (_fnList)
            {
                // Every queued action runs once, in the order it was queued, while the lock is
                // held; the list is then cleared so nothing runs twice.
                foreach (var fn in _fnList)
                {
                    fn();
                }


                _fnList.Clear();
            }
        }

    }
}
