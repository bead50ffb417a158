// Stand-in for the OneSignal push notification SDK (the device's service): initialisation is
// recorded and logged.
using UnityEngine;

public class OSNotificationOpenedResult
{
}

public class OneSignal
{
    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }

    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public class Builder
    {
        internal string appId;
        internal NotificationOpened opened;

        public Builder HandleNotificationOpened(NotificationOpened handler)
        {
            opened = handler;
            return this;
        }

        /// <summary>
        /// Only records the app id; no device registration happens, and the opened handler is never
        /// called.
        /// </summary>
        public void EndInit()
        {
            AppId = appId;
            Debug.Log("OneSignal: initialised for app " + appId);
        }
    }

    public static string AppId { get; private set; }

    public static OSInFocusDisplayOption inFocusDisplayType { get; set; }

    public static Builder StartInit(string appId, string googleProjectNumber = null)
    {
        return new Builder { appId = appId };
    }
}
