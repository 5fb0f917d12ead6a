using UnityEngine;

/// <summary>
/// Analytics events, handed to the GoogleAnalyticsHelper on _GoogleAnalytics2 unless the
/// DisableMetrics setting is on; dropped when that object is not there.
/// </summary>
public static class Metrics {

	public static void CustomEvent(string category, string action, int value = 0) {
		if (Settings.GetVal<bool>("DisableMetrics")) {
			return;
		}
		GameObject go = GameObject.Find("_GoogleAnalytics2");
		GoogleAnalyticsHelper helper = go == null ? null : go.GetComponent<GoogleAnalyticsHelper>();
		if (helper != null) {
			helper.LogEvent(category, action, string.Empty, value);
		}
	}
}
