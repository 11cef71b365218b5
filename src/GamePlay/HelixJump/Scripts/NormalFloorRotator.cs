/*
 * Picks a floor's Y rotation as the sum of one random entry from each angle array, for example 90
 * and 15 give 105 degrees.
 */
using GameFramework;

using UnityEngine;

namespace GamePlay.HelixJump.Scripts
{
    [CreateAssetMenu(fileName = "NormalFloorRotator", menuName = "HelixJump/NormalFloorRotator")]
    public class NormalFloorRotator : AbstractFloorRotator
    {
        [SerializeField] private float[] _floorRandomAngles;
        [SerializeField] private float[] _floorAdditionalRandomAngles;


        /// <summary>
        /// The gameplay and serial number are not used; an empty array would throw on indexing.
        /// </summary>
        public override Quaternion GetRotation(AbstractBaseGamePlay gamePlay, int serialNum)
        {
            var baseAngle = _floorRandomAngles[UnityEngine.Random.Range(0, _floorRandomAngles.Length)];
            var additionalAngle = _floorAdditionalRandomAngles[UnityEngine.Random.Range(0, _floorAdditionalRandomAngles.Length)];
            return Quaternion.Euler(0, baseAngle + additionalAngle, 0);
        }
    }
}
