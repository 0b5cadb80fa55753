/*
 * Drives a simple online matchmaking loop over CrossNet. A GUI button calls StartMatchMaking,
 * which disables the button, shows a progress window and lists open matches. The first listed
 * match is joined; if none is listed, the manager hosts a new match when UPnP has succeeded, or
 * searches again a second later. Update polls CrossNet's UPnP result to set canHost. CrossNetMsg
 * turns CrossNet status strings into connection or disconnect handling on UNetManager and
 * SWNetworkManager, and isHost decides whether aborting or destroying shuts the server down.
 */
using UnityEngine;
using System.Collections;
using System.Xml.Serialization;
using DarkTonic.MasterAudio;


	
	
/// This Manager is a wapper for CrossNet that just starts the matchmaking.
public class CrossNetManager : MonoBehaviour {    

		
	/// <summary>
	/// Set true only by Update after CrossNet reports UPnP success. MatchesReceived hosts a match
	/// only when this is true; otherwise it keeps retrying the search.
	/// </summary>
	public bool canHost = false;
	
	#region private variables				
	/// <summary>
	/// True from StartHost until an abort. It decides which "PlayerConnected" message is acted on,
	/// and whether aborting or OnDestroy shuts down the CrossNet server.
	/// </summary>
	private bool isHost = false;
	/// <summary>
	/// Counts server-side player connections and is reset to zero at each matchmaking start.
	/// </summary>
	private int connections = 0;
	
	private ActivatableButton buttonStartOnlineGame = null;

	#endregion


	#region singleton implementation
	
	private static CrossNetManager _instance;
	
	private static CrossNet _crossNet = null;
	/// <summary>
	/// Looked up with FindObjectOfType on first access and then cached. If no CrossNet exists, the
	/// lookup repeats on every access.
	/// </summary>
	public static CrossNet crossNet {
		get {
			if (_crossNet == null) {
				_crossNet = FindObjectOfType<CrossNet> ();
			}
			return _crossNet;
		}
	}
	
	
	/// You cannot set _instance directly as it is static variable. It must be returned by property.
	public static CrossNetManager instance {
		get {
				if(_instance == null)
				{
					_instance = FindObjectOfType(typeof(CrossNetManager)) as CrossNetManager;
				}
			return _instance;
		}
	}
	#endregion


	#region DonDestroyOnLoadStuff
	void Awake ()
	{
		// destroy if UNET isn't enabled / used
		if (SWNetworkManager.useUNetNetworking == false) 
		{
			Destroy(gameObject);
		}
	}
	#endregion
			

	// Use this for initialization
	void Start () 
	{
		GameObject buttonObject = GameObject.Find("ButtonOnlineMultiplayer");

		if(buttonObject != null)
		{
			buttonStartOnlineGame = buttonObject.GetComponent<ActivatableButton>();

			if(buttonStartOnlineGame == null)
			{
				buttonStartOnlineGame = buttonObject.GetComponentInChildren<ActivatableButton>(); // fallback (not 100% save)
			}
			
			
			if(buttonStartOnlineGame == null)
			{
				Debug.Log("There's no ActivatableButton component on/in " + buttonObject.name);
			}
		}
		else
		{
			Debug.LogError("ButtonOnlineMultiplayer not found!");
		}

	}

	
	// Update is called once per frame
	void Update () 
	{


		// The done flag is cleared right after it is read, so each UPnP result is evaluated once.
		// A failed result leaves canHost unchanged.
		if (crossNet.upnpDone) {
			crossNet.upnpDone = false;
			if(crossNet.upnpStatus)
			{
				canHost = true;
			}
		}
	}
	

	// Call it from the GUI button
	public void StartMatchMaking()
	{
		UNetManager.current.opponentDisconnected = false;
		UNetManager.current.isServer = false;

		// Disabled so the search can't be started twice; the abort paths enable it again.
		buttonStartOnlineGame.SetEnable(false, false);

		isHost = false;
		connections = 0;

		
		// When the search is cancelled, the progress window calls AbortMatchMakingManually on this
		// gameObject by its string name.
		SWGM.shared.ShowProgWindow(Lang.GetText(SWGM.shared.defaultLocDict, "searching opponent...", "searching opponent..."), gameObject, "AbortMatchMakingManually");
		
		SearchOpenGames();
	}
	
	
	void SearchOpenGames()
	{
		// The result arrives asynchronously through MatchesReceived.
		crossNet.ListMatches(MatchesReceived);
	}
	
	
	

