// Stand-in for TNet (Tasharen Network): client side (TNManager, GameClient, TNObject,
// TNBehaviour, lobby clients), written from the calls in src/.
// Sockets run on background threads; every frame they receive is queued and handled in
// TNManager.Update on the game's main thread, where the network messages (OnNetworkConnect, ...)
// are sent to the active MonoBehaviours and RFCs are called by name.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using TNet;
using UnityEngine;
using Deferred = System.Collections.Generic.KeyValuePair<int, System.Action>;

namespace TNet
{
	public class GameClient
	{
		public delegate void OnPacket(Packet response, BinaryReader reader, IPEndPoint source);

		/// <summary>Handlers that take over the response of the given packet id.</summary>
		public System.Collections.Generic.Dictionary<byte, OnPacket> packetHandlers = new System.Collections.Generic.Dictionary<byte, OnPacket>();

		public int channelID { get { return TNManager.channelID; } }

		sealed class Link
		{
			public TcpClient tcp;
			public volatile NetworkStream stream;
			public IPEndPoint remote;
			public volatile bool closed;
			public readonly ConcurrentQueue<byte[]> inbox = new ConcurrentQueue<byte[]>();
		}

		Link link;
		MemoryStream buffer;
		internal IPEndPoint remote { get { return link == null ? null : link.remote; } }

		public BinaryWriter BeginSend(Packet type) { return BeginSend((byte)type); }

		internal BinaryWriter BeginSend(byte op)
		{
			buffer = new MemoryStream();
			BinaryWriter w = new BinaryWriter(buffer);
			w.Write(op);
			return w;
		}

		/// <summary>Sends what was written since BeginSend. Nothing goes out without a connection.</summary>
		public void EndSend()
		{
			if (buffer == null) return;
			byte[] data = buffer.ToArray();
			buffer = null;
			Link l = link;
			if (l == null || l.closed || l.stream == null) return;
			try { lock (l) Wire.Write(l.stream, data); }
			catch (Exception e) { l.inbox.Enqueue(Wire.Frame(Wire.Error, w => w.Write(e.Message))); }
		}

		internal void Open(string host, int port, byte[] hello)
		{
			Close();
			Link l = link = new Link();
			Thread t = new Thread(() => Run(l, host, port, hello)) { IsBackground = true, Name = "TNet client" };
			t.Start();
		}

		static void Run(Link l, string host, int port, byte[] hello)
		{
			try
			{
				IPAddress ip;
				if (!IPAddress.TryParse(host, out ip)) ip = Dns.GetHostAddresses(host)[0];
				l.remote = new IPEndPoint(ip, port);
				l.tcp = new TcpClient(ip.AddressFamily) { NoDelay = true };
				if (!l.tcp.ConnectAsync(ip, port).Wait(5000)) throw new TimeoutException("Connection to " + l.remote + " timed out");
				if (l.closed) { l.tcp.Close(); return; }
				NetworkStream s = l.tcp.GetStream();
				lock (l) Wire.Write(s, hello);
				l.stream = s;
				for (byte[] f; (f = Wire.Read(s)) != null;) l.inbox.Enqueue(f);
			}
			catch (Exception e)
			{
				if (l.stream == null && !l.closed)
				{
					string msg = (e is AggregateException && e.InnerException != null ? e.InnerException : e).Message;
					l.inbox.Enqueue(Wire.Frame(Wire.LocalFailed, w => w.Write(msg)));
				}
			}
			l.inbox.Enqueue(Wire.Frame(Wire.LocalClosed, null));
		}

		internal void Close()
		{
			Link l = link;
			link = null;
			if (l == null) return;
			l.closed = true;
			try { if (l.tcp != null) l.tcp.Close(); } catch (Exception) { }
		}

		// Main thread: handles the frames received so far on the current connection.
		internal void Drain(Action<byte[]> process)
		{
			Link l = link;
			byte[] f;
			while (l != null && l == link && l.inbox.TryDequeue(out f)) process(f);
		}
	}
}

/// <summary>The client: connection, channel, players in the channel and the local player.</summary>
public class TNManager : MonoBehaviour
{
	const int DefaultPort = 5127;
	static TNManager instance;
	static bool connecting, inChannel;
	static int hostID;
	static UdpClient udp;
	static readonly System.Collections.Generic.Queue<Deferred> deferred = new System.Collections.Generic.Queue<Deferred>();
	static readonly System.Collections.Generic.Dictionary<string, MethodInfo> methods = new System.Collections.Generic.Dictionary<string, MethodInfo>();

