// Stand-in for Unity's legacy networking in namespace UnityEngine (Network, NetworkView, the RPC
// attribute, RPCMode, NetworkPlayer, MasterServer, HostData and their enums), written from the
// calls in src/. Loopback TCP; frames are [int length][byte kind][payload]. Connection events go to
// every script as Unity's messages (OnServerInitialized, OnPlayerConnected, OnConnectedToServer,
// OnPlayerDisconnected, OnDisconnectedFromServer, OnMasterServerEvent) on the main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine.Networking;

namespace UnityEngine
{
	/// <summary>
	/// Unity's RPCMode also has Server, All and buffered modes; this stub has only Others.
	/// </summary>
	public enum RPCMode { Others }
	public enum NetworkDisconnection { LostConnection, Disconnected }
	public enum NetworkConnectionError { NoError, CreateSocketOrThreadFailure, ConnectionFailed }
	public enum MasterServerEvent { RegistrationSucceeded, HostListReceived }

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RPC : Attribute { }

	public struct NetworkPlayer
	{
		internal int index;
		internal NetworkPlayer(int index) { this.index = index; }

		public override string ToString() { return index.ToString(); }
	}

	public sealed class HostData
	{
		public string gameType, gameName, comment, guid;
		public string[] ip;
		public int connectedPlayers;
		/// <summary>
		/// HostData.port is a public field in Unity; here it is internal.
		/// </summary>
		internal int port;
	}

	public static class Network
	{
		const byte KindRpc = 1, KindBye = 2;

		class Peer
		{
			public TcpClient tcp;
			public NetworkPlayer player;
			public bool closed;
			public volatile bool bye;
		}

		static TcpListener listener;
		static readonly List<Peer> peers = new List<Peer>();
		static Peer server;
		static int nextIndex, maxConnections;
		internal static int serverPort;
		internal static bool isServer { get { return listener != null; } }
		internal static int playerCount { get { return peers.Count; } }

		/// <summary>
		/// useNat is ignored here; in Unity it turns on NAT punch-through.
		/// </summary>
		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			NetLoop.Ensure();
			if (listener != null || server != null) return NetworkConnectionError.CreateSocketOrThreadFailure;
			TcpListener l = new TcpListener(IPAddress.Loopback, listenPort);
			try { l.Start(); }
			catch (SocketException e) { Debug.LogError("Network: cannot listen on port " + listenPort + ": " + e.SocketErrorCode); return NetworkConnectionError.CreateSocketOrThreadFailure; }
			listener = l;
			serverPort = listenPort;
			maxConnections = connections;
			nextIndex = 1;
			Thread t = new Thread(() =>
			{
				try
				{
					while (true)
					{
						TcpClient c = l.AcceptTcpClient();
						NetLoop.Post(() =>
						{
							if (listener != l || peers.Count >= maxConnections) { c.Close(); return; }
							Peer p = new Peer { tcp = c, player = new NetworkPlayer(nextIndex++) };
							peers.Add(p);
							Read(p);
							MasterServer.Refresh();
							NetLoop.Notify("OnPlayerConnected", p.player);
						});
					}
				}
				catch (Exception) { }
			});
			t.IsBackground = true;
			t.Start();
			NetLoop.Post(() => NetLoop.Notify("OnServerInitialized", null));
			return NetworkConnectionError.NoError;
		}

		/// <summary>
		/// Unity's Connect is asynchronous and reports failure through OnFailedToConnect; this stub
		/// connects synchronously on the calling thread and never sends OnFailedToConnect.
		/// </summary>
		public static NetworkConnectionError Connect(string IP, int remotePort)
		{
			NetLoop.Ensure();
			if (listener != null || server != null) return NetworkConnectionError.ConnectionFailed;
			TcpClient c = new TcpClient();
			try { c.Connect(IP, remotePort); }
			catch (SocketException) { c.Close(); return NetworkConnectionError.ConnectionFailed; }
			server = new Peer { tcp = c, player = new NetworkPlayer(0) };
			Read(server);
			NetLoop.Post(() => NetLoop.Notify("OnConnectedToServer", null));
			return NetworkConnectionError.NoError;
		}

