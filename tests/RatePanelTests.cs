/*
 * Checks the rating panel that a win can open: tapped stars light up from the left, Submit above
 * the limit opens the store page, and Submit at the limit opens nothing; both Submits close the
 * panel. One helper reads the five star images as text, and another plays a saved level 2 to its
 * end after waiting past the play duration.
 */
using System.Linq;
using GameFoundation.Components;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    public class RatePanelTests
    {
        /// <summary>
        /// Reads Star1 to Star5, left to right, as '*' when the sprite is star_on and '-'
        /// otherwise, so four lit stars read "****-".
        /// </summary>
        private static string Stars(Session s) =>
            string.Concat(Enumerable.Range(1, 5).Select(i => Session.Find<UnityEngine.UI.Image>($"Star{i}").sprite.name == "star_on" ? "*" : "-"));

        private static Session WinToTheRateLevel()
        {
            var s = new Session("curLevel=2");
            // Past the play duration, so an interstitial would be due at the next result.
            s.Do("wait 0.1", "click Level", "wait 121");
            s.PlayToEnd();
            return s;
        }

        [Fact]
        public void WinReachingTheRateLevelOpensItAndSubmitAboveTheLimitOpensTheStore()
        {
            using var s = WinToTheRateLevel();
            Assert.True(s.Shows("Submit"));
            // An interstitial is due at this point, but none is shown when the rating panel opens.
            Assert.DoesNotContain("ads: interstitial shown", s.Log);

            s.Do("click Star4");
            Assert.Equal("****-", Stars(s));
            s.Do("click Submit");
            Assert.Contains("open url: market://details?id=com.example.towerball", s.Log);
            Assert.False(s.Shows("Submit"));
            Assert.Equal("-----", Stars(s));
        }

        [Fact]
        public void SubmitAtTheLimitOpensNothing()
        {
            using var s = WinToTheRateLevel();
            s.Do("click Star3", "click Submit");
            Assert.DoesNotContain("open url", s.Log);
            Assert.False(s.Shows("Submit"));
        }

        [Fact]
        public void EventHubHandsAPointerClickToEachListener()
        {
            using var s = new Session();
            // The panel is switched on without a win, and the short wait lets it start before the
            // hub is built.
            Session.Objects("RatePanel")[0].SetActive(true);
            s.Do("wait 0.1");
            var hub = Engine.Set(new GameObject("Hub").AddComponent<EventHub>(), "_listeners", new[] {Session.Objects("Stars")[0]});
            hub.Execute(new PointerEventData(null) {pointerEnter = Session.Objects("Star2")[0]}, ExecuteEvents.pointerClickHandler);
            Assert.Equal("**---", Stars(s));
        }
    }
}
