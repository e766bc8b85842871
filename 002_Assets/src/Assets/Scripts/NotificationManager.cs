using System;
using UnityEngine;

// Local notifications: the reminders the game leaves with the device when it goes to the background or
// quits (AP full again, taxes ready to collect), cleared when it comes back. What is scheduled and cleaned
// is the game's own; the device's notification service is a plain stand-in that logs what it is given.
public static class NotificationManager
{
	public class LocalNotification
	{
		public string text;
		public DateTime fireDate;
	}

	public static void StartNotification()
	{
		CleanNotification();

		if (NetworkManager.Instance == null || NetworkManager.Instance.neverEnterGame)
		{
			return;
		}

		DateTime now = DateTime.Now;

		// One AP comes back every AP_RECOVER_INTERVAL seconds after the last sync.
		if (Player.AP < Player.AP_Limit)
		{
			double sinceLastRecover = GameSystem.GetCurrentServerTime() - Player.APLastSyncTimes / 1000.0;
			double secondsToFull = (Player.AP_Limit - Player.AP) * Constant.AP_RECOVER_INTERVAL - sinceLastRecover;
			Schedule(LocalizationTool.GetText("notification_ap_full"), now.AddSeconds(Math.Max(secondsToFull, 1d)));
		}

		if (Player.TaxTimer > 0f)
		{
			Schedule(LocalizationTool.GetText("notification_tax_ready"), now.AddSeconds(Player.TaxTimer));
		}
	}

	public static void CleanNotification()
	{
		DeviceCancelAll();
	}

	private static void Schedule(string text, DateTime fireDate)
	{
		LocalNotification notification = new LocalNotification();
		notification.text = text;
		notification.fireDate = fireDate;
		DeviceSchedule(notification);
	}

	// Stand-in for the device's notification service.
	private static void DeviceSchedule(LocalNotification notification)
	{
		Debug.Log("NotificationManager -> device : schedule \"" + notification.text + "\" at " + notification.fireDate.ToString("yyyy-MM-dd HH:mm:ss"));
	}

	private static void DeviceCancelAll()
	{
		Debug.Log("NotificationManager -> device : cancel all");
	}
}
