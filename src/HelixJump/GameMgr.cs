/*
 * Boots the game from a single object. Start sets the frame rate, analytics, the audio service and
 * click sounds for every button and toggle under the canvas, then starts the purchase service and
 * additively loads scene build index 1. The purchase init callback decides which ads to set up,
 * and the loaded scene's GamePlay root is handed to the main panel. Progress is saved through
 * PlayerModel when the app quits.
 */
using System.Collections;
using GameFoundation.Services;
using GameFramework;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Linq;
using GoogleMobileAds.Api.Mediation.AppLovin;

namespace HelixJump
{
    /// <summary>
    /// 游戏脚本的入口，控制游戏初始化工作
    /// </summary>
    public class GameMgr : MonoBehaviour
    {
        [SerializeField]
        private GameObject _canvas;
        [SerializeField]
        private UnityPurchaseService _unityPurchaseService;
        [SerializeField]
        private AudioClip _normalBtnSound;
        [SerializeField]
        private AudioClip _rewardVideoSound;
        [SerializeField]
        private MainPanelController _mainPanel;
        // 广告sdk
        private AbstractAdSdk _adSdk;

        IEnumerator Start()
        {
            // 获取广告sdk
            _adSdk = GetComponent<AbstractAdSdk>();

            // 游戏最大帧率设置为60
            Application.targetFrameRate = 60;

            GameAnalyticsSDK.GameAnalytics.Initialize();

            // 初始化游戏音频服务
            AudioSource audioSource = GetComponent<AudioSource>();
            // Registered before the listeners below, which look the service up each time they
            // fire.
            ServiceLocator.audioService = new SimpleAudioService(audioSource);

            // 初始化DOTween
            DOTween.Init(false, false, LogBehaviour.ErrorsOnly);

            // 按钮音效
            foreach (Button button in _canvas.GetComponentsInChildren<Button>(true))
            {
                // Buttons whose name contains "Relive" play the reward-video sound. All others
                // play the normal click, including inactive ones found through the true argument.
                if (button.name.Contains("Relive"))
                {
                    button.onClick.AddListener(() => { ServiceLocator.audioService.Play(_rewardVideoSound); });
                }
                else
                {
                    button.onClick.AddListener(OnPlayNormalBtnSoundEffect);
                }

            }

            // toggle音效
            foreach (Toggle toggle in _canvas.GetComponentsInChildren<Toggle>(true))
            {
                toggle.onValueChanged.AddListener(OnToggleValueChanged);
            }

            // 平台内支付服务init
            _unityPurchaseService.Init(purchaseServiceInitResult);
            ServiceLocator.purchaseService = _unityPurchaseService;

            // 异步加载游戏场景
            AsyncOperation operation = SceneManager.LoadSceneAsync(1, LoadSceneMode.Additive);
            yield return operation;
            var gamePlayScene = SceneManager.GetSceneByBuildIndex(1);
            // If no root object is named GamePlay, the panel receives null.
            GameObject gamePlay = gamePlayScene.GetRootGameObjects().FirstOrDefault(x => x.name == "GamePlay");
            _mainPanel.gamePlay = gamePlay;
        }

        /// <summary>
        /// 广告sdk初始化
        /// </summary>
        private void AdInit()
        {
            if (_adSdk == null)
            {
                return;
            }

            _adSdk.InitBanner();
            _adSdk.InitInterstitial();
            _adSdk.InitRewardBasedVideo();

            // AppLovin is initialized after the three ad types are requested, and only when an ad
            // SDK component exists.
            AppLovin.Initialize();
        }

        private void purchaseServiceInitResult(string err)
        {
            // A purchase init error falls back to full ad setup, the same as for a player who owns
            // nothing.
            if (!string.IsNullOrEmpty(err))
            {
                Debug.LogFormat("------> Purchase init error: {0}", err);
                AdInit();
                // 发生错误
                return;
            }

            // The product id is the app identifier plus ".noad"; an app with identifier a.b checks
            // a.b.noad. Owners get only the rewarded video, and everyone else gets all three ad
            // types.
            string noAdProductId = Application.identifier + ".noad";
            bool boughtNoAdProduct = _unityPurchaseService.HaveProduct(noAdProductId);

            if (boughtNoAdProduct)
            {
                if (_adSdk != null)
                {
                    // 初始化奖励视频广告
                    _adSdk.InitRewardBasedVideo();
                }

            }
            else
            {
                AdInit();
            }
        }

        private void OnToggleValueChanged(bool arg0)
        {
            ServiceLocator.audioService.Play(_normalBtnSound);
        }

        private void OnPlayNormalBtnSoundEffect()
        {
            ServiceLocator.audioService.Play(_normalBtnSound);
        }

        void OnApplicationQuit()
        {
            PlayerModel.instance.Save();
        }
    }
}
