/*
 * Pools floating bonus texts made from a template under a given parent, each with its own reusable
 * rise tween.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UniRx.Toolkit;

namespace GamePlay.HelixJump.Scripts
{
    public class BonusTextPool : ObjectPool<Text>
    {
        private readonly Text _textOrigin;
        private readonly Transform _parentTrans;

        public BonusTextPool(Text textOrigin, Transform parentTrans)
        {
            _textOrigin = textOrigin;
            _parentTrans = parentTrans;
        }

        protected override Text CreateInstance()
        {
            var bonusText = Object.Instantiate(_textOrigin);
            bonusText.gameObject.SetActive(true);
            bonusText.transform.SetParent(_parentTrans, false);
            // Rises 200 units from its current spot over one second; SetAutoKill(false) keeps the
            // tween for reuse, and finishing hands the text back to the pool. It starts paused and
            // runs only when played.
            var tweener = bonusText.GetComponent<RectTransform>()
                                   .DOLocalMoveY(200, 1).SetRelative().SetAutoKill(false)
                                   .OnComplete(() => Return(bonusText));
            tweener.Pause();
            return bonusText;
        }
    }
}
