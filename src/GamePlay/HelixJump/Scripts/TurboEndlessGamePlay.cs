/*
 * Endless mode that draws random floors from a turbo factory. Combos do not change the score.
 */
using UnityEngine;
using GameFramework;
namespace GamePlay.HelixJump.Scripts
{
    public class TurboEndlessGamePlay : AbstractBaseGamePlay
    {
        [Header("TurboEndlessGamePlay 引用：")]
        [SerializeField]
        private TurboFloorFactory _factory;


        protected override int CalculateScore(int score, int comboCnt)
        {
            return score;
        }

        protected override Floor CreateFloor()
        {
            return _factory.Create();
        }

        protected override void InitFloors()
        {
            // Danger sectors are set to red before the initial floors are built and coloured.
            _curColorGroup.dangerSector = Color.red;
            base.InitFloors();
        }

    }

}