		public static NetworkConnectionError Connect(HostData hostData) { return Connect(hostData.ip[0], hostData.port); }

		// Closes this side; the other side hears of it (Disconnected), this side gets no message.
		public static void Disconnect()
		{
			// Unity also sends OnDisconnectedFromServer to the side that calls Disconnect; this
			// stub does not.
			if (listener != null)
			{
				listener.Stop();
				listener = null;
				foreach (Peer p in peers) Close(p);
				peers.Clear();
				MasterServer.Refresh();
			}
			if (server != null) { Close(server); server = null; }
		}

		static void Close(Peer p)
		{
			if (p.closed) return;
			p.closed = true;
			Write(p, KindBye, new byte[0]);
			p.tcp.Close();
		}

		static void Write(Peer p, byte kind, byte[] data)
		{
			byte[] buf = new byte[5 + data.Length];
			BitConverter.GetBytes(data.Length).CopyTo(buf, 0);
			buf[4] = kind;
			data.CopyTo(buf, 5);
			try { lock (p) p.tcp.GetStream().Write(buf, 0, buf.Length); } catch (Exception) { }
		}

		static void Read(Peer p)
		{
			Thread t = new Thread(() =>
			{
				try
				{
					BinaryReader br = new BinaryReader(p.tcp.GetStream());
					while (true)
					{
						int len = br.ReadInt32();
						byte kind = br.ReadByte();
						byte[] data = br.ReadBytes(len);
						if (data.Length < len) break;
						if (kind == KindBye) p.bye = true;
						else if (kind == KindRpc) NetLoop.Post(() => { if (!p.closed) Receive(p, data); });
					}
				}
				catch (Exception) { }
				NetLoop.Post(() => Lost(p));
			});
			t.IsBackground = true;
			t.Start();
		}

		static void Lost(Peer p)
		{
			if (p.closed) return;
			p.closed = true;
			p.tcp.Close();
			if (peers.Remove(p))
			{
				MasterServer.Refresh();
				NetLoop.Notify("OnPlayerDisconnected", p.player);
			}
			else if (p == server)
			{
				server = null;
				NetLoop.Notify("OnDisconnectedFromServer", p.bye ? NetworkDisconnection.Disconnected : NetworkDisconnection.LostConnection);
			}
		}

