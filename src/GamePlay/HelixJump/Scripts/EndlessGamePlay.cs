
/*
 * Endless mode that plays a JSON list of level ids in order. When the current level's factory runs
 * out of floors, it moves on to the next id. After the last id it keeps rebuilding that last
 * level's factory. Combos do not change the score.
 */
using UnityEngine;
using GameFramework;
using UnityEngine.Assertions;
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace GamePlay.HelixJump.Scripts
{
    public class EndlessGamePlay : AbstractBaseGamePlay
    {

        [Header("EndlessGamePlay 引用：")]
        [SerializeField] private TextAsset _endLessConfig;
        [SerializeField] private LevelDesign _levelDesign;
        private ReadOnlyCollection<int> _levelIds;
        private int _index;
        private IFactory<Floor> _floorFactory;


        private void UpdateFactory()
        {
            _floorFactory = _levelDesign.CreateFactory(_levelIds[_index]);
        }

        protected override void Start()
        {
            // The config text is a JSON array of level ids, for example [1,2,3]; the ids are
            // 1-based for LevelDesign.CreateFactory.
            _levelIds = JsonConvert.DeserializeObject<ReadOnlyCollection<int>>(_endLessConfig.text);
            UpdateFactory();
            base.Start();
        }


        /// <summary>
        /// A null from the factory means the current level's queue is empty, so the method moves on
        /// and tries again.
        /// </summary>
        protected override Floor CreateFloor()
        {
            var floor = _floorFactory.Create();
            if (floor == null)
            {
                // At the last id the index stays put, so the same level is rebuilt with fresh
                // random floors.
                if (_index < _levelIds.Count - 1)
                {
                    _index++;
                }
                UpdateFactory();
                // Terminates as long as the new factory yields a floor; a level with zero floors
                // in every id would recurse without end.
                return CreateFloor();
            }
            return floor;
        }

        protected override void Reset()
        {
            // Rewinds to the first level id and rebuilds its floor sequence before the base reset
            // runs.
            _index = 0;
            UpdateFactory();
            base.Reset();
        }

        protected override int CalculateScore(int score, int comboCnt)
        {
            return score;
        }
    }
}
