/*
 * Shows a pooled bonus text at the ball's screen position each time the gameplay raises its score
 * event.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace GamePlay.HelixJump.Scripts
{
    public class GamePlayScoreUIControler : MonoBehaviour
    {
        [SerializeField] private Camera _camera;
        [SerializeField] private Text _bonusTextOrigin;
        [SerializeField] private AbstractBaseGamePlay _gamePlay;
        [SerializeField] private Ball _ball;
        private BonusTextPool _bonusTextPool;

        void Start()
        {
            _gamePlay.scoreEv += OnGamePlayScore;
            _bonusTextPool = new BonusTextPool(_bonusTextOrigin, transform);
            // Preloads 4 texts, 1 per frame; Subscribe is needed to start the preload.
            _bonusTextPool.PreloadAsync(4, 1).Subscribe();
        }

        private void OnGamePlayScore(int score, int comboCnt)
        {
            var pos = _camera.WorldToScreenPoint(_ball.transform.position);
            // A flat z keeps the text on the overlay plane.
            pos.z = 0;
            var inst = _bonusTextPool.Rent();
            inst.transform.position = pos;
            inst.transform.rotation = Quaternion.identity;
            // The prefab's text is the format string, so "+{0}" with a score of 5 gives "+5".
            inst.text = string.Format(_bonusTextOrigin.text, score);
            // Replays the transform's tweens from the start for this reused instance.
            inst.transform.DORestart(true);
        }

    }

}
