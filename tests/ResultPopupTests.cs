/*
 * Checks the popup after a level ends. After a fail it shows the score at death and, a little
 * later, Restart, which rebuilds the level from its first floor. After a win it shows NextLevel,
 * which builds the next level, and Home, which leaves play for the menu.
 */
using HelixJump;
using Xunit;

namespace Game.Tests
{
    public class ResultPopupTests
    {
        [Fact]
        public void FailShowsTheResultAndRestartReplaysTheLevelFromTheTop()
        {
            using var s = new Session("curLevel=3");
            s.Do("click Level", "wait 0.5");
            s.FallThrough();
            s.Die();
            Assert.Equal(s.ScoreAtDeath, s.Text("ResultScore"));
            Assert.Null(s.Text("Score"));
            s.Do("wait 2");
            Assert.True(s.Shows("Restart"));

            s.Do("click Restart", "wait 0.1");
            Assert.Equal("0", s.Text("Score"));
            // With the default seed, the rebuilt first floor reads nine safe slots, one danger
            // slot and two gaps.
            Assert.Equal("SSSSSSSSSD..", s.Ring(1));
            Assert.True(s.BallY > 0.5f);
            Assert.False(s.Shows("Restart"));
        }

        [Fact]
        public void WinShowsNextLevelThatBuildsTheNextLevelAndHomeBringsTheMenuBack()
        {
            using var s = new Session();
            s.Do("click Level", "wait 0.5");
            s.PlayToEnd();
            // The saved level advances at the win, before NextLevel is clicked.
            Assert.Equal(2, PlayerModel.instance.curLevel.Value);
            Assert.True(s.Shows("NextLevel"));
            var score = s.Text("ResultScore");
            Assert.Equal($"BEST {score}", s.Text("BestScore"));

            s.Do("click NextLevel", "wait 0.1");
            Assert.Equal("0", s.Text("Score"));
            Assert.Equal("2", s.Text("CurLevel"));
            Assert.Equal("3", s.Text("NextLevel"));
            Assert.False(s.Shows("NextLevel"));

            s.Die();
            s.Do("click Home");
            Assert.Null(s.Line("ball"));
            Assert.True(s.Shows("Level"));
        }
    }
}
