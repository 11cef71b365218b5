/*
 * Checks the endless, turbo and turbo endless modes: their level shown, scoring, floor count, red
 * danger sectors, best scores and saved progress.
 */
using System.Linq;
using HelixJump;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ModeTests
    {
        /// <summary>
        /// Reads "_Color" of the first renderer tagged DangerSector under the first FloorGroup.
        /// </summary>
        private static Color DangerColor()
        {
            var block = new MaterialPropertyBlock();
            Session.Objects("FloorGroup")[0].GetComponentsInChildren<MeshRenderer>()
                   .First(r => r.CompareTag("DangerSector")).GetPropertyBlock(block);
            return block.GetColor("_Color");
        }

        [Fact]
        public void EndlessPlaysTheLevelsInOrderThenKeepsGoingAndScoresTheBaseScore()
        {
            using var s = new Session("curLevel=5");
            s.Do("wait 0.1", "click Endless", "wait 0.5");
            // Endless shows level 0 and no progress slider.
            Assert.Equal("0", s.Text("CurLevel"));
            Assert.Null(s.Line("slider"));
            // The endless order is levels 1, 2 and 3: 3 + 4 + 5 floors, then level 3 again.
            for (var crossed = 1; crossed <= 14; crossed++)
            {
                s.FallThrough("S");
                // Each crossing scores 1, even past the 12 floors of levels 1 to 3, and floor 1 is
                // never the end floor.
                Assert.Equal(crossed.ToString(), s.Text("Score"));
                Assert.NotEqual("end", s.Ring(1));
            }
            s.Die();
            Assert.Equal("BEST 14", s.Text("BestScore"));
            Assert.Equal(14, PlayerModel.instance.endlessModeBestScore.Value);
            Assert.Contains("analytics: normal_endless_reached 14", s.Log);
        }

        [Fact]
        public void TurboLevelHasTwentyFloorsPlusHalfTheLevelRedDangerAndNoScore()
        {
            // Turbo needs curLevel 10; the turbo level is saved apart from curLevel.
            using var s = new Session("curLevel=10 curTurboLevel=3");
            s.Do("wait 0.1", "click Turbo", "wait 0.5");
            Assert.Null(s.Text("Score"));
            Assert.Equal("3", s.Text("CurLevel"));
            Assert.Equal(Color.red, DangerColor());
            while (s.Ring(1) != "end") s.FallThrough();
            // Under the top floor at 0, one floor every 3 down, then the end floor.
            Assert.Equal(-3 * (20 + 2 + 1), s.FloorY(1));
            s.Do("wait 1.5");
            Assert.True(s.Shows("NextLevel"));
            // Winning a turbo level raises only curTurboLevel; curLevel stays 10.
            Assert.Equal(4, PlayerModel.instance.curTurboLevel.Value);
            Assert.Equal(10, PlayerModel.instance.curLevel.Value);
        }

        [Fact]
        public void TurboEndlessKeepsGivingRedDangerFloorsAndKeepsItsBestScore()
        {
            // At curLevel 15 TurboEndless can be entered.
            using var s = new Session("curLevel=15");
            s.Do("wait 0.1", "click TurboEndless", "wait 0.5");
            Assert.Equal(Color.red, DangerColor());
            for (var crossed = 1; crossed <= 8; crossed++) s.FallThrough("S");
            Assert.Equal("8", s.Text("Score"));
            s.Die();
            Assert.Equal("BEST 8", s.Text("BestScore"));
            Assert.Equal(8, PlayerModel.instance.turboEndlessModeBestScore.Value);
        }
    }
}
