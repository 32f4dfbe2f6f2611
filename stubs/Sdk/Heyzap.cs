// Stand-in for the Heyzap ads SDK: an incentivized video that is always in stock and "watched" to the end at once.
namespace Heyzap
{
	public static class HeyzapAds
	{
		public static void Start(string publisherId, int options) { UnityEngine.Debug.Log("Heyzap: started (" + publisherId + ", " + options + ")"); }
		public static void ShowMediationTestSuite() { UnityEngine.Debug.Log("Heyzap: mediation test suite is not available here"); }
	}

	public static class HZIncentivizedAd
	{
		public delegate void AdDisplayListener(string state, string tag);

		/// <summary>Test hook: while false, Fetch finds no ad (IsAvailable stays false). Only tests set it.</summary>
		public static bool FetchFindsAd = true;

		static AdDisplayListener listener;
		static bool available;

		public static void SetDisplayListener(AdDisplayListener displayListener) { listener = displayListener; }
		public static void Fetch() { if (FetchFindsAd) available = true; }
		public static bool IsAvailable() { return available; }

		/// <summary>Plays the fetched ad through at once and reports "incentivized_result_complete"; without one it reports "show_failed".</summary>
		public static void Show()
		{
			string state = available ? "incentivized_result_complete" : "show_failed";
			available = false;
			UnityEngine.Debug.Log("Heyzap: incentivized ad " + state);
			if (listener != null) listener(state, "default");
		}
	}
}
