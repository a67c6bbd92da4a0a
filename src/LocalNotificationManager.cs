/*
 * Keeps two reminder notifications pending while the app is in the background. Losing focus or
 * quitting cancels all notifications, then schedules one at 48 hours and one at 72 hours, each
 * with a randomly chosen localized text. Gaining focus cancels them. The title and texts come from
 * LocalizingStringManager.
 */
using System;
using Assets.SimpleAndroidNotifications;
using UnityEngine;

public class LocalNotificationManager : MonoSingleton<LocalNotificationManager>
{
	private void Start()
	{
		Init_Notification();
	}

	private void Init_Notification()
	{
	}

	private string GetNotiString()
	{
		// Range(int, int) excludes the maximum, so textIndex is 0 or 1 and picks one of the two texts.
		int textIndex = UnityEngine.Random.Range(0, 2);
		string result = string.Empty;
		switch (textIndex)
		{
		case 0:
			result = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("LOCAL_PUSH_48H_OR_72H_1");
			break;
		case 1:
			result = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("LOCAL_PUSH_48H_OR_72H_2");
			break;
		}
		return result;
	}

	private void SetNotification()
	{
		string title = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("APP_NAME");
		string body = GetNotiString();
		// 48 * 60 * 60 gives 172800 seconds. Each call draws its own text, so the two reminders
		// may show the same line or different ones.
		ScheduleNotification(0, body, title, body, 48 * 60 * 60);
		body = GetNotiString();
		ScheduleNotification(1, body, title, body, 72 * 60 * 60);
	}

	private void ScheduleNotification(int id, string ticker, string title, string body, int second)
	{
		NotificationParams notificationParams = new NotificationParams
		{
			Id = UnityEngine.Random.Range(0, int.MaxValue),
			Delay = TimeSpan.FromSeconds(second),
			Title = title,
			Message = body,
			Ticker = ticker,
			Sound = true,
			Vibrate = true,
			Light = true,
			SmallIcon = NotificationIcon.Bell,
			SmallIconColor = new Color(0f, 0.5f, 0f),
			LargeIcon = "app_icon"
		};
		NotificationManager.SendCustom(notificationParams);
	}

	private void CancelAllNotification()
	{
		NotificationManager.CancelAll();
	}

	private void OnApplicationFocus(bool focusStatus)
	{
		if (!focusStatus)
		{
			// Cancelling before scheduling means repeated focus losses leave only the latest pair
			// pending instead of piling up.
			CancelAllNotification();
			SetNotification();
		}
		else
		{
			CancelAllNotification();
		}
	}

	private void OnApplicationQuit()
	{
		CancelAllNotification();
		SetNotification();
	}
}
