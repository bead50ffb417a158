// Stand-in for UTNotifications (the device's local notifications): keeps each pending notification
// by id with its delay and texts; scheduling and cancelling are logged.
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
    public class Manager
    {
        public class Notification
        {
            public int TriggerInSeconds;
            public string Title;
            public string Text;
        }

        public static Manager Instance { get; } = new Manager();

        public bool Initialized { get; private set; }

        public readonly Dictionary<int, Notification> Pending = new Dictionary<int, Notification>();

        public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
        {
            Initialized = true;
            Debug.Log("UTNotifications: initialised");
            return true;
        }

        public void ScheduleNotification(int triggerInSeconds, string title, string text, int id,
            IDictionary<string, string> userData, string notificationProfile, int badgeNumber, ICollection<string> buttons)
        {
            // Only the delay, title and text are kept; nothing is shown on the device, as the real
            // manager would do once the delay passes.
            Pending[id] = new Notification { TriggerInSeconds = triggerInSeconds, Title = title, Text = text };
            Debug.Log("UTNotifications: #" + id + " '" + title + "' in " + triggerInSeconds + " s");
        }

        public void CancelNotification(int id)
        {
            Pending.Remove(id);
            Debug.Log("UTNotifications: #" + id + " cancelled");
        }
    }
}
