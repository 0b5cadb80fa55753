// Stand-in for the Bluetooth plug-in LostPolygon.AndroidBluetoothMultiplayer, written from the calls
// in src/. A plain device stand-in: the adapter is on; a server advertises itself in a folder shared
// by the copies on this machine, and the device picker offers the other copy that advertises the
// same service. The game's traffic then goes over the legacy Network on loopback.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace LostPolygon.AndroidBluetoothMultiplayer
{
	public enum BluetoothMultiplayerMode { None, Server, Client }

	public sealed class BluetoothDevice
	{
		public string Name { get; internal set; }
		public string Address { get; internal set; }
	}

	public static class AndroidBluetoothMultiplayer
	{
		static string uuid;
		static bool verbose, adapterOn = true;
		static BluetoothMultiplayerMode mode = BluetoothMultiplayerMode.None;
		static string advert;
		static BluetoothDevice server;

		public static event Action ListeningStarted, ListeningStopped, AdapterEnabled, AdapterEnableFailed, AdapterDisabled, DiscoveryFinished;
		public static event Action<BluetoothDevice> ConnectedToServer, ConnectionToServerFailed, DisconnectedFromServer,
			ClientConnected, ClientDisconnected, DevicePicked;

		static string Address
		{
			// Unlike the plug-in, which reports the device's real Bluetooth address, this stub
			// builds one from the process id: pid 123456 (0x1E240) gives 02:00:00:01:E2:40.
			get { int p = NetLoop.Pid; return string.Format("02:00:{0:X2}:{1:X2}:{2:X2}:{3:X2}", (p >> 24) & 255, (p >> 16) & 255, (p >> 8) & 255, p & 255); }
		}

		static string Dir { get { return NetLoop.SharedDir("bluetooth"); } }

		// Plug-in callbacks arrive on a later frame, on the main thread.
		static void Raise(Action a) { NetLoop.Ensure(); NetLoop.Post(a); }
		static void Log(string s) { if (verbose) Debug.Log("[Bluetooth] " + s); }

		public static bool Initialize(string uuid) { AndroidBluetoothMultiplayer.uuid = uuid; return true; }
		public static void SetVerboseLog(bool isEnabled) { verbose = isEnabled; }
		/// <summary>
		/// The adapter starts on and nothing here turns it off, so this always returns true, where
		/// the plug-in reports the device's real adapter state.
		/// </summary>
		public static bool GetIsBluetoothEnabled() { return adapterOn; }
		public static BluetoothMultiplayerMode GetCurrentMode() { return mode; }

		/// <summary>
		/// On a device, asking for discoverability shows the system prompt to the user; this stub
		/// shows none and only writes a log line.
		/// </summary>
		public static void RequestEnableDiscoverability(int discoverableDuration)
		{
			Log("discoverable for " + discoverableDuration + " s");
			if (!adapterOn) { adapterOn = true; Raise(() => { if (AdapterEnabled != null) AdapterEnabled(); }); }
		}

		public static void StartServer(ushort port)
		{
			Stop();
			mode = BluetoothMultiplayerMode.Server;
			advert = Path.Combine(Dir, NetLoop.Pid + ".device");
			NetLoop.WriteFields(advert, new Dictionary<string, string> {
				{ "pid", NetLoop.Pid.ToString() }, { "uuid", uuid }, { "port", port.ToString() },
				{ "name", Environment.MachineName + " (copy " + NetLoop.Pid + ")" }, { "address", Address } });
			Log("listening on port " + port);
			Raise(() => { if (ListeningStarted != null) ListeningStarted(); });
		}

		public static void StopListening()
		{
			if (advert == null) return;
			try { File.Delete(advert); } catch (IOException) { }
			advert = null;
			Raise(() => { if (ListeningStopped != null) ListeningStopped(); });
		}

		// The picker lists the other copies that listen with this service; the player takes the first.
		public static void ShowDeviceList(bool showAllDeviceTypes)
		{
			BluetoothDevice pick = null;
			foreach (string f in Directory.GetFiles(Dir, "*.device"))
			{
				Dictionary<string, string> d = NetLoop.ReadFields(f);
				if (d == null || d["pid"] == NetLoop.Pid.ToString() || d["uuid"] != uuid) continue;
				Log("device found: " + d["name"] + " [" + d["address"] + "]");
				if (pick == null) pick = new BluetoothDevice { Name = d["name"], Address = d["address"] };
			}
			if (pick == null) Log("device picker: no other copy is listening");
			Raise(() =>
			{
				if (DiscoveryFinished != null) DiscoveryFinished();
				if (pick != null && DevicePicked != null) DevicePicked(pick);
			});
		}

		public static void Connect(string address, ushort port)
		{
			BluetoothDevice found = null;
			foreach (string f in Directory.GetFiles(Dir, "*.device"))
			{
				Dictionary<string, string> d = NetLoop.ReadFields(f);
				if (d != null && d["address"] == address && d["uuid"] == uuid && d["port"] == port.ToString())
					found = new BluetoothDevice { Name = d["name"], Address = address };
			}
			if (found == null)
			{
				BluetoothDevice missing = new BluetoothDevice { Name = address, Address = address };
				Raise(() => { if (ConnectionToServerFailed != null) ConnectionToServerFailed(missing); });
				return;
			}
			mode = BluetoothMultiplayerMode.Client;
			server = found;
			Raise(() => { if (ConnectedToServer != null) ConnectedToServer(found); });
		}

		public static void Stop()
		{
			StopListening();
			if (server != null)
			{
				BluetoothDevice s = server;
				server = null;
				Raise(() => { if (DisconnectedFromServer != null) DisconnectedFromServer(s); });
			}
			mode = BluetoothMultiplayerMode.None;
		}
	}
}
