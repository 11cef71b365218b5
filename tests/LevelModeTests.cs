/*
 * Plays level mode: the ball bounces, dragging turns the tower, crossing floors scores with
 * combos, a power hit smashes the landing floor, a danger landing fails the round, and the end
 * floor wins and raises the saved level.
 */
using System.Linq;
using HelixJump;
using Xunit;

namespace Game.Tests
{
    public class LevelModeTests
    {
        [Fact]
        public void BallBouncesDragTurnsTheTowerCrossingScoresAndTheEndFloorWins()
        {
            using var s = new Session("curLevel=2");
            s.Do("click Level", "wait 0.5");
            // Ten samples 0.05 seconds apart; the ternary only makes each wait run before BallY is
            // read. A bounce spans more than 0.5.
            var heights = Enumerable.Range(0, 10).Select(_ => s.Do("wait 0.05") != null ? s.BallY : 0).ToArray();
            Assert.True(heights.Max() - heights.Min() > 0.5f);
            Assert.Contains("sound: landing", s.Log);

            var ring = s.Ring(1);
            s.Do("drag 40");
            // Dragging by 40 turns the ring one sector: its first character moves to the end.
            Assert.Equal(ring.Substring(1) + ring[0], s.Ring(1));

            s.FallThrough();
            Assert.Equal("2", s.Text("Score"));
            Assert.Equal("Progress=0.20", s.Line("slider"));
            Assert.Contains("BonusText(Clone)=\"+2\"", s.Line("texts"));

            s.PlayToEnd();
            Assert.True(s.Shows("NextLevel"));
            Assert.Equal(3, PlayerModel.instance.curLevel.Value);
        }

        [Fact]
        public void ComboScoresTheLevelTimesItsTriangularNumber()
        {
            using var s = new Session("curLevel=2");
            s.Do("click Level", "wait 0.5");
            s.FallThrough("SD.");
            s.FallThrough("SD.");
            // The k-th floor crossed in a row scores the level times k(k+1)/2: at level 2, 2 × 1
            // then 2 × 3, 8 in all.
            Assert.Equal((2 * 1 + 2 * 3).ToString(), s.Text("Score"));
        }

        [Fact]
        public void FourFloorsInARowMakeAPowerHitThatSmashesTheFloorItLandsOn()
        {
            using var s = new Session("curLevel=3");
            s.Do("click Level", "wait 0.5");
            for (var i = 0; i < 4; i++) s.FallThrough("SD.");
            // Four in a row at level 3: 3 × (1 + 3 + 6 + 10) = 60.
            Assert.Equal((3 * (1 + 3 + 6 + 10)).ToString(), s.Text("Score"));
            var landing = s.FloorY(1);
            // Turned onto a danger sector, the power hit still smashes the floor: floor 1 sinks
            // below its height, with no Relive and no death sound.
            s.Turn(s.Ring(1).IndexOf('D'));
            s.Do("wait 0.6");
            Assert.True(s.FloorY(1) < landing);
            Assert.False(s.Shows("Relive"));
            Assert.DoesNotContain("sound: death", s.Log);
        }

        [Fact]
        public void LandingOnDangerPlaysTheDeathSoundAndFailsWhenItEnds()
        {
            using var s = new Session("curLevel=3");
            s.Do("click Level", "wait 0.5");
            while (!s.Ring(1).Contains('D')) s.FallThrough();
            s.Turn(s.Ring(1).IndexOf('D'));
            s.Do("wait 0.8");
            Assert.Contains("sound: death", s.Log);
            Assert.Null(s.Text("ResultScore"));
            s.Do("wait 1.2");
            Assert.NotNull(s.Text("ResultScore"));
        }
    }
}
