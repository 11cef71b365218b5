/*
 * Makes the turbo rotation range grow with the floor's serial number.
 */
using UnityEngine;
using GameFramework;
namespace GamePlay.HelixJump.Scripts
{
    [CreateAssetMenu(fileName = "TurboEndlessFloorRotator", menuName = "HelixJump/TurboEndlessFloorRotator")]
    public class TurboEndlessFloorRotator : AbstractTurboFloorRotator
    {
        protected override int GenerateRange(AbstractBaseGamePlay gamePlay, int serialNum)
        {
            // Mathf.RoundToInt rounds halves to even; 27 floors with a factor of 10 give 3.
            return Mathf.RoundToInt((float)serialNum / _rotationMiddleFactor);
        }
    }

}
