// Stand-in for TNet (Tasharen Network): the game server, run in-process by TNServerInstance
// (LAN games, with a UDP lobby) or as its own process through TNet.ServerMain.Run (online games).
// It listens on loopback only. Channels have a password and a player limit; random joins match
// channels by password and game series; RFCs are forwarded to the channel or to one player;
// player names, data and aliases are kept for every connected player of the server.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TNet;

namespace TNet
{
	internal class GameServer
	{
		sealed class Peer
		{
			public int id;
			public string name = "Guest";
			public readonly System.Collections.Generic.List<string> aliases = new System.Collections.Generic.List<string>();
			public byte[] data;
			public Channel channel;
			public TcpClient tcp;
			public NetworkStream stream;
			public bool admin;
		}

		sealed class Channel
		{
			public int id, limit, series, mask, host;
			public string level, password;
			public bool persistent, closed, started;
			public readonly System.Collections.Generic.List<Peer> members = new System.Collections.Generic.List<Peer>();
		}

		readonly object sync = new object();
		readonly System.Collections.Generic.Dictionary<int, Peer> peers = new System.Collections.Generic.Dictionary<int, Peer>();
		readonly System.Collections.Generic.Dictionary<int, Channel> channels = new System.Collections.Generic.Dictionary<int, Channel>();
		readonly Random random = new Random();
		TcpListener listener;
		int nextPeer = 1, nextChannel = 1;

		internal Action<string> log;
		internal string adminPassword;
		internal int port;
		internal bool isListening { get { return listener != null; } }
		internal int playerCount { get { lock (sync) return peers.Count; } }

		internal bool Start(int tcpPort)
		{
			try
			{
				listener = new TcpListener(IPAddress.Loopback, tcpPort);
				listener.Start();
			}
			catch (SocketException e)
			{
				Log("cannot listen on port " + tcpPort + ": " + e.Message);
				listener = null;
				return false;
			}
			port = ((IPEndPoint)listener.LocalEndpoint).Port;
			TcpListener l = listener;
			new Thread(() => Accept(l)) { IsBackground = true, Name = "TNet server" }.Start();
			return true;
		}

		internal void Stop()
		{
			if (listener != null) listener.Stop();
			listener = null;
			lock (sync)
			{
				foreach (Peer p in peers.Values.ToList()) p.tcp.Close();
				peers.Clear();
				channels.Clear();
			}
		}

		void Log(string s) { if (log != null) log(s); }

		void Accept(TcpListener l)
		{
			try
			{
				while (true)
				{
					TcpClient c = l.AcceptTcpClient();
					c.NoDelay = true;
					Peer p = new Peer { tcp = c, stream = c.GetStream() };
					lock (sync) p.id = nextPeer++;
					new Thread(() => Serve(p)) { IsBackground = true, Name = "TNet peer " + p.id }.Start();
				}
			}
			catch (Exception) { } // stopped
		}

		void Serve(Peer p)
		{
			try
			{
				for (byte[] f; (f = Wire.Read(p.stream)) != null;)
					lock (sync) Handle(p, f);
			}
			catch (Exception e) when (!(e is IOException || e is ObjectDisposedException)) { Log("player " + p.id + ": " + e.Message); }
			catch (Exception) { }
			lock (sync)
			{
				if (p.channel != null) Leave(p);
				if (peers.Remove(p.id)) Log("player " + p.id + " (" + p.name + ") disconnected");
			}
			p.tcp.Close();
		}

		void Send(Peer p, byte[] frame)
		{
			try { Wire.Write(p.stream, frame); }
			catch (Exception) { p.tcp.Close(); }
		}

		static void WritePlayer(BinaryWriter w, Peer p)
		{
			w.Write(p.id);
			w.Write(p.name ?? "");
			TNet.List<string> aliases = null;
			if (p.aliases.Count > 0) { aliases = new TNet.List<string>(); foreach (string a in p.aliases) aliases.Add(a); }
			Serialization.WriteObject(w, aliases);
			w.Write(p.data != null);
			if (p.data != null) Serialization.WriteObject(w, p.data);
		}

