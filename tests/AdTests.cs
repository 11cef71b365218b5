/*
 * Checks the ad flow through the lines a Session writes to its log: which ad formats load, how a
 * failed load is retried, how the Relive button's rewarded video revives the ball, and when
 * interstitials appear. The store and ad switches (GrantForTest, FailLoadsForTest) are set before
 * start or during the run, and each check reads s.Log.
 */
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
    public class AdTests
    {
        [Fact]
        public void WithTheNoAdProductOwnedOnlyTheRewardedVideoIsSetUp()
        {
            // The product is granted before start, so it is owned from the first store answer:
            // only the rewarded video loads, and no banner or interstitial line is ever written.
            using var s = new Session(beforeStart: () => UnityPurchasing.GrantForTest("com.example.towerball.noad"));
            Assert.Contains("ads: rewarded video load android-rewarded -> loaded", s.Log);
            Assert.DoesNotContain("ads: banner", s.Log);
            Assert.DoesNotContain("ads: interstitial", s.Log);
        }

        [Fact]
        public void AFailedLoadIsRetriedAfterItsInterval()
        {
            using var s = new Session(beforeStart: () => MobileAds.FailLoadsForTest(true));
            Assert.Contains("ads: interstitial load android-interstitial -> failed", s.Log);
            // After 4.9 seconds there is still exactly one interstitial load line, so the retry
            // has not run yet; 0.2 seconds more passes the interval, and with failures switched
            // off all three formats then load.
            s.Do("wait 4.9");
            Assert.Single(s.Log.Split('\n'), l => l.StartsWith("ads: interstitial load"));
            MobileAds.FailLoadsForTest(false);
            s.Do("wait 0.2");
            Assert.Contains("ads: interstitial load android-interstitial -> loaded", s.Log);
            Assert.Contains("ads: banner load android-banner -> loaded", s.Log);
            Assert.Contains("ads: rewarded video load android-rewarded -> loaded", s.Log);
        }

        [Fact]
        public void ReliveShowsTheVideoAndItsRewardRevivesTheBallAboveTheFloorItDiedOn()
        {
            using var s = new Session("curLevel=3");
            s.Do("wait 0.1", "click Level", "wait 0.5");
            s.FallThrough();
            s.Die();
            // Floor 1's height at the moment of death; the revive must put it exactly 3 higher.
            var died = s.FloorY(1);
            Assert.True(s.Shows("Relive"));
            Assert.False(s.Shows("Restart"));
            // Relive shows at once, Restart only after the 2 second wait.
            s.Do("wait 2");
            Assert.True(s.Shows("Restart"));

            // Counts rewarded video loads so far, so that exactly one new load can be required
            // after the video is shown.
            var loads = s.Log.Split('\n').Count(l => l.StartsWith("ads: rewarded video load"));
            s.Do("click Relive");
            Assert.Contains("ads: rewarded video shown", s.Log);
            Assert.Contains("analytics: normal_rv", s.Log);
            // The reward is posted to the ad component's next Update.
            Assert.True(s.Shows("Relive"));
            // 0.05 seconds later the reward has been applied: both buttons are gone, there is no
            // result score and the play score is back.
            s.Do("wait 0.05");
            Assert.False(s.Shows("Relive"));
            Assert.False(s.Shows("Restart"));
            Assert.Null(s.Text("ResultScore"));
            Assert.NotNull(s.Text("Score"));
            Assert.Equal(died + 3, s.FloorY(1));
            Assert.Equal("SSSSSSSSSD..", s.Ring(1));
            Assert.Equal(loads + 1, s.Log.Split('\n').Count(l => l.StartsWith("ads: rewarded video load")));
            // The ball must move again and stay above the height where it died.
            var y = s.BallY;
            s.Do("wait 0.3");
            Assert.NotEqual(y, s.BallY);
            Assert.True(s.BallY > died);
        }

        [Fact]
        public void AnInterstitialComesAfterThreeReplaysAndPlayGoesOn()
        {
            using var s = new Session("curLevel=3");
            s.Do("wait 0.1", "click Level", "wait 0.5");
            // Three rounds of dying and restarting: no interstitial before any death, one shown
            // after the third, and the last interstitial line is a new load, so the next ad is
            // already queued.
            for (var replay = 1; replay <= 3; replay++)
            {
                Assert.DoesNotContain("ads: interstitial shown", s.Log);
                s.Die();
                s.Do("wait 2", "click Restart", "wait 0.1");
            }
            Assert.Contains("ads: interstitial shown", s.Log);
            Assert.EndsWith("ads: interstitial load android-interstitial -> loaded",
                s.Log.Split('\n').Last(l => l.StartsWith("ads: interstitial")));
            // Play goes on after the ad: the ball's height changes within 0.3 seconds.
            var y = s.BallY;
            s.Do("wait 0.3");
            Assert.NotEqual(y, s.BallY);
        }

        [Fact]
        public void AnInterstitialComesAtAResultAfterThePlayDuration()
        {
            using var s = new Session("curLevel=3");
            s.Do("wait 0.1", "click Level", "wait 0.5");
            s.Die();
            Assert.DoesNotContain("ads: interstitial shown", s.Log);
            // 121 seconds of play after one restart are enough for the next result to show an
            // interstitial, without three replays.
            s.Do("wait 2", "click Restart", "wait 121");
            s.Die();
            Assert.Contains("ads: interstitial shown", s.Log);
        }
    }
}
