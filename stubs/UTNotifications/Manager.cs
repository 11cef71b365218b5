// Stand-in for UTNotifications, the device's local notifications: keeps and prints what is
// scheduled, cancelled, hidden, and the badge. Not the plug-in: written from how the game calls it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
    public class Button
    {
    }

    public class Manager
    {
        public static Manager Instance { get; } = new Manager();

        public readonly List<string> scheduled = new List<string>();
        public int badge { get; private set; }

        public bool Initialize(bool willHandleReceivedNotifications, int startId, bool incrementalId)
        {
            Debug.Log("notifications: initialized");
            return true;
        }

        public void SetBadge(int bandgeNumber)
        {
            badge = bandgeNumber;
            Debug.Log($"notifications: badge {bandgeNumber}");
        }

        public void CancelAllNotifications()
        {
            scheduled.Clear();
            Debug.Log("notifications: cancelled all");
        }

        public void HideAllNotifications() => Debug.Log("notifications: hidden all");

        public void ScheduleNotificationRepeating(DateTime triggerDateTime, int intervalSeconds, string title, string text, int id,
            IDictionary<string, string> userData, string notificationProfile, int badgeNumber, ICollection<Button> buttons)
        {
            var line = $"#{id} \"{text}\" at {triggerDateTime:yyyy-MM-dd HH:mm} every {intervalSeconds}s";
            scheduled.Add(line);
            Debug.Log($"notifications: scheduled {line}");
        }
    }
}
