// Stand-in for the Facebook SDK (Facebook.Unity): app events and invites are recorded and logged, nothing is sent.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public static class FB
	{
		/// <summary>Test hook: every LogAppEvent call, in order.</summary>
		public static readonly List<(string name, float? valueToSum, Dictionary<string, object> parameters)> LoggedEvents = new List<(string, float?, Dictionary<string, object>)>();

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			LoggedEvents.Add((logEvent, valueToSum, parameters));
			string args = parameters == null ? "" : " {" + string.Join(", ", parameters) + "}";
			UnityEngine.Debug.Log("FB event: " + logEvent + (valueToSum.HasValue ? " " + valueToSum.Value : "") + args);
		}

		public static class Mobile
		{
			/// <summary>Test hook: the link of every AppInvite call, in order. No dialog opens here.</summary>
			public static readonly List<Uri> Invites = new List<Uri>();

			public static void AppInvite(Uri appLinkUrl)
			{
				Invites.Add(appLinkUrl);
				UnityEngine.Debug.Log("FB invite: " + appLinkUrl);
			}
		}
	}
}
