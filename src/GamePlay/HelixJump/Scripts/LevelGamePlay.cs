/*
 * Level mode whose floors come from the LevelDesign entry of the current level. The floor count is
 * that entry's total.
 */
using UnityEngine;
using GameFramework;

namespace GamePlay.HelixJump.Scripts
{
    public class LevelGamePlay : AbstractBaseLevelGamePlay
    {

        [Header("LevelGamePlay 引用：")]
        [SerializeField]
        private LevelDesign _levelDesign;



        public override int curLevelId
        {
            set
            {
                // Ids are 1-based, so LevelNum is the highest valid id; larger values are clamped
                // to it.
                if (value >= _levelDesign.LevelNum)
                {
                    value = _levelDesign.LevelNum;
                }
                base.curLevelId = value;
            }
        }

        public override int maxFloorNum { 
            get { 
                // Gives -1 when curLevelId is outside the design's levels.
                return _levelDesign.GetLevelFloorNum(curLevelId); 
            } 
        }

        protected override IFactory<Floor> CreateFactory()
        {
            return _levelDesign.CreateFactory(curLevelId);
        }
    }
}
