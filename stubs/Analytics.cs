// Stand-in for the Google Analytics plug-in (GoogleAnalyticsV4): each call logs one line to the console; no network.
using System;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	public void StartSession() { Console.WriteLine("Analytics: StartSession"); }
	public void StopSession() { Console.WriteLine("Analytics: StopSession"); }
	public void LogScreen(string title) { Console.WriteLine("Analytics: LogScreen " + title); }

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		Console.WriteLine("Analytics: LogEvent " + eventCategory + "/" + eventAction + "/" + eventLabel + "/" + value);
	}
}
