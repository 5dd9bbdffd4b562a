/*
 * On Start it initializes the notification manager, cancels every pending local notification and
 * schedules four repeating reminders: three daily at 9:00, 16:00 and 19:00, and one weekly at
 * 9:00, each with a localized header and text. Each delay is the gap from the current time of day
 * to the target time. When that time has already passed today, the delay is moved forward by one
 * repeat period. It then deactivates its own GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PushController : MonoBehaviour
{

    private const string HEADER_KEY = "#DinoPushHeader";


    void Start()
    {
        Init();
    }

    private void Init()
    {
        UTNotifications.Manager.Instance.Initialize(false, 0, false);
        CancelAllLocalNotifications();

        List<PushDate> dates = new List<PushDate>();
        dates.Add(new PushDate(0, "9:00", "#DinoPushTextMorning", 7, TimeSpan.FromDays(1)));
        dates.Add(new PushDate(1, "16:00", "#DinoPushTextDinner", 7, TimeSpan.FromDays(1)));
        dates.Add(new PushDate(2, "19:00", "#DinoPushTextEvening", 7, TimeSpan.FromDays(1)));
        dates.Add(new PushDate(3, "9:00", "#DinoPushTextWeek", 1, TimeSpan.FromDays(7)));

        TimeSpan time;
        DateTime currentDate = DateTime.Now;
        // Seconds are dropped, so the current time is just the hour plus the minute of the day.
        time = TimeSpan.FromHours(currentDate.Hour) + TimeSpan.FromMinutes(DateTime.Now.Minute);
        foreach (PushDate data in dates)
        {
            TimeSpan pushTime = TimeSpan.Parse(data.time);
            pushTime = pushTime.Add(-time);
            // Example at 14:30: the 16:00 entry gives 1:30, or 5400 seconds, while the 9:00 entry
            // gives -5:30, and adding one day makes 18:30, or 66600 seconds. A gap of exactly zero
            // also rolls over.
            if (pushTime.TotalSeconds <= 0)
            {
                pushTime = pushTime.Add(data.repeatTimeSpan);
            }

            ScheduleNotification(data, (int)pushTime.TotalSeconds, (int)data.repeatTimeSpan.TotalSeconds);
        }
        gameObject.SetActive(false);
    }

    public static void ScheduleNotification(PushDate date, int time, int repeatDelaySecond)
    {
        string header = Localization.GetText(HEADER_KEY);
        string text = Localization.GetText(date.text);

        ScheduleLocalNotification(date.id, header, text, time, repeatDelaySecond);
    }

    /// <summary>
    /// отменить все уведомления
    /// </summary>
    public static void CancelAllLocalNotifications()
    {
        UTNotifications.Manager.Instance.CancelAllNotifications();
    }

    public static void ScheduleLocalNotification(int id, string title, string message, int seconds, int repeatDelaySecond)
    {
        // A positive repeat delay selects the repeating schedule; zero or less schedules a single
        // notification.
        if (repeatDelaySecond > 0)
        {
            UTNotifications.Manager.Instance.ScheduleNotificationRepeating(seconds, repeatDelaySecond, title, message, id, null, null, -1, null);
        }
        else
        {
            UTNotifications.Manager.Instance.ScheduleNotification(seconds, title, message, id, null, null, -1, null);
        }
    }

    public static void ToastNotification(string title)
    {
        Debug.Log("ToastNotification: " + title);
    }
}

[Serializable]
public class PushDate
{
    public int count;
    public string time;
    public string text;

    public int id;

    public TimeSpan repeatTimeSpan;

    public PushDate(int id, string time, string text, int count, TimeSpan repeatTimeSpan)
    {
        this.id = id;
        this.time = time;
        this.text = text;
        this.count = count;
        this.repeatTimeSpan = repeatTimeSpan;
    }
}
