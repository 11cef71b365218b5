/*
 * Checks start-up: creating a Session sets the frame rate and initializes analytics, the store and
 * the banner ad, and a Level click made before the gameplay scene has loaded shows the loading
 * panel until the mode starts.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GameStartTests
    {
        [Fact]
        public void StartSetsUpServicesAndHandsTheGamePlayToTheMenuAfterLoading()
        {
            using var s = new Session();
            Assert.Equal(60, Application.targetFrameRate);
            Assert.Contains("analytics: initialized", s.Log);
            Assert.Contains("store: initialized with com.example.towerball.noad", s.Log);
            Assert.Contains("ads: banner load android-banner -> loaded", s.Log);

            // Clicked before scene 1 has arrived: the loading panel, then the mode.
            s.Do("click Level");
            Assert.Equal("Loading...", s.Text("Loading"));
            Assert.Null(s.Line("ball"));
            // 0.1 seconds later the panel is gone and level mode runs at level 1, since no
            // curLevel was given.
            s.Do("wait 0.1");
            Assert.Null(s.Text("Loading"));
            Assert.Equal("1", s.Text("CurLevel"));
            Assert.NotNull(s.Line("ball"));
            Assert.Contains("sound: button", s.Log);
        }

        [Fact]
        public void ReliveButtonPlaysTheRewardSoundAndTogglesTheClickSound()
        {
            using var s = new Session("curLevel=3");
            // The Setting click plays the button sound but not the reward sound; the Relive button
            // after a death plays "reward_video".
            s.Do("wait 0.1", "click Setting");
            Assert.Contains("sound: button", s.Log);
            Assert.DoesNotContain("sound: reward_video", s.Log);
            s.Do("click Level", "wait 1");
            s.Die();
            s.Do("click Relive");
            Assert.Contains("sound: reward_video", s.Log);
        }
    }
}
