// Stand-in for Unity's UNet (UnityEngine.Networking): messages, their writer and reader, and the
// NetworkBehaviour/SyncVar pair, written from the calls in src/.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
	public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

	/// <summary>
	/// Unity's MsgType defines many more ids, such as Connect and Disconnect; this stub has only
	/// Error and its own two.
	/// </summary>
	public class MsgType
	{
		public const short Error = 34;
		// Stand-in's own system messages (below the game's ids).
		internal const short Ready = 35, Internal = 90;
	}

	public class MessageBase
	{
		public virtual void Serialize(NetworkWriter writer) { }
		public virtual void Deserialize(NetworkReader reader) { }
	}

	public class NetworkWriter
	{
		readonly MemoryStream ms = new MemoryStream();
		readonly BinaryWriter w;
		public NetworkWriter() { w = new BinaryWriter(ms, Encoding.UTF8); }

		public void Write(bool value) { w.Write(value); }
		public void Write(string value) { w.Write(value ?? ""); }
		public void Write(Vector3 value) { w.Write(value.x); w.Write(value.y); w.Write(value.z); }
		public void Write(Quaternion value) { w.Write(value.x); w.Write(value.y); w.Write(value.z); w.Write(value.w); }
		/// <summary>
		/// UNet's WritePackedUInt32 uses a different byte layout, with one byte only for values up
		/// to 240; this writes base-128 groups, so the bytes differ.
		/// </summary>
		public void WritePackedUInt32(uint value)
		{
			// 7 bits a byte, high bit set while more follow.
			while (value >= 0x80) { w.Write((byte)(value | 0x80)); value >>= 7; }
			w.Write((byte)value);
		}

		internal byte[] ToArray() { w.Flush(); return ms.ToArray(); }

		internal static byte[] Pack(MessageBase msg)
		{
			NetworkWriter nw = new NetworkWriter();
			if (msg != null) msg.Serialize(nw);
			return nw.ToArray();
		}
	}

	public class NetworkReader
	{
		readonly BinaryReader r;
		internal NetworkReader(byte[] data) { r = new BinaryReader(new MemoryStream(data ?? new byte[0]), Encoding.UTF8); }

		public bool ReadBoolean() { return r.ReadBoolean(); }
		public string ReadString() { return r.ReadString(); }
		public Vector3 ReadVector3() { return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle()); }
		public Quaternion ReadQuaternion() { return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle()); }
		public uint ReadPackedUInt32()
		{
			uint value = 0;
			for (int shift = 0; ; shift += 7)
			{
				byte b = r.ReadByte();
				value |= (uint)(b & 0x7f) << shift;
				if (b < 0x80) return value;
			}
		}
	}

	public class NetworkMessage
	{
		public short msgType;
		public int channelId;
		internal NetworkConnection conn;
		internal byte[] data;

		public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
		{
			TMsg msg = new TMsg();
			msg.Deserialize(new NetworkReader(data));
			return msg;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SyncVarAttribute : Attribute { public string hook; }

	public class NetworkBehaviour : MonoBehaviour
	{
		public bool isServer { get { return NetworkServer.active; } }
		public bool isLocalPlayer { get; internal set; }
	}
}
