/*
 * Main menu that unlocks and launches four game modes, saves a sound setting, and handles a no-ads
 * purchase and restore. The gamePlay setter receives the object that holds all four mode
 * components. A mode button clicked before that object arrives shows the loading panel and stores
 * itself as a callback, which the setter runs again once the object is set. Launching a mode
 * activates that object, hands the mode to the game panel through curGamePlay, enables the panel
 * and the mode, and deactivates this menu. Locked modes show a notice with the unlock level
 * instead.
 */
using System;
using GameAnalyticsSDK;
using GameFramework;
using GamePlay.HelixJump.Scripts;
using UnityEngine;
using UnityEngine.UI;

namespace HelixJump {
    public class MainPanelController : MonoBehaviour {
        private const string SOUND_STATE_KEY = "sound_state";
        
        /// <summary>
        /// Minimum value of curLevel that unlocks each mode, compared with &gt;=.
        /// </summary>
        [SerializeField] private int _endlessUnlockLevel;
        [SerializeField] private int _turboUnlockLevel;
        [SerializeField] private int _turboEndlessUnlockLevel;
        [SerializeField] private string _iapErrMsg;
        [SerializeField] private Toggle _soundToggle;

        [SerializeField] private Toggle _settingToggle;

        /// <summary>
        /// The mode button handler waiting for the gamePlay object to arrive.
        /// </summary>
        private Action _fromBtnCb;

        private GameObject _gamePlay;

        /// <summary>
        /// Each GetComponent lookup yields null for a mode component the object lacks. The stored
        /// callback runs only while the loading panel is still showing.
        /// </summary>
        public GameObject gamePlay {
            set {
                _gamePlay = value;

                _levelGamePlay = _gamePlay.GetComponent<LevelGamePlay>();
                _turboLevelGamePlay = _gamePlay.GetComponent<TurboLevelGamePlay>();
                _endlessGamePlay = _gamePlay.GetComponent<EndlessGamePlay>();
                _turboEndlessGamePlay = _gamePlay.GetComponent<TurboEndlessGamePlay>();

                if (_loadingPanel.activeSelf) {
                    _loadingPanel.SetActive(false);

                    _fromBtnCb?.Invoke();
                }
            }
        }

        [SerializeField] GamePanelController _gamePanel;

        [SerializeField] private Animator _noticeBarAnimator;
        [SerializeField] private Button _endlessBtn;
        [SerializeField] private Button _turboBtn;
        [SerializeField] private Button _turboEndlessBtn;

        /// <summary>
        /// At or above the limit the "lock" child is hidden and the label's offsets are zeroed so
        /// it fills the button. For example, a limit of 10 unlocks at level 10. A button that is
        /// already unlocked is never locked again.
        /// </summary>
        private void UpdateModeBtnLockState(Button btn, int limitLevel) {
            var curLevel = PlayerModel.instance.curLevel.Value;
            if (curLevel < limitLevel) return;
            
            btn.transform.Find("lock").gameObject.SetActive(false);
            
            var rectTransform = btn.transform.Find("Text").GetComponent<RectTransform>();
            rectTransform.offsetMax = Vector2.zero;
            rectTransform.offsetMin = Vector2.zero;
        }

        /// <summary>
        /// Checked on every enable, so returning from a game after levelling up unlocks new modes.
        /// </summary>
        private void OnEnable() {
            UpdateModeBtnLockState(_endlessBtn, _endlessUnlockLevel);
            UpdateModeBtnLockState(_turboBtn, _turboUnlockLevel);
            UpdateModeBtnLockState(_turboEndlessBtn, _turboEndlessUnlockLevel);
        }

        private void OnDisable() {
            ResetNoticeBarState();

            _settingToggle.isOn = false;
        }

        private void Start() {
            _playerModel = PlayerModel.instance;

            _noticeText = _noticeBarAnimator.transform.Find("Text").GetComponent<Text>();
            _noticeTextTmpl = _noticeText.text;

            _noticeBarOriginPos = _noticeBarAnimator.transform.position;

            // A stored 1, the default, means sound on. The toggle is on when muted, so isOn is the
            // inverse of the stored state, and the volume is set to 0 or 1 directly.
            var soundState = PlayerPrefs.GetInt(SOUND_STATE_KEY, 1);
            _soundToggle.isOn = soundState != 1;
            AudioListener.volume = soundState;
            _soundToggle.onValueChanged.AddListener(OnSoundToggleValueChanged);
        }

