/*
 * Checks the no-ad purchase and restore through the store switches: by default the store answers
 * unpaid, CancelForTest cancels and GrantForTest makes the product owned.
 */
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
    public class PurchaseTests
    {
        private const string NoAd = "com.example.towerball.noad";

        [Fact]
        public void NoAdAsksTheStoreWhichAnswersUnpaidAndTheErrorIsShown()
        {
            using var s = new Session();
            s.Do("wait 0.1", "click NoAd");
            // The loading panel shows while the purchase waits; the unpaid answer is logged at
            // once, and a second later the panel gives way to the error notice.
            Assert.Equal("Loading...", s.Text("Loading"));
            Assert.Contains($"store: purchase {NoAd} -> unpaid", s.Log);
            s.Do("wait 1");
            Assert.Null(s.Text("Loading"));
            Assert.Equal("Purchase failed, try again later", s.Text("NoticeBar"));
            // A failed purchase removes no ad.
            Assert.DoesNotContain("destroyed", s.Log);
        }

        [Fact]
        public void ACancelledPurchaseShowsNothing()
        {
            using var s = new Session();
            // A cancel clears the panel and shows no notice.
            UnityPurchasing.CancelForTest(NoAd);
            s.Do("wait 0.1", "click NoAd", "wait 1");
            Assert.Null(s.Text("Loading"));
            Assert.Null(s.Text("NoticeBar"));
        }

        [Fact]
        public void AGrantedPurchaseRemovesBannerAndInterstitialButKeepsTheRewardedVideo()
        {
            using var s = new Session();
            // A grant removes the banner and interstitial and keeps the rewarded video.
            UnityPurchasing.GrantForTest(NoAd);
            s.Do("wait 0.1", "click NoAd", "wait 1");
            Assert.Contains("ads: banner destroyed", s.Log);
            Assert.Contains("ads: interstitial destroyed", s.Log);
            Assert.DoesNotContain("rewarded video destroyed", s.Log);
            Assert.Null(s.Text("NoticeBar"));
        }

        [Fact]
        public void RestoreRemovesTheAdsOnlyWhereTheProductIsOwned()
        {
            using var s = new Session();
            // Restore removes nothing while the product is not owned; after the grant it removes
            // both ads and leaves no loading panel.
            s.Do("wait 0.1", "click Restore");
            Assert.DoesNotContain("destroyed", s.Log);
            UnityPurchasing.GrantForTest(NoAd);
            s.Do("click Restore");
            Assert.Contains("ads: banner destroyed", s.Log);
            Assert.Contains("ads: interstitial destroyed", s.Log);
            Assert.Null(s.Text("Loading"));
        }
    }
}
