using System;
using System.Collections.Generic;
using Facebook.Unity;

/// <summary>
/// Analytics events and app invites through the Facebook SDK.
/// </summary>
public class FBManager : Singleton<FBManager>
{
	public void LogAppEvent(string name)
	{
		FB.LogAppEvent(name);
	}

	public void LogAppEvent(string name, int value)
	{
		FB.LogAppEvent(name, value);
	}

	public void LogAppEvent(string name, float value)
	{
		FB.LogAppEvent(name, value);
	}

	/// <summary>
	/// The values go as parameters "value0", "value1", ... of the event.
	/// </summary>
	public void LogAppEvent(string name, int[] values)
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		for (int i = 0; i < values.Length; i++) {
			parameters["value" + i] = values[i];
		}
		FB.LogAppEvent(name, null, parameters);
	}

	public void appInvite(string uri)
	{
		FB.Mobile.AppInvite(uri == null ? null : new Uri(uri));
	}
}