		// Called under the lock, one frame at a time.
		void Handle(Peer p, byte[] frame)
		{
			BinaryReader r = new BinaryReader(new MemoryStream(frame));
			byte op = r.ReadByte();
			if (op != Wire.Hello && !peers.ContainsKey(p.id)) return;
			switch (op)
			{
				case Wire.Hello:
					p.name = r.ReadString();
					p.data = (byte[])Serialization.ReadObject(r);
					peers[p.id] = p;
					Log("player " + p.id + " (" + p.name + ") connected");
					Send(p, Wire.Frame(Wire.Welcome, w => w.Write(p.id)));
					break;
				case Wire.SetAdmin:
					p.admin = adminPassword != null && r.ReadString() == adminPassword;
					break;
				case (byte)Packet.RequestSetAlias:
					string alias = r.ReadString();
					if (!p.aliases.Contains(alias)) p.aliases.Add(alias);
					break;
				case (byte)Packet.RequestChannelList:
					Channel[] open = channels.Values.Where(c => !c.closed).ToArray();
					Send(p, Wire.Frame((byte)Packet.ResponseChannelList, w =>
					{
						w.Write(open.Length);
						foreach (Channel c in open)
						{
							w.Write(c.id);
							w.Write((ushort)c.members.Count);
							w.Write((ushort)c.limit);
							w.Write(c.password != "");
							w.Write(c.persistent);
							w.Write(c.level);
							w.Write("");
						}
					}));
					break;
				case (byte)Packet.RequestPlayerList:
					Peer[] all = peers.Values.OrderBy(x => x.id).ToArray();
					Send(p, Wire.Frame((byte)Packet.ResponsePlayerList, w =>
					{
						w.Write(all.Length);
						foreach (Peer x in all) WritePlayer(w, x);
					}));
					break;
				case (byte)Packet.RequestGetPlayer:
					string wanted = r.ReadString();
					Peer found = peers.Values.FirstOrDefault(x => x.aliases.Contains(wanted));
					Send(p, Wire.Frame((byte)Packet.ResponseGetPlayer, w => { w.Write(found != null); if (found != null) WritePlayer(w, found); }));
					break;
				case Wire.Create:
					Channel ch = new Channel { id = nextChannel++, level = r.ReadString(), persistent = r.ReadBoolean(),
						limit = Math.Max(1, r.ReadInt32()), password = r.ReadString(), series = r.ReadInt32(), mask = r.ReadInt32(), host = p.id };
					channels[ch.id] = ch;
					Enter(p, ch);
					break;
				case Wire.Join:
					Channel target;
					channels.TryGetValue(r.ReadInt32(), out target);
					string why = Refusal(target, r.ReadString());
					if (why == null) Enter(p, target); else JoinFailed(p, why);
					break;
				case Wire.JoinRandom:
					string pw = r.ReadString();
					int series = r.ReadInt32(), mask = r.ReadInt32();
					Channel[] fit = channels.Values.Where(c => c != p.channel && !c.started && Refusal(c, pw) == null &&
						(series == 0 || ((c.mask & series) != 0 && (mask & c.series) != 0))).ToArray();
					if (fit.Length > 0) Enter(p, fit[random.Next(fit.Length)]); else JoinFailed(p, "No channel available");
					break;
				case Wire.Leave:
					if (p.channel == null) break;
					Leave(p);
					Send(p, Wire.Frame(Wire.LeftChannel, null));
					break;
				case Wire.Close:
					Channel closing;
					if (channels.TryGetValue(r.ReadInt32(), out closing)) closing.closed = true;
					break;
				case Wire.SyncData:
					p.data = (byte[])Serialization.ReadObject(r);
					if (p.channel != null)
						foreach (Peer x in p.channel.members.Where(x => x != p).ToList())
							Send(x, Wire.Frame(Wire.PlayerSync, w => { w.Write(p.id); Serialization.WriteObject(w, p.data); }));
					break;
				case Wire.RfcOthers:
				case Wire.RfcPlayer:
					System.Collections.Generic.List<Peer> to = new System.Collections.Generic.List<Peer>();
					if (op == Wire.RfcPlayer) { Peer one; if (peers.TryGetValue(r.ReadInt32(), out one)) to.Add(one); }
					else if (p.channel != null) to.AddRange(p.channel.members.Where(x => x != p));
					byte[] rest = r.ReadBytes(frame.Length - (int)r.BaseStream.Position);
					foreach (Peer x in to) Send(x, Wire.Frame(Wire.Rfc, w => { w.Write(p.id); w.Write(rest); }));
					break;
				default:
					Send(p, Wire.Frame(Wire.Error, w => w.Write("Unknown request " + op)));
					break;
			}
		}

		static string Refusal(Channel c, string password)
		{
			if (c == null) return "The channel does not exist";
			if (c.closed) return "The channel is closed";
			if (c.members.Count >= c.limit) return "The channel is full";
			if (c.password != (password ?? "")) return "Wrong password";
			return null;
		}

		void JoinFailed(Peer p, string why) { Send(p, Wire.Frame(Wire.JoinResult, w => { w.Write(false); w.Write(why); })); }