	public static GameClient client { get; } = new GameClient();
	public static Player player { get; } = new Player();
	public static DataNode playerDataNode { get { return player.dataNode; } }
	public static TNet.List<Player> players { get; private set; } = new TNet.List<Player>();
	public static Action<Player> onPlayerSync;
	public static bool isConnected { get; private set; }
	public static bool isInChannel { get { return inChannel; } }
	public static bool isHosting { get { return inChannel && hostID == player.id; } }
	public static int channelID { get; private set; }

	// The hidden object whose Update drains the network queue on the main thread.
	static void EnsureInstance()
	{
		if (instance != null) return;
		GameObject go = new GameObject("TNManager");
		DontDestroyOnLoad(go);
		instance = go.AddComponent<TNManager>();
	}

	void Update()
	{
		client.Drain(f => { try { Process(f); } catch (Exception e) { Debug.LogException(e); } });
		while (deferred.Count > 0 && deferred.Peek().Key < Time.frameCount) deferred.Dequeue().Value();
	}

	/// <summary>"host" or "host:port"; without a port the local server port 5127 is used.</summary>
	public static void Connect(string address)
	{
		string host = address;
		int port = DefaultPort, c = address.LastIndexOf(':');
		if (c > 0 && c == address.IndexOf(':') && int.TryParse(address.Substring(c + 1), out port)) host = address.Substring(0, c);
		else port = DefaultPort;
		Connect(host, port);
	}

	public static void Connect(string address, int port)
	{
		EnsureInstance();
		client.Close();
		ResetState();
		connecting = true;
		byte[] data = player.data == null ? null : player.data.ToBytes();
		client.Open(address, port, Wire.Frame(Wire.Hello, w => { w.Write(player.name ?? ""); Serialization.WriteObject(w, data); }));
	}

	/// <summary>Closes the connection; OnNetworkLeaveChannel and OnNetworkDisconnect follow in a later
	/// frame, as the closed socket is noticed (after a scene load asked for in the same frame).</summary>
	public static void Disconnect()
	{
		bool was = isConnected, wasIn = inChannel;
		client.Close();
		ResetState();
		if (was) deferred.Enqueue(new Deferred(Time.frameCount + 1, () => { if (wasIn) Broadcast("OnNetworkLeaveChannel"); Broadcast("OnNetworkDisconnect"); }));
	}

	static void ResetState()
	{
		isConnected = connecting = inChannel = false;
		channelID = hostID = 0;
		players = new TNet.List<Player>();
	}

	public static void SetAdmin(string password) { Send(Wire.SetAdmin, w => w.Write(password ?? "")); }

	public static void CreateChannel(string levelName, bool persistent, int playerLimit, string password)
	{
		CreateGameChannel(levelName, persistent, playerLimit, password, 0, 0);
	}

	/// <summary>A channel for one game series; random joins match it only when each side's series is in the other's mask.</summary>
	public static void CreateGameChannel(string levelName, bool persistent, int playerLimit, string password, int series, int validGames)
	{
		Send(Wire.Create, w => { w.Write(levelName ?? ""); w.Write(persistent); w.Write(playerLimit); w.Write(password ?? ""); w.Write(series); w.Write(validGames); });
	}

	public static void JoinChannel(int channelID, string levelName, bool persistent, int playerLimit, string password)
	{
		Send(Wire.Join, w => { w.Write(channelID); w.Write(password ?? ""); });
	}

	public static void JoinRandomChannel(string levelName, bool persistent, int playerLimit, string password)
	{
		JoinRandomGameChannel(levelName, persistent, playerLimit, password, 0, 0);
	}

	public static void JoinRandomGameChannel(string levelName, bool persistent, int playerLimit, string password, int series, int validGames)
	{
		Send(Wire.JoinRandom, w => { w.Write(password ?? ""); w.Write(series); w.Write(validGames); });
	}

	public static void LeaveChannel() { if (inChannel) Send(Wire.Leave, null); }

	/// <summary>No one else can join the channel afterwards.</summary>
	public static void CloseChannel() { if (inChannel) Send(Wire.Close, w => w.Write(channelID)); }

	public static void SyncPlayerData()
	{
		byte[] data = player.dataNode.ToBytes();
		Send(Wire.SyncData, w => Serialization.WriteObject(w, data));
	}

