// Stand-in for Unity Ads (UnityEngine.Advertisements): a plain ad service with no network, so no ad is ever ready
// and Show reports Failed.
// Test-only: TestAdReady and TestShowResult are settable ONLY by tests. With TestAdReady = true every placement is
// ready and Show reports TestShowResult (default Skipped, never Finished unless the test sets it).
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static bool TestAdReady;
		public static ShowResult TestShowResult = ShowResult.Skipped;

		public static bool IsReady(string placementId) { return TestAdReady; }

		public static void Show(string placementId) { Show(placementId, null); }

		public static void Show(string placementId, ShowOptions showOptions)
		{
			var result = IsReady(placementId) ? TestShowResult : ShowResult.Failed;
			if (showOptions != null && showOptions.resultCallback != null)
				showOptions.resultCallback(result);
		}
	}
}
