/*
 * Sets up OneSignal push notifications and clears notifications shown by OneSignal when the app
 * resumes or a notification arrives. startThings performs the setup, and Start is empty.
 */
using UnityEngine;
using OneSignalPush;


public class OneSignalManager: Singleton<OneSignalManager> {

    static OneSignal.NotificationOpened HandleNotificationOpenedDelegate;
    static OneSignal.NotificationReceived HandleNotificationReceivedDelegate;

    void Start () {

	}

	/// <summary>
	/// The delegates are static and created only once, so repeated calls reuse the same handlers.
	/// Notifications received in focus are shown as system notifications.
	/// </summary>
	public void startThings(){
		if (HandleNotificationOpenedDelegate == null) {
			HandleNotificationOpenedDelegate = new OneSignal.NotificationOpened (HandleNotificationOpened);
		}
		if (HandleNotificationReceivedDelegate == null) {
			HandleNotificationReceivedDelegate = new OneSignal.NotificationReceived (NotificationReceived);
		}
		OneSignal.StartInit ("YOUR_ONESIGNAL_APP_ID", null)
			.HandleNotificationOpened (HandleNotificationOpenedDelegate)
				.InFocusDisplaying (OneSignal.OSInFocusDisplayOption.Notification)
					.HandleNotificationReceived(HandleNotificationReceivedDelegate)
						.EndInit ();

	}

    void OnApplicationPause(bool paused)
    {
        // paused is false on resume, so shown notifications are cleared when the app returns to
        // the foreground.
        if (!paused)
        {
            OneSignal.ClearOneSignalNotifications();
        }
    }


    static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
        Debug.Log("HandleNotificationOpened");
    }


    static void NotificationReceived(OSNotification notification)
    {
		Debug.Log("NotificationReceived");
        // Each received notification clears all shown OneSignal notifications.
        OneSignal.ClearOneSignalNotifications();
    }


}
