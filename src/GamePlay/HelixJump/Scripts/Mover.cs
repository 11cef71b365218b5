/*
 * Moves its object back and forth along a local offset at a constant speed, looping without end.
 * The tween pauses and resumes with the component's enable state.
 */
using System;
using UnityEngine;
using DG.Tweening;
namespace GamePlay.HelixJump.Scripts
{
    public class Mover : MonoBehaviour
    {
        [SerializeField]
        private Vector3 _offset;

        [SerializeField]
        private float _speed;


        [SerializeField]
        private Ease _easeType = Ease.Linear;

        private void OnEnable()
        {
            // A zero speed or offset would give a tween that cannot move, so this is rejected
            // outright.
            if (_speed == 0 || _offset == Vector3.zero)
            {
                throw new Exception("Speed or offset invalid");
            }
            transform.DOPlay();
        }

        private void OnDisable()
        {
            transform.DOPause();
        }

        void Start()
        {
            // Speed-based, so _speed is in units per second; the yoyo loop moves out by _offset
            // and back.
            transform.DOLocalMove(_offset, _speed).SetSpeedBased().SetRelative().SetEase(_easeType).SetLoops(-1, LoopType.Yoyo);
        }

    }

}
