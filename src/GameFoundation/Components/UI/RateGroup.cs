/*
 * Turns a row of child Images into a rating control. Start caches the child Images in hierarchy
 * order and takes the first one's sprite as the unchecked look. A click makes the clicked Image's
 * position plus one the Rate. It gives every image up to that position the check sprite and
 * reports the Rate through _onRate. Reset returns to zero with every image unchecked.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameFoundation.Components.UI
{
    public class RateGroup : MonoBehaviour, IPointerClickHandler
    {
        [Serializable]
        public class OnRate : UnityEvent<int>
        {
        }

        [SerializeField] private Sprite _checkStateSprite;

        [SerializeField] private OnRate _onRate;

        public int Rate { get; private set; }

        private Image[] _images;
        private Sprite _originSprite;

        private void Start()
        {
            _images = GetComponentsInChildren<Image>();
            if (_images.Length == 0)
            {
                Debug.LogError("No image type child!!");
                return;
            }

            _originSprite = _images[0].sprite;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            var pressedImage = eventData.pointerEnter.GetComponent<Image>();
            if (pressedImage == null)
            {
                return;
            }

            // Clicking the third image gives index 2, so Rate is 3. An Image outside the cached
            // array gives -1 + 1 = 0.
            Rate = Array.IndexOf(_images, pressedImage) + 1;
            UpdateCheckState(pressedImage);

            _onRate.Invoke(Rate);
        }

        private void UpdateCheckState(Image pressedImg)
        {
            for (int i = 0; i < _images.Length; ++i)
            {
                // With Rate 3, images 0 to 2 get the check sprite and the rest go back to the
                // original.
                _images[i].sprite = i < Rate ? _checkStateSprite : _originSprite;
            }
        }

        public void Reset()
        {
            Rate = 0;
            // Before Start has run there are no images to restore, so only Rate is cleared.
            if (_images == null)
            {
                return;
            }
            Array.ForEach(_images, img => { img.sprite = _originSprite; });
        }
    }
}
