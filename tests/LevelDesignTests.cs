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
            var json = "[{\"levelId\":1,\"prob\":[[{\"prob_id\":0,\"num\":3},{\"prob_id\":1,\"num\":2}],[{\"prob_id\":1,\"num\":4}]],\"tierRank\":[1,2]}]";
            var design = Engine.Asset<LevelDesign>("LevelDesign", "_prob", new TextAsset(json));

            Assert.Equal(1, design.LevelNum);
            Assert.Equal(9, design.GetLevelFloorNum(1));
            Assert.Equal(-1, design.GetLevelFloorNum(0));
            Assert.Equal(-1, design.GetLevelFloorNum(2));
        }
    }
}
