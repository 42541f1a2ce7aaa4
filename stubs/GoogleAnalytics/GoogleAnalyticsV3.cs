// Stand-in for the Google Analytics V3 Unity plugin: keeps each hit and writes it with Debug.Log; sends nothing.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	public static GoogleAnalyticsV3 instance;
	public string bundleVersion;
	internal List<string> hits = new List<string>();

	static GoogleAnalyticsV3() { Host.reset += () => instance = null; }

	/// <summary>
	/// In this stub nothing sets instance, so this gives null until other code assigns it; the
	/// plugin's own component sets it when it initializes.
	/// </summary>
	public static GoogleAnalyticsV3 getInstance() => instance;
	public void LogScreen(string title) => Hit("screen " + title);
	public void LogEvent(string category, string action, string label, long value) => Hit($"event {category}/{action}/{label}/{value}");
	public void LogEvent(EventHitBuilder builder) => Hit("event " + builder);

	void Hit(string hit)
	{
		hits.Add(hit);
		Debug.Log("GoogleAnalytics " + bundleVersion + ": " + hit);
	}
}

public class EventHitBuilder
{
	string category, action, metrics = "";
	long value;

	public EventHitBuilder SetEventCategory(string eventCategory) { category = eventCategory; return this; }
	public EventHitBuilder SetEventAction(string eventAction) { action = eventAction; return this; }
	public EventHitBuilder SetEventValue(long eventValue) { value = eventValue; return this; }
	public EventHitBuilder SetCustomMetric(int metricNumber, string metricValue) { metrics += $" metric{metricNumber}={metricValue}"; return this; }
	public override string ToString() => $"{category}/{action}//{value}{metrics}";
}
