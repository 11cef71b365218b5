/*
 * Level mode that uses random turbo floors and a floor count that grows with the level. Combos do
 * not change the score, and danger sectors are red.
 */
using UnityEngine;
using GameFramework;
namespace GamePlay.HelixJump.Scripts
{
    public class TurboLevelGamePlay : AbstractBaseLevelGamePlay
    {
        [Header("TurboLevelGamePlay 引用：")]
        [SerializeField]
        private TurboFloorFactory _factory;

        private int _maxFloorNum;

        public override int curLevelId { 
            set { 
                base.curLevelId = value; 
                // Floors equal 20 plus half the level, capped at 40: level 9 gives 20 + 4 = 24,
                // and level 40 or above gives 40.
                _maxFloorNum = Mathf.Min(40, 20 + Mathf.RoundToInt((float)value / 2)); 
            } }

        public override int maxFloorNum
        {
            get { return _maxFloorNum; }
        }

        protected override int CalculateScore(int score, int comboCnt)
        {
            return score;
        }

        protected override IFactory<Floor> CreateFactory()
        {
            return _factory;
        }

        protected override Floor CreateFloor()
        {
            // Once the serial number reaches the cap, the end floor is loaded and null stops
            // further floors.
            if (_floorSerialNum >= _maxFloorNum)
            {
                LoadEndFloor();
                return null;
            }
            return base.CreateFloor();
        }

        protected override void InitFloors()
        {
            _curColorGroup.dangerSector = Color.red;
            base.InitFloors();
        }

    }
}
