/*
 * ScriptableObject that holds level definitions parsed from a JSON text asset, plus an inspector
 * table of floor prefabs grouped by difficulty. Each level lists, per stage, how many floors to
 * draw from which difficulty entry, and a tier rank for each stage. Level ids are 1-based
 * positions in the parsed list. CreateFactory keeps one FloorFactory per asset and resets it for
 * the requested level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using System.Collections.ObjectModel;
using GameFramework;
using Newtonsoft.Json;
using System.Linq;
using System.Runtime.Serialization;

namespace GamePlay.HelixJump.Scripts
{
    [CreateAssetMenu(fileName = "LevelDesign", menuName = "HelixJump/LevelDesign")]
    public class LevelDesign : ScriptableObject
    {

        public class ProbItem
        {
            public int prob_id;
            public int num;


        }

        public class LevelItem
        {
            public int levelId;
            public List<List<ProbItem>> prob;
            public List<int> tierRank;

            [OnDeserialized]
            void OnDeserialized(StreamingContext context)
            {
                // Runs after JSON parsing. Example: prob [[{num:3},{num:2}],[{num:4}]] gives
                // floorNum 9.
                floorNum = prob.SelectMany(item => item).Sum(item => item.num);
            }

            public int floorNum { get; private set; }

        }

        [Serializable]
        public class DifficultyItem
        {
            public Floor[] tier_1;
            public Floor[] tier_2;



            public Floor RandomFromTier_1()
            {
                // The integer Random.Range excludes its upper bound; an empty tier_1 throws when
                // indexed.
                var index = UnityEngine.Random.Range(0, tier_1.Length);

                return tier_1[index];
            }

            public Floor RandomTogether()
            {
                // The two tiers are treated as one list. With 3 floors in tier 1 and 2 in tier 2,
                // index 0 to 4 is drawn, and 3 maps to tier_2[0].
                var index = UnityEngine.Random.Range(0, tier_1.Length + tier_2.Length);
                return (index < tier_1.Length) ? tier_1[index] : tier_2[index - tier_1.Length];
            }
        }

        [SerializeField]
        private TextAsset _prob;

        [SerializeField]
        private DifficultyItem[] _difficultyDefine;

        private ReadOnlyCollection<LevelItem> _levelItems;

        private FloorFactory _floorFactory;

        public int LevelNum => _levelItems.Count;

        private void OnEnable()
        {
            // Without a text asset, _levelItems stays null and every level lookup fails.
            if (_prob != null)
            {
                _levelItems = JsonConvert.DeserializeObject<ReadOnlyCollection<LevelItem>>(_prob.text);
            }
        }

        public int GetLevelFloorNum(int id)
        {
            // Ids are 1-based; an id outside the list gives -1 instead of throwing.
            int index = id - 1;
            if (index < 0 || index >= _levelItems.Count)
            {
                return -1;
            }
            return _levelItems[index].floorNum;
        }

        public IFactory<Floor> CreateFactory(int levelId)
        {
            // There is no range check here, so an unknown id throws.
            var levelItem = _levelItems[levelId - 1];
            // The factory is shared, so resetting it also changes what any earlier caller holding
            // it gets from Create.
            if (_floorFactory != null)
            {
                _floorFactory.Reset(levelItem);
                return _floorFactory;
            }
            _floorFactory = new FloorFactory(levelItem, _difficultyDefine);
            return _floorFactory;
        }

    }


}