	/// <summary>
	/// Retry path for an empty result when hosting isn't possible. Each empty result schedules one
	/// more search after one second, so this repeats while results stay empty and canHost stays
	/// false.
	/// </summary>
	IEnumerator delayedSearch()
	{
		yield return new WaitForSeconds(1.0f);
		SearchOpenGames();
	}

	
	public void StartHost()
	{
		SWDebug.Log("Create GAME!");
		
		isHost = true;
		UNetManager.current.isServer = true;
		
		// maxPlayers is passed as the string "1". The game name is the profile name followed by
		// "'s Game".
		SqlData data = new SqlData();
		data.maxPlayers = "1";
		data["gameName"] = SWGM.shared.sgProfileName + "'s Game";
		crossNet.CreateMatch(data);
	}



		
	void MatchesReceived( SqlData[] data )
	{
		foreach( var sql in data )
		{
			SWDebug.Log("GameFound:"+sql["gameName"]);
		}
		
		// Only the first entry is joined; the other entries are only logged.
		if(data.Length > 0){
			SWDebug.Log("Found Match.connecting!");
			crossNet.ConnectToMatch(data[0], null);
		} 
		else 
		{
			
			if(canHost == true)
			{
				StartHost();
			}
			else
			{
				StartCoroutine(delayedSearch());
			}
		}
	}
	
	
	
	/// <summary>
	/// Reached when player 1 gets a disconnect in CrossNetMsg. Unlike the manual variant, it
	/// null-checks startSceneController and shuts down the server without a completion callback.
	/// </summary>
	void AbortMatchMaking()
	{
		SWDebug.Log("Abort Matchmaking!");
		
		if (SWNetworkManager.current.startSceneController != null)
			SWNetworkManager.current.startSceneController.FSM_sendEvent("aborted");
		

        if (isHost)
        {
			isHost = false;
			crossNet.ShutDownServer(null);
		}
		
		SWGM.shared.DestroyProgWindow();
		
		
		if (SWNetworkManager.current.startSceneController != null)
			buttonStartOnlineGame.SetEnable(true, false);
	}
	
	
	/// <summary>
	/// Called by name from the progress window. As host, the button comes back only once the server
	/// shutdown reports that the match entry is deleted; as client, it comes back at once.
	/// </summary>
	void AbortMatchMakingManually()
	{
		SWDebug.Log("Abort Matchmaking!");
		
		SWNetworkManager.current.startSceneController.FSM_sendEvent("aborted");
		
		

        if (isHost)
        {
			isHost = false;
			crossNet.ShutDownServer(OnAbortMatch_MatchEntryDeleted);
		}
		else
		{
			buttonStartOnlineGame.SetEnable(true, true);
		}
		
		SWGM.shared.DestroyProgWindow();
	}
	
	
	void OnAbortMatch_MatchEntryDeleted()
	{
		SWDebug.Log("match entry deleted!");
		
		buttonStartOnlineGame.SetEnable(true, true);
	}
	

		
	
	/// <summary>
	/// CrossNet status strings are compared exactly. The isHost checks keep client messages from
	/// acting on the host and server messages from acting on a client. The player number passed on
	/// is 2 for a joining client and 1 for the host.
	/// </summary>
	public void CrossNetMsg(string msg)
	{
		Debug.Log(msg);
		
		if(msg == "Client: PlayerConnected")
		{
			if(isHost == false)
			{
				UNetManager.current.networkState = SWNetworkState.connectionRunning;
				UNetManager.current.RegisterRPCHandlers();
				SWNetworkManager.current.UNet_OnPlayerConnectedToServer(2);
			}
		}
		else if(msg == "Server: PlayerConnected")
		{
			if(isHost == true)
			{
				connections++;
				UNetManager.current.networkState = SWNetworkState.connectionRunning;
				UNetManager.current.RegisterRPCHandlers();
				SWNetworkManager.current.UNet_OnPlayerConnectedToServer(1);
			}
		}
		else if (msg == "Server: PlayerDisconnected" || msg == "Server: Disconnected") 
		{
			// Player 1 falls back to aborting matchmaking; any other player hands over to
			// UNetManager's disconnect handler.
			if(SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_1)
			{
				AbortMatchMaking();
			}
			else
			{
				UNetManager.current.OnServerDisconnect(null);
			}
		} 
		else if (msg == "Client: PlayerDisconnected" || msg == "Client: Disconnected") 
		{
			if(SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_1)
			{
				AbortMatchMaking();
			}
			else
			{
				UNetManager.current.OnClientDisconnect(null);
			}
		} 
		else if (msg == "Client: GameFull") 
		{
			SWGM.shared.DestroyProgWindow();
			SWGM.shared.ShowProgWindow("Game is full!", gameObject, "AbortMatchMakingManually");
		} 
		else if (msg == "Client: PlayerNotReady") 
		{
			SWGM.shared.DestroyProgWindow();
			SWGM.shared.ShowProgWindow("Game is full!", gameObject, "AbortMatchMakingManually");
		}
    } 

	
	
	void OnDestroy()
	{
		// Shuts down only if this instance hosted and the UNET server is still active.
		if(isHost && UnityEngine.Networking.NetworkServer.active)
		{
			crossNet.ShutDownServer(null);
		}
	}
	
}
