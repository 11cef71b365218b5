/*
 * Declares four repeat intervals and a notification service contract. Its scheduling call takes a
 * message and a date, and repeats every day with no sound name unless told otherwise.
 */
using System;

namespace GameFoundation.Services
{
    public enum LocalNotificationRepeatType
    {
        EveryDay,
        EveryHour,
        EveryMinute,
        EverySecond
    }

    public interface ILocalNotificationService
    {
        void Begin();

        void End();

        void Clear();

        void ScheduleNotification(string msg, DateTime date,
            LocalNotificationRepeatType repeatInterval = LocalNotificationRepeatType.EveryDay,
            string soundName = null);
    }
}
