/*
 * Turns each new floor by a random step from the previous floor's angle. A running direction flips
 * at random and is reversed when the total drifts past _threshold from the starting angle.
 * Subclasses widen the step through GenerateRange.
 */
using System;
using UnityEngine;

namespace GamePlay.HelixJump.Scripts
{
    public abstract class AbstractTurboFloorRotator : AbstractFloorRotator
    {
        [SerializeField] protected int _rotationMinFactor = 20;
        [SerializeField] protected int _rotationMiddleFactor = 40;
        [SerializeField] protected int _rotationMaxFactor = 60;
        [SerializeField] protected float _directionPercent = 0.35f;
        [SerializeField] protected int _threshold = 150;

        /// <summary>
        /// Runtime state is not serialized into the asset; Init and Reset set it.
        /// </summary>
        [NonSerialized] private int _lastDirection = 1;
        [NonSerialized] private int _lastRotationAngle;
        [NonSerialized] private int _originRotationAngle;

        public override void Init(AbstractBaseGamePlay gamePlay)
        {
            // eulerAngles.y lies between 0 and 360 and is truncated here to whole degrees.
            _originRotationAngle = (int) gamePlay.topFloorOrigin.transform.rotation.eulerAngles.y;
            _lastRotationAngle = _originRotationAngle;
        }

        public override Quaternion GetRotation(AbstractBaseGamePlay gamePlay, int serialNum)
        {
            var rotationRange = GenerateRange(gamePlay, serialNum);

            // 旋转量
            var minAngle = Mathf.Min(_rotationMiddleFactor,
                _rotationMinFactor + rotationRange);
            var maxAngle = Mathf.Min(_rotationMaxFactor,
                _rotationMiddleFactor + rotationRange);
            var angle = UnityEngine.Random.Range(minAngle, maxAngle);

            // 旋转方向
            var rand = UnityEngine.Random.value;
            // Each call flips the running direction with probability _directionPercent and
            // otherwise keeps it.
            var direction = rand <= _directionPercent ? -1 : 1;
            _lastDirection *= direction;

            // 当前angle
            var curRotationAngle = _lastRotationAngle + angle * _lastDirection;

            // 旋转角大于阈值后需要重新随机一个旋转方向
            if (Mathf.Abs(curRotationAngle - _originRotationAngle) > _threshold)
            {
                _lastDirection = -_lastDirection;
                curRotationAngle = _lastRotationAngle + angle * _lastDirection;
            }

            _lastRotationAngle = curRotationAngle;

            return Quaternion.Euler(0, _lastRotationAngle, 0);
        }

        public override void Reset()
        {
            _lastDirection = 1;
            _lastRotationAngle = _originRotationAngle;
        }

        protected abstract int GenerateRange(AbstractBaseGamePlay gamePlay, int serialNum);
    }
}
