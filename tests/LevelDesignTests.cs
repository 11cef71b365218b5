/*
 * Checks how LevelDesign reads its JSON into levels and floor counts, and that the floors of each
 * stage come in a random order that depends on the seed.
 */
using System.Linq;
using GamePlay.HelixJump.Scripts;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public class LevelDesignTests
    {
        [Fact]
        public void FloorNumSumsEveryStageAndIdsOutOfRangeGiveMinusOne()
        {
            // One level with two stages: 3 + 2 floors, then 4 floors, so 9 in all.
            var json = "[{\"levelId\":1,\"prob\":[[{\"prob_id\":0,\"num\":3},{\"prob_id\":1,\"num\":2}],[{\"prob_id\":1,\"num\":4}]],\"tierRank\":[1,2]}]";
            var design = Engine.Asset<LevelDesign>("LevelDesign", "_prob", new TextAsset(json));

            Assert.Equal(1, design.LevelNum);
            Assert.Equal(9, design.GetLevelFloorNum(1));
            // Ids 0 and 2 lie outside levels 1 to LevelNum.
            Assert.Equal(-1, design.GetLevelFloorNum(0));
            Assert.Equal(-1, design.GetLevelFloorNum(2));
        }

        [Fact]
        public void EachStageOfALevelComesInARandomOrder()
        {
            // Level 3 queues one easy floor, then two medium ones, before they are shuffled.
            var firsts = Enumerable.Range(1, 5).Select(seed =>
            {
                // Five seeds give five first floors; across them both a Medium floor and an Easy
                // floor must come first.
                using var s = new Session("curLevel=3", seed: seed);
                s.Do("click Level", "wait 0.1");
                return Session.Objects("FloorGroup")[0].transform.GetChild(1).name;
            }).ToArray();
            Assert.Contains(firsts, name => name.StartsWith("Medium"));
            Assert.Contains(firsts, name => name.StartsWith("Easy"));
        }
    }
}
