/*
 * Drives the in-game HUD and the result popups for whatever game play is assigned through
 * curGamePlay. It subscribes to that object's win, fail and score events and adds up the score in
 * a reactive property bound to the score text. It also moves the progress slider and shows the
 * level numbers. On a win or fail it shows the result layer, stores a higher best score for the
 * mode, and may show an interstitial ad, using a per-platform count of replays or a timer. Relive
 * goes through a rewarded video whose close callback resumes play. The restart, next-level and
 * home buttons reset the panel's state.
 */
using System;
using GameAnalyticsSDK;
using GameFramework;
using GamePlay.HelixJump.Scripts;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace HelixJump {
    public class GamePanelController : MonoBehaviour {
        private PlayerModel _playerModel;
        /// <summary>
        /// Seconds to wait after a fail, when a rewarded video is ready, before the restart button
        /// fades in; until then only the relive button is shown.
        /// </summary>
        [SerializeField] private float _showRestartBtnDelaySeconds;
        [SerializeField] private Image _curLevelBkgImg;
        [SerializeField] private Text _curLevelText;
        [SerializeField] private Image _nextLevelBkgImg;
        [SerializeField] private Text _nextLevelText;
        [SerializeField] private Slider _progressSlider;
        [SerializeField] private Text _scoreText;
        [SerializeField] private Text _resultScoreText;
        [SerializeField] private Text _bestScoreText;
        [SerializeField] private Button _reliveBtn;
        [SerializeField] private Button _restartBtn;
        [SerializeField] private Button _nextLevelBtn;
        [SerializeField] private Button _homeBtn;
        [SerializeField] private AbstractAdSdk _adSdk;
        /// <summary>
        /// Compared with curLevel after a level-mode win has incremented it; a match opens the rate
        /// panel and suppresses the interstitial for that result.
        /// </summary>
        [SerializeField] private int _ratePanelPopupLevel;
        [SerializeField] private RatePanelController _ratePanel;

        private AbstractBaseGamePlay _curGamePlay;
        public AbstractBaseGamePlay curGamePlay {
            get => _curGamePlay;
            // Null assignments are ignored and keep the old subscriptions. The old handlers are
            // removed first so events from a replaced game play no longer reach this panel;
            // assigning the same object again leaves exactly one subscription per event.
            set {
                if (value == null) return;

                if (_curGamePlay != null) {
                    _curGamePlay.winEv -= OnWin;
                    _curGamePlay.failEv -= OnFail;
                    _curGamePlay.scoreEv -= OnGamePlayScore;
                }

                value.winEv += OnWin;
                value.failEv += OnFail;
                value.scoreEv += OnGamePlayScore;

                _curGamePlay = value;

                // Picks the mode's stored best score; any type not matched here gets null, which
                // makes InitBestScore and UpdateBestScore return without doing anything.
                if (_curGamePlay is LevelGamePlay) {
                    _curBestScoreProperty = PlayerModel.instance.levelModeBestScore;
                }
                else if (_curGamePlay is EndlessGamePlay) {
                    _curBestScoreProperty = PlayerModel.instance.endlessModeBestScore;
                }
                else if (_curGamePlay is TurboEndlessGamePlay) {
                    _curBestScoreProperty = PlayerModel.instance.turboEndlessModeBestScore;
                }
                else {
                    _curBestScoreProperty = null;
                }

                UpdateLevelView();
            }
        }

        private ReactiveProperty<int> _curBestScoreProperty;
        /// <summary>
        /// Read from the best-score text in Awake and used as a string.Format pattern with the best
        /// score as its only argument.
        /// </summary>
        private string _bestScoreTextTmpl;

        private ReactiveProperty<int> _score;

        /// <summary>
        /// Captured in Start; UpdateLevelProgress swaps the next-level badge to the current-level
        /// sprite at full progress, and OnDisable and NextLevelCurGamePlay put this one back.
        /// </summary>
        private Sprite _nextLevelOriginBkg;

        private Image _background;
        
        [Header("广告策略")]
        [SerializeField] private PlatformStrategyConfig _androidStrategy;
        [SerializeField] private PlatformStrategyConfig _iosStrategy;

        [Serializable]
        public struct PlatformStrategyConfig {
            public int restartCnt;
            public int playDuration;
        }

        private PlatformStrategyConfig _curStrategyCfg;
        /// <summary>
        /// Replays since the last interstitial; reset by TryShowAd when an ad is shown.
        /// </summary>
        private int _curReplayCnt;
        /// <summary>
        /// Start of the current ad interval, measured in Time.time seconds.
        /// </summary>
        private float _curTime;
        /// <summary>
        /// Set when a replay reaches the replay threshold, so that OnInterstitialAdClose restarts
        /// play once the ad closes.
        /// </summary>
        private bool _isRePlayToShowAd;
        
        /// <summary>
        /// True only when an interstitial is loaded and either the replay count has reached
        /// restartCnt or more than playDuration seconds have passed. Example: restartCnt 3 and
        /// playDuration 120 trigger on the third replay, or on the first result after 121 seconds
        /// without an ad.
        /// </summary>
        public bool willShowPopupAd =>
            _adSdk.isInterstitialAdReady && (_curReplayCnt >= _curStrategyCfg.restartCnt ||
            Time.time - _curTime > _curStrategyCfg.playDuration);

        private void Awake() {
            _playerModel = PlayerModel.instance;

            _score = new ReactiveProperty<int>(0);

            _bestScoreTextTmpl = _bestScoreText.text;
        }

        /// <summary>
        /// OnEnable reads the current mode, so curGamePlay must be set before the panel is
        /// activated. Each activation also starts a new ad interval.
        /// </summary>
        private void OnEnable() {
            _curTime = Time.time;

            var isLevelGamePlay = _curGamePlay is AbstractBaseLevelGamePlay;
            _progressSlider.gameObject.SetActive(isLevelGamePlay);

            var isTurboGamePlay = _curGamePlay is TurboLevelGamePlay;
            _scoreText.gameObject.SetActive(!isTurboGamePlay);

            InitBestScore();
        }

        private void InitBestScore() {
            if (_curBestScoreProperty == null) return;

            _bestScoreText.text = string.Format(_bestScoreTextTmpl, _curBestScoreProperty.Value);
        }

        /// <summary>
        /// The panel's own Image is the popup backdrop that ShowBasePopups turns on and off.
        /// </summary>
        private void Start() {
            _background = GetComponent<Image>();

            _nextLevelOriginBkg = _nextLevelBkgImg.sprite;

            _score.SubscribeToText(_scoreText);

            UpdateLevelView();

            // The rewarded close callback is assigned, replacing any earlier one, while the
            // interstitial close handler is added with +=.
            _adSdk.OnRewardBasedVideoAdClose = OnRewardBasedVideoAdClose;
            _adSdk.OnInterstitialAdClose += OnInterstitialAdClose;
            
            // Only the iPhone player uses the iOS strategy; every other platform, including the
            // editor, uses the Android one.
            _curStrategyCfg = Application.platform == RuntimePlatform.IPhonePlayer ? _iosStrategy : _androidStrategy;
        }

        /// <summary>
        /// Level modes show the saved level id and the id plus one; endless modes fall through and
        /// show 0 and 1.
        /// </summary>
        private void UpdateLevelView() {
            int id = 0;
            if (_curGamePlay is LevelGamePlay) {
                id = PlayerModel.instance.curLevel.Value;
            }
            else if (_curGamePlay is TurboLevelGamePlay) {
                id = PlayerModel.instance.curTurboLevel.Value;
            }

            _curLevelText.text = id.ToString();
            _nextLevelText.text = (id + 1).ToString();
        }

        /// <summary>
        /// Runs when the rewarded video closes. It clears the fail layer and cancels a pending
        /// restart fade-in before resuming through Relive.
        /// </summary>
        private void OnRewardBasedVideoAdClose() {
            HideRestartBtn();

            ShowBasePopups(false);

            _reliveBtn.gameObject.SetActive(false);

            _curGamePlay.Relive();
        }

        private void HideRestartBtn() {
            // Cancelling the pending invoke stops a delayed RestartBtnFadeIn from showing the
            // button again after it has been hidden.
            if (IsInvoking(nameof(RestartBtnFadeIn))) {
                CancelInvoke(nameof(RestartBtnFadeIn));
            }

            _restartBtn.gameObject.SetActive(false);
        }

        /// <summary>
        /// Clears the score, progress, badge sprite and result buttons so the next activation
        /// starts clean.
        /// </summary>
        private void OnDisable() {
            _score.Value = 0;

            _progressSlider.value = 0;

            _nextLevelBkgImg.sprite = _nextLevelOriginBkg;

            _reliveBtn.gameObject.SetActive(false);

            _nextLevelBtn.gameObject.SetActive(false);

            HideRestartBtn();
        }

        private void OnGamePlayResult(bool isWin) {
            
            // A level-mode win that lands exactly on the rate-popup level skips the interstitial, so
            // it does not stack on the rate panel opened in OnWin.
            if (!isWin || !(_curGamePlay is LevelGamePlay) || _playerModel.curLevel.Value != _ratePanelPopupLevel) {
                TryShowAd();
            }

            // Turbo level mode has no best-score view, so its result shows only the score.
            if (!(_curGamePlay is TurboLevelGamePlay)) {
                _bestScoreText.gameObject.SetActive(true);

                UpdateBestScore(_score.Value);
            }

            _resultScoreText.text = _score.Value.ToString();

            ShowBasePopups(true);

            UpdateLevelProgress();
        }

        /// <summary>
        /// Only a strictly higher score replaces the best. For example, with a best of 40 a score
        /// of 40 changes nothing, while 41 updates both the property and the text.
        /// </summary>
        private void UpdateBestScore(int score) {
            if (_curBestScoreProperty == null) return;

            if (score <= _curBestScoreProperty.Value) return;

            _curBestScoreProperty.Value = score;

            _bestScoreText.text = string.Format(_bestScoreTextTmpl, _curBestScoreProperty.Value);
        }

        private void OnGamePlayScore(int score, int comboCnt) {
            // Each scoring event adds its points to the running total, which the bound score text
            // mirrors.
            _score.Value += score;

            UpdateLevelProgress();
        }

        private void UpdateLevelProgress() {
            // Non-level modes have no progress bar. The percent is clamped to 0..1, so any value
            // at or past 1 fills the slider and switches the next-level badge sprite.
            if (!(_curGamePlay is AbstractBaseLevelGamePlay gamePlay)) return;
            var percent = Mathf.Clamp(gamePlay.percent, 0, 1);
            _progressSlider.value = percent;

            if (percent >= 1) {
                _nextLevelBkgImg.sprite = _curLevelBkgImg.sprite;
            }
        }

        /// <summary>
        /// True shows the result layer (backdrop, home button, result score in place of the live
        /// score); false hides it. The best-score text is only hidden here and is shown by
        /// OnGamePlayResult.
        /// </summary>
        private void ShowBasePopups(bool flag) {
            _background.enabled = flag;

            _homeBtn.gameObject.SetActive(flag);

            if (!(_curGamePlay is TurboLevelGamePlay)) {
                _scoreText.gameObject.SetActive(!flag);

                _resultScoreText.gameObject.SetActive(flag);
            }

            if (!flag) {
                _bestScoreText.gameObject.SetActive(flag);
            }
        }

        /// <summary>
        /// The level counter is incremented before the rate check and OnGamePlayResult, so both see
        /// the new level. With a popup level of 5, winning level 4 makes curLevel 5, opens the rate
        /// panel and skips the ad.
        /// </summary>
        public void OnWin() {
            if (_curGamePlay is LevelGamePlay) {
                _playerModel.curLevel.Value++;
            }
            else if (_curGamePlay is TurboLevelGamePlay) {
                _playerModel.curTurboLevel.Value++;
            }
            
            if (_curGamePlay is LevelGamePlay && _playerModel.curLevel.Value == _ratePanelPopupLevel) {
                _ratePanel.gameObject.SetActive(true);
            }

            _nextLevelBtn.gameObject.SetActive(true);

            OnGamePlayResult(true);
        }

        public void OnFail() {
            // The relive button appears only with a rewarded video ready; in that case the restart
            // button fades in after the delay, and otherwise it shows at once.
            _reliveBtn.gameObject.SetActive(_adSdk.isRewardBasedVideoAdReady);

            if (_adSdk.isRewardBasedVideoAdReady) {
                Invoke(nameof(RestartBtnFadeIn), _showRestartBtnDelaySeconds);
            }
            else {
                ImmediateShowRestartBtn();
            }

            OnGamePlayResult(false);
        }

        /// <summary>
        /// Counts the replay and flags whether it reached the threshold. If TryShowAd then shows an
        /// interstitial, OnInterstitialAdClose calls Play when the ad closes.
        /// </summary>
        public void RestartCurGamePlay() {
            ShowBasePopups(false);

            HideRestartBtn();

            _score.Value = 0;

            _curGamePlay.Replay();

            _curReplayCnt++;
            _isRePlayToShowAd = _curReplayCnt >= _curStrategyCfg.restartCnt;

            TryShowAd();
        }

        /// <summary>
        /// Play resumes only in OnRewardBasedVideoAdClose; the design event id names the current
        /// mode.
        /// </summary>
        public void ReliveCurGamePlay() {
            _adSdk.ShowRewardBasedVideo();
            string evId = null;

            if (_curGamePlay is LevelGamePlay) {
                evId = "normal_rv";
            }
            else if (_curGamePlay is EndlessGamePlay) {
                evId = "normal_endless_rv";
            }
            else if (_curGamePlay is TurboLevelGamePlay) {
                evId = "turbo_rv";
            }
            else if (_curGamePlay is TurboEndlessGamePlay) {
                evId = "turbo_endless_rv";
            }

            GameAnalytics.NewDesignEvent(evId);
        }

        public void NextLevelCurGamePlay() {
            ShowBasePopups(false);

            // Outside level modes only the popups are hidden.
            var levelGamePlay = _curGamePlay as AbstractBaseLevelGamePlay;
            if (levelGamePlay == null) return;

            _score.Value = 0;

            levelGamePlay.NextLevel();

            UpdateLevelView();

            _nextLevelBkgImg.sprite = _nextLevelOriginBkg;
        }

        private void TryShowAd() {
            if (!willShowPopupAd) return;

            // Showing an ad resets both the replay count and the timer, so the next ad needs a
            // fresh count or a full interval.
            _curReplayCnt = 0;
            _curTime = Time.time;
            _adSdk.ShowInterstitial();
        }

        /// <summary>
        /// Stops and hides the game play; this panel is not deactivated here.
        /// </summary>
        public void OnHomeBtnClick() {
            ShowBasePopups(false);

            _curGamePlay.enabled = false;
            _curGamePlay.gameObject.SetActive(false);
        }

        private void RestartBtnFadeIn() {
            var animator = _restartBtn.GetComponent<Animator>();
            // The first show enables the animator, and later shows use Rebind to replay the fade
            // from its start.
            if (!animator.enabled) {
                animator.enabled = true;
            }
            else {
                animator.Rebind();
            }

            _restartBtn.gameObject.SetActive(true);
        }

        private void ImmediateShowRestartBtn() {
            // No fade runs on this path, so the alpha is set to full directly.
            _restartBtn.GetComponent<CanvasGroup>().alpha = 1;
            _restartBtn.gameObject.SetActive(true);
        }

        private void OnInterstitialAdClose() {
            // Play is restarted only for an interstitial that followed a replay reaching the
            // threshold; other ad closes leave play as it is.
            if (_isRePlayToShowAd) {
                _isRePlayToShowAd = false;

                _curGamePlay.Play();
            }
        }

        private void OnApplicationPause(bool pauseStatus) {
            if (!pauseStatus) {
                // When the app resumes, the ad interval starts again from the current time.
                _curTime = Time.time;
            }
        }
    }
}
