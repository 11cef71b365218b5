/*
 * Checks saved progress: a quit writes the prefs file, and a second Session started from that
 * file's key=value lines carries on with the level and sound choice.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ProgressTests
    {
        [Fact]
        public void QuitSavesTheProgressAndTheNextStartContinuesThere()
        {
            string prefs;
            using (var first = new Session())
            {
                first.Do("click Level", "wait 0.5");
                first.PlayToEnd();
                first.Do("quit");
                prefs = File.ReadAllText(first.Prefs);
                Assert.Contains("curLevel=2", prefs);
                Assert.Contains("levelModeBestScore=" + first.Text("ResultScore"), prefs);
            }
            // The file's lines are joined with spaces into the same key=value form as
            // "curLevel=3".
            using var second = new Session(prefs.Replace('\n', ' ').Trim());
            second.Do("wait 0.1", "click Level");
            Assert.Equal("2", second.Text("CurLevel"));
        }

        [Fact]
        public void SoundToggleMutesAndTheChoiceIsKept()
        {
            string prefs;
            using (var first = new Session())
            {
                first.Do("wait 0.1", "click Sound");
                Assert.Equal(0, AudioListener.volume);
                var heard = first.Log;
                first.Do("click Setting");
                // Muted, clicking Setting adds no log line, since PlayOneShot logs only while the
                // volume is above 0.
                Assert.Equal(heard, first.Log);
                prefs = File.ReadAllText(first.Prefs);
            }
            using var second = new Session(prefs.Replace('\n', ' ').Trim());
            second.Do("wait 0.1");
            // The toggle reads on while the volume is 0, and a click sets the volume back to 1.
            Assert.Contains("Sound=on", second.Line("toggles"));
            Assert.Equal(0, AudioListener.volume);
            second.Do("click Sound");
            Assert.Equal(1, AudioListener.volume);
        }
    }
}