        private void OnSoundToggleValueChanged(bool value) {
            // The toggle value is inverted back into a sound state: toggled on (muted) stores 0.
            value = !value;
            var soundState = value ? 1 : 0;
            AudioListener.volume = soundState;
            PlayerPrefs.SetInt(SOUND_STATE_KEY, soundState);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// The mode object must be active and curGamePlay assigned before the game panel is
        /// activated, because the panel's OnEnable reads the current mode.
        /// </summary>
        private void EnterGamePlay(AbstractBaseGamePlay gamePlay) {
            _gamePlay.SetActive(true);

            _gamePanel.curGamePlay = gamePlay;
            _gamePanel.gameObject.SetActive(true);

            gamePlay.enabled = true;

            gameObject.SetActive(false);
        }

        private string _noticeTextTmpl;

        private Text _noticeText;

        private void ShowNotice(string msg) {
            // Same replay pattern as the restart button: enable the animator the first time, and
            // Rebind it afterwards.
            if (!_noticeBarAnimator.enabled) {
                _noticeBarAnimator.enabled = true;
            }
            else {
                _noticeBarAnimator.Rebind();
            }

            _noticeText.text = msg;
        }

        private Vector3 _noticeBarOriginPos;

        /// <summary>
        /// Puts the notice bar back in its hidden, original-position state for the next ShowNotice.
        /// </summary>
        private void ResetNoticeBarState() {
            _noticeBarAnimator.enabled = false;
            _noticeBarAnimator.GetComponent<CanvasGroup>().alpha = 0;
            _noticeBarAnimator.transform.position = _noticeBarOriginPos;
        }
        
        private PlayerModel _playerModel;

        private LevelGamePlay _levelGamePlay;
        private TurboLevelGamePlay _turboLevelGamePlay;
        private EndlessGamePlay _endlessGamePlay;
        private TurboEndlessGamePlay _turboEndlessGamePlay;
        
        /// <summary>
        /// Returns true and shows the notice when the mode is locked; the template gets the unlock
        /// level as its format argument.
        /// </summary>
        private bool ShowLevelLimitMsg(int limitLevel) {
            var curLevel = _playerModel.curLevel.Value;
            if (curLevel >= limitLevel) return false;

            ShowNotice(string.Format(_noticeTextTmpl, limitLevel));

            return true;
        }

        [SerializeField] private GameObject _loadingPanel;

        /// <summary>
        /// Only the latest click's handler is kept; the gamePlay setter runs it once the object is
        /// set.
        /// </summary>
        private bool IsGamePlayReady(Action fromBtnCb) {
            if (_gamePlay != null) return true;

            _fromBtnCb = fromBtnCb;

            _loadingPanel.SetActive(true);

            return false;
        }

        public void OnLevelBtnClick() {
            if (!IsGamePlayReady(OnLevelBtnClick)) return;

            // Level mode starts at the saved level.
            _levelGamePlay.curLevelId = _playerModel.curLevel.Value;

            EnterGamePlay(_levelGamePlay);

            GameAnalytics.NewDesignEvent("normal_played");
        }

        public void OnEndlessBtnClick() {
            if (ShowLevelLimitMsg(_endlessUnlockLevel)) return;

            if (!IsGamePlayReady(OnEndlessBtnClick)) return;

            EnterGamePlay(_endlessGamePlay);

            GameAnalytics.NewDesignEvent("normal_endless_played");
        }

        public void OnTurboBtnClick() {
            if (ShowLevelLimitMsg(_turboUnlockLevel)) return;

            if (!IsGamePlayReady(OnTurboBtnClick)) return;

            _turboLevelGamePlay.curLevelId = _playerModel.curTurboLevel.Value;

            EnterGamePlay(_turboLevelGamePlay);

            GameAnalytics.NewDesignEvent("turbo_played");
        }

        public void OnTurboEndlessBtnClick() {
            if (ShowLevelLimitMsg(_turboEndlessUnlockLevel)) return;

            if (!IsGamePlayReady(OnTurboEndlessBtnClick)) return;

            EnterGamePlay(_turboEndlessGamePlay);

            GameAnalytics.NewDesignEvent("turbo_endless_played");
        }

        public void OnNoAdBtnClick(AbstractAdSdk _adSdk) {
            _loadingPanel.SetActive(true);
            _settingToggle.isOn = false;
            // The product id is the app identifier followed by ".noad". A "UserCancelled" error is
            // ignored, other errors are logged and shown as a notice, and on success the banner
            // and interstitial are destroyed.
            var productId = Application.identifier + ".noad";
            ServiceLocator.purchaseService.Buy(productId, err => {
                _loadingPanel.SetActive(false);
                if (!string.IsNullOrEmpty(err)) {
                    if (err == "UserCancelled") return;

                    Debug.LogFormat("-----> purchase error: {0}", err);

                    ShowNotice(_iapErrMsg);
                }
                else {
                    _adSdk.DestroyBanner();
                    _adSdk.DestroyInterstitial();
                }
            });
        }

        public void OnRestoreBtnClick(AbstractAdSdk _adSdk) {
            _loadingPanel.SetActive(true);
            _settingToggle.isOn = false;
            // A failed restore stops here; on success the ads are removed only if the no-ads
            // product is owned.
            ServiceLocator.purchaseService.Restore(ret => {
                _loadingPanel.SetActive(false);
                if (!ret) return;

                var productId = Application.identifier + ".noad";
                var isBuyProduct = ServiceLocator.purchaseService.HaveProduct(productId);
                if (!isBuyProduct) return;

                _adSdk.DestroyBanner();
                _adSdk.DestroyInterstitial();
            });
        }
    }
}
