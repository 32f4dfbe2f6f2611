// Stand-in for the OneSignal push SDK: records the init and lets a test raise notifications.
namespace OneSignalPush
{
	public class OSNotification { }
	public class OSNotificationOpenedResult { }

	public static class OneSignal
	{
		public delegate void NotificationReceived(OSNotification notification);
		public delegate void NotificationOpened(OSNotificationOpenedResult result);
		public enum OSInFocusDisplayOption { None, InAppAlert, Notification }

		/// <summary>Test hooks: the last finished init (null before EndInit) and how often notifications were cleared.</summary>
		public static UnityBuilder initialized;
		public static int clearCount;

		public class UnityBuilder
		{
			public string appID;
			public NotificationReceived notificationReceivedDelegate;
			public NotificationOpened notificationOpenedDelegate;
			public OSInFocusDisplayOption inFocusDisplayType = OSInFocusDisplayOption.InAppAlert;

			public UnityBuilder HandleNotificationReceived(NotificationReceived inNotificationReceivedDelegate) { notificationReceivedDelegate = inNotificationReceivedDelegate; return this; }
			public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate) { notificationOpenedDelegate = inNotificationOpenedDelegate; return this; }
			public UnityBuilder InFocusDisplaying(OSInFocusDisplayOption display) { inFocusDisplayType = display; return this; }
			public void EndInit()
			{
				initialized = this;
				UnityEngine.Debug.Log("OneSignal: initialised app " + appID + ", in focus " + inFocusDisplayType);
			}
		}

		public static UnityBuilder StartInit(string appID, string googleProjectNumber = null)
		{
			return new UnityBuilder { appID = appID };
		}

		public static void ClearOneSignalNotifications()
		{
			clearCount++;
			UnityEngine.Debug.Log("OneSignal: notifications cleared");
		}

		/// <summary>Test hook: delivers a notification to the received handler of the last init.</summary>
		public static void RaiseNotificationReceived(OSNotification notification)
		{
			initialized?.notificationReceivedDelegate?.Invoke(notification);
		}
	}
}
