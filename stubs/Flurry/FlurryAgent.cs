// Stand-in for Flurry Analytics (FlurryAgent): written from the calls in src/SWFlurryHelper.cs.
// Sessions and events are recorded in FlurryAgent.Events and written to the log; nothing is sent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FlurryAgent
{
    static readonly FlurryAgent instance = new FlurryAgent();
    public static FlurryAgent Instance { get { return instance; } }

    /// <summary>Recorded in order, e.g. "init", "session start", "quickchat {emoji=3}", "session end".</summary>
    public static readonly List<string> Events = new List<string>();

    public void init(string apiKey) { Record("init"); }
    public void onStartSession() { Record("session start"); }
    public void onEndSession() { Record("session end"); }
    public void logEvent(string eventId) { Record(eventId); }

    public void logEvent(string eventId, Dictionary<string, string> parameters)
    {
        Record(eventId + " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}");
    }

    static void Record(string what)
    {
        Events.Add(what);
        Debug.Log("Flurry: " + what);
    }
}
