// Stands in for the Google Analytics helper behaviour: records the configured account and the events
// handed to it (kept in Events, logged).
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsHelper : MonoBehaviour
{
	public static readonly List<string> Events = new List<string>();
	public string accountId, domainName;

	public void Settings(string accountId, string domainName)
	{
		this.accountId = accountId;
		this.domainName = domainName;
		Debug.Log("GoogleAnalytics: account " + accountId + " for " + domainName);
	}

	public void LogEvent(string category, string action, string label, int value)
	{
		string e = string.Format("{0}/{1}/{2}/{3}", category, action, label, value);
		Events.Add(e);
		Debug.Log("GoogleAnalytics event: " + e);
	}
}
