/*
 * Swings its object about local Y by _toAngle degrees and back, looping without end. _angleSpeed
 * is in degrees per second. The tween pauses and resumes with the component's enable state.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace GamePlay.HelixJump.Scripts
{
    public class Rotator : MonoBehaviour
    {

        [SerializeField, Tooltip("角速度")] private float _angleSpeed;
        [SerializeField, Tooltip("曲线")] private Ease _easeType;

        [SerializeField, Tooltip("相对转角"), Range(-180, 180)] private float _toAngle = 15;

        private void OnEnable()
        {
            transform.DOPlay();

        }
        void Start()
        {
            // Additive local rotation, relative and speed-based, so the swing is centred on the
            // pose it has at Start.
            transform.DOLocalRotate(new Vector3(0, _toAngle, 0), _angleSpeed, RotateMode.LocalAxisAdd).SetSpeedBased().SetRelative().SetEase(_easeType).SetLoops(-1, LoopType.Yoyo);
        }

        private void OnDisable()
        {
            transform.DOPause();
        }

    }
}
