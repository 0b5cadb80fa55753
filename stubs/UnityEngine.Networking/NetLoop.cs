// Stand-in support shared by the network stand-ins (UNet, legacy Network, CrossNet, Bluetooth):
// socket threads queue their events here and a hidden MonoBehaviour runs them on the main thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace UnityEngine.Networking
{
	internal sealed class NetLoop : MonoBehaviour
	{
		static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
		static NetLoop pump;

		// Call from the main thread before anything can be posted.
		internal static void Ensure()
		{
			if (pump != null) return;
			GameObject go = new GameObject("[NetworkEvents]");
			pump = go.AddComponent<NetLoop>();
			DontDestroyOnLoad(go);
		}

		internal static void Post(Action a) { queue.Enqueue(a); }

		void Update()
		{
			Action a;
			while (queue.TryDequeue(out a))
			{
				try { a(); } catch (Exception e) { Debug.LogException(e); }
			}
		}

		// Unity's network messages go to every script in the scene.
		internal static void Notify(string method, object arg)
		{
			HashSet<GameObject> seen = new HashSet<GameObject>();
			foreach (MonoBehaviour mb in FindObjectsOfType(typeof(MonoBehaviour)))
				if (mb && seen.Add(mb.gameObject)) mb.gameObject.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
		}

		// A folder shared by the copies on this machine (discovery files, match lists, Bluetooth adverts).
		internal static string SharedDir(string sub)
		{
			string root = Environment.GetEnvironmentVariable("FLEETBATTLE_NET_DIR");
			if (string.IsNullOrEmpty(root)) root = Path.Combine(Path.GetTempPath(), "fleetbattle-net");
			string dir = Path.Combine(root, sub);
			Directory.CreateDirectory(dir);
			return dir;
		}

		internal static int Pid { get { return Environment.ProcessId; } }

		internal static bool Alive(int pid)
		{
			try { return !Process.GetProcessById(pid).HasExited; } catch { return false; }
		}

		// Files of "key=value" lines, written whole so a reader never sees half a file.
		internal static Dictionary<string, string> ReadFields(string path)
		{
			Dictionary<string, string> d = new Dictionary<string, string>();
			try
			{
				foreach (string line in File.ReadAllLines(path))
				{
					int i = line.IndexOf('=');
					if (i > 0) d[line.Substring(0, i)] = line.Substring(i + 1);
				}
			}
			catch (IOException) { return null; }
			int pid;
			if (d.ContainsKey("pid") && int.TryParse(d["pid"], out pid) && Alive(pid)) return d;
			try { File.Delete(path); } catch (IOException) { }   // left by a copy that has ended
			return null;
		}

		internal static void WriteFields(string path, Dictionary<string, string> d)
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> kv in d) lines.Add(kv.Key + "=" + (kv.Value ?? "").Replace('\n', ' '));
			string tmp = path + "." + Pid + ".tmp";
			File.WriteAllLines(tmp, lines);
			File.Move(tmp, path, true);
		}
	}
}