		void Enter(Peer p, Channel c)
		{
			if (p.channel != null) Leave(p);
			Peer[] others = c.members.ToArray();
			c.members.Add(p);
			p.channel = c;
			if (c.members.Count >= c.limit) c.started = true;
			Log("player " + p.id + " (" + p.name + ") joined channel " + c.id + " (" + c.members.Count + "/" + c.limit + ")");
			Send(p, Wire.Frame(Wire.JoinResult, w =>
			{
				w.Write(true); w.Write(""); w.Write(c.id); w.Write(c.host); w.Write(others.Length);
				foreach (Peer x in others) WritePlayer(w, x);
			}));
			foreach (Peer x in others) Send(x, Wire.Frame(Wire.PlayerJoined, w => WritePlayer(w, p)));
		}

		void Leave(Peer p)
		{
			Channel c = p.channel;
			c.members.Remove(p);
			p.channel = null;
			if (c.host == p.id) c.host = c.members.Count > 0 ? c.members[0].id : 0;
			Log("player " + p.id + " (" + p.name + ") left channel " + c.id);
			foreach (Peer x in c.members.ToList()) Send(x, Wire.Frame(Wire.PlayerLeft, w => { w.Write(p.id); w.Write(c.host); }));
			if (c.members.Count == 0 && !c.persistent) channels.Remove(c.id);
		}

		// LAN lobby: answers each request datagram with the server's name, player count and port.
		internal void RunLobby(UdpClient lobby, Func<string> serverName)
		{
			try
			{
				while (true)
				{
					IPEndPoint from = null;
					byte[] req = lobby.Receive(ref from);
					if (req.Length < 1 || req[0] != Wire.LobbyRequest) continue;
					byte[] reply = Wire.Frame(Wire.LobbyReply, w => { w.Write(serverName() ?? ""); w.Write(playerCount); w.Write(port); });
					lobby.Send(reply, reply.Length, from);
				}
			}
			catch (Exception) { } // closed
		}
	}

	/// <summary>Entry of the stand-alone server process. Arguments: [--port N] [--name NAME]
	/// [--admin PASSWORD]; the port defaults to 5129. Prints one line when it listens, logs
	/// connections and channel changes, and runs until "quit" is read or the process ends.</summary>
	public static class ServerMain
	{
		public static int Run(string[] args)
		{
			int port = 5129;
			string admin = null, name = "TNet Server";
			for (int i = 0; i < args.Length; ++i)
			{
				if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
				else if (args[i] == "--admin" && i + 1 < args.Length) admin = args[++i];
				else if (args[i] == "--name" && i + 1 < args.Length) name = args[++i];
				else if (!int.TryParse(args[i], out port)) { Console.WriteLine("usage: [--port N] [--name NAME] [--admin PASSWORD]"); return 2; }
			}
			GameServer server = new GameServer { log = Console.WriteLine, adminPassword = admin };
			if (!server.Start(port)) return 1;
			Console.WriteLine(name + " listening on 127.0.0.1:" + server.port);
			for (string line; (line = Console.ReadLine()) != null;)
				if (line.Trim() == "quit") { server.Stop(); return 0; }
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}

/// <summary>A server inside the game process, for LAN games.</summary>
public static class TNServerInstance
{
	/// <summary>
	/// TNet's TNServerInstance.Type also has Lan and Tcp; this stub declares only Udp, so only a
	/// UDP lobby can be requested.
	/// </summary>
	public enum Type { Udp }

	static GameServer server;
	static UdpClient lobby;

	public static string serverName = "Game Server";
	public static bool isActive { get { return server != null && server.isListening; } }
	public static bool isListening { get { return isActive; } }
	public static int playerCount { get { return server == null ? 0 : server.playerCount; } }

	/// <summary>Listens on 127.0.0.1:tcpPort; with type Udp and a lobby port, a UDP lobby on that
	/// port answers TNUdpLobbyClient. The UDP game port, save file and port opening are not used.</summary>
	public static bool Start(int tcpPort, int udpPort, int lobbyPort, string fileName, Type type, bool openPort)
	{
		Stop();
		GameServer s = new GameServer();
		if (!s.Start(tcpPort)) return false;
		server = s;
		if (type == Type.Udp && lobbyPort > 0)
		{
			try
			{
				// The lobby socket is bound to the loopback address, so only clients on this
				// machine get replies, unlike TNet's UDP lobby, which serves the local network.
				UdpClient u = lobby = new UdpClient(new IPEndPoint(IPAddress.Loopback, lobbyPort));
				new Thread(() => s.RunLobby(u, () => serverName)) { IsBackground = true, Name = "TNet lobby" }.Start();
			}
			catch (SocketException e) { UnityEngine.Debug.LogWarning("TNet: lobby port " + lobbyPort + " busy: " + e.Message); }
		}
		return true;
	}

	public static void Stop()
	{
		if (lobby != null) lobby.Close();
		lobby = null;
		if (server != null) server.Stop();
		server = null;
	}
}
