// Stand-in for Master Audio (DarkTonic.MasterAudio): sound groups, playlists and the master
// volumes, written from the calls in src/. Nothing is heard: each request is logged and kept in
// MasterAudio.Requests. A sound group is a hidden object "MasterAudio/<group>/<group>" carrying a
// SoundGroupVariation and an AudioSource whose clip length comes from Audio/clips.txt in the
// output folder (lines "name<TAB>seconds"; 1 second for a sound not listed).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class SoundGroupVariation : MonoBehaviour { }

	public class PlaySoundResult
	{
		public SoundGroupVariation ActingVariation;
	}

	public static class MasterAudio
	{
		static float masterVolume = 1f, playlistVolume = 1f;
		static GameObject root;
		static Dictionary<string, float> lengths;

		/// <summary>Every request in order: "sound NAME", "playlist NAME", "stop playlists".</summary>
		public static readonly List<string> Requests = new List<string>();

		public static float MasterVolumeLevel
		{
			get { return masterVolume; }
			set { masterVolume = value; Record("master volume " + value.ToString(CultureInfo.InvariantCulture)); }
		}

		public static float PlaylistMasterVolume
		{
			get { return playlistVolume; }
			set { playlistVolume = value; Record("playlist volume " + value.ToString(CultureInfo.InvariantCulture)); }
		}

		public static PlaySoundResult PlaySound(string sound)
		{
			Record("sound " + sound + (masterVolume <= 0f ? " (muted)" : ""));
			return new PlaySoundResult { ActingVariation = GrabGroup(sound).GetComponentInChildren<SoundGroupVariation>() };
		}

		public static Transform GrabGroup(string sound)
		{
			Transform group = Root().transform.Find(sound);
			if (group != null) return group;
			if (lengths == null) lengths = ReadLengths();
			float len;
			if (!lengths.TryGetValue(sound, out len)) len = 1f;
			GameObject g = new GameObject(sound), v = new GameObject(sound);
			g.transform.SetParent(root.transform, false);
			v.transform.SetParent(g.transform, false);
			v.AddComponent<SoundGroupVariation>();
			v.AddComponent<AudioSource>().clip = new AudioClip { name = sound, length = len };
			return g.transform;
		}

		public static void StartPlaylist(string playlist) { PlaylistController.Instances[0].ChangePlaylist(playlist, true); }
		public static void ChangePlaylistByName(string playlist, bool playFirstClip) { PlaylistController.Instances[0].ChangePlaylist(playlist, playFirstClip); }

		public static void StopAllPlaylists()
		{
			foreach (PlaylistController pc in PlaylistController.Instances) pc.playing = false;
			Record("stop playlists");
		}

		internal static void Record(string what)
		{
			Requests.Add(what);
			Debug.Log("[MasterAudio] " + what);
		}

		internal static GameObject Root()
		{
			if (root) return root;
			root = new GameObject("MasterAudio");
			UnityEngine.Object.DontDestroyOnLoad(root);
			PlaylistController.Register(root.AddComponent<PlaylistController>());
			return root;
		}

		static Dictionary<string, float> ReadLengths()
		{
			Dictionary<string, float> d = new Dictionary<string, float>();
			string file = Path.Combine(AppContext.BaseDirectory, "Audio", "clips.txt");
			if (!File.Exists(file)) return d;
			foreach (string line in File.ReadAllLines(file))
			{
				string[] p = line.Split('\t');
				float s;
				if (p.Length >= 2 && float.TryParse(p[1], NumberStyles.Float, CultureInfo.InvariantCulture, out s)) d[p[0].Trim()] = s;
			}
			return d;
		}
	}

	/// <summary>The music player: which playlist is current and whether it plays.</summary>
	public class PlaylistController : MonoBehaviour
	{
		static readonly List<PlaylistController> all = new List<PlaylistController>();
		public bool playing;

		public static List<PlaylistController> Instances
		{
			get
			{
				all.RemoveAll(p => !p);
				if (all.Count == 0) MasterAudio.Root();
				return all;
			}
		}

		void Awake() { Register(this); }
		internal static void Register(PlaylistController p) { if (!all.Contains(p)) all.Add(p); }

		public void ChangePlaylist(string playlist, bool playFirstClip)
		{
			playing = playFirstClip;
			MasterAudio.Record("playlist " + playlist + (MasterAudio.PlaylistMasterVolume <= 0f ? " (muted)" : ""));
		}
	}
}
