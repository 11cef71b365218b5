/*
 * Builds a level's floor sequence up front from its LevelDesign entry, then hands out pooled
 * copies one at a time until the sequence is used up. For each of the two stages, floors are drawn
 * per probability item from the difficulty table. The stage's tier rank decides whether draws come
 * from tier 1 alone or from tiers 1 and 2 together. Each stage is shuffled on its own, then queued
 * after the previous stage. Create returns null once the queue is empty, and callers read that as
 * the end of the level.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using Debug = UnityEngine.Debug;
using GameFramework;

namespace GamePlay.HelixJump.Scripts
{
    public class FloorFactory : IFactory<Floor>
    {
        private readonly LevelDesign.DifficultyItem[] _difficultyDefine;
        private LevelDesign.LevelItem _curLevelItem;
        /// <summary>
        /// Holds prefabs, not instances; Create rents a clone of each prefab as it is dequeued.
        /// </summary>
        private Queue<Floor> _originFloorQueue = new Queue<Floor>();
        private List<Floor> _tmpFloors = new List<Floor>();

        public FloorFactory(LevelDesign.LevelItem levelItem, LevelDesign.DifficultyItem[] difficultyDefine)
        {
            _curLevelItem = levelItem;
            _difficultyDefine = difficultyDefine;
            GenerateFloors(_curLevelItem);
        }

        private void GenerateFloors(LevelDesign.LevelItem levelItem)
        {
            // Only stages 0 and 1 are used, so the level's prob and tierRank lists need at least
            // two entries.
            RandStage(levelItem, 0);
            RandStage(levelItem, 1);
        }

        private void RandStage(LevelDesign.LevelItem levelItem, int stageIndex)
        {
            RandFloor(levelItem.prob[stageIndex], (LevelDesign.DifficultyItem item) =>
            {
                int tierRank = levelItem.tierRank[stageIndex];
                if (tierRank == 1)
                {
                    return item.RandomFromTier_1();
                }
                if (tierRank == 2)
                {
                    return item.RandomTogether();
                }
                // Any tier rank other than 1 or 2 produces null, which RandFloor turns into an
                // exception.
                return null;
            });
        }

        private void RandFloor(List<LevelDesign.ProbItem> probItems, Func<LevelDesign.DifficultyItem, Floor> randFn)
        {
            foreach (var probItem in probItems)
            {
                // prob_id is used directly as a 0-based index into the difficulty table.
                var difficultyItem = _difficultyDefine[probItem.prob_id];
                for (int i = 0; i < probItem.num; i++)
                {
                    var floor = randFn(difficultyItem);
                    if (floor == null)
                    {
                        throw new Exception(string.Format("LevelDesign probid {0} contain null item!", probItem.prob_id));
                    }
                    _tmpFloors.Add(floor);
                }
            }
            // Shuffles the floors by sorting on random keys. Because each stage is shuffled
            // separately, stage order is kept: with 3 floors in stage 0 and 2 in stage 1, the
            // first three floors handed out are stage 0's, in random order.
            _tmpFloors = _tmpFloors.OrderBy(floor => UnityEngine.Random.value).ToList();
            foreach (var floor in _tmpFloors)
            {
                _originFloorQueue.Enqueue(floor);
            }
            // Emptied so the next stage starts with an empty list.
            _tmpFloors.Clear();

        }

        public void Reset(LevelDesign.LevelItem levelItem)
        {
            _curLevelItem = levelItem;
            // Any floors not yet handed out from the previous sequence are discarded.
            _originFloorQueue.Clear();
            GenerateFloors(levelItem);
        }

        public void Reset()
        {
            Reset(_curLevelItem);
        }


        public Floor Create()
        {
            if (_originFloorQueue.Count == 0)
            { return null; }
            var floor = _originFloorQueue.Dequeue();
            return floor.RentFromPool();
        }
    }
}
