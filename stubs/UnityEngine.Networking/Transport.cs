// Stand-in for Unity's UNet (UnityEngine.Networking): NetworkConnection, NetworkServer and
// NetworkClient over loopback TCP, written from the calls in src/. Frames are
// [int length][short msgType][payload]; every event reaches the game on the main thread.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
	public class NetworkConnection
	{
		public int connectionId;
		internal bool isLocal, closed, isReady;
		internal int error;
		internal NetworkConnection peer;
		internal Action<NetworkConnection, short, byte[]> onData;
		internal Action<NetworkConnection> onClosed;
		TcpClient tcp;
		NetworkStream stream;

		internal void Attach(TcpClient client) { tcp = client; tcp.NoDelay = true; stream = client.GetStream(); }

		internal bool Send(short msgType, byte[] data)
		{
			if (closed) return false;
			if (isLocal)
			{
				NetworkConnection p = peer;
				NetLoop.Post(() => p.Deliver(msgType, data));
				return true;
			}
			byte[] buf = new byte[6 + data.Length];
			BitConverter.GetBytes(data.Length).CopyTo(buf, 0);
			BitConverter.GetBytes(msgType).CopyTo(buf, 4);
			data.CopyTo(buf, 6);
			try { lock (this) stream.Write(buf, 0, buf.Length); return true; }
			catch (Exception) { return false; }
		}

		void Deliver(short msgType, byte[] data) { if (!closed && onData != null) onData(this, msgType, data); }

		internal void StartReading()
		{
			if (isLocal) return;
			Thread t = new Thread(() =>
			{
				int code = 0;
				try
				{
					BinaryReader br = new BinaryReader(stream);
					while (true)
					{
						int len = br.ReadInt32();
						short msgType = br.ReadInt16();
						byte[] data = br.ReadBytes(len);
						if (data.Length < len) break;
						NetLoop.Post(() => Deliver(msgType, data));
					}
				}
				catch (IOException e) { SocketException se = e.InnerException as SocketException; if (se != null) code = (int)se.SocketErrorCode; }
				catch (Exception) { }
				NetLoop.Post(() =>
				{
					if (closed) return;
					closed = true;
					error = code;
					tcp.Close();
					if (onClosed != null) onClosed(this);
				});
			});
			t.IsBackground = true;
			t.Start();
		}

		// A deliberate close: no disconnect event on this side.
		internal void Close()
		{
			if (closed) return;
			closed = true;
			if (tcp != null) tcp.Close();
		}
	}

	public static class NetworkServer
	{
		static TcpListener listener;
		static int nextId;
		static readonly List<NetworkConnection> conns = new List<NetworkConnection>();
		static readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
		internal static NetworkManager manager;
		internal static event Action<NetworkConnection, string> Watch;

		public static bool active { get; private set; }
		public static ReadOnlyCollection<NetworkConnection> connections { get { return conns.AsReadOnly(); } }

		public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }
		public static void UnregisterHandler(short msgType) { handlers.Remove(msgType); }

		public static bool SendToAll(short msgType, MessageBase msg)
		{
			byte[] data = NetworkWriter.Pack(msg);
			bool ok = true;
			foreach (NetworkConnection c in conns.ToArray()) ok &= c.Send(msgType, data);
			return ok;
		}

		internal static bool Listen(int port)
		{
			NetLoop.Ensure();
			// Binds only the loopback address, so no other machine can connect; Unity's server
			// listens on every address unless a bind address is set.
			TcpListener l = new TcpListener(IPAddress.Loopback, port);
			try { l.Start(); }
			catch (SocketException e) { Debug.LogError("UNet: cannot listen on port " + port + ": " + e.SocketErrorCode); return false; }
			listener = l;
			active = true;
			Thread t = new Thread(() =>
			{
				try
				{
					while (true)
					{
						TcpClient c = l.AcceptTcpClient();
						NetLoop.Post(() =>
						{
							if (listener != l) { c.Close(); return; }
							NetworkConnection conn = new NetworkConnection();
							conn.Attach(c);
							Add(conn);
						});
					}
				}
				catch (Exception) { }
			});
			t.IsBackground = true;
			t.Start();
			return true;
		}

		/// <summary>
		/// Unity gives the host's local connection id 0; here it gets -1, and remote ids count on
		/// from 1 because nextId is never reset, even across Shutdown and a new Listen.
		/// </summary>
		internal static void Add(NetworkConnection c)
		{
			// The host's own local client is not a transport connection: its id is negative.
			c.connectionId = c.isLocal ? -1 : ++nextId;
			c.onData = Dispatch;
			c.onClosed = Closed;
			conns.Add(c);
			c.StartReading();
			if (manager != null) manager.OnServerConnect(c);
			if (Watch != null) Watch(c, "connect");
		}

		static void Dispatch(NetworkConnection c, short msgType, byte[] data)
		{
			if (msgType == MsgType.Ready)
			{
				c.isReady = true;
				if (manager != null) manager.OnServerReady(c);
				return;
			}
			NetworkMessageDelegate h;
			if (handlers.TryGetValue(msgType, out h)) h(new NetworkMessage { msgType = msgType, conn = c, data = data });
		}

		static void Closed(NetworkConnection c)
		{
			conns.Remove(c);
			if (manager != null && c.error != 0) manager.OnServerError(c, c.error);
			if (manager != null) manager.OnServerDisconnect(c);
			if (Watch != null) Watch(c, "disconnect");
		}

		internal static void Drop(NetworkConnection c) { conns.Remove(c); c.Close(); }

		internal static void Shutdown()
		{
			if (!active) return;
			active = false;
			listener.Stop();
			listener = null;
			foreach (NetworkConnection c in conns) c.Close();
			conns.Clear();
			handlers.Clear();
		}
	}

	public class NetworkClient
	{
		readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
		internal NetworkManager manager;
		internal static event Action<NetworkClient, string> Watch;

		public NetworkConnection connection { get; private set; }
		public string serverIp { get; private set; }

		public void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }
		public void UnregisterHandler(short msgType) { handlers.Remove(msgType); }

		/// <summary>
		/// Gives false without a log when there is no connection; before Connect has finished, the
		/// connection has no stream yet, so the write throws inside NetworkConnection.Send and this
		/// also gives false, where Unity logs an error.
		/// </summary>
		public bool Send(short msgType, MessageBase msg)
		{
			return connection != null && connection.Send(msgType, NetworkWriter.Pack(msg));
		}

		internal void Connect(string address, int port)
		{
			NetLoop.Ensure();
			serverIp = address;
			NetworkConnection conn = connection = new NetworkConnection();
			Thread t = new Thread(() =>
			{
				TcpClient tcp = new TcpClient();
				try { tcp.Connect(address, port); }
				catch (Exception e)
				{
					tcp.Close();
					SocketError code = e is SocketException ? ((SocketException)e).SocketErrorCode : SocketError.HostNotFound;
					NetLoop.Post(() => { if (!conn.closed) Failed(code); });
					return;
				}
				NetLoop.Post(() =>
				{
					if (conn.closed) { tcp.Close(); return; }
					conn.Attach(tcp);
					Connected();
				});
			});
			t.IsBackground = true;
			t.Start();
		}

		// The host's own client: a pair of in-process connections.
		internal void ConnectLocal()
		{
			NetLoop.Ensure();
			serverIp = "localhost";
			NetworkConnection mine = new NetworkConnection { isLocal = true }, theirs = new NetworkConnection { isLocal = true };
			mine.peer = theirs;
			theirs.peer = mine;
			connection = mine;
			NetLoop.Post(() =>
			{
				if (mine.closed || !NetworkServer.active) return;
				NetworkServer.Add(theirs);
				Connected();
			});
		}

		void Connected()
		{
			connection.onData = Dispatch;
			connection.onClosed = c =>
			{
				if (manager != null) manager.OnClientDisconnect(c);
				if (Watch != null) Watch(this, "disconnect");
			};
			connection.StartReading();
			if (manager != null) manager.OnClientConnect(connection);
			if (Watch != null) Watch(this, "connect");
		}

		void Dispatch(NetworkConnection c, short msgType, byte[] data)
		{
			NetworkMessageDelegate h;
			if (handlers.TryGetValue(msgType, out h)) h(new NetworkMessage { msgType = msgType, conn = c, data = data });
		}

		void Failed(SocketError code)
		{
			connection.closed = true;
			Debug.Log("UNet: could not connect to " + serverIp + ": " + code);
			NetworkWriter w = new NetworkWriter();
			w.WritePackedUInt32((uint)code);
			Dispatch(connection, MsgType.Error, w.ToArray());
			if (Watch != null) Watch(this, "error");
		}

		internal void Disconnect()
		{
			if (connection == null) return;
			if (connection.isLocal && connection.peer != null) connection.peer.Close();
			connection.Close();
		}
	}
}
