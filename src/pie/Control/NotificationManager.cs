/*
 * Sets up local notifications and OneSignal push. It keeps one local notification, id 1, that
 * announces full keys, scheduled from KeyTimer's estimate.
 */
using UnityEngine;
using UTNotifications;

namespace pie.Control
{
public class NotificationManager : MonoBehaviour
{
	public void Initialize()
	{
		Manager.Instance.Initialize(false, 0, false);

		OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID", null)
			.HandleNotificationOpened(HandleNotificationOpened)
			.EndInit();
		// Push notifications that arrive while the app is in focus are shown as system
		// notifications.
		OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;
	}

	public void UpdateKeyNotification()
	{
		// This does nothing until the local notification manager has been initialized.
		if (!Manager.Instance.Initialized) { return; }
		
		if (!PlayerDataManager.Currencies.HasMaxKeys())
		{
			int secondsToMaxKeys = Game.KeyTimer.GetTimeToMaxKeys();

			// The delay comes from GetTimeToMaxKeys, which is only meaningful below the maximum.
			// The else branch covers the case where keys are already full.
			Manager.Instance.ScheduleNotification(
				secondsToMaxKeys,
				"Full keys",
				"Your keys have refilled completely!",
				1,
				null, null, -1, null
			);

			Debug.Log("Key notification scheduled in " + secondsToMaxKeys + " seconds.");
		}
		else
		{
			Manager.Instance.CancelNotification(1);
			Debug.Log("Key notification canceled.");
		}
	}

	static void HandleNotificationOpened(OSNotificationOpenedResult result)
	{		
	}
}

}
