/*
 * Runs level-based rounds: a factory built for each round supplies floors until it returns null,
 * and then a single end floor is placed below the last one. The level id doubles as the base
 * score, and each crossing scores the triangular number of the combo.
 */
using GameFoundation.Extension;
using GameFramework;
using UnityEngine;

namespace GamePlay.HelixJump.Scripts
{
    public abstract class AbstractBaseLevelGamePlay : AbstractBaseGamePlay
    {
        [Header("AbstractBaseLevelGamePlay  引用：")] [SerializeField]
        private GameFoundation.Components.MaterialPropertyBlockModifier _endFloorOrigin;

        public abstract int maxFloorNum { get; }

        private int _curLevelId = 1;
        private IFactory<Floor> _floorFactory;

        public virtual int curLevelId
        {
            get => _curLevelId;
            set
            {
                // Setting the level also sets the base score, so on level 3 each crossing scores
                // three times the combo's triangular number.
                baseScore = value;
                _curLevelId = value;
            }
        }

        /// <summary>
        /// Crossed floors over maxFloorNum + 1: 5 crossed with maxFloorNum 9 gives 0.5.
        /// </summary>
        public float percent => (float)_crossFloorCnt / (maxFloorNum + 1);

        public void NextLevel()
        {
            curLevelId++;
            RandomColorTheme();
            Replay();
        }

        protected override void InitFloors()
        {
            // A new factory each round restarts the floor sequence from the beginning.
            _floorFactory = CreateFactory();
            base.InitFloors();
        }

        protected override Floor CreateFloor()
        {
            var floor = _floorFactory.Create();
            if (floor == null)
            {
                LoadEndFloor();
                return null;
            }

            return floor;
        }

        protected abstract IFactory<Floor> CreateFactory();

        protected void LoadEndFloor()
        {
            // CreateFloor keeps being called after the factory runs out, so this guard places the
            // end floor only once per round; Reset deactivates it again.
            if (_endFloorOrigin.gameObject.activeSelf) return;

            var pos = _floorGroup.LastChild().position + new Vector3(0, -_floorGap, 0);
            _endFloorOrigin.transform.position = pos;
            _endFloorOrigin.transform.SetAsLastSibling();
            _endFloorOrigin.gameObject.SetActive(true);
            _endFloorOrigin.SetMainColor(_curColorGroup.destination);
        }

        protected override int CalculateScore(int score, int comboCnt)
        {
            // Base score times combo*(combo+1)/2: with base 2, combos 1, 2 and 3 give 2, 6 and 12.
            return score * (comboCnt * (comboCnt + 1) / 2);
        }

        protected override void Reset()
        {
            base.Reset();
            _endFloorOrigin.gameObject.SetActive(false);
        }
    }
}
