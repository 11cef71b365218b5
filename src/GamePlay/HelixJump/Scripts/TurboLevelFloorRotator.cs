/*
 * Makes the turbo rotation range grow with the current level id. It works only with level-based
 * gameplay.
 */
using System;
using UnityEngine;
using GameFramework;
namespace GamePlay.HelixJump.Scripts
{
    [CreateAssetMenu(fileName = "TurboLevelFloorRotator", menuName = "HelixJump/TurboLevelFloorRotator")]
    public class TurboLevelFloorRotator : AbstractTurboFloorRotator
    {

        protected override int GenerateRange(AbstractBaseGamePlay gamePlay, int serialNum)
        {
            // Any other gameplay type is rejected, since it has no level id.
            var levelGamePlay = gamePlay as AbstractBaseLevelGamePlay;
            if (levelGamePlay == null)
            {
                throw new Exception("TurboLevelFloorRotator is for AbstractBaseLevelGamePlay");
            }
            // Half the level id, with halves rounded to even: level 5 gives 2 and level 7 gives 4.
            return Mathf.RoundToInt((float)levelGamePlay.curLevelId / 2);
        }
    }

}
