// Stand-in for the Unity engine (UnityEngine): textures, animation curves and WWW downloads
// (file:// and http on this machine), as the game's scripts use them.
using System;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		// Reads the size from PNG data; anything else is not an image.
		internal static Texture2D FromBytes(byte[] data)
		{
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return null;
			Func<int, int> be = i => data[i] << 24 | data[i + 1] << 16 | data[i + 2] << 8 | data[i + 3];
			return new Texture2D(be(16), be(20));
		}
	}

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) : this(time, value, 0, 0) { }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
		}
	}

	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		// Hermite between the keys around t, clamped at both ends.
		public float Evaluate(float t)
		{
			if (keys == null || keys.Length == 0) return 0;
			if (t <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				Keyframe a = keys[i - 1], b = keys[i];
				if (t > b.time) continue;
				float dt = b.time - a.time, s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
				return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent
					+ (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
			}
			return keys[keys.Length - 1].value;
		}
	}

	public class WWW : IDisposable
	{
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }
		// Named after the file of its address, as an imported texture is.
		public Texture2D texture
		{
			get
			{
				Texture2D t = Texture2D.FromBytes(bytes);
				if (t != null) t.name = Path.GetFileNameWithoutExtension(url);
				return t;
			}
		}
		readonly string url;

		// Fetched at once: a file:// path (a relative one from the program folder) or an address that the settings point at.
		public WWW(string url)
		{
			this.url = url;
			try
			{
				if (url.StartsWith("file://")) bytes = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, url.Substring(7)));
				else using (HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) })
					bytes = http.GetByteArrayAsync(url).GetAwaiter().GetResult();
			}
			catch (Exception e) { error = e.Message; }
		}

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
		public void Dispose() { }
	}
}
