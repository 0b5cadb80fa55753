// Stand-in for PlayMaker (PlayMakerFSM, HutongGames.PlayMaker.Fsm): a state machine component
// that runs a graph read from the output folder, Fsm/<FsmName>.json, written from the calls in src/.
// Format: {"start":"State", "global":{"EVENT":"State"}, "states":{"State":{
//   "actions":[{"call":"method", "target":"ObjectName", "arg":1, "send":"EVENT", "fsm":"FsmName",
//               "wait":0.5}], "events":{"EVENT":"Other State"}}}}
// Entering a state runs its actions in order. Per action: "call" sends the message (with "arg":
// string, int, float or bool, if given) to the "target" object found by name, else to the FSM's
// own object; "send" fires an event at the FSM named "fsm" on that object (default: this FSM);
// "wait" then pauses for that many seconds of engine time. When the last action is done and the
// state is still active, the FSM fires FINISHED. An event moves along the state's "events", else
// along "global"; an event neither knows is ignored. The start state is entered at Start or at
// the first event, whichever comes first.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
	HutongGames.PlayMaker.Fsm fsm;

	public string FsmName { get; set; }
	public HutongGames.PlayMaker.Fsm Fsm { get { return fsm ?? (fsm = new HutongGames.PlayMaker.Fsm(this)); } }
	public string ActiveStateName { get { return Fsm.ActiveStateName; } }

	public void SendEvent(string eventName) { Fsm.Event(eventName); }

	public static void BroadcastEvent(string eventName)
	{
		foreach (PlayMakerFSM m in FindObjectsOfType<PlayMakerFSM>()) m.SendEvent(eventName);
	}

	void Start() { Fsm.Begin(); }
	void Update() { Fsm.Tick(); }
}

namespace HutongGames.PlayMaker
{
	public class Fsm
	{
		class Act { public string call, target, send, fsm; public object arg; public float wait; }
		class State { public List<Act> actions = new List<Act>(); public Dictionary<string, string> events = new Dictionary<string, string>(); }
		class Graph { public string start; public Dictionary<string, State> states = new Dictionary<string, State>(); public Dictionary<string, string> global = new Dictionary<string, string>(); }

		static readonly Dictionary<string, Graph> graphs = new Dictionary<string, Graph>();
		readonly PlayMakerFSM owner;
		Graph graph;
		State state;
		int entry, resumeAt = -1;
		float resumeTime;

		internal Fsm(PlayMakerFSM owner) { this.owner = owner; }

		public string ActiveStateName { get; private set; } = "";

		public void Event(string eventName)
		{
			Begin();
			string next;
			if (state != null && state.events.TryGetValue(eventName, out next) || graph.global.TryGetValue(eventName, out next))
				SetState(next);
		}

		public void SetState(string stateName)
		{
			Load();
			State s;
			if (!graph.states.TryGetValue(stateName, out s)) { Debug.LogError(owner.FsmName + ": no state '" + stateName + "'"); return; }
			state = s;
			ActiveStateName = stateName;
			Run(++entry, 0);
		}

		internal void Begin()
		{
			if (graph != null) return;
			Load();
			if (graph.start != null) SetState(graph.start);
		}

		internal void Tick()
		{
			if (resumeAt >= 0 && Time.time >= resumeTime) { int i = resumeAt; resumeAt = -1; Run(entry, i); }
		}

		void Run(int myEntry, int from)
		{
			resumeAt = -1;
			for (int i = from; i < state.actions.Count; i++)
			{
				Act a = state.actions[i];
				GameObject go = a.target == null ? owner.gameObject : GameObject.Find(a.target);
				if (go == null) Debug.LogError(owner.FsmName + "/" + ActiveStateName + ": no object '" + a.target + "'");
				else
				{
					if (a.call != null)
					{
						if (a.arg == null) go.SendMessage(a.call); else go.SendMessage(a.call, a.arg);
					}
					if (a.send != null && entry == myEntry)
					{
						string name = a.fsm ?? owner.FsmName;
						foreach (PlayMakerFSM m in go.GetComponents<PlayMakerFSM>().Where(m => m && m.FsmName == name).ToList()) m.SendEvent(a.send);
					}
				}
				if (entry != myEntry) return;
				if (a.wait > 0) { resumeAt = i + 1; resumeTime = Time.time + a.wait; return; }
			}
			Event("FINISHED");
		}

		void Load()
		{
			if (graph != null) return;
			string name = owner.FsmName ?? "";
			if (!graphs.TryGetValue(name, out graph))
			{
				graph = new Graph();
				string file = Path.Combine(AppContext.BaseDirectory, "Fsm", name + ".json");
				if (File.Exists(file)) Parse(File.ReadAllText(file), graph);
				else Debug.LogError("PlayMaker: no graph file " + file);
				graphs[name] = graph;
			}
		}

		static void Parse(string json, Graph g)
		{
			JsonElement root = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }).RootElement;
			JsonElement e;
			if (root.TryGetProperty("start", out e)) g.start = e.GetString();
			if (root.TryGetProperty("global", out e)) Map(e, g.global);
			if (!root.TryGetProperty("states", out e)) return;
			foreach (JsonProperty sp in e.EnumerateObject())
			{
				State s = new State();
				JsonElement x;
				if (sp.Value.TryGetProperty("events", out x)) Map(x, s.events);
				if (sp.Value.TryGetProperty("actions", out x))
					foreach (JsonElement a in x.EnumerateArray())
						s.actions.Add(new Act { call = Str(a, "call"), target = Str(a, "target"), send = Str(a, "send"), fsm = Str(a, "fsm"),
							arg = a.TryGetProperty("arg", out x) ? Value(x) : null,
							wait = a.TryGetProperty("wait", out x) ? x.GetSingle() : 0f });
				g.states[sp.Name] = s;
			}
		}

		static void Map(JsonElement e, Dictionary<string, string> d) { foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = p.Value.GetString(); }
		static string Str(JsonElement e, string key) { JsonElement x; return e.TryGetProperty(key, out x) && x.ValueKind == JsonValueKind.String ? x.GetString() : null; }

		static object Value(JsonElement x)
		{
			int i;
			switch (x.ValueKind)
			{
				case JsonValueKind.String: return x.GetString();
				case JsonValueKind.Number: return x.TryGetInt32(out i) ? (object)i : x.GetSingle();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}
