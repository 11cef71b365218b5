/*
 * At saved level 5 Endless is unlocked but Turbo is locked: clicking Turbo only shows a notice
 * naming level 10, while Level starts play at level 5.
 */
using Xunit;

namespace Game.Tests
{
    public class MenuTests
    {
        [Fact]
        public void LockedModesShowTheirUnlockLevelAndLevelEntersAtTheSavedLevel()
        {
            using var s = new Session("curLevel=5");
            s.Do("wait 0.1");
            // The leading space makes " Endless/lock" match only a whole entry, not
            // "TurboEndless/lock".
            Assert.DoesNotContain(" Endless/lock", " " + s.Line("images"));
            Assert.Contains("Turbo/lock", s.Line("images"));
            Assert.Null(s.Text("NoticeBar"));

            s.Do("click Turbo");
            Assert.Equal("Reach level 10 to unlock", s.Text("NoticeBar"));
            Assert.Null(s.Line("ball"));

            s.Do("click Level");
            Assert.Equal("5", s.Text("CurLevel"));
            Assert.NotNull(s.Line("ball"));
        }
    }
}
