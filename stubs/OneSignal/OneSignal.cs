/*
 * Stand-in for the OneSignal push SDK: the init chain, tags and clearing print a line each; a
 * notification that the player's "push" command delivers reaches the handler set with
 * HandleNotificationOpened, as an opened notification would.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OSNotificationPayload
{
	public string notificationID = "", title = "", subtitle = "", body = "", launchURL, bigPicture, sound;
	public Dictionary<string, object> additionalData = new Dictionary<string, object>();
}
public class OSNotification
{
	public bool isAppInFocus, shown = true;
	public OSNotificationPayload payload = new OSNotificationPayload();
}
public class OSNotificationAction { public string actionID; }
public class OSNotificationOpenedResult
{
	public OSNotificationAction action = new OSNotificationAction();
	public OSNotification notification = new OSNotification();
}

public static class OneSignal
{
	public enum OSInFocusDisplayOption { None, InAppAlert, Notification }
	public delegate void NotificationOpened(OSNotificationOpenedResult result);

	static NotificationOpened opened;
	internal static bool initialized;
	public static readonly Dictionary<string, string> Tags = new Dictionary<string, string>();

	public class UnityBuilder
	{
		internal NotificationOpened onOpened;
		public UnityBuilder HandleNotificationOpened(NotificationOpened handler) { onOpened = handler; return this; }
		public UnityBuilder InFocusDisplaying(OSInFocusDisplayOption option) { return this; }
		public void EndInit()
		{
			opened = onOpened;
			initialized = true;
			Host.Print("push: initialised");
		}
	}

	public static UnityBuilder StartInit(string appId, string googleProjectNumber = null)
	{
		Host.Print("push: init " + appId);
		return new UnityBuilder();
	}
	public static void SendTag(string key, string value) { Tags[key] = value; Host.Print("push: tag " + key + "=" + value); }
	public static void SendTags(Dictionary<string, string> tags)
	{
		foreach (var kv in tags) Tags[kv.Key] = kv.Value;
		Host.Print("push: tags " + string.Join(", ", tags.Select(kv => kv.Key + "=" + kv.Value)));
	}
	public static void ClearOneSignalNotifications() { Host.Print("push: notifications cleared"); }

	/// <summary>The device opens a notification (the player's push command); false when the SDK was not initialised.</summary>
	public static bool Deliver(OSNotificationPayload payload)
	{
		if (!initialized || opened == null) return false;
		opened(new OSNotificationOpenedResult { notification = new OSNotification { payload = payload } });
		return true;
	}
	public static void Reset() { opened = null; initialized = false; Tags.Clear(); }
}
