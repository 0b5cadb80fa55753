// The start: a console program that does what the Unity player does for this game. It registers
// the scenes and prefabs, loads StartScene, runs frames (30 a second) and takes typed commands from
// standard input, one per line:
//   click NAME | tap X Y | drag X1 Y1 X2 Y2 | key escape | type NAME TEXT | wait SECONDS | screen | quit
// Options: --data DIR (the data folder), --fast (frames as fast as they go), --scene NAME (the first
// scene), --seed N (the same random numbers each run), --set FIELD=VALUE (a settings field for this
// run, e.g. --set _useUNetAndCrossNet=true), --tnet-server [--port N] (runs the TNet server
// stand-in instead of the game).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
	static readonly BlockingCollection<string> input = new BlockingCollection<string>();
	static bool fast;
	static float waitUntil;
	static volatile bool killed;

	static int Main(string[] args)
	{
		if (args.Length > 0 && args[0] == "--tnet-server") return TNet.ServerMain.Run(args.Skip(1).ToArray());
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
		string scene = "StartScene";
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--fast") fast = true;
			else if (args[i] == "--data") Application.persistentDataPath = args[++i];
			else if (args[i] == "--scene") scene = args[++i];
			else if (args[i] == "--seed") UnityEngine.Random.InitState(int.Parse(args[++i]));
		}
		UnityEngine.Debug.Sink = line => Console.WriteLine(line);
		Scenes.Register();
		for (int i = 0; i < args.Length - 1; i++) if (args[i] == "--set") Set(args[++i]);
		Thread reader = new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null) input.Add(line);
			input.Add(null);
		}) { IsBackground = true };
		reader.Start();
		// A phone ends an app only after it went to the background: a kill (SIGTERM) pauses the game
		// and takes its focus away, then the process ends.
		using PosixSignalRegistration term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; killed = true; input.Add(""); });

		Engine.LoadScene(scene);
		Stopwatch clock = Stopwatch.StartNew();
		long frame = 0;
		while (!Engine.QuitRequested)
		{
			if (killed)
			{
				foreach (GameObject g in UnityEngine.Object.FindObjectsOfType<GameObject>())
				{
					g.SendMessage("OnApplicationPause", true, SendMessageOptions.DontRequireReceiver);
					g.SendMessage("OnApplicationFocus", false, SendMessageOptions.DontRequireReceiver);
				}
				break;
			}
			string line;
			if (Time.realtimeSinceStartup >= waitUntil && input.TryTake(out line, fast ? Timeout.Infinite : 0))
			{
				if (line == null) break;
				Command(line.Trim());
			}
			Engine.Step();
			frame++;
			if (!fast)
			{
				long ahead = (long)(frame * Engine.FrameTime * 1000) - clock.ElapsedMilliseconds;
				if (ahead > 0) Thread.Sleep((int)ahead);
			}
		}
		if (killed) PlayerPrefs.Save(); else Engine.Quit();
		return 0;
	}

	static void Command(string line)
	{
		if (line.Length == 0 || line.StartsWith("#")) return;
		Console.WriteLine("> " + line);
		string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		try
		{
			switch (w[0])
			{
				case "click": Click(line.Substring(6).Trim()); break;
				case "tap": EasyTouch.RaiseTap(new Vector2(F(w[1]), F(w[2]))); break;
				case "drag": EasyTouch.RaiseDrag(new Vector2(F(w[1]), F(w[2])), new Vector2(F(w[3]), F(w[4]))); break;
				case "key": if (w[1] != "escape" || !ProgressDialogHelper.Cancel()) Input.PressKey(w[1] == "escape" ? KeyCode.Escape : (KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); break;
				case "type": Type(w[1], line.Substring(line.IndexOf(w[1], 5) + w[1].Length).Trim()); break;
				case "wait": waitUntil = Time.realtimeSinceStartup + F(w[1]); break;
				case "screen": Console.Write(Show.Screen()); break;
				case "quit": Engine.QuitRequested = true; break;
				default: Console.WriteLine("unknown command: " + w[0]); break;
			}
		}
		catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
		{
			Console.WriteLine("bad command: " + line);
		}
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	// --set FIELD=VALUE: a [SerializeField] field of the settings asset, for this run only.
	static void Set(string assignment)
	{
		int eq = assignment.IndexOf('=');
		System.Reflection.FieldInfo f = eq < 0 ? null : typeof(SWProjectSettings).GetField(assignment.Substring(0, eq), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
		if (f == null) { Console.WriteLine("no setting named " + assignment); return; }
		string v = assignment.Substring(eq + 1);
		f.SetValue(SWProjectSettings.Instance, f.FieldType.IsEnum ? Enum.Parse(f.FieldType, v, true) : Convert.ChangeType(v, f.FieldType, CultureInfo.InvariantCulture));
	}

	// The named object that a player can reach: active, on screen first.
	static GameObject Reach(string name)
	{
		return UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.name == name)
			.OrderBy(g => Show.OnScreen(g) ? 0 : 1).FirstOrDefault();
	}

	static void Click(string name)
	{
		if (DialogHelper.Press(name)) return;
		GameObject go = Reach(name);
		tk2dUIItem item = go == null ? null : go.GetComponent<tk2dUIItem>();
		Button button = go == null ? null : go.GetComponent<Button>();
		if (item != null && item.SimulateClick()) return;
		if (button != null && button.interactable && button.isActiveAndEnabled) { button.Press(); return; }
		Console.WriteLine("nothing to click named " + name);
	}

	static void Type(string name, string text)
	{
		GameObject go = Reach(name);
		InputField field = go == null ? null : go.GetComponent<InputField>();
		if (field == null) Console.WriteLine("no input field named " + name);
		else field.Type(text);
	}
}
