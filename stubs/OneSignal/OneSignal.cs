// Stand-in for the OneSignal push SDK (global class): logs the init; no push notifications arrive here.
using UnityEngine;

public class OSNotificationOpenedResult
{
}

public static class OneSignal
{
    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }

    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public static OSInFocusDisplayOption inFocusDisplayType = OSInFocusDisplayOption.InAppAlert;

    static OneSignal()
    {
        PluginLoop.Reset += () => inFocusDisplayType = OSInFocusDisplayOption.InAppAlert;
    }

    public class UnityBuilder
    {
        internal NotificationOpened notificationOpenedDelegate;

        public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
        {
            notificationOpenedDelegate = inNotificationOpenedDelegate;
            return this;
        }

        public void EndInit()
        {
            Debug.Log("OneSignal.EndInit");
        }
    }

    public static UnityBuilder StartInit(string appID)
    {
        Debug.Log("OneSignal.StartInit");
        return new UnityBuilder();
    }
}