	/// <summary>Opens the UDP port; game traffic of this stand-in goes over TCP, so nothing is read from it.</summary>
	public static bool StartUDP(int port)
	{
		StopUDP();
		try { udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port)); return true; }
		catch (SocketException) { return false; }
	}

	public static void StopUDP()
	{
		if (udp != null) udp.Close();
		udp = null;
	}

	static void Send(byte op, Action<BinaryWriter> body)
	{
		if (!isConnected) return;
		BinaryWriter w = client.BeginSend(op);
		if (body != null) body(w);
		client.EndSend();
	}

	internal static void SendRfc(uint uid, string rfcName, int targetPlayer, object[] args)
	{
		if (!isConnected) { Debug.LogWarning("TNet: not connected, RFC " + rfcName + " not sent"); return; }
		Send(targetPlayer < 0 ? Wire.RfcOthers : Wire.RfcPlayer, w =>
		{
			if (targetPlayer >= 0) w.Write(targetPlayer);
			w.Write(uid);
			w.Write(rfcName);
			w.Write(args == null ? 0 : args.Length);
			if (args != null) foreach (object a in args) Serialization.WriteObject(w, a);
		});
	}

	static Player FindPlayer(int id)
	{
		if (id == player.id) return player;
		foreach (Player p in players) if (p.id == id) return p;
		return null;
	}

	// Main thread: one received frame.
	static void Process(byte[] frame)
	{
		BinaryReader r = new BinaryReader(new MemoryStream(frame));
		byte op = r.ReadByte();
		GameClient.OnPacket handler;
		if (op < Wire.Hello && client.packetHandlers.TryGetValue(op, out handler) && handler != null)
		{
			handler((Packet)op, r, client.remote);
			return;
		}
		switch (op)
		{
			case Wire.Welcome:
				player.id = r.ReadInt32();
				connecting = false;
				isConnected = true;
				Broadcast("OnNetworkConnect", true, "");
				break;
			case Wire.LocalFailed:
				client.Close();
				ResetState();
				Broadcast("OnNetworkConnect", false, r.ReadString());
				break;
			case Wire.LocalClosed:
				bool was = isConnected, wasIn = inChannel, tried = connecting;
				client.Close();
				ResetState();
				if (was) { if (wasIn) Broadcast("OnNetworkLeaveChannel"); Broadcast("OnNetworkDisconnect"); }
				else if (tried) Broadcast("OnNetworkConnect", false, "The server closed the connection");
				break;
			case Wire.JoinResult:
				bool ok = r.ReadBoolean();
				string message = r.ReadString();
				if (ok)
				{
					inChannel = true;
					channelID = r.ReadInt32();
					hostID = r.ReadInt32();
					players = new TNet.List<Player>();
					for (int i = r.ReadInt32(); i > 0; --i) players.Add(Player.Read(r));
				}
				Broadcast("OnNetworkJoinChannel", ok, message);
				break;
			case Wire.LeftChannel:
				inChannel = false;
				channelID = hostID = 0;
				players = new TNet.List<Player>();
				Broadcast("OnNetworkLeaveChannel");
				break;
			case Wire.PlayerJoined:
				Player joined = Player.Read(r);
				players.Add(joined);
				Broadcast("OnNetworkPlayerJoin", joined);
				break;
			case Wire.PlayerLeft:
				Player left = FindPlayer(r.ReadInt32());
				hostID = r.ReadInt32();
				if (left == null || left == player) break;
				players.items.Remove(left);
				Broadcast("OnNetworkPlayerLeave", left);
				break;
			case Wire.PlayerSync:
				Player synced = FindPlayer(r.ReadInt32());
				byte[] data = (byte[])Serialization.ReadObject(r);
				if (synced == null) break;
				synced.data = DataNode.Read(data);
				if (onPlayerSync != null) onPlayerSync(synced);
				break;
			case Wire.Rfc:
				r.ReadInt32(); // sender
				uint uid = r.ReadUInt32();
				string rfcName = r.ReadString();
				object[] args = new object[r.ReadInt32()];
				for (int i = 0; i < args.Length; ++i) args[i] = Serialization.ReadObject(r);
				DeliverRfc(uid, rfcName, args);
				break;
			case Wire.Error:
				Broadcast("OnNetworkError", r.ReadString());
				break;
			default:
				Debug.Log("TNet: no handler for packet " + (op < Wire.Hello ? ((Packet)op).ToString() : op.ToString()));
				break;
		}
	}

	static void DeliverRfc(uint uid, string rfcName, object[] args)
	{
		// A TNBehaviour's object exists in the scene; make sure its TNObject does too.
		foreach (TNBehaviour b in FindObjectsOfType<TNBehaviour>()) if (b) { TNObject unused = b.tno; }
		bool received = false;
		foreach (TNObject o in FindObjectsOfType<TNObject>())
			if (o && o.uid == uid && o.Receive(rfcName, args)) received = true;
		if (!received) Debug.LogWarning("TNet: no receiver for RFC " + rfcName + " on object " + uid);
	}

	/// <summary>Sends a network message by name to every active MonoBehaviour that has the method.</summary>
	static void Broadcast(string message, params object[] args)
	{
		foreach (MonoBehaviour mb in FindObjectsOfType<MonoBehaviour>())
		{
			if (!mb) continue;
			MethodInfo mi = FindMethod(mb.GetType(), message, args.Length, false);
			if (mi != null) Call(mb, mi, args);
		}
	}

	internal static MethodInfo FindMethod(Type type, string name, int argc, bool rfc)
	{
		string key = type.FullName + ":" + name + ":" + argc + rfc;
		MethodInfo mi;
		if (methods.TryGetValue(key, out mi)) return mi;
		for (Type t = type; t != null && mi == null; t = t.BaseType)
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (m.Name == name && m.GetParameters().Length == argc && (!rfc || m.IsDefined(typeof(RFC), true))) { mi = m; break; }
		return methods[key] = mi;
	}

	internal static void Call(object target, MethodInfo mi, object[] args)
	{
		ParameterInfo[] ps = mi.GetParameters();
		object[] values = new object[ps.Length];
		for (int i = 0; i < ps.Length; ++i)
		{
			Type t = ps[i].ParameterType;
			object a = args[i];
			if (a == null || t.IsInstanceOfType(a)) values[i] = a;
			else if (t.IsEnum) values[i] = Enum.ToObject(t, a);
			else values[i] = Convert.ChangeType(a, t);
		}
		try { mi.Invoke(target, values); }
		catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
	}
}

