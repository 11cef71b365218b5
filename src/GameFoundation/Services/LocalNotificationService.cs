/*
 * Schedules configured local notifications through the UTNotifications Manager while the app is in
 * the background and cancels them when it returns. Awake initializes the Manager and clears the
 * badge if initialization succeeds. Start clears any shown notifications and cancels scheduled
 * ones. OnApplicationPause runs Begin on pause and Clear plus End on resume. Begin turns each
 * configured entry into one repeating notification through ScheduleNotification.
 */
using System;
using UnityEngine;
using UTNotifications;

namespace GameFoundation.Services
{
    public class LocalNotificationService : MonoBehaviour, ILocalNotificationService
    {
        [Serializable]
        private class Notification
        {
            public string msg;
            public string time;
            public LocalNotificationRepeatType LocalNotificationRepeatInterval;
            public string soundName;
        }

        [SerializeField] private Notification[] _notifications;

        /// <summary>
        /// Static counter shared by all instances. It is incremented before each use, so the first
        /// id is 1, and it is never reset.
        /// </summary>
        private static int _androidNotificationBaseId;

        private void Awake()
        {
            var inited = Manager.Instance.Initialize(true, 0, false);
            if (inited)
            {
                Manager.Instance.SetBadge(0);
            }
        }

        private void Start()
        {
            Clear();
            End();
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                Begin();
            }
            else
            {
                Clear();
                End();
            }
        }


        public void Begin()
        {
            foreach (var notification in _notifications)
            {
                // An entry without text or without a time is skipped.
                if (string.IsNullOrEmpty(notification.msg) || string.IsNullOrEmpty(notification.time))
                {
                    continue;
                }

                // An unparsable time string skips the entry instead of throwing. A time-only
                // string such as "09:00" parses to that time today.
                if (!DateTime.TryParse(notification.time, out DateTime time))
                {
                    continue;
                }

                ScheduleNotification(notification.msg, time, notification.LocalNotificationRepeatInterval,
                    notification.soundName);
            }
        }

        public void End()
        {
            Manager.Instance.CancelAllNotifications();
            Manager.Instance.SetBadge(0);
        }

        public void Clear()
        {
            Manager.Instance.HideAllNotifications();
        }


        public void ScheduleNotification(string msg, DateTime date,
            LocalNotificationRepeatType repeatInterval = LocalNotificationRepeatType.EveryDay,
            string soundName = null)
        {
            // A time already passed today moves to tomorrow. At 10:00, a "09:00" entry is first
            // scheduled for 09:00 the next day.
            if (date < DateTime.Now)
            {
                date = date.AddDays(1);
            }

            var id = ++_androidNotificationBaseId;
            TimeSpan timeSpan;

            // Maps the repeat type to an interval. EveryDay becomes 86400 seconds. Any other enum
            // value throws ArgumentOutOfRangeException.
            switch (repeatInterval)
            {
                case LocalNotificationRepeatType.EveryDay:
                    timeSpan = TimeSpan.FromDays(1);
                    break;
                case LocalNotificationRepeatType.EveryHour:
                    timeSpan = TimeSpan.FromHours(1);
                    break;
                case LocalNotificationRepeatType.EveryMinute:
                    timeSpan = TimeSpan.FromMinutes(1);
                    break;
                case LocalNotificationRepeatType.EverySecond:
                    timeSpan = TimeSpan.FromSeconds(1);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(repeatInterval), repeatInterval, null);
            }

            Debug.LogFormat("---------> utnotification ScheduleNotificationRepeating {0} {1}!!!!!!!", date,
                timeSpan.TotalSeconds);

            // The interval is passed in whole seconds, together with the message and the new id.
            Manager.Instance.ScheduleNotificationRepeating(date, (int) timeSpan.TotalSeconds, string.Empty, msg, id,
                null, null, -1, null);
        }
    }
}
