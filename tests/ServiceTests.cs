/*
 * Checks the services the game talks to: reminders scheduled when the app pauses and cleared when
 * it resumes, design events reaching analytics, and the tracking start at boot.
 */
using System;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class ServiceTests
    {
        /// <summary>
        /// Turns a time of day into the next time it comes, as yyyy-MM-dd HH:mm; if today's time is
        /// already past, it moves to tomorrow, so at 21:00 the input "20:00" gives tomorrow's date.
        /// </summary>
        private static string At(string time)
        {
            var date = DateTime.Parse(time);
            return (date < DateTime.Now ? date.AddDays(1) : date).ToString("yyyy-MM-dd HH:mm");
        }

        [Fact]
        public void PauseSchedulesTheReadableNotificationsAndResumeClearsThem()
        {
            using var s = new Session();
            Assert.Contains("notifications: cancelled all", s.Log);
            s.Do("pause");
            var scheduled = s.Log.Split('\n').Where(l => l.StartsWith("notifications: scheduled")).ToArray();
            Assert.Equal(2, scheduled.Length);
            Assert.EndsWith($"\"Your tower is waiting!\" at {At("20:00")} every 86400s", scheduled[0]);
            Assert.EndsWith($"\"New floors every hour\" at {At("12:30")} every 3600s", scheduled[1]);
            Assert.Equal(2, UTNotifications.Manager.Instance.scheduled.Count);

            s.Do("resume");
            // Resume hides, cancels and resets the badge, in that order; carriage returns are
            // dropped so the line endings match.
            Assert.EndsWith("notifications: hidden all\nnotifications: cancelled all\nnotifications: badge 0\n", s.Log.Replace("\r", ""));
            Assert.Empty(UTNotifications.Manager.Instance.scheduled);
        }

        [Fact]
        public void DesignEventsReachAnalyticsAndAdjustStartsWithTheAndroidToken()
        {
            using var s = new Session();
            Assert.Contains("adjust: start android-token Production", s.Log);
            s.Do("wait 0.1", "click Level", "wait 0.5");
            Assert.Contains("analytics: normal_played", s.Log);
            s.PlayToEnd();
            Assert.Contains("analytics: normal_level_reached 2", s.Log);
        }
    }
}