/// <summary>A networked object; RFCs sent through it run the [RFC] methods of the same name on
/// the object with the same uid in the other copies of the game.</summary>
public class TNObject : MonoBehaviour
{
	uint id;

	/// <summary>Derived from the object's name, so the same object has the same uid in every copy.</summary>
	public uint uid
	{
		get
		{
			if (id == 0)
			{
				uint h = 2166136261;
				foreach (char c in name ?? "") h = (h ^ c) * 16777619;
				id = (h & 0xFFFFFF) | 1;
			}
			return id;
		}
	}

	public void Send(string rfcName, Target target, params object[] objs) { TNManager.SendRfc(uid, rfcName, -1, objs); }

	public void Send(string rfcName, Player target, params object[] objs)
	{
		if (target != null) TNManager.SendRfc(uid, rfcName, target.id, objs);
	}

	internal bool Receive(string rfcName, object[] args)
	{
		bool found = false;
		foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
		{
			MethodInfo mi = mb ? TNManager.FindMethod(mb.GetType(), rfcName, args.Length, true) : null;
			if (mi == null) continue;
			found = true;
			TNManager.Call(mb, mi, args);
		}
		return found;
	}
}

public class TNBehaviour : MonoBehaviour
{
	TNObject obj;

	public TNObject tno
	{
		get
		{
			if (obj == null) obj = GetComponent<TNObject>();
			if (obj == null) obj = gameObject.AddComponent<TNObject>();
			return obj;
		}
	}
}

/// <summary>Base of the lobby clients: the list of known servers and its change hook.</summary>
public class TNLobbyClient : MonoBehaviour
{
	public string remoteAddress;
	public int remotePort;
	public static ServerList knownServers = new ServerList();
	public static Action onChange;
}

/// <summary>Asks the LAN lobby (a local server's UDP lobby on loopback, port remotePort) once a
/// second which games run; answers fill knownServers, servers silent for 3 seconds drop out.</summary>
public class TNUdpLobbyClient : TNLobbyClient
{
	UdpClient udp;
	long nextAsk;

	void Update()
	{
		long now = Environment.TickCount64;
		bool changed = false;
		try
		{
			if (udp == null) udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
			if (now >= nextAsk && remotePort > 0)
			{
				nextAsk = now + 1000;
				IPAddress to;
				if (!IPAddress.TryParse(remoteAddress ?? "", out to)) to = IPAddress.Loopback;
				udp.Send(new[] { Wire.LobbyRequest }, 1, new IPEndPoint(to, remotePort));
			}
			while (udp.Available > 0)
			{
				IPEndPoint from = null;
				byte[] b = udp.Receive(ref from);
				if (b.Length < 2 || b[0] != Wire.LobbyReply) continue;
				BinaryReader r = new BinaryReader(new MemoryStream(b, 1, b.Length - 1));
				changed |= knownServers.Answer(from, r.ReadString(), r.ReadInt32(), r.ReadInt32(), now);
			}
		}
		catch (Exception e) when (e is SocketException || e is IOException) { }
		changed |= knownServers.Expire(now - 3000);
		if (changed && onChange != null) onChange();
	}

	void OnDestroy()
	{
		if (udp != null) udp.Close();
		udp = null;
		knownServers.list.items.Clear();
	}
}

/// <summary>The online lobby client: only holds the lobby address the game assigns.</summary>
public class TNTcpLobbyClient : TNLobbyClient { }
