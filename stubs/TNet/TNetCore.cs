// Stand-in for TNet (Tasharen Network): shared types (list, player, data node, serialization,
// packet ids, RFC attribute, tools, server list), written from the calls in src/.
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

namespace TNet
{
	/// <summary>TNet's own list type; src reads Count, the indexer, Add, ToArray and foreach.</summary>
	public class List<T> : System.Collections.Generic.IEnumerable<T>
	{
		internal readonly System.Collections.Generic.List<T> items = new System.Collections.Generic.List<T>();
		public int Count { get { return items.Count; } }
		public T this[int index] { get { return items[index]; } }
		public void Add(T item) { items.Add(item); }
		public T[] ToArray() { return items.ToArray(); }
		public System.Collections.Generic.IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
	}

	/// <summary>Wire ids of the requests and responses that src sends or handles itself.</summary>
	public enum Packet : byte
	{
		RequestSetAlias = 1,
		RequestChannelList,
		ResponseChannelList,
		RequestPlayerList,
		ResponsePlayerList,
		RequestGetPlayer,
		ResponseGetPlayer,
	}

	public enum Target { Others }

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RFC : Attribute { }

	public static class UdpProtocol
	{
		// Kept as a setting only: the LAN lobby of this stand-in answers on loopback, without multicast.
		public static bool useMulticasting;
	}

	public static class Tools
	{
		static IPAddress local;

		/// <summary>This machine's first non-loopback IPv4 address, or IPAddress.None without one.</summary>
		public static IPAddress localAddress { get { if (local == null) ResolveIPs(null); return local; } }

