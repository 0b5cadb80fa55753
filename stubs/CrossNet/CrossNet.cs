// Stand-in for CrossNet (UNet matchmaking with a match table and UPnP), written from the calls in
// src/. The match table is a folder of files shared by the copies on this machine; a match is a UNet
// host started through the scene's NetworkManager; its news reaches scripts as "CrossNetMsg".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using UnityEngine;
using UnityEngine.Networking;

public class SqlData
{
	internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();
	public string maxPlayers { get { return this["maxPlayers"]; } set { this["maxPlayers"] = value; } }
	public string this[string key]
	{
		get { string v; return fields.TryGetValue(key, out v) ? v : null; }
		set { fields[key] = value; }
	}
}

public class CrossNet : MonoBehaviour
{
	const short GameFull = MsgType.Internal, PrefabRequest = MsgType.Internal + 1;

	public bool upnpDone;
	public bool upnpStatus;

	string matchFile;
	Dictionary<string, string> match;
	bool hosting, joining;

	static NetworkManager Manager { get { return FindObjectOfType<NetworkManager>(); } }

	class NameMessage : MessageBase
	{
		public string name;
		public override void Serialize(NetworkWriter writer) { writer.Write(name); }
		public override void Deserialize(NetworkReader reader) { name = reader.ReadString(); }
	}

	// The "port mapping" on loopback: the match port can be opened when no one listens on it.
	void Start()
	{
		NetLoop.Ensure();
		NetworkServer.Watch += OnServerEvent;
		NetworkClient.Watch += OnClientEvent;
		NetworkManager nm = Manager;
		if (nm != null && !NetworkServer.active)
		{
			upnpStatus = !Array.Exists(IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners(), ep => ep.Port == nm.networkPort);
		}
		upnpDone = true;
	}

	void OnDestroy()
	{
		NetworkServer.Watch -= OnServerEvent;
		NetworkClient.Watch -= OnClientEvent;
		DeleteMatch();
	}

	static void Say(string msg) { NetLoop.Notify("CrossNetMsg", msg); }

	public void ListMatches(Action<SqlData[]> callback)
	{
		List<SqlData> list = new List<SqlData>();
		foreach (string f in Directory.GetFiles(NetLoop.SharedDir("crossnet"), "*.match"))
		{
			Dictionary<string, string> d = NetLoop.ReadFields(f);
			if (d == null || d["pid"] == NetLoop.Pid.ToString() || int.Parse(d["players"]) >= int.Parse(d["maxPlayers"])) continue;
			SqlData s = new SqlData();
			foreach (KeyValuePair<string, string> kv in d) s[kv.Key] = kv.Value;
			list.Add(s);
		}
		SqlData[] result = list.ToArray();
		NetLoop.Post(() => callback(result));
	}

	public void CreateMatch(SqlData data)
	{
		NetworkManager nm = Manager;
		if (nm.StartHost() == null) { Say("Server: Disconnected"); return; }
		DontDestroyOnLoad(gameObject);   // the match outlives the lobby scene
		hosting = true;
		NetworkServer.RegisterHandler(PrefabRequest, OnPrefabRequest);
		match = new Dictionary<string, string>(data.fields);
		match["pid"] = NetLoop.Pid.ToString();
		match["ip"] = "127.0.0.1";
		match["port"] = nm.networkPort.ToString();
		match["players"] = "0";
		if (match.GetValueOrDefault("maxPlayers") == null) match["maxPlayers"] = "1";
		matchFile = Path.Combine(NetLoop.SharedDir("crossnet"), NetLoop.Pid + ".match");
		NetLoop.WriteFields(matchFile, match);
		Debug.Log("CrossNet: match created: " + data["gameName"]);
	}

	public void ConnectToMatch(SqlData data, GameObject go)
	{
		NetworkManager nm = Manager;
		nm.networkAddress = data["ip"];
		nm.networkPort = int.Parse(data["port"]);
		joining = true;
		DontDestroyOnLoad(gameObject);
		NetworkClient c = nm.StartClient();
		c.RegisterHandler(GameFull, m => Say("Client: GameFull"));
	}

	public void ShutDownServer(Action callback)
	{
		DeleteMatch();
		hosting = false;
		Manager.StopHost();
		if (callback != null) NetLoop.Post(callback);
	}

	void DeleteMatch()
	{
		if (matchFile == null) return;
		try { File.Delete(matchFile); } catch (IOException) { }
		matchFile = null;
	}

	void OnServerEvent(NetworkConnection conn, string what)
	{
		if (!hosting || conn.isLocal || matchFile == null) return;
		int players = int.Parse(match["players"]);
		if (what == "connect")
		{
			if (players >= int.Parse(match["maxPlayers"])) { conn.Send(GameFull, new byte[0]); NetworkServer.Drop(conn); return; }
			match["players"] = (players + 1).ToString();
			NetLoop.WriteFields(matchFile, match);
			Say("Server: PlayerConnected");
		}
		else if (what == "disconnect")
		{
			match["players"] = Math.Max(0, players - 1).ToString();
			NetLoop.WriteFields(matchFile, match);
			Say("Server: PlayerDisconnected");
		}
	}

	void OnClientEvent(NetworkClient client, string what)
	{
		if (!joining || client.connection.isLocal) return;
		if (what == "connect") Say("Client: PlayerConnected");
		else { joining = false; Say("Client: Disconnected"); }
	}

	// The client asks the server for its player object; the server's scripts get "CreatePrefab".
	public void RequestPrefab(string name)
	{
		NetworkManager nm = Manager;
		if (nm.client != null) nm.client.Send(PrefabRequest, new NameMessage { name = name });
	}

	void OnPrefabRequest(NetworkMessage netMsg)
	{
		NetLoop.Notify("CreatePrefab", new object[] { netMsg, netMsg.ReadMessage<NameMessage>().name });
	}

	public void ServerInstantiate(string prefab, Vector3 position, string tag, NetworkMessage netmsg)
	{
		GameObject go = Instantiate(Resources.Load(prefab), position, Quaternion.identity) as GameObject;
		if (go == null) { Debug.LogError("CrossNet: prefab not found: " + prefab); return; }
		go.tag = tag;
		foreach (NetworkBehaviour nb in go.GetComponents<NetworkBehaviour>()) nb.isLocalPlayer = netmsg.conn != null && netmsg.conn.isLocal;
	}
}
