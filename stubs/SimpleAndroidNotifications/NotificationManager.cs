// Stand-in for Simple Android Notifications (Assets.SimpleAndroidNotifications): logs what it is asked to schedule or cancel.
using System;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon { Bell }

    public class NotificationParams
    {
        public int Id;
        public TimeSpan Delay;
        public string Title;
        public string Message;
        public string Ticker;
        public bool Sound;
        public bool Vibrate;
        public bool Light;
        public NotificationIcon SmallIcon;
        public Color SmallIconColor;
        public string LargeIcon;
    }

    public static class NotificationManager
    {
        public static void SendCustom(NotificationParams notificationParams)
        {
            // Only logs; unlike the plugin, no notification is scheduled or cancelled on a device.
            Debug.Log("Notification #" + notificationParams.Id + " in " + notificationParams.Delay + ": " + notificationParams.Title + " / " + notificationParams.Message);
        }

        public static void CancelAll()
        {
            Debug.Log("Notifications: cancel all");
        }
    }
}