		public static void ResolveIPs(Action onResolved)
		{
			local = IPAddress.None;
			try
			{
				foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
				{
					if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback || ni.OperationalStatus == OperationalStatus.Down) continue;
					foreach (UnicastIPAddressInformation u in ni.GetIPProperties().UnicastAddresses)
						if (u.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(u.Address)) { local = u.Address; break; }
					if (!local.Equals(IPAddress.None)) break;
				}
			}
			catch (Exception) { }
			if (onResolved != null) onResolved();
		}
	}

	public class Player
	{
		public int id;
		public string name = "Guest";
		public List<string> aliases;
		public DataNode data;

		public DataNode dataNode { get { if (data == null) data = new DataNode(); return data; } }

		public bool HasAlias(string alias)
		{
			if (aliases == null || alias == null) return false;
			return aliases.items.Contains(alias);
		}

		// Wire form, as src reads it from player list responses: id, name, aliases (or null),
		// a flag and the serialized data node bytes when the flag is set.
		internal static Player Read(BinaryReader r)
		{
			Player p = new Player();
			p.id = r.ReadInt32();
			p.name = r.ReadString();
			p.aliases = (List<string>)Serialization.ReadObject(r);
			if (r.ReadBoolean()) p.data = DataNode.Read((byte[])Serialization.ReadObject(r));
			return p;
		}
	}

	/// <summary>A tree of named values (the player data).</summary>
	public class DataNode
	{
		internal string name;
		internal object value;
		internal readonly System.Collections.Generic.List<DataNode> children = new System.Collections.Generic.List<DataNode>();

		DataNode Find(string childName) { return children.Find(c => c.name == childName); }

		public T GetChild<T>(string childName) { return GetChild(childName, default(T)); }

		public T GetChild<T>(string childName, T defaultValue)
		{
			DataNode c = Find(childName);
			if (c == null || c.value == null) return defaultValue;
			if (c.value is T) return (T)c.value;
			try { return (T)Convert.ChangeType(c.value, typeof(T)); }
			catch (Exception) { return defaultValue; }
		}

		public void SetChild(string childName, object childValue)
		{
			DataNode c = Find(childName);
			if (c == null) children.Add(c = new DataNode { name = childName });
			c.value = childValue;
		}

		public static DataNode Read(byte[] bytes)
		{
			if (bytes == null) return null;
			using (BinaryReader r = new BinaryReader(new MemoryStream(bytes))) return ReadNode(r);
		}

		static DataNode ReadNode(BinaryReader r)
		{
			DataNode n = new DataNode();
			n.name = (string)Serialization.ReadObject(r);
			n.value = Serialization.ReadObject(r);
			for (int i = r.ReadInt32(); i > 0; --i) n.children.Add(ReadNode(r));
			return n;
		}

		internal byte[] ToBytes()
		{
			MemoryStream ms = new MemoryStream();
			using (BinaryWriter w = new BinaryWriter(ms)) Write(w);
			return ms.ToArray();
		}

		void Write(BinaryWriter w)
		{
			Serialization.WriteObject(w, name);
			Serialization.WriteObject(w, value);
			w.Write(children.Count);
			foreach (DataNode c in children) c.Write(w);
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			Print(sb, 0);
			return sb.ToString().TrimEnd();
		}

		void Print(StringBuilder sb, int depth)
		{
			if (name != null) { sb.Append('\t', depth).Append(name); if (value != null) sb.Append(" = ").Append(value); sb.Append('\n'); }
			foreach (DataNode c in children) c.Print(sb, name != null ? depth + 1 : depth);
		}
	}

	/// <summary>Tagged binary form of the values that travel: RFC arguments, alias lists, data nodes.</summary>
	public static class Serialization
	{
		public static object ReadObject(BinaryReader r)
		{
			byte tag = r.ReadByte();
			switch (tag)
			{
				case 0: return null;
				case 1: return r.ReadInt32();
				case 6: return r.ReadBoolean();
				case 7: return r.ReadString();
				case 8: return r.ReadBytes(r.ReadInt32());
				case 9: return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
				case 10: return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
				case 11:
					List<string> list = new List<string>();
					for (int i = r.ReadInt32(); i > 0; --i) list.Add(r.ReadString());
					return list;
			}
			throw new InvalidDataException("TNet: unknown value tag " + tag);
		}

		/// <summary>
		/// This stub writes only null, enums (as an int), int, bool, string, byte[], Vector3,
		/// Quaternion and TNet string lists, and ReadObject reads back only those tags; any other
		/// value, a float for instance, throws NotSupportedException here, unlike TNet, whose
		/// serialization also handles floats and many other types.
		/// </summary>
		internal static void WriteObject(BinaryWriter w, object o)
		{
			if (o is Enum) o = Convert.ToInt32(o);
			switch (o)
			{
				case null: w.Write((byte)0); break;
				case int v: w.Write((byte)1); w.Write(v); break;
				case bool v: w.Write((byte)6); w.Write(v); break;
				case string v: w.Write((byte)7); w.Write(v); break;
				case byte[] v: w.Write((byte)8); w.Write(v.Length); w.Write(v); break;
				case Vector3 v: w.Write((byte)9); w.Write(v.x); w.Write(v.y); w.Write(v.z); break;
				case Quaternion v: w.Write((byte)10); w.Write(v.x); w.Write(v.y); w.Write(v.z); w.Write(v.w); break;
				case List<string> v: w.Write((byte)11); w.Write(v.Count); foreach (string s in v) w.Write(s ?? ""); break;
				default: throw new NotSupportedException("TNet: cannot send a " + o.GetType().Name);
			}
		}
	}

	/// <summary>Servers found by a lobby client.</summary>
	public class ServerList
	{
		public List<Entry> list = new List<Entry>();

		public class Entry
		{
			public string name;
			public int playerCount;
			public IPEndPoint internalAddress;
			public IPEndPoint externalAddress;
			internal long seen;
		}

		// Adds or refreshes the server that answered; true when the list changed.
		internal bool Answer(IPEndPoint from, string serverName, int players, int port, long now)
		{
			IPEndPoint ep = new IPEndPoint(from.Address, port);
			Entry e = list.items.Find(x => x.internalAddress.Equals(ep));
			bool changed = e == null || e.name != serverName || e.playerCount != players;
			if (e == null) list.Add(e = new Entry { internalAddress = ep, externalAddress = ep });
			e.name = serverName;
			e.playerCount = players;
			e.seen = now;
			return changed;
		}

		internal bool Expire(long before) { return list.items.RemoveAll(e => e.seen < before) > 0; }
	}

	// Framing and the ids of the stand-in's own messages (requests below 100 are the Packet values).
	internal static class Wire
	{
		internal const byte Hello = 100, Welcome = 101, SetAdmin = 102, Create = 103, Join = 104, JoinRandom = 105,
			Leave = 106, Close = 107, SyncData = 108, RfcOthers = 109, RfcPlayer = 110, JoinResult = 111,
			LeftChannel = 112, PlayerJoined = 113, PlayerLeft = 114, PlayerSync = 115, Rfc = 116, Error = 117,
			LocalFailed = 200, LocalClosed = 201, LobbyRequest = 76, LobbyReply = 77;

		internal static byte[] Frame(byte op, Action<BinaryWriter> body)
		{
			MemoryStream ms = new MemoryStream();
			using (BinaryWriter w = new BinaryWriter(ms)) { w.Write(op); if (body != null) body(w); }
			return ms.ToArray();
		}

		internal static void Write(Stream s, byte[] payload)
		{
			byte[] buf = new byte[payload.Length + 4];
			BitConverter.GetBytes(payload.Length).CopyTo(buf, 0);
			payload.CopyTo(buf, 4);
			s.Write(buf, 0, buf.Length);
		}

		// One frame, or null when the other side closed the connection.
		internal static byte[] Read(Stream s)
		{
			byte[] head = new byte[4];
			if (!Fill(s, head)) return null;
			int len = BitConverter.ToInt32(head, 0);
			if (len < 1 || len > 16 * 1024 * 1024) throw new InvalidDataException("TNet: bad frame length " + len);
			byte[] body = new byte[len];
			return Fill(s, body) ? body : null;
		}

		static bool Fill(Stream s, byte[] buf)
		{
			for (int got = 0; got < buf.Length;)
			{
				int n = s.Read(buf, got, buf.Length - got);
				if (n <= 0) return false;
				got += n;
			}
			return true;
		}
	}
}
