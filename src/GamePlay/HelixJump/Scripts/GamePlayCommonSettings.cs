/*
 * Inspector-set tuning for floor explosions: the horizontal impulse, the angular velocity scale,
 * and how long a breakup lasts before recycling, matching the three parameters of Floor.Breakup.
 */
using UnityEngine;

namespace GamePlay.HelixJump.Scripts
{
    public class GamePlayCommonSettings : MonoBehaviour
    {
        [SerializeField, Tooltip("平台爆炸后水平方向力的大小")] private float _floorExplodeHorizonalForce;
        public float floorExplodeHorizonalForce => _floorExplodeHorizonalForce;
        [SerializeField, Tooltip("平台爆炸后角速度大小")] private float _floorExplodeAngle;
        public float floorExplodeAngle => _floorExplodeAngle;
        [SerializeField, Tooltip("平台爆炸动画持续时长")] private float _floorExplodeDuration;
        public float floorExplodeDuration => _floorExplodeDuration;
    }

}
