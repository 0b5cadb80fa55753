/*
 * Runs an admin panel that connects to a TNet server and shows its channel and player counts.
 * Start hides the refresh and player-list buttons and routes the two list responses to this
 * class's handlers. ConnectToServer starts the connection, and OnNetworkConnect requests the
 * channel list and swaps which buttons are shown. OnNetworkDisconnect swaps them back. Each
 * response handler reads a count and then that many records from the packet.
 */
using System.IO;
using System.Net;
using UnityEngine;
using UnityEngine.UI;

public class SWServerToolController : TNBehaviour {

	public Text     textStatus;
	public Text		textChannelsOpen;
	public Text		textPlayers;

	public Button 	ConnectServer;
	public Button	RefreshSeverInfo;
	public Button	GetPlayerList;

	public string 	serverAdress;
	public int		serverPort;
	// Use this for initialization
	void Start () {
		RefreshSeverInfo.gameObject.SetActive (false);
		GetPlayerList.gameObject.SetActive (false);
		// The packet handler table is indexed by packet byte, so replies to RequestChannelList and
		// RequestPlayerList arrive at the two handlers below.
		TNManager.client.packetHandlers[(byte)TNet.Packet.ResponseChannelList] = OnChannelListResponse;
		TNManager.client.packetHandlers[(byte)TNet.Packet.ResponsePlayerList] = OnPlayerListResponse;

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnDestroy()
	{
		// Disconnecting here keeps the connection from outliving the panel.
		if (TNManager.isConnected)
			TNManager.Disconnect();
	}

	public void ConnectToServer()
	{
		TNet.UdpProtocol.useMulticasting = true;
		
		TNManager.player.name = SWGM.shared.sgProfileName;
		TNServerInstance.serverName = "Admin Master Blaster Server";
		
		textStatus.text = "... connecting to server "+serverAdress+":"+serverPort;
		TNManager.Connect(serverAdress, serverPort);
	}

	public void RefreshServerList()
	{
		// The request carries no payload. The BeginSend and EndSend pair sends it, and the reply
		// is handled by OnChannelListResponse.
		TNManager.client.BeginSend(TNet.Packet.RequestChannelList);
		TNManager.client.EndSend();
	}

	public void GetPlayerListFromServer()
	{
		Debug.Log ("Get Player List from server!");
		TNManager.client.BeginSend(TNet.Packet.RequestPlayerList);
		TNManager.client.EndSend();
	}

	// Client event functions.
	void OnNetworkConnect (bool success, string message)
	{
		if (success)
		{
			// On success the client fetches the channel list at once, shows the refresh and
			// player-list buttons, and hides the connect button.
			textStatus.text = "connected to server "+serverAdress+":"+serverPort;
			TNManager.client.BeginSend(TNet.Packet.RequestChannelList);
			TNManager.client.EndSend();
			TNManager.SetAdmin("<ADMIN_PASSWORD>");
			RefreshSeverInfo.gameObject.SetActive (true);
			GetPlayerList.gameObject.SetActive (true);
			ConnectServer.gameObject.SetActive (false);
		} 
		else
		{
			textStatus.text = "connecting to server "+serverAdress+":"+serverPort+" failed! Error:"+message;
		}
	}
	
	void OnNetworkError (string error)
	{
		SWDebug.Log ("On Network Error: "+error);
	}
	
	void OnNetworkDisconnect() {
		Debug.Log ("Disconnected");
		RefreshSeverInfo.gameObject.SetActive (false);
		GetPlayerList.gameObject.SetActive (false);
		ConnectServer.gameObject.SetActive (true);
	}

	void OnChannelListResponse (TNet.Packet response, BinaryReader reader, IPEndPoint source)
	{
		int count = reader.ReadInt32();
		Debug.Log ("Found "+count+" Channels!");
		textChannelsOpen.text = "Channels: " + count;
		// Every field of each record is read in order, even the unused ones: an Int32 id, two
		// UInt16 counts, two Booleans and two strings. This keeps the reader aligned on the next
		// record.
		for (int i = 0; i < count; ++i)
		{
			int id				= reader.ReadInt32();
			int usercount		= reader.ReadUInt16();
			int	maxcount		= reader.ReadUInt16();
			bool isLocked		= reader.ReadBoolean();
			bool isPersistent	= reader.ReadBoolean();
			string name 		= reader.ReadString();
			string levelName	= reader.ReadString();
		}
	}

	void OnPlayerListResponse (TNet.Packet response, BinaryReader reader, IPEndPoint source)
	{
		int count = reader.ReadInt32();
		Debug.Log ("Found "+count+" players!");
		textPlayers.text = "Players: " + count;
		for (int i = 0; i < count; ++i)
		{
			TNet.Player player		= new TNet.Player();
			int 	playerId		= reader.ReadInt32();
			string 	syncName		= reader.ReadString();
			// The aliases arrive as a serialized object, and a null result is treated as having no
			// aliases.
			TNet.List<string> list  = (TNet.List<string>)TNet.Serialization.ReadObject(reader);
			if(list == null) {
				Debug.Log ("Name:"+syncName+" ID:"+playerId+" Aliases: no");
			}else{
				player.aliases = list;
				Debug.Log ("Name:"+syncName+" ID:"+playerId+" Aliases:"+list[0]);
			}
			// A Boolean flag tells whether a serialized data blob follows. The blob has to be
			// consumed so the next player record starts at the right position.
			if (reader.ReadBoolean())
			{
				player.data = TNet.DataNode.Read((byte[])TNet.Serialization.ReadObject(reader));
				Debug.Log ("Rank:"+player.dataNode.ToString());
			}else {
				Debug.Log ("No player data attached!");
			}

		}
	}


}
