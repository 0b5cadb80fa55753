/*
 * Thin static wrappers around the FlurryAgent singleton. init hands it the API key from
 * SWProjectSettings, and start and end open and close a session. Both LogEvent overloads send an
 * event name, with or without parameters.
 */
using UnityEngine;
using System.Collections.Generic;

public class SWFlurryHelper {

	public static void init()
	{
		FlurryAgent.Instance.init(SWProjectSettings.flurryApiKey);
	}
	
	public static void start()
	{
		FlurryAgent.Instance.onStartSession();
	}
	
	public static void end()
	{
		FlurryAgent.Instance.onEndSession();
	}
	
	public static void LogEvent(string eventName)
	{
		// A null or empty prefix sends the name unchanged. Otherwise the prefix and a dot go in
		// front, so prefix "game" with event "Win" logs "game.Win".
		if(!string.IsNullOrEmpty(SWProjectSettings.flurryPrefix))
		{
			FlurryAgent.Instance.logEvent(SWProjectSettings.flurryPrefix + "." + eventName);
		}
		else
		{
			FlurryAgent.Instance.logEvent(eventName);
		}
	}
	
	public static void LogEvent(string eventId, Dictionary<string, string> parameters)
	{
		if(!string.IsNullOrEmpty(SWProjectSettings.flurryPrefix))
		{
			FlurryAgent.Instance.logEvent(SWProjectSettings.flurryPrefix + "." + eventId, parameters);
		}
		else
		{
			FlurryAgent.Instance.logEvent(eventId, parameters);
		}
	}
}
