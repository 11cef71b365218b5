using GameFramework;
using GameFoundation.Components.UI;
using UnityEngine;
using UnityEngine.UI;

namespace HelixJump {
    public class RatePanelController : MonoBehaviour {
        [SerializeField] private string _rateAndroidUrl;
        [SerializeField] private string _rateIosUrl;
        
        [SerializeField] private RateGroup _rateGroup;
        
        [SerializeField] private Button _submitBtn;

        [SerializeField] private int _rateLimit = 4;

        private void Start() {
            _submitBtn.onClick.AddListener(OnSubmitBtnClick);
        }

        private void OnDisable() {
            _rateGroup.Reset();
        }

        private void OnSubmitBtnClick() {
            if (_rateGroup.Rate > _rateLimit) {
#if UNITY_ANDROID
                Application.OpenURL(_rateAndroidUrl);
#elif UNITY_IOS
                Application.OpenURL(_rateIosUrl);
#endif
            }

            gameObject.SetActive(false);
        }
    }
}
