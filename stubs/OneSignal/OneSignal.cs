// Stand-in for the OneSignal push SDK (global class): logs the init; no push notifications arrive here.
using UnityEngine;

public class OSNotificationOpenedResult
{
}

public static class OneSignal
{
    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }

    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    // Set by the game; nothing is shown here either way.
    public static OSInFocusDisplayOption inFocusDisplayType = OSInFocusDisplayOption.InAppAlert;

    public class UnityBuilder
    {
        // No notification is ever opened, so the handler is never called.
        public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
        {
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
