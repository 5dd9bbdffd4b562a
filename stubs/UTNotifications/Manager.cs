// Stand-in for UTNotifications: local notifications are recorded, not shown. Manager.Instance keeps
// the scheduled ones (Scheduled, queryable) until they are cancelled.
using System;
using System.Collections.Generic;

namespace UTNotifications
{
    public class Button { }

    public class ScheduledNotification
    {
        public int Id;
        public string Title;
        public string Text;
        public DateTime TriggerAt;
        public int IntervalSeconds;

        public override string ToString() => "#" + Id + " at " + TriggerAt.ToString("yyyy-MM-dd HH:mm") + " every " + IntervalSeconds + " s: " + Title + " / " + Text;
    }

    public class Manager
    {
        public static Manager Instance { get; } = new Manager();

        private readonly List<ScheduledNotification> scheduled = new List<ScheduledNotification>();

        public IReadOnlyList<ScheduledNotification> Scheduled => scheduled;

        public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
            => true;

        /// <summary>
        /// The user data, profile, badge number and buttons are dropped, and nothing reaches the
        /// device; UTNotifications hands them to the platform notification it posts.
        /// </summary>
        public void ScheduleNotification(int triggerInSeconds, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1, ICollection<Button> buttons = null)
            => Schedule(triggerInSeconds, 0, title, text, id);

        public void ScheduleNotificationRepeating(int firstTriggerInSeconds, int intervalSeconds, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1, ICollection<Button> buttons = null)
            => Schedule(firstTriggerInSeconds, intervalSeconds, title, text, id);

        /// <summary>A notification with the id of one already scheduled replaces it.</summary>
        private void Schedule(int inSeconds, int intervalSeconds, string title, string text, int id)
        {
            scheduled.RemoveAll(n => n.Id == id);
            scheduled.Add(new ScheduledNotification { Id = id, Title = title, Text = text, TriggerAt = DateTime.Now.AddSeconds(inSeconds), IntervalSeconds = intervalSeconds });
        }

        public void CancelAllNotifications() => scheduled.Clear();
    }
}
