/*
 * Checks that crossing a floor activates one pooled "+2" text at the horizontal screen centre,
 * which rises and is deactivated again within 1.3 seconds, with the pool never growing.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class BonusTextTests
    {
        [Fact]
        public void EachScorePopsAPooledTextAtTheBallThatRisesAndGoesBack()
        {
            using var s = new Session("curLevel=2");
            s.Do("wait 0.1", "click Level", "wait 0.5");
            // Each mode's score controller preloads four.
            var pool = Session.Objects("BonusText(Clone)");
            Assert.Equal(4 * 4, pool.Length);
            Assert.All(pool, t => Assert.False(t.activeSelf));

            s.FallThrough();
            var shown = Session.Objects("BonusText(Clone)").Single(t => t.activeSelf);
            // Same count as before: the shown text came from the pool and was not instantiated.
            Assert.Equal(pool.Length, Session.Objects("BonusText(Clone)").Length);
            // At level 2 a single crossing scores 2.
            Assert.Equal("+2", shown.GetComponent<Text>().text);
            Assert.Equal(Screen.width / 2f, shown.transform.position.x, 1);
            var y = shown.transform.position.y;
            s.Do("wait 0.3");
            Assert.True(shown.transform.position.y > y);
            s.Do("wait 1");
            Assert.False(shown.activeSelf);
        }
    }
}