		// RPCMode.Others: a server sends to every client, a client to the server (which passes it on).
		internal static void SendRPC(string view, string method, object[] args)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms, Encoding.UTF8);
			w.Write(view);
			w.Write(method);
			w.Write(args.Length);
			foreach (object a in args)
			{
				if (a is int) { w.Write('i'); w.Write((int)a); }
				else if (a is string) { w.Write('s'); w.Write((string)a); }
				else if (a is Vector3) { Vector3 v = (Vector3)a; w.Write('v'); w.Write(v.x); w.Write(v.y); w.Write(v.z); }
				else if (a is Quaternion) { Quaternion q = (Quaternion)a; w.Write('q'); w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); }
				else throw new ArgumentException("RPC argument type not supported: " + (a == null ? "null" : a.GetType().Name));
			}
			w.Flush();
			byte[] data = ms.ToArray();
			if (listener != null) foreach (Peer p in peers) Write(p, KindRpc, data);
			else if (server != null) Write(server, KindRpc, data);
			else Debug.LogError("Can't send RPC function since no connection was started.");
		}

		static void Receive(Peer from, byte[] data)
		{
			if (listener != null) foreach (Peer p in peers) if (p != from) Write(p, KindRpc, data);
			BinaryReader r = new BinaryReader(new MemoryStream(data), Encoding.UTF8);
			string view = r.ReadString(), method = r.ReadString();
			object[] args = new object[r.ReadInt32()];
			for (int i = 0; i < args.Length; i++)
			{
				char tag = r.ReadChar();
				if (tag == 'i') args[i] = r.ReadInt32();
				else if (tag == 's') args[i] = r.ReadString();
				else if (tag == 'v') args[i] = new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
				else args[i] = new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
			}
			// The NetworkView with the same object name on this side; its scripts' [RPC] methods.
			bool found = false;
			foreach (NetworkView nv in Object.FindObjectsOfType(typeof(NetworkView)))
			{
				if (nv.gameObject.name != view) continue;
				foreach (MonoBehaviour mb in nv.gameObject.GetComponents<MonoBehaviour>())
					foreach (MethodInfo mi in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
						if (mi.Name == method && mi.IsDefined(typeof(RPC), true) && mi.GetParameters().Length == args.Length)
						{
							found = true;
							try { mi.Invoke(mb, args); }
							catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
						}
			}
			if (!found) Debug.LogError("RPC call failed because the function '" + method + "' does not exist in any script attached to '" + view + "'");
		}
	}

	public class NetworkView : Behaviour
	{
		/// <summary>
		/// The mode is ignored, and receivers are matched by GameObject name rather than by
		/// NetworkViewID as in Unity, so every view whose object has that name gets the call.
		/// </summary>
		public void RPC(string name, RPCMode mode, params object[] args) { Network.SendRPC(gameObject.name, name, args); }
	}

	// The master server's host list is a folder of files on this machine, one per registered host.
	public static class MasterServer
	{
		static readonly string guid = Guid.NewGuid().ToString("N");
		static string registered;
		static Dictionary<string, string> fields;
		static HostData[] polled = new HostData[0];

		public static void RegisterHost(string gameTypeName, string gameName, string comment)
		{
			NetLoop.Ensure();
			// Unity raises the RegistrationFailedNoServer event in this case; this stub only logs
			// an error and sends no event.
			if (!Network.isServer) { Debug.LogError("MasterServer: a host can only be registered while its server runs."); return; }
			registered = Path.Combine(NetLoop.SharedDir("masterserver"), NetLoop.Pid + ".host");
			fields = new Dictionary<string, string> {
				{ "pid", NetLoop.Pid.ToString() }, { "gameType", gameTypeName }, { "gameName", gameName },
				{ "comment", comment }, { "guid", guid }, { "port", Network.serverPort.ToString() } };
			Refresh();
			NetLoop.Post(() => NetLoop.Notify("OnMasterServerEvent", MasterServerEvent.RegistrationSucceeded));
		}

		internal static void Refresh()
		{
			if (registered == null) return;
			fields["players"] = (Network.isServer ? 1 + Network.playerCount : 0).ToString();
			NetLoop.WriteFields(registered, fields);
		}

		public static void UnregisterHost()
		{
			if (registered == null) return;
			try { File.Delete(registered); } catch (IOException) { }
			registered = null;
		}

		public static void ClearHostList() { polled = new HostData[0]; }

		public static void RequestHostList(string gameTypeName)
		{
			NetLoop.Ensure();
			List<HostData> list = new List<HostData>();
			foreach (string f in Directory.GetFiles(NetLoop.SharedDir("masterserver"), "*.host"))
			{
				Dictionary<string, string> d = NetLoop.ReadFields(f);
				if (d == null || d["gameType"] != gameTypeName) continue;
				list.Add(new HostData {
					gameType = d["gameType"], gameName = d["gameName"], comment = d["comment"], guid = d["guid"],
					ip = new[] { "127.0.0.1" }, port = int.Parse(d["port"]), connectedPlayers = int.Parse(d["players"]) });
			}
			polled = list.ToArray();
			NetLoop.Post(() => NetLoop.Notify("OnMasterServerEvent", MasterServerEvent.HostListReceived));
		}

		public static HostData[] PollHostList() { return polled; }
	}
}
