/*
 * Shows one of two GameObjects to match the Toggle's state. Start subscribes to changes and also
 * applies the current isOn value, because the listener fires only when the value changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameFoundation.Components.UI
{
    [RequireComponent(typeof(Toggle))]
    public class SwitcherToggle : MonoBehaviour
    {
        [SerializeField] private GameObject _unCheckedImg;
        [SerializeField] private GameObject _checkedImg;

        private void Start()
        {
            var toggle = GetComponent<Toggle>();
            toggle.onValueChanged.AddListener(OnToggleValueChanged);
            OnToggleValueChanged(toggle.isOn);
        }

        private void OnToggleValueChanged(bool isChecked)
        {
            _unCheckedImg.SetActive(!isChecked);
            _checkedImg.SetActive(isChecked);
        }
    }
}
