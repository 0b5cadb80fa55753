/*
 * Keeps one network manager alive across scenes and routes the game's multiplayer modes through
 * it: Unity's legacy Network with its master server, the LostPolygon Bluetooth plugin (after which
 * Unity's Network connects over loopback), an optional UNet path chosen by SWProjectSettings, and
 * TNet for LAN, random online and friend games. Callbacks from these libraries are turned into
 * progress windows, native dialogs, the PLAYER_1 or PLAYER_2 role in SWGM.shared, and events sent
 * to the start scene or main scene controllers. Remote calls from the opponent are forwarded to
 * mainSceneController, and opponent profile data is parked in a hashtable until that controller
 * exists. Player data is converted between TNet Player objects and flat JSON dictionaries, and a
 * PlayerPrefs marker turns an online match left without regaining focus into a recorded loss.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using TNet;
using Crosstales.BadWord;
using PrinoroMiniJSON;

// THIS CLASS BELONGS TO START SCENE AND SINGLE GAME!

public class SWNetworkManager : TNBehaviour {
	// PROP
	private const string LocalIp = "127.0.0.1";
    // VERSION INFO
    public const int netVersion = 1;
    
	// INTERNAL
	bool gettingHostList;
	/// <summary>
	/// Set whenever a disconnect or abort dialog is shown, so later disconnect callbacks add no
	/// second dialog on top. It is cleared by OnReceivedDisconnectedFromServer and
	/// OnAbortedConnection, which the dialogs' OK buttons call.
	/// </summary>
	bool alertShown;
	/// <summary>
	/// Set by the SetHostListTimeOut coroutine after PollHostListTimeOut seconds. Update then reads
	/// the master server list once and clears this flag together with gettingHostList, which made
	/// GetHostList ignore repeated requests in the meantime.
	/// </summary>
	bool RequestHostListTimedOut;
	/// <summary>
	/// Seconds between the host list request and the single read in Update. With the default of 5,
	/// the list is read 5 seconds after the request, even if hosts answered sooner.
	/// </summary>
	public float PollHostListTimeOut = 5.0f;
	
	//cached game data
	[HideInInspector] public string gameName;
	/// <summary>
	/// Matched against each host's comment field in DoPreConnectionCheckForGame to find one
	/// specific game in the master server list.
	/// </summary>
	[HideInInspector] public string curGuid;
	/// <summary>
	/// Chooses what Update does when the host list timer fires: true runs the existing-game check
	/// against curGuid, false hands the raw list to slDelegate. Update resets it to false after a
	/// single check.
	/// </summary>
	[HideInInspector] public bool isGameConnectCheck;
	/// <summary>
	/// When true, OnNetworkDisconnect still resets its state but skips handleDisconnectFromServer,
	/// so no "Lost connection!" dialog appears.
	/// </summary>
	public bool surpressNetworkErrors;
    public bool onePlayerAlreadyPlacedShips = false;
    /// <summary>
    /// Set by handleDisconnectFromServer when a non-LostConnection disconnect happens while the AI
    /// has already taken over for the opponent.
    /// </summary>
    public bool opponentQuitGame;
    bool _tnetLobbyIsActive;


    
	/// <summary>
	/// Receives the results of host list requests: RetrievedGameList for plain listing, and
	/// OnGameCheckIsValid or OnGameCheckIsInvalid from DoPreConnectionCheckForGame.
	/// </summary>
	public SLSelectNetworkGameController slDelegate;
	
	
	/// <summary>
	/// Assigned from outside. Handlers that act on the start scene or main scene reach them through
	/// these fields, and several of those handlers test for null first.
	/// </summary>
	[HideInInspector] public StartSceneController startSceneController;
	[HideInInspector] public MainSceneController mainSceneController;

    /// <summary>
    /// Selects the UNet path over the TNet path in StartServer, DisconnectOnlineGame,
    /// OnReceivedDisconnectedFromServer and the spinner cancel commands.
    /// </summary>
    public static bool useUNetNetworking
    {
        get { return SWProjectSettings.useUNetAndCrossNet; }
    }

    /// <summary>
    /// Searches the scene on every access. After Awake has removed duplicates, this finds the
    /// single surviving instance.
    /// </summary>
    public static SWNetworkManager current
    {
        get { return GameObject.FindObjectOfType<SWNetworkManager>(); }
    }

    #region Unity
	// METHODS
	void OnEnable()
	{
		SWDebug.Log ("Enable SWNetworkManager");
		// onChange is a static hook. It is set while enabled and cleared on disable so a disabled
		// instance receives no list updates. A copy that Awake destroys leaves the survivor's hook.
		if (TNLobbyClient.onChange == null)
		{
			TNLobbyClient.onChange = TNet_OnListChange;
		}
	}

	void OnDisable()
	{
		// The cast builds a new delegate from this instance's method. Delegate equality compares
		// target and method, so the hook is cleared only when it still points at this object and
		// not at another instance.
		if (TNLobbyClient.onChange == (System.Action)TNet_OnListChange)
		{
			TNLobbyClient.onChange = null;
		}
	}

    /// <summary>
    /// Focus changes feed the auto-loss tracking, which stores or removes a loss marker while an
    /// online match is in its game loop.
    /// </summary>
    void OnApplicationFocus(bool focusStatus)
    {
        OnPossibleForcedQuit(focusStatus);
    }

	/// <summary>
	/// Holds the result of the Bluetooth plugin's Initialize. Awake runs the setup block, including
	/// the event wiring, only while this is false.
	/// </summary>
	bool _initResult = false;
	void Awake () 
	{
        SWDebug.Log("NETWORK AWAKE!");
		// The object survives scene loads. When a new scene brings its own copy, that copy sees
		// more than one instance and destroys its own GameObject, so the first instance keeps its
		// state and hooks.
		DontDestroyOnLoad(this);
		if(FindObjectsOfType(GetType()).Length > 1){
			Destroy(gameObject);
		}
		else{
			
			if(!_initResult)
			{
				SWDebug.Log ("Network Manager initialized !!!");

                // Its boolean result becomes _initResult, and verbose logging is switched on right
                // after.
                _initResult = LostPolygon.AndroidBluetoothMultiplayer.AndroidBluetoothMultiplayer.Initialize("09014f34-5527-4a68-8de0-b00a1cd1e760");
                LostPolygon.AndroidBluetoothMultiplayer.AndroidBluetoothMultiplayer.SetVerboseLog(true);

                // Each plugin event is wrapped in a lambda that forwards to one of the private
                // onBluetooth handlers further down.
                LostPolygon.AndroidBluetoothMultiplayer.AndroidBluetoothMultiplayer.ListeningStarted += () =>
                {
                    onBluetoothListeningStarted();
                };
                LostPolygon.AndroidBluetoothMultiplayer.AndroidBluetoothMultiplayer.ListeningStopped += () =>
                {
                    onBluetoothListeningCanceled();
                };
                LostPolygon.AndroidBluetoothMultiplayer.AndroidBluetoothMultiplayer.AdapterEnabled += () =>
                {
                    onBluetoothAdapterEnabled();
                };
                LostPolygon.AndroidBluetoothMultiplayer.AndroidBluetoothMultiplayer.AdapterEnableFailed += () =>
                {
                    onBluetoothAdapterEnableFailed();
                };
                LostPolygon.AndroidBluetoothMultiplayer.AndroidBluetoothMultiplayer.AdapterDisabled += () =>
                {
                    onBluetoothAdapterDisabled();
                };
                LostPolygon.AndroidBluetoothMultiplayer.AndroidBluetoothMultiplayer.ConnectedToServer += (LostPolygon.AndroidBluetoothMultiplayer.BluetoothDevice device) =>
                {
                    onBluetoothConnectedToServer(device);
                };
                LostPolygon.AndroidBluetoothMultiplayer.AndroidBluetoothMultiplayer.ConnectionToServerFailed += (LostPolygon.AndroidBluetoothMultiplayer.BluetoothDevice device) =>
                {
                    onBluetoothConnectToServerFailed(device);
                };
                LostPolygon.AndroidBluetoothMultiplayer.AndroidBluetoothMultiplayer.DisconnectedFromServer += (LostPolygon.AndroidBluetoothMultiplayer.BluetoothDevice device) =>
                {
                    onBluetoothDisconnectedFromServer(device);
                };
                LostPolygon.AndroidBluetoothMultiplayer.AndroidBluetoothMultiplayer.ClientConnected += (LostPolygon.AndroidBluetoothMultiplayer.BluetoothDevice device) =>
                {
                    onBluetoothClientConnected(device);
                };
                LostPolygon.AndroidBluetoothMultiplayer.AndroidBluetoothMultiplayer.ClientDisconnected += (LostPolygon.AndroidBluetoothMultiplayer.BluetoothDevice device) =>
                {
                    onBluetoothClientDisconnected(device);
                };
                LostPolygon.AndroidBluetoothMultiplayer.AndroidBluetoothMultiplayer.DevicePicked += (LostPolygon.AndroidBluetoothMultiplayer.BluetoothDevice device) =>
                {
                    onBluetoothDevicePicked(device);
                };
                LostPolygon.AndroidBluetoothMultiplayer.AndroidBluetoothMultiplayer.DiscoveryFinished += () =>
                {
                    onBluetoothDiscoveryFinished();
                };
                

                // Preload IP addresses to avoid delays later
                Tools.ResolveIPs(null);
                // The TNet TCP lobby client on a child object is pointed at the configured server
                // lobby address and port. If there is no such child, nothing is changed.
                TNTcpLobbyClient lobbyClient = GetComponentInChildren<TNTcpLobbyClient>();
                if (lobbyClient != null)
                {
                    lobbyClient.remoteAddress = SWProjectSettings.TNet_serverAddress;
                    lobbyClient.remotePort = SWProjectSettings.TNet_serverLobbyPort;
                }
			}
			else
			{
				SWDebug.Log ("Network Manager already initialized");
			}
		}
	}

    void Start()
    {
        SWDebug.Log("NETWORK INIT!!!!!");
        // Packet handlers are indexed by packet id byte, so these assignments replace any earlier
        // handler for the same packets. Responses to TNet_GetChannelList, TNet_GetPlayerList and
        // TNet_GetPlayerByAlias arrive in the three methods set here.
        TNManager.client.packetHandlers[(byte)Packet.ResponseChannelList] = OnChannelListResponse;
        TNManager.client.packetHandlers[(byte)Packet.ResponsePlayerList] = OnPlayerListResponse;
        TNManager.client.packetHandlers[(byte)Packet.ResponseGetPlayer] = OnGetPlayerResponse;
        TNManager.onPlayerSync = OnPlayerDataSynced;
    }

    /// <summary>
    /// Opponent profile that arrived while mainSceneController was still null. Update delivers it
    /// as soon as both are present.
    /// </summary>
    Hashtable htOnUpdateOpponentData = null;
	void Update ()
	{
        // The unboxing casts need the values stored as int, which is how
        // OnUpdate_MainSceneControllerIsNotNull_RFC_receivedOpponentsData adds them. A missing or
        // differently typed entry would throw here.
        if (htOnUpdateOpponentData != null && mainSceneController != null)
        {
            mainSceneController.RPC_receivedOpponentsData(
                (string)htOnUpdateOpponentData["country"],
                (string)htOnUpdateOpponentData["profileName"],
                (int)htOnUpdateOpponentData["gamesWon"],
                (int)htOnUpdateOpponentData["gamesLost"],
                (int)htOnUpdateOpponentData["level"],
                (int)htOnUpdateOpponentData["gamePoints"],
                (int)htOnUpdateOpponentData["series"]
            );
            // Clearing and nulling the field makes the data go to the controller only once.
            htOnUpdateOpponentData.Clear();
            htOnUpdateOpponentData = null;

        }

        // TNet_Update is an empty per-frame hook.
        TNet_Update();

		// THE rest is used for checking if game exists!
		if(RequestHostListTimedOut){
			// The timer has fired. A connect check looks for curGuid in the list; otherwise the
			// list is simply shown to slDelegate.
			if(isGameConnectCheck){
				SWDebug.Log("Do COnenct Check");
				
				if(UnityEngine.MasterServer.PollHostList().Length>0){
					DoPreConnectionCheckForGame(UnityEngine.MasterServer.PollHostList());
				}
				else{
					// An empty list is passed as null, which makes DoPreConnectionCheckForGame
					// report "Game doesn't exist!".
					DoPreConnectionCheckForGame(null);
				}
				isGameConnectCheck = false;
			}
			else{
				// A null list tells slDelegate that no games were found.
				if(UnityEngine.MasterServer.PollHostList().Length>0){
					//connect to server
					slDelegate.RetrievedGameList(UnityEngine.MasterServer.PollHostList());
				}
				else{
					//the server list is empty
					slDelegate.RetrievedGameList(null);
				}
			}
			// Resetting both flags lets the next GetHostList call start a new request.
			gettingHostList = false;
			RequestHostListTimedOut = false;
		}
	}
    #endregion

	#region UNET and PWF
    /// <summary>
    /// Unity's callback on the hosting side. This device becomes PLAYER_1 and is registered with
    /// the master server under the project's game type name.
    /// </summary>
    void OnServerInitialized()
    {
        SWDebug.Log("NETWORK: On server initialized");
        SWGM.shared.networkPlayer = NETWORKPLAYER.PLAYER_1;

        //first un-register the current host! If not done before, server messages will creating strange behaviours
        //because unet tries to send all messages to registered hosts!
        //http://answers.unity3d.com/questions/364418/network-view-wont-connect-1.html
        UnityEngine.MasterServer.UnregisterHost();

        // The display name is built from the profile, so a profile called P shows up as "P's
        // Game".
        this.gameName = SWGM.shared.sgProfileName + "'s Game";
        string GUID = "blablöabla";
        // The third argument is the host's comment, which DoPreConnectionCheckForGame on a client
        // later compares with curGuid.
        UnityEngine.MasterServer.RegisterHost(SWProjectSettings.Network_GameName, this.gameName, GUID);

    }

    /// <summary>
    /// Only logs. Registration success has no action, and any event other than a received host list
    /// is logged as a server error.
    /// </summary>
    void OnMasterServerEvent(MasterServerEvent msEvent)
    {
        SWDebug.Log("NETWORK: On master server event");
        if (msEvent == MasterServerEvent.RegistrationSucceeded)
        {

        }
        else if (msEvent == MasterServerEvent.HostListReceived)
        {
            SWDebug.Log("NetworkManager:Host list received");
        }
        else
        {
            SWDebug.Log("NetworkManager:Some Server Error");
        }
    }

    /// <summary>
    /// Unity client-side callback. Outside Bluetooth games the client becomes PLAYER_2 and the
    /// spinner is dismissed. Bluetooth games use the progress window, which the Bluetooth handlers
    /// manage instead.
    /// </summary>
    void OnConnectedToServer()
    {
        SWDebug.Log("NETWORK: On Connected to server");

        if (SWGM.shared.gameType != global::GAMETYPE.GAME_BLUETOOTH)
        {
            SWGM.shared.networkPlayer = NETWORKPLAYER.PLAYER_2;
            SWGM.shared.androidProgress.DismissProgressDialog();
        }
    }

    /// <summary>
    /// Server-side counterpart: the host's spinner is dismissed once a client arrives, except in
    /// Bluetooth games.
    /// </summary>
    void OnPlayerConnected(NetworkPlayer player)
    {
        SWDebug.Log("NETWORK: On player connected");

        if (SWGM.shared.gameType != global::GAMETYPE.GAME_BLUETOOTH)
        {
            SWGM.shared.androidProgress.DismissProgressDialog();
        }
    }

    /// <summary>
    /// Unity's legacy callback, which shares one handler with TNet's OnNetworkPlayerLeave.
    /// </summary>
    void OnPlayerDisconnected(NetworkPlayer player)
    {
        SWDebug.Log ("NETWORK: On player disconnected");
        handleOpponentDisconnected();
    }


    /// <summary>
    /// If the AI has taken control for the opponent, only mainSceneController is told and no dialog
    /// appears. Otherwise online modes tear down their connection, and a single dialog with OK
    /// bound to OnReceivedDisconnectedFromServer is shown while the game is neither over nor
    /// finished by the opponent.
    /// </summary>
    public void handleOpponentDisconnected()
    {

        string message = null;
        // Read without a null check, so mainSceneController has to be set when this runs.
        if (mainSceneController.IsOpponentDisconnectedAndAITakesControl)
        {
            OnOpponentDisconnected();

            //don't show message!
            return;
        }
        else
        {
            if (SWGM.shared.gameType == global::GAMETYPE.GAME_ONLINE || SWGM.shared.gameType == global::GAMETYPE.GAME_ONLINE_WITH_FRIENDS)
            {
                DisconnectOnlineGame();
            }

            message = Lang.GetText(SWGM.shared.defaultLocDict, "Your opponent disconnected!", "Your opponent disconnected!");
        }
       
        string command = "OnReceivedDisconnectedFromServer";


        if (!this.alertShown)
        {
            if (mainSceneController.gameState != GameState.GAMEOVER && !mainSceneController.opponentFinishedGame)
            {
                this.alertShown = true;
                // Button description: label, name of the handler to call, and the name of the
                // object that receives it. IsHandleAutoLossNotification uses the same layout with
                // this object's name.
                string[] buttonInfo = new string[] { Lang.GetText(SWGM.shared.defaultLocDict, "OK", "OK"), command, "SWNetworkManager" };
                SWGM.shared.androidDialog.ShowNativeDialog(message, buttonInfo);

                if (mainSceneController != null)
                {
                    // Sends NETWORK_ERROR to the game setup state machine once the dialog has been
                    // raised.
                    mainSceneController.fsmGameSetup.SendEvent("NETWORK_ERROR");
                }
            }
        }
    }

    void OnDisconnectedFromServer(NetworkDisconnection info)
    { 
        handleDisconnectFromServer(info);
    }


    /// <summary>
    /// Chooses the message by reason. LostConnection gives "Lost connection!". Any other reason
    /// gives "Your opponent disconnected!", unless the AI is in control, in which case
    /// opponentQuitGame is set and the handler returns without a dialog.
    /// </summary>
    void handleDisconnectFromServer(NetworkDisconnection disco)
    {
        SWDebug.Log("Alert:" + this.alertShown + " mainSceneController:" + mainSceneController);
        string message = null;
        bool skipMessageBecauseAIisControllingNow = false;
        

        if (disco == NetworkDisconnection.LostConnection)
        {
            message = Lang.GetText(SWGM.shared.defaultLocDict, "Lost connection!", "Lost connection!");
        }
        else
        {
            if (mainSceneController != null && mainSceneController.IsOpponentDisconnectedAndAITakesControl)
            {
                skipMessageBecauseAIisControllingNow = true;
            }


            message = Lang.GetText(SWGM.shared.defaultLocDict, "Your opponent disconnected!", "Your opponent disconnected!");
            if (skipMessageBecauseAIisControllingNow)
            {
                opponentQuitGame = true;
                OnOpponentDisconnected();
                return;
            }
        }
       

        if (!this.alertShown)
        {
            // && binds tighter than ||, so the test reads: no main scene controller, or (game not
            // over and opponent not finished). The inner check still needs a controller before a
            // dialog is shown.
            if (mainSceneController == null || mainSceneController.gameState != GameState.GAMEOVER && !mainSceneController.opponentFinishedGame)
            {
                if (mainSceneController != null)
                {
                    this.alertShown = true;
                    // By this point skipMessageBecauseAIisControllingNow is false, because the
                    // true case returned earlier. So the button calls
                    // OnReceivedDisconnectedFromServer and NETWORK_ERROR is sent.
                    string command = skipMessageBecauseAIisControllingNow ? "OnOpponentDisconnected" : "OnReceivedDisconnectedFromServer";
                    string[] buttonInfo = new string[] { Lang.GetText(SWGM.shared.defaultLocDict, "OK", "OK"), command, "SWNetworkManager" };

                    SWGM.shared.androidDialog.ShowNativeDialog(message, buttonInfo);

                    // if opponent disconnected while AI is controlling, don't show the error message
                    if (mainSceneController != null && !skipMessageBecauseAIisControllingNow)
                    {
                        mainSceneController.fsmGameSetup.SendEvent("NETWORK_ERROR");
                    }
                }
            }
        }

    }

    /// <summary>
    /// Forwarded to mainSceneController when it exists. Also reachable by name as a dialog command.
    /// </summary>
    public void OnOpponentDisconnected()
    {
        SWDebug.Log("NetworkManager:OpponentDisconneted");

        if (mainSceneController != null)
        {
            mainSceneController.OnOpponentDisconnected();
        }
    }

    /// <summary>
    /// Tears down whichever online stack is active: UNet through a forced disconnect, TNet by
    /// leaving and closing its channel, disconnecting, and stopping the UDP lobby client.
    /// </summary>
    public void DisconnectOnlineGame()
    {
        if (SWNetworkManager.useUNetNetworking)
        {
            UNetManager.current.ForceDisconnect();
        }
        else
        {
            TNetOnAbortedGame();
        }
    }

    /*
	 * When this Method is triggered the player has been sucessfully disconnected.
	 */
    public void OnReceivedDisconnectedFromServer()
    {
        // Overload without a parameter, for callers that pass no message. It forwards null.
        OnReceivedDisconnectedFromServer(null);
    }

    /// <summary>
    /// Runs when the disconnect dialog's OK is pressed. It tears down the active stack, loads the
    /// start scene, and only then clears alertShown so that a later disconnect can show a dialog
    /// again.
    /// </summary>
    public void OnReceivedDisconnectedFromServer(string message)
    {
        SWDebug.Log("OnDisconnect from Server:" + message);
        
        if (SWNetworkManager.useUNetNetworking)
        {
            UNetManager.current.ForceDisconnect();
        }
        else
        {
            TNetOnAbortedGame();
        }

        mainSceneController.GAMEOVER_LoadStartScene();

        this.alertShown = false;
    }

	#endregion



	#region Hosting

	/*
	 * Start server, wait for connection, then check GUID to start
	 * the polygame for this client too.
	 */
	public void StartServer()
	{
        // The cancel command of the spinner names the stop handler of the active stack. Cancelling
        // therefore calls UNet_OnLanServerStop or TNet_OnLocalServerStop on this object.
        string[] command = SWNetworkManager.useUNetNetworking ? new string[] 
            { 
                "UNet_OnLanServerStop", 
                "SWNetworkManager" 
            } 
            : new string[] 
            { 
                "TNet_OnLocalServerStop", 
                "SWNetworkManager" 
            };

		//show please wait dialog
        string gameStarted = Lang.GetText(SWGM.shared.defaultLocDict, "Game started", "Game started");

        SWGM.shared.androidProgress.ShowSpinnerDialog(gameStarted,
            Lang.GetText(SWGM.shared.defaultLocDict, "Waiting for other player...", "Waiting for other player..."), true, command);

        // The spinner is shown before the server starts, so the player can cancel while it waits
        // for the other player.
        if (SWNetworkManager.useUNetNetworking)
        {
            UNetManager.current.StartLANServer(true);
        }
        else
        {
            TNet_StartLocalServer();
        }
	}


		
	/// <summary>
	/// Overload without a parameter for callers that pass no message.
	/// </summary>
	public void OnGameCreatedAborted()
	{
        OnGameCreatedAborted(null);
	}

    /// <summary>
    /// Abort callback of the Bluetooth "Waiting for other player..." window. For Bluetooth it
    /// disconnects Unity's Network, unregisters from the master server and stops the plugin. With
    /// UNet it forces a disconnect. Finally it sends "aborted" to the start scene when one is set.
    /// </summary>
    public void OnGameCreatedAborted(string message)
    {
        if (SWGM.shared.gameType != global::GAMETYPE.GAME_BLUETOOTH)
        {
            SWGM.shared.androidProgress.DismissProgressDialog();
        }

        if (SWGM.shared.gameType == global::GAMETYPE.GAME_BLUETOOTH)
        {
            Network.Disconnect();
            MasterServer.UnregisterHost();
            LostPolygon.AndroidBluetoothMultiplayer.AndroidBluetoothMultiplayer.Stop();
        }

        if (SWNetworkManager.useUNetNetworking)
        {
            UNetManager.current.ForceDisconnect();
        }
        
        if (startSceneController != null)
        {
            startSceneController.FSM_sendEvent("aborted");
        }
    }

	#endregion
	
	#region Connection
	
	//--CLIENT
	public void ConnectToServer()
    {
        // Connecting starts with a host list request. The answer reaches slDelegate through Update
        // once the timeout has passed.
        GetHostList();
	}

    public void ShowConnectToServerDialog(string serverGameName){

        SWDebug.Log(".... searching");

        // Like StartServer, the cancel button is bound by name to the search-stop handler of the
        // active stack.
        string[] command = SWNetworkManager.useUNetNetworking ? new string[] { "UNet_OnClientSearchingServerStop", "SWNetworkManager" } :
            new string[] { "TNet_OnClientSearchingServerStop", "SWNetworkManager" };
        SWGM.shared.androidProgress.ShowSpinnerDialog(serverGameName, 
            Lang.GetText(SWGM.shared.defaultLocDict, "searching...", "searching..."), true, command);
    }

    // client waits N seconds for incoming request
    public void GetHostList()
    {
        // Only one request runs at a time. The flag stays set until Update has read the list after
        // the timeout.
        if (!gettingHostList)
        {
            gettingHostList = true;

            // The old list is cleared first, so the poll after the timeout returns only hosts from
            // this request.
            MasterServer.ClearHostList();
            MasterServer.RequestHostList(SWProjectSettings.Network_GameName);

            RequestHostListTimedOut = false;
            // Started by name, so the coroutine method must stay on this component with this exact
            // name.
            StartCoroutine("SetHostListTimeOut");
        }
    }

    IEnumerator SetHostListTimeOut()
    {
        // Flags the timeout; the list itself is read later, in Update.
        yield return new WaitForSeconds(PollHostListTimeOut);
        RequestHostListTimedOut = true;
    }

    /// <summary>
    /// Logs each host's game name, then connects Unity's Network to the first entry of the array.
    /// </summary>
    void ShowHostList(HostData[] hData)
    {
        for (int i = 0; i < hData.Length; ++i)
        {
            SWDebug.Log("GameName:" + hData[i].gameName);
        }

        Network.Connect(hData[0]);
    }
	
	/// <summary>
	/// Scans the list for a host whose comment equals curGuid. No match or a null list reports
	/// "Game doesn't exist!". A match with more than one connected player reports "Game is full!".
	/// Otherwise slDelegate gets the matching host. Each outcome also tells slDelegate whether the
	/// game is valid.
	/// </summary>
	void DoPreConnectionCheckForGame(HostData[] hData)
	{
		if(hData!=null)
        {
            int index = 0;
            bool foundGuid = false;
            // index is declared outside the loop, so after the break it still points at the
            // matching host. For example, with comments "a" and "b" and curGuid "b", index stays
            // at 1.
            for (; index < hData.Length; ++index)
            {
                //server must have started!
                {
                    SWDebug.Log("IP:" + hData[index].ip[0] + " GUID " + hData[index].guid + " Comment:" + hData[index].comment);
                    if (hData[index].comment == curGuid)
                    {
                        SWDebug.Log("guid found:" + curGuid);
                        foundGuid = true;
                        break;
                    }
                    else
                    {
                        SWDebug.Log("curGuid:" + curGuid + " comment:" + hData[index].comment);
                    }
                }

            }

            if (!foundGuid)
            {
                ShowConnectAbortMessage("Game doesn't exist!");
                slDelegate.OnGameCheckIsInvalid();
                return;
            }
            else
            {
                // More than one connected player counts as full for this two-player game.
                if (hData[index].connectedPlayers > 1)
                {
                    ShowConnectAbortMessage("Game is full!");

                    slDelegate.OnGameCheckIsInvalid();
                    return;
                }

                // else everything is OK, lets connect
                slDelegate.OnGameCheckIsValid(hData[index]);
                return;
            }
		}
		
		// Reached only for a null list, because each branch above returns.
		ShowConnectAbortMessage ("Game doesn't exist!");	
		SWDebug.Log("hData == null");
		
		slDelegate.OnGameCheckIsInvalid();
	
	}

    /// <summary>
    /// Dismisses the spinner and shows a single OK dialog bound to OnAbortedConnection. Setting
    /// alertShown keeps disconnect handlers from stacking a second dialog meanwhile.
    /// </summary>
    private void ShowConnectAbortMessage(string message)
    {
        SWGM.shared.androidProgress.DismissProgressDialog();

        alertShown = true;
        string[] buttonInfo = new string[] {Lang.GetText(SWGM.shared.defaultLocDict, "OK", "OK"), "OnAbortedConnection", "SWNetworkManager"};
        SWGM.shared.androidDialog.ShowNativeDialog(message, buttonInfo);
        SWDebug.Log("Aborted:" + message);

    }

	void OnAbortedConnection()
    {
        // Overload without a parameter for callers that pass no message.
        OnAbortedConnection(null);
    }


    /// <summary>
    /// The message is ignored. The handler clears alertShown and sends "aborted" to the start
    /// scene, so startSceneController must be set.
    /// </summary>
    void OnAbortedConnection(string message)
    {
        alertShown = false;
        startSceneController.FSM_sendEvent("aborted");
    }
	#endregion
	
	#region Bluetooth
    /// <summary>
    /// With Bluetooth on, Unity's Network is disconnected before the plugin server starts, and the
    /// plugin's listening-started event then initializes the Unity server. With Bluetooth off, the
    /// wanted mode is remembered and discoverability is requested for 120 seconds;
    /// onBluetoothAdapterEnabled continues from there.
    /// </summary>
    public void StartBluetoothServer()
    {
            SWDebug.Log("Start Bluetooth Server");
            if (LostPolygon.AndroidBluetoothMultiplayer.AndroidBluetoothMultiplayer.GetIsBluetoothEnabled())
            {
                SWDebug.Log("Bluetooth is enabled");
                Network.Disconnect();
                LostPolygon.AndroidBluetoothMultiplayer.AndroidBluetoothMultiplayer.StartServer((ushort)SWProjectSettings.Bluetooth_Port);
            }
            else
            {
                SWDebug.Log("Bluetooth is not enabled");
                _desiredMode = LostPolygon.AndroidBluetoothMultiplayer.BluetoothMultiplayerMode.Server;
                LostPolygon.AndroidBluetoothMultiplayer.AndroidBluetoothMultiplayer.RequestEnableDiscoverability(120);
            }
    }

    /// <summary>
    /// Client side of the same flow. With Bluetooth on, the plugin's device list opens and a picked
    /// device reaches onBluetoothDevicePicked. With it off, Client mode waits for the
    /// adapter-enabled event.
    /// </summary>
    public void ConnectToBluetoothGame()
    {
                SWDebug.Log("Connect to bluetooth game");
                if (LostPolygon.AndroidBluetoothMultiplayer.AndroidBluetoothMultiplayer.GetIsBluetoothEnabled())
                {
                    Network.Disconnect();
                    LostPolygon.AndroidBluetoothMultiplayer.AndroidBluetoothMultiplayer.ShowDeviceList(false);
                }
                else
                {
                    _desiredMode = LostPolygon.AndroidBluetoothMultiplayer.BluetoothMultiplayerMode.Client;
                    LostPolygon.AndroidBluetoothMultiplayer.AndroidBluetoothMultiplayer.RequestEnableDiscoverability(120);
                }
    }

    #region bluetooth
    /// <summary>
    /// The plugin is listening, so a Unity server is started on the Bluetooth port with two
    /// connections and NAT off. The window's abort button calls OnGameCreatedAborted.
    /// </summary>
    private void onBluetoothListeningStarted()
    {
        Debug.Log("onBluetoothListeningStarted()");

        SWGM.shared.ShowProgWindow("Waiting for other player...", this.gameObject, "OnGameCreatedAborted");
        Network.InitializeServer(2, SWProjectSettings.Bluetooth_Port, false);
    }

    /// <summary>
    /// A stop requested through StopListeningForBluetoothDevices keeps the progress window. The
    /// override flag is reset afterwards, so the next stop that was not requested closes the window
    /// again.
    /// </summary>
    private void onBluetoothListeningCanceled()
    {
        SWDebug.Log("onBluetoothListeningCanceled()");
        if (!_overrideBluetoothCanceledListeningError)
        {
            SWGM.shared.DestroyProgWindow();
        }

        _overrideBluetoothCanceledListeningError = false;
    }
    /// <summary>
    /// True from the Connect request until the plugin reports the connection. While it is true, a
    /// disconnect event does not tear down Unity's Network or the window; failed attempts go
    /// through onBluetoothConnectToServerFailed instead.
    /// </summary>
    bool _bluetoothConnectingToServer = false;
    private void onBluetoothDevicePicked(LostPolygon.AndroidBluetoothMultiplayer.BluetoothDevice device)
    {
        SWDebug.Log("onBluetoothDevicePicked(): " + device.Name + " [" + device.Address + "]");

        // The window's abort button calls OnForceAbortBluetoothConnectToServer, which stops the
        // plugin.
        SWGM.shared.ShowProgWindow("connecting...", this.gameObject, "OnForceAbortBluetoothConnectToServer");
        startSceneController.FSM_sendEvent("Connect Game");

        _bluetoothConnectingToServer = true;
        LostPolygon.AndroidBluetoothMultiplayer.AndroidBluetoothMultiplayer.Connect(device.Address, (ushort)SWProjectSettings.Bluetooth_Port);
    }

    /// <summary>
    /// Abort callback of the "connecting..." window. It stops the plugin's connection attempt.
    /// </summary>
    private void OnForceAbortBluetoothConnectToServer()
    {
        LostPolygon.AndroidBluetoothMultiplayer.AndroidBluetoothMultiplayer.Stop();
    }

    /// <summary>
    /// The client connect and disconnect events are only logged. Unity's own callbacks handle the
    /// game side.
    /// </summary>
    private void onBluetoothClientDisconnected(LostPolygon.AndroidBluetoothMultiplayer.BluetoothDevice device)
    {
        SWDebug.Log("onBluetoothClientDisconnected(): " + device.Name + " [" + device.Address + "]");
    }

    private void onBluetoothClientConnected(LostPolygon.AndroidBluetoothMultiplayer.BluetoothDevice device)
    {
        SWDebug.Log("onBluetoothClientConnected(): " + device.Name + " [" + device.Address + "]");
    }

    private void onBluetoothDisconnectedFromServer(LostPolygon.AndroidBluetoothMultiplayer.BluetoothDevice device)
    {
        SWDebug.Log("onBluetoothDisconnectedFromServer(): " + device.Name + " [" + device.Address + "]");

        // A real disconnect after a connection closes Unity's Network and the progress window.
        if (!_bluetoothConnectingToServer)
        {
            Network.Disconnect();

            SWGM.shared.DestroyProgWindow();
        }
    }

    private void onBluetoothConnectToServerFailed(LostPolygon.AndroidBluetoothMultiplayer.BluetoothDevice device)
    {
        SWDebug.Log("onBluetoothConnectToServerFailed(): " + device.Name + " [" + device.Address + "]");
        // Stops the plugin and replaces the "connecting..." window with a failure window whose
        // button calls OnAbortedConnection.
        LostPolygon.AndroidBluetoothMultiplayer.AndroidBluetoothMultiplayer.Stop();

        SWGM.shared.DestroyProgWindow();
        SWGM.shared.ShowProgWindow("connection failed!", this.gameObject, "OnAbortedConnection");
    }

    private void onBluetoothConnectedToServer(LostPolygon.AndroidBluetoothMultiplayer.BluetoothDevice device)
    {
        SWDebug.Log("onBluetoothConnectedToServer(): " + device.Name + " [" + device.Address + "]");
        _bluetoothConnectingToServer = false;
        // Once the Bluetooth link is up, Unity's Network connects to loopback on the Bluetooth
        // port. The returned error is only logged and does not change the flow.
        NetworkConnectionError error = Network.Connect(LocalIp, SWProjectSettings.Bluetooth_Port);
        SWDebug.Log("NETWORK ERROR:" + error.ToString());
    }

    private void onBluetoothDiscoveryFinished()
    {
        SWDebug.Log("onBluetoothDiscoveryFinished() ");
    }

    private void onBluetoothAdapterDisabled()
    {
        SWDebug.Log("onBluetoothAdapterDisabled()");
    }

    private void onBluetoothAdapterEnableFailed()
    {
        SWDebug.Log("onBluetoothAdapterEnableFailed()");
    }

    /// <summary>
    /// Mode to resume once the adapter is enabled, set by the two Bluetooth start methods. None
    /// means no pending action.
    /// </summary>
    LostPolygon.AndroidBluetoothMultiplayer.BluetoothMultiplayerMode _desiredMode = LostPolygon.AndroidBluetoothMultiplayer.BluetoothMultiplayerMode.None;
    private void onBluetoothAdapterEnabled()
    {
        SWDebug.Log("onBluetoothAdapterEnabled()");
        // None and any other mode fall through without action.
        switch (_desiredMode)
        {
            case LostPolygon.AndroidBluetoothMultiplayer.BluetoothMultiplayerMode.Server:
                Network.Disconnect();
                LostPolygon.AndroidBluetoothMultiplayer.AndroidBluetoothMultiplayer.StartServer((ushort)SWProjectSettings.Bluetooth_Port);
                break;
            case LostPolygon.AndroidBluetoothMultiplayer.BluetoothMultiplayerMode.Client:
                Network.Disconnect();

                SWDebug.Log("BluetoothMultiplayerAndroid.ShowDeviceList()");
                LostPolygon.AndroidBluetoothMultiplayer.AndroidBluetoothMultiplayer.ShowDeviceList(false);
                break;
        }
        // Reset so that a later adapter-enabled event does not restart the server or reopen the
        // device list.
        _desiredMode = LostPolygon.AndroidBluetoothMultiplayer.BluetoothMultiplayerMode.None;
    }

    /// <summary>
    /// Tells onBluetoothListeningCanceled that this stop was requested, so it keeps the progress
    /// window.
    /// </summary>
    private bool _overrideBluetoothCanceledListeningError = false;
    public void StopListeningForBluetoothDevices()
    {
        _overrideBluetoothCanceledListeningError = true;
        LostPolygon.AndroidBluetoothMultiplayer.AndroidBluetoothMultiplayer.StopListening();
    }
    #endregion

    #endregion

    #region UNET

    /// <summary>
    /// Spinner cancel for a UNet client search. It stops the discovery broadcast only while it
    /// runs, closes both kinds of progress UI, and sends "aborted".
    /// </summary>
    public void UNet_OnClientSearchingServerStop()
    {
        SWDebug.Log("Stop Client searching server!");
        if (SWNetworkDiscovery.Instance.running)
        {
            SWDebug.Log("UNet_OnClientSearchingServerStop: Stop Broadcasting");
            SWNetworkDiscovery.Instance.StopBroadcast();
        }
        
        SWGM.shared.androidProgress.DismissProgressDialog();
        SWGM.shared.DestroyProgWindow();

        startSceneController.FSM_sendEvent("aborted");
    }

    /// <summary>
    /// Same cleanup as a cancelled search, followed by a "No games found!" window once the start
    /// scene has aborted.
    /// </summary>
    public void UNet_OnClientSearchingServerTimeout()
    {
        SWDebug.Log("Stop Client searching server!");
        SWGM.shared.androidProgress.DismissProgressDialog();
        SWGM.shared.DestroyProgWindow();

        startSceneController.FSM_sendEvent("aborted");
        SWGM.shared.ShowProgWindow(Lang.GetText( SWGM.shared.defaultLocDict, "No games found!", "No games found!"), this.gameObject);
    }

    /// <summary>
    /// Spinner cancel for a UNet host. It stops the host and sends "aborted".
    /// </summary>
    public void UNet_OnLanServerStop()
    {
        SWDebug.Log("Stop Host!");
        UNetManager.current.StopHost();
        startSceneController.FSM_sendEvent("aborted");
    }

    /// <summary>
    /// Player number 1 becomes PLAYER_1; any other number becomes PLAYER_2. Both progress UIs are
    /// closed and "Player Connected" moves the start scene on.
    /// </summary>
    public void UNet_OnPlayerConnectedToServer(int playerNumber)
    {
        SWDebug.Log("Player " + playerNumber + " connected!");
        if (playerNumber == 1)
        {
            SWGM.shared.networkPlayer = NETWORKPLAYER.PLAYER_1;
        }
        else
        {
            SWGM.shared.networkPlayer = NETWORKPLAYER.PLAYER_2;
        }

        SWGM.shared.DestroyProgWindow();
        SWGM.shared.androidProgress.DismissProgressDialog();
        startSceneController.FSM_sendEvent("Player Connected");
    }

    /// <summary>
    /// Same decision flow as handleDisconnectFromServer, but the AI-takeover case does not set
    /// opponentQuitGame.
    /// </summary>
    public void UNet_HandleDisconnectFromServer(NetworkDisconnection disco)
    {
        SWDebug.Log("Alert:" + this.alertShown + " mainSceneController:" + mainSceneController);
        string message = null;
        bool skipMessageBecauseAIisControllingNow = false;

        if (disco == NetworkDisconnection.LostConnection)
        {
            message = Lang.GetText(SWGM.shared.defaultLocDict, "Lost connection!", "Lost connection!");
        }
        else
        {
            if (mainSceneController != null && mainSceneController.IsOpponentDisconnectedAndAITakesControl)
            {
                skipMessageBecauseAIisControllingNow = true;
            }


            message = Lang.GetText(SWGM.shared.defaultLocDict, "Your opponent disconnected!", "Your opponent disconnected!");
            if (skipMessageBecauseAIisControllingNow)
            {
                OnOpponentDisconnected();
                return;
            }
        }


        // Only the first disconnect shows a dialog, and only while the game is running and the
        // controller exists.
        if (!this.alertShown)
        {
            if (mainSceneController == null || mainSceneController.gameState != GameState.GAMEOVER && !mainSceneController.opponentFinishedGame)
            {
                if (mainSceneController != null)
                {
                    this.alertShown = true;
                    string command = skipMessageBecauseAIisControllingNow ? "OnOpponentDisconnected" : "OnReceivedDisconnectedFromServer";
                    string[] buttonInfo = new string[] { Lang.GetText(SWGM.shared.defaultLocDict, "OK", "OK"), command, "SWNetworkManager" };

                    SWGM.shared.androidDialog.ShowNativeDialog(message, buttonInfo);

                    // if opponent disconnected while AI is controlling, don't show the error message
                    if (mainSceneController != null && !skipMessageBecauseAIisControllingNow)
                    {
                        mainSceneController.fsmGameSetup.SendEvent("NETWORK_ERROR");
                    }
                }
            }
        }
    }

    #endregion

    #region TNET

    /// <summary>
    /// Empty; called every frame from Update.
    /// </summary>
    private void TNet_Update()
    {
    }

    //Connect to server and join random channel!
    bool isCreateChannel = false;
    /// <summary>
    /// Random online match. isCreateChannel starts false, so a successful join makes this device
    /// PLAYER_2 unless the create path sets it. The connect result reaches OnNetworkConnect, whose
    /// GAME_ONLINE branch joins a random game channel.
    /// </summary>
    public void TNet_StartOnlineGameWithRandomOpponent()
    {
        isCreateChannel = false;
        TNet.UdpProtocol.useMulticasting = true;
        TNManager.player.name = SWGM.shared.sgProfileName;
        TNServerInstance.serverName = SWGM.shared.sgProfileName + "'s game";
        
        // The window's abort button calls TNetSearchingOpponentAborted, which closes any hosted
        // channel and disconnects.
        SWGM.shared.ShowProgWindow(
            Lang.GetText(SWGM.shared.defaultLocDict, "searching opponent...", "searching opponent..."),
            this.gameObject, "TNetSearchingOpponentAborted");

        TNManager.Connect(SWProjectSettings.TNet_serverAddress, SWProjectSettings.TNet_serverConnectPort);
        SWDebug.Log("TNO ID:" + tno.uid);
    }

    /// <summary>
    /// Friend mode connect. The result reaches OnNetworkConnect's GAME_ONLINE_WITH_FRIENDS branch,
    /// which marks the player free and tells the friend list.
    /// </summary>
    public void TNet_PWF_ConnectToServer()
    {
        isCreateChannel = false;
        TNManager.player.name = SWGM.shared.sgProfileName;
        TNManager.Connect(SWProjectSettings.TNet_serverAddress, SWProjectSettings.TNet_serverConnectPort);
    }

    /// <summary>
    /// Passed to the friend list in OnNetworkDisconnect to tell a requested disconnect from a lost
    /// one. It is reset at the end of that handler.
    /// </summary>
    bool isPWFforcedDisconnect = false;
    /// <summary>
    /// The flag is set only when a connection exists, so it is not left set without a disconnect
    /// event to reset it.
    /// </summary>
    public void TNet_PWF_Disconnect()
    {
        if (TNManager.isConnected)
        {
            isPWFforcedDisconnect = true;
            TNManager.Disconnect();
        }
    }

    /// <summary>
    /// isCreateChannel is set before the request, so the join callback treats the result as this
    /// device's own channel: PLAYER_1, with the channel id sent to the friend list. The channel is
    /// limited to two players and uses the given password.
    /// </summary>
    public void TNet_PWF_OpenChannel(string password)
    {
        isCreateChannel = true;
        TNManager.CreateChannel(null, false, 2, password); // create channel
    }

    public Player opponentPlayer;
    public void TNet_PWF_JoinChannel(int channelId, string password, Player opponent)
    {
        // The opponent is stored so OnAbortGame can update stats against them later.
        opponentPlayer = opponent;
        // ostate inGame is synced before joining so other friends see this player as busy.
        TNManager.playerDataNode.SetChild("ostate", (int)PlayerOnlineState.inGame); // notify the opponent that we are playing
        //announce to update server player data field
        TNManager.SyncPlayerData();
        TNManager.JoinChannel(channelId, null, false, 2, password);
    }

    bool hasCreatedServer = false;
    /// <summary>
    /// Acts only while this device hosts the channel. It clears both creation flags so a later join
    /// is treated as joining someone else's channel.
    /// </summary>
    public void TNet_PWF_CancelOpenedChannel()
    {
        
        if (TNManager.isHosting)
        {
            SWDebug.Log("Close channel");
            TNManager.LeaveChannel();

            isCreateChannel = false;
            hasCreatedServer = false;
        }
    }
    /// <summary>
    /// Abort callback of several TNet windows. A hosted channel is left and closed before the
    /// disconnect, then the start scene is told "aborted".
    /// </summary>
    public void TNetSearchingOpponentAborted()
    {
        if (TNManager.isInChannel && TNManager.isHosting)
        {
            TNManager.LeaveChannel();
            TNManager.CloseChannel();
            SWDebug.Log("Channel closed!");
        }

        TNManager.Disconnect();
        startSceneController.FSM_sendEvent("aborted");
    }

    /// <summary>
    /// Set by TNetGameFinished so that the resulting disconnect is not reported to the friend list.
    /// OnNetworkDisconnect resets it.
    /// </summary>
    bool tnetGameIsFinished = false;
    /// <summary>
    /// Leaves and closes the channel, disconnects, and stops UDP search. Each step is skipped when
    /// its state is already gone.
    /// </summary>
    public void TNetGameFinished()
    {
        tnetGameIsFinished = true;

        if (TNManager.isInChannel)
        {
            TNManager.LeaveChannel();
            TNManager.CloseChannel();
        }

        if (TNManager.isConnected)
        {
            TNManager.Disconnect();      
        }

        TNet_StopUDPLobbyClient();

    }

    /// <summary>
    /// Same teardown as TNetGameFinished, but without the finished flag, so the friend list does
    /// hear about the disconnect.
    /// </summary>
    public void TNetOnAbortedGame()
    {
        if (TNManager.isInChannel)
        {
            TNManager.LeaveChannel();
            TNManager.CloseChannel();
        }

        if (TNManager.isConnected)
        {
            TNManager.Disconnect();
        }

        TNet_StopUDPLobbyClient();
    }

    #region GAME MODE LAN

    /// <summary>
    /// Plain connect to the configured TNet server under the profile name. The player count is
    /// logged right after the call.
    /// </summary>
    public void TNet_Connect()
    {
        TNManager.player.name = SWGM.shared.sgProfileName;
        SWDebug.Log("Connect");
        TNManager.Connect(SWProjectSettings.TNet_serverAddress, SWProjectSettings.TNet_serverConnectPort);
        SWDebug.Log("Players:" + TNServerInstance.playerCount);
    }

    const int localServerGamePort = 5127; //custom server port
    string localServerFileName = null; //no save to file
    /// <summary>
    /// Hosts a LAN game. Multicast is turned off and a random UDP port is picked from
    /// LocalLobbyPort+1 up to 39999, since Random.Range excludes the int maximum; with
    /// LocalLobbyPort 5000 the range is 5001 to 39999. The local lobby client and UDP search start,
    /// the server starts, and this device connects to it over loopback.
    /// </summary>
    public void TNet_StartLocalServer()
    {
        SWDebug.Log("TNET: Start LocalServer");
        TNet.UdpProtocol.useMulticasting = false;
        int port = UnityEngine.Random.Range(SWProjectSettings.LocalLobbyPort + 1, 40000);

        //start udp server
        TNet_createUDPLobbyClient(); // the LobbyClient will ask the server what games are running
        // Hosting and searching both listen on the same UDP port.
        TNManager.StartUDP(searchLocalServerPort);

        //start local lobby server
        int serverPort = localServerGamePort;
        TNServerInstance.serverName = SWGM.shared.sgProfileName + "'s Fleet Battle Game";
        // Started with the fixed game port, the random UDP port and the local lobby port, with no
        // save file.
        TNServerInstance.Start(serverPort, port, SWProjectSettings.LocalLobbyPort, localServerFileName, TNServerInstance.Type.Udp, true);

        TNManager.Connect(LocalIp); // connect to local server
        // Tells OnNetworkDisconnect that this device owns a local server and must stop it.
        hasCreatedServer = true;
    }

    const int searchLocalServerPort = 11115; // local search port
    /// <summary>
    /// Reuses the lobby client component on this object or adds one, and points it at the local
    /// lobby port. TNet_StopUDPLobbyClient later destroys it.
    /// </summary>
    TNUdpLobbyClient TNet_createUDPLobbyClient()
    {
        // The LobbyClient will ask the server what games are running
        TNUdpLobbyClient client = GetComponent<TNUdpLobbyClient>();
        if (client == null)
        {
            client = gameObject.AddComponent<TNUdpLobbyClient>();
        }
        client.remotePort = SWProjectSettings.LocalLobbyPort;
        return client;
    }

    /// <summary>
    /// Starts LAN game search and opens the game selection window under the "AnchorTop" object at a
    /// fixed local offset. Server list changes reach that window through TNet_OnListChange.
    /// </summary>
    public void TNet_ShowLocalServerList()
    {
        isCreateChannel = false;
        TNet.UdpProtocol.useMulticasting = false;
        TNet_createUDPLobbyClient(); // the LobbyClient will ask the server what games are running
        TNManager.StartUDP(searchLocalServerPort);
        GameObject window = (GameObject)Instantiate(Resources.Load("Prefabs/SLSelectNetworkGame"), Vector3.zero, Quaternion.identity);
        GameObject anchor = GameObject.Find("AnchorTop");
        // GameObject.Find returns null when no "AnchorTop" object exists, and this line would then
        // throw.
        window.transform.parent = anchor.transform;
        window.transform.localPosition = new Vector3(-140, -60, -30);

    }

    /// <summary>
    /// Removes the lobby client component and stops TNet's UDP listening. Unity's overloaded ==
    /// makes this test false for a destroyed component; in that case an error is logged, but UDP is
    /// still stopped.
    /// </summary>
    public void TNet_StopUDPLobbyClient()
    {
        SWDebug.Log("Stop UDP Client");
        if (this != null)
        {
            TNUdpLobbyClient client = GetComponent<TNUdpLobbyClient>();
            if (client != null)
            {
                Destroy(client);
            }
        }
        else
        {
            SWDebug.LogError("This is nulL!");
        }
        TNManager.StopUDP();

    }


    /// <summary>
    /// Spinner cancel for a TNet host. It stops UDP search, stops the local server and sends
    /// "aborted".
    /// </summary>
    void TNet_OnLocalServerStop()
    {
        SWDebug.Log("On Local server stop!");
        TNet_StopUDPLobbyClient();

        SWDebug.Log("Stop UDP");
           
        // Stop the server
        SWDebug.Log("StopServer");
        TNServerInstance.Stop();
        startSceneController.FSM_sendEvent("aborted");
    }

    /// <summary>
    /// Spinner cancel for a TNet client search. It leaves and closes any channel, disconnects when
    /// connected, stops UDP search and sends "aborted".
    /// </summary>
    void TNet_OnClientSearchingServerStop()
    {
        SWDebug.Log("On Client searching stop");

        //leave channel
        if (TNManager.isInChannel)
        {
            TNManager.LeaveChannel();
            TNManager.CloseChannel();
        }
        if (TNManager.isConnected)
        {
            TNManager.Disconnect();
        }
        TNet_StopUDPLobbyClient();

        startSceneController.FSM_sendEvent("aborted");

    }


    /// <summary>
    /// Static hook set in OnEnable. The selection window is told only while at least one server is
    /// known; an empty list is logged but not passed on.
    /// </summary>
    void TNet_OnListChange()
    {
        SWDebug.Log("List changed: " + TNLobbyClient.knownServers.list.Count + " entries.");

        if (TNLobbyClient.knownServers.list.Count > 0)
        {
            SWDebug.Log("Server:" + TNLobbyClient.knownServers.list[0].name);

            SLSelectNetworkGameController.OnTNetServerListChanged();
        }
    }

    #endregion

    /// <summary>
    /// Replaces any progress window with the error text. Its button runs
    /// TNetSearchingOpponentAborted, which closes a hosted channel and disconnects.
    /// </summary>
    void OnNetworkError(string error)
    {
        SWDebug.Log("On Network Error: " + error);
        SWGM.shared.DestroyProgWindow();
        SWGM.shared.ShowProgWindow("Network Error:\n" + error, this.gameObject, "TNetSearchingOpponentAborted");
        SWGM.shared.androidProgress.DismissProgressDialog();
    }

    /// <summary>
    /// Continues each mode after the TNet connect. Random online marks the player in game, sends
    /// profile data and joins a random matchmaking channel. Friend mode marks the player free and
    /// tells the friend list. LAN marks the player in game and then joins or creates a channel.
    /// Failure shows "Unable to connect to server" with a mode-specific abort handler.
    /// </summary>
    void OnNetworkConnect(bool success, string message)
    {
        SWDebug.Log("Success:" + success + " Message:" + message);
        SWDebug.Log("Players:" + TNServerInstance.playerCount);
        if (SWGM.shared.gameType == GAMETYPE.GAME_ONLINE)
        {
            
            // ostate inGame is synced with the player data before the random channel join, so other
            // clients see this player as busy.
            if (success)
            {
                TNManager.playerDataNode.SetChild("ostate", (int)PlayerOnlineState.inGame); // notify the opponent that we are playing
                TNet_sendGeneralUserData();
                TNManager.JoinRandomGameChannel(null, false, 2, MatchmakingInterfaceController.matchmakingPassword, MatchmakingInterfaceController.thisSeries, MatchmakingInterfaceController.validGames);
            }
            else
            {
                SWGM.shared.DestroyProgWindow();
                SWGM.shared.ShowProgWindow("Unable to connect to server", this.gameObject, "TNetSearchingOpponentAborted");
            }
        }
        else if (SWGM.shared.gameType == GAMETYPE.GAME_ONLINE_WITH_FRIENDS)
        {
            if (success)
            {
                // Friend mode connects without joining a channel, so the player is announced as
                // free (ostate onOverviewScreen).
                TNManager.playerDataNode.SetChild("ostate", (int)PlayerOnlineState.onOverviewScreen); // notify the opponent that we are not playing
                TNet_sendGeneralUserData();
                SLFriendsList.current.OnConnectedToServer();
            }
            else
            {
                SWGM.shared.ShowProgWindow("Unable to connect to server", this.gameObject, "TNetPlayWithFriendsNetworkConnectFailed");
            }
        }
        else if (SWGM.shared.gameType == GAMETYPE.GAME_WIFI)
        {
            if (success)
            {
                TNManager.playerDataNode.SetChild("ostate", (int)PlayerOnlineState.inGame); // notify the opponent that we are playing
                TNet_sendGeneralUserData();
                // Set from outside before connecting. True joins a random channel, false creates
                // one. Both calls pass the project game name in the same position.
                if (isLocalNetworkConnectChannel)
                {
                    TNManager.JoinRandomChannel(null, false, 2, SWProjectSettings.Network_GameName);
                }
                else
                {
                    // On creating channel in LAN Network, the player1 will allways win the random gamble ;)
                    // To circumvent this, we creating channels only anymore if no channel was found AND we just closed a game
                    isCreateChannel = true;
                    TNManager.CreateChannel(null, false, 2, SWProjectSettings.Network_GameName);
                }

            }
            else
            {
                SWGM.shared.DestroyProgWindow();
                SWGM.shared.ShowProgWindow("Unable to connect to server", this.gameObject, "TNetSearchingOpponentAborted");
            }
        }
    }

    /// <summary>
    /// Abort callback after a failed friend-mode connect. It leaves the current menu through its
    /// back button.
    /// </summary>
    void TNetPlayWithFriendsNetworkConnectFailed()
    {
        SWGM.shared.curMenuController.buttonGoBack();
    }

    /// <summary>
    /// Writes country, netv, series, chat only when enabled, and platform 1 or 2 for two specific
    /// AndroidVersion values, then syncs the data to the server. When a primary social id exists,
    /// it is registered as this player's alias, which TNet_GetPlayerByAlias looks up on other
    /// devices.
    /// </summary>
    void TNet_sendGeneralUserData()
    {
        // Set general data
        TNManager.playerDataNode.SetChild("country", SWGM.shared.sgCountry);
        TNManager.playerDataNode.SetChild("netv", netVersion);

        // chat is only ever written as true here, so a true value set earlier stays in the node
        // after the option is turned off.
        if (SWGM.shared.optionsChat)
        {
            TNManager.playerDataNode.SetChild("chat", true);
        }

        if (SWProjectSettings.androidVersion == AndroidVersion.Xperia)
        {
            TNManager.playerDataNode.SetChild("platform", 1);
        }
        else if (SWProjectSettings.androidVersion == AndroidVersion.Amazon)
        {
            TNManager.playerDataNode.SetChild("platform", 2);
        }

        TNManager.playerDataNode.SetChild("series", (int)PlayerGameSeries.FleetBattle);

        TNManager.SyncPlayerData();

        if (SWGM.PrimarySocialId != null)
        {
            TNManager.client.BeginSend(Packet.RequestSetAlias)
                .Write(SWGM.PrimarySocialId);
            TNManager.client.EndSend();
        }

        // Logs the flattened form produced by ConvertPlayerData, the same form sent to opponents
        // as JSON.
        SWDebug.Log("Data:" + Json.Serialize(ConvertPlayerData(TNManager.player)));
    }

    /// <summary>
    /// Skips the next ad when the disconnect happens during fleet setup. In friend mode it updates
    /// the friend list, which hears about the disconnect unless the game finished normally. In
    /// other modes it stops a self-hosted local server. Unless errors are suppressed, both paths
    /// report LostConnection, and both one-shot flags are reset at the end.
    /// </summary>
    void OnNetworkDisconnect()
    {
        if (mainSceneController != null)
        {
            if (mainSceneController.gameState == GameState.GAMESETUP)
            {
                //when we setup our fleet, set a flag for not showing our ads
                StartSceneController.dontShowNextAd = true;
            }
        }

        if (SWGM.shared.gameType == GAMETYPE.GAME_ONLINE_WITH_FRIENDS)
        {
            SWDebug.Log("Disconnect from Play with friends");
            if (SLFriendsList.current != null)
            {
                SLFriendsList.current.isConnectedToServer = false;
                if (!tnetGameIsFinished)
                {
                    SLFriendsList.current.OnDisconnectedFromTNetServer(isPWFforcedDisconnect);
                }
            }

            if (!surpressNetworkErrors)
            {
                // Passed as LostConnection, so the dialog reads "Lost connection!" instead of
                // taking the opponent path.
                handleDisconnectFromServer(NetworkDisconnection.LostConnection);
            }
        }
        else
        {
            if (hasCreatedServer)
            {
                if (TNManager.isInChannel)
                {
                    TNManager.LeaveChannel();
                    TNManager.CloseChannel();
                }

                SWDebug.Log("Server listening:" + TNServerInstance.isListening);
                SWDebug.Log("Server active:" + TNServerInstance.isActive);

                SWDebug.Log("StopServer!");
                // Stops the server this device started in TNet_StartLocalServer. The flag is then
                // cleared so it is stopped only once.
                TNServerInstance.Stop();
                
                hasCreatedServer = false;
            }

            SWDebug.Log("Disconnected from Network!");
            if (!surpressNetworkErrors)
            {
                handleDisconnectFromServer(NetworkDisconnection.LostConnection);
            }
        }

        isPWFforcedDisconnect = false;
        tnetGameIsFinished = false;
    }

    /// <summary>
    /// Chooses join over create in the LAN connect branch and marks a failed join as fatal here. It
    /// is reset after every join result outside friend mode.
    /// </summary>
    public bool isLocalNetworkConnectChannel = false;
    /// <summary>
    /// Friend mode assigns the role from isCreateChannel on success. In other modes, a failed LAN
    /// connect shows an error window, any other failed join creates a matchmaking channel, and
    /// success assigns PLAYER_2 to joiners and PLAYER_1 to creators.
    /// </summary>
    void OnNetworkJoinChannel(bool success, string message)
    {
        SWDebug.Log("Channel joined successful:" + success + " ChannelId:" + TNManager.client.channelID);


        if (SWGM.shared.gameType == GAMETYPE.GAME_ONLINE_WITH_FRIENDS)
        {
            if (success)
            {
                if (isCreateChannel)
                {
                    SWGM.shared.networkPlayer = NETWORKPLAYER.PLAYER_1;
                    SLFriendsList.current.OnChannelCreated(TNManager.client.channelID);
                }
                else
                {
                    SWGM.shared.networkPlayer = NETWORKPLAYER.PLAYER_2;
                    startSceneController.FSM_sendEvent("Player Connected");
                }
            }
        }
        else
        {
            if (!success && isLocalNetworkConnectChannel)
            {
                //remove esc Button and exit connect scene (go back to main)
                SWGM.shared.DestroyProgWindow();
                if (SWNetworkManager.useUNetNetworking)
                {
                    // The message depends on the networking flag. Both windows use
                    // TNetOnGameIsFull as their button handler.
                    SWGM.shared.ShowProgWindow(SWGM.GetLocalizedString("Game is full!"), this.gameObject, "TNetOnGameIsFull");
                }
                else
                {
                    SWGM.shared.ShowProgWindow(SWGM.GetLocalizedString("Unable to connect to server"), this.gameObject, "TNetOnGameIsFull");
                }
            }
            else if (!success)
            {
                //create channel!
                isCreateChannel = true;
                
                // isCreateChannel is set first, because the creation result comes back through
                // this same handler as a successful join, where it makes this device PLAYER_1.
                TNManager.CreateGameChannel(null, false, 2, MatchmakingInterfaceController.matchmakingPassword, MatchmakingInterfaceController.thisSeries, MatchmakingInterfaceController.validGames);
            }
            else
            {
                if (!isCreateChannel)
                {
                    SWGM.shared.networkPlayer = NETWORKPLAYER.PLAYER_2;
                    startSceneController.FSM_sendEvent("Player Connected");

                    // If we join the channel at this point we must be player 2
                    SWGM.shared.androidProgress.DismissProgressDialog();
                }
                else
                {
                    SWGM.shared.networkPlayer = NETWORKPLAYER.PLAYER_1;
                }

                // look for other opponents, so that we will automatically join once the opponent disconnects and quits
                // only when no other channel was found, for other reasons it makes no sense, since you may want to check all channels on lan
                if (SWGM.shared.gameType == GAMETYPE.GAME_WIFI)
                {
                    // LAN only. The channel list response is read and logged by
                    // OnChannelListResponse.
                    TNManager.client.BeginSend(Packet.RequestChannelList);
                    TNManager.client.EndSend();
                }

            }

            isLocalNetworkConnectChannel = false;
        }
    }

    /// <summary>
    /// Only logs.
    /// </summary>
    void OnNetworkLeaveChannel() {
        SWDebug.Log("Leave Channel");
    }

    /// <summary>
    /// Closes the selection window if it is open, sends "aborted", and stops LAN search.
    /// </summary>
    void TNetOnGameIsFull()
    {
        SWDebug.Log("Game is Full!");
        if (SLSelectNetworkGameController.current != null)
        {
            Destroy(SLSelectNetworkGameController.current.gameObject);
        }
        startSceneController.FSM_sendEvent("aborted");
        TNet_StopUDPLobbyClient();
    }

    ///Only the server notify this callback
    void OnNetworkPlayerJoin(Player player)
    {
        // Closes the progress window, tells the friend list an invitation was accepted, re-syncs
        // the in-game state, stops LAN search, and sends "Player Connected" to the start scene.
        SWDebug.Log("Player joined:" + player.name + " Count:" + TNManager.players.Count);
        SWGM.shared.DestroyProgWindow();

        if (player.aliases == null)
        {
            SWDebug.LogError("Alias is null");
        }

        if (SLFriendsList.current != null)
        {
            SLFriendsList.current.OnAcceptedMatchInvitation();
        }

        //bug fix for strange behaviours that always get detected to early!
        TNManager.playerDataNode.SetChild("ostate", (int)PlayerOnlineState.inGame);
        // The in-game state is written and synced again when the opponent arrives, so other
        // clients see this player as busy.
        TNManager.SyncPlayerData();


        if (SWGM.shared.gameType == GAMETYPE.GAME_WIFI)
        {
            TNet_StopUDPLobbyClient(); // Stop the UDP Client from searching, if we already found the game
        }

        SWGM.shared.androidProgress.DismissProgressDialog();

        startSceneController.FSM_sendEvent("Player Connected");
    }

	/// <summary>
	/// TNet counterpart of Unity's OnPlayerDisconnected, and it shares the same handler.
	/// </summary>
	void OnNetworkPlayerLeave(Player player)
    {
        SWDebug.Log("Player leaves:" + player.name);
        handleOpponentDisconnected();
    }

    #region TNET RFC
    /// <summary>
    /// TNet RFCs run on this device when the opponent calls them through this object's network id.
    /// Ship placement is forwarded to the main scene.
    /// </summary>
    [TNet.RFC]
    public void RFC_Player1PlacedShips()
    {
        mainSceneController.RPC_Player1PlacedShips();
    }

    [TNet.RFC]
    public void RFC_Player2PlacedShips()
    {
        mainSceneController.RPC_Player2PlacedShips();
    }
    #endregion

    /// <summary>
    /// Parks the profile in a new hashtable for Update to deliver. A second call before Update
    /// replaces the first profile. The ints are stored boxed as int, which the casts in Update rely
    /// on.
    /// </summary>
    public void OnUpdate_MainSceneControllerIsNotNull_RFC_receivedOpponentsData(
        string country, string profileName, int gamesWon, int gamesLost, int level, int gamePoints, int series = -1)
    {
        htOnUpdateOpponentData = new Hashtable();
        htOnUpdateOpponentData.Add("country", country);
        htOnUpdateOpponentData.Add("profileName", profileName);
        htOnUpdateOpponentData.Add("gamesWon", gamesWon);
        htOnUpdateOpponentData.Add("gamesLost", gamesLost);
        htOnUpdateOpponentData.Add("level", level);
        htOnUpdateOpponentData.Add("gamePoints", gamePoints);
        htOnUpdateOpponentData.Add("series", series);
    }

    /// <summary>
    /// The older form carries no series, so -1 is passed, the same default the newer forms use when
    /// "series" is missing.
    /// </summary>
    [TNet.RFC]
    public void RFC_receivedOpponentsData(string country, string profileName, int gamesWon, int gamesLost, int level, int gamePoints)
    {
        if (mainSceneController != null)
        {
            mainSceneController.RPC_receivedOpponentsData(country, profileName, gamesWon, gamesLost, level, gamePoints, -1);
        }
        else
        {
            OnUpdate_MainSceneControllerIsNotNull_RFC_receivedOpponentsData(country, profileName, gamesWon, gamesLost, level, gamePoints, -1);
        }
    }

    /// <summary>
    /// Same behaviour as the first form, under a separate RFC name.
    /// </summary>
    [TNet.RFC]
    public void RFC_receivedOpponentsData_V2(string country, string profileName, int gamesWon, int gamesLost, int level, int gamePoints)
    {
        if (mainSceneController != null)
        {
            mainSceneController.RPC_receivedOpponentsData(country, profileName, gamesWon, gamesLost, level, gamePoints, -1);
        }
        else
        {
            OnUpdate_MainSceneControllerIsNotNull_RFC_receivedOpponentsData(country, profileName, gamesWon, gamesLost, level, gamePoints, -1);
        }
    }

    /// <summary>
    /// Parses the JSON through ConvertPlayerData, which maps the dn-prefixed keys into the data
    /// node. Missing fields fall back to "germany", 0 or -1. The name goes through
    /// BadWordManager.ReplaceAll before display. opponentPlayer is kept for OnAbortGame's stats
    /// update.
    /// </summary>
    [TNet.RFC]
    public void RFC_receivedOpponentsData_V3(string playerData)
    {
        opponentPlayer = ConvertPlayerData((Dictionary<string, object>)Json.Deserialize(playerData));
        string country = opponentPlayer.dataNode.GetChild<string>("country", "germany");
        string profileName = BadWordManager.ReplaceAll(opponentPlayer.name);
        int gamesWon = opponentPlayer.dataNode.GetChild<int>("tWon", 0);
        int gamesLost = opponentPlayer.dataNode.GetChild<int>("tLost", 0);
        int level = opponentPlayer.dataNode.GetChild<int>("level", 0);
        int gamePoints = opponentPlayer.dataNode.GetChild<int>("points", 0);
        int gameSeries = opponentPlayer.dataNode.GetChild<int>("series", -1);


        if (mainSceneController != null)
        {
            mainSceneController.RPC_receivedOpponentsData(country, profileName, gamesWon, gamesLost, level, gamePoints, gameSeries);
        }
        else if (opponentPlayer != null)
        {
            OnUpdate_MainSceneControllerIsNotNull_RFC_receivedOpponentsData(
                country, profileName, gamesWon, gamesLost, level, gamePoints, gameSeries);
        }
    }

    [TNet.RFC]
    public void RFC_SetShipPosition(Vector3 shipPosition, Quaternion shipRotation, int shipId) {
        if (mainSceneController != null)
        {
            //IMPORTANT: TNet doesn't allows to send local values - so the transform values are always translated to world space before it gets send
            mainSceneController.RPC_SetShipPosition(shipPosition, shipRotation, shipId);
        }
        else
        {
            SWDebug.Log("msc is null! - but doesn't matter!");
        }
    }

    /// <summary>
    /// Shot coordinates and index are forwarded to the main scene.
    /// </summary>
    [TNet.RFC]
    public void RFC_networkPlayerShotAtTile(int xPos, int yPos, int index)
    {
        mainSceneController.RPC_networkPlayerShotAtTile(xPos, yPos, index);
    }

    [TNet.RFC]
    public void RFC_OpponentFinishedGame()
    {
        mainSceneController.RPC_OpponentFinishedGame();
    }


    /// <summary>
    /// The channel id and password are stored on the inviting player as "chId" and "chPw", so the
    /// friend list receives them with the Player. When no friend list exists, the invitation is
    /// only logged as a warning.
    /// </summary>
    [TNet.RFC]
    public void RFC_MatchInvitation(string invitingPlayerData, int channelId, string password)
    {
        SWDebug.Log("Data:"+ invitingPlayerData);
        Player invitingPlayer = ConvertPlayerData((Dictionary<string, object>)Json.Deserialize(invitingPlayerData));
        invitingPlayer.dataNode.SetChild("chId", channelId);
        invitingPlayer.dataNode.SetChild("chPw", password);
        //inviting player is no longer null when using split dictionary save method
        if (invitingPlayer == null)
        {
            Debug.LogError("Inviting player is null!");
        }
        SLFriendsList slFriendList = SLFriendsList.current;
        if (slFriendList == null)
        {
            Debug.LogWarning("TODO: RFC_MatchInvitation: handle auto decline here: Player is already playing");
        }
        else
        {
            slFriendList.On_RFC_SendMatchInvitation(invitingPlayer);
        }
    }

    /// <summary>
    /// Rebuilds the inviting player from JSON so the friend list can find and remove the
    /// invitation. Without a friend list it is only logged.
    /// </summary>
    [TNet.RFC]
    public void RFC_CancelMatchInvitation(string invitingPlayerData)
    {
        Player invitingPlayer = ConvertPlayerData((Dictionary<string, object>)Json.Deserialize(invitingPlayerData));
        SLFriendsList slFriendList = SLFriendsList.current;
        if (slFriendList == null)
        {
            Debug.LogWarning("TODO: RFC_CancelMatchInvitation: handle auto decline here: Player is already playing");
        }
        else
        {
            slFriendList.On_RFC_CancelMatchInvitation(invitingPlayer);
        }
    }

    /// <summary>
    /// Chat messages and emojis are dropped when no in-game chat controller exists.
    /// </summary>
    [TNet.RFC]
    public void RFC_quickChatMessage(string message)
    {
        if (IngameChatController.current != null)
        {
            IngameChatController.current.OnEnemyMessageReceived(message);
        }
    }

    [TNet.RFC]
    public void RFC_quickChatEmoji(string emojiName)
    {
        if (IngameChatController.current != null)
        {
            IngameChatController.current.OnEnemyEmojiReceived(emojiName);
        }
    }

    /// <summary>
    /// [RPC] methods are the Unity-networking twins of the RFCs above, with the same forwarding to
    /// the main scene.
    /// </summary>
    [RPC]
    public void RPC_receivedOpponentsData(string country, string profileName, int gamesWon, int gamesLost, int level, int gamePoints)
    {
        if (mainSceneController != null)
        {
            mainSceneController.RPC_receivedOpponentsData(country, profileName, gamesWon, gamesLost, level, gamePoints, -1);
        }
        else
        {
            OnUpdate_MainSceneControllerIsNotNull_RFC_receivedOpponentsData(country, profileName, gamesWon, gamesLost, level, gamePoints, -1);
        }
    }

    /// <summary>
    /// Same field mapping as RFC_receivedOpponentsData_V3, but the profile name is passed on
    /// without the bad-word filter.
    /// </summary>
    [RPC]
    public void RPC_receivedOpponentsData2(string playerData)
    {
        opponentPlayer = ConvertPlayerData((Dictionary<string, object>)Json.Deserialize(playerData));
        string country = opponentPlayer.dataNode.GetChild<string>("country", "germany");
        string profileName = opponentPlayer.name;
        int gamesWon = opponentPlayer.dataNode.GetChild<int>("tWon", 0);
        int gamesLost = opponentPlayer.dataNode.GetChild<int>("tLost", 0);
        int level = opponentPlayer.dataNode.GetChild<int>("level", 0);
        int gamePoints = opponentPlayer.dataNode.GetChild<int>("points", 0);
        int gameSeries = opponentPlayer.dataNode.GetChild<int>("series", -1);


        if (mainSceneController != null)
        {
            mainSceneController.RPC_receivedOpponentsData(country, profileName, gamesWon, gamesLost, level, gamePoints, gameSeries);
        }
        else if (opponentPlayer != null)
        {
            OnUpdate_MainSceneControllerIsNotNull_RFC_receivedOpponentsData(
                country, profileName, gamesWon, gamesLost, level, gamePoints, gameSeries);
        }
    }

    [RPC]
    public void RPC_SetShipPosition(Vector3 shipPosition, Quaternion shipRotation, int shipId)
    {
        mainSceneController.RPC_SetShipPosition(shipPosition, shipRotation, shipId);
    }

    #region photon rpc
    [RPC]
    public void RPC_Player1PlacedShips()
    {
        mainSceneController.RPC_Player1PlacedShips();
    }

    [RPC]
    public void RPC_Player2PlacedShips()
    {
        mainSceneController.RPC_Player2PlacedShips();
    }
    #endregion

    [RPC]
    public void RPC_networkPlayerShotAtTile(int xPos, int yPos, int index)
    {
        mainSceneController.RPC_networkPlayerShotAtTile(xPos, yPos, index);
    }

    [RPC]
    public void RPC_OpponentFinishedGame()
    {
        mainSceneController.RPC_OpponentFinishedGame();
    }

    /// <summary>
    /// Builds this device's profile in the flat form that ConvertPlayerData reads back. id is -1
    /// because no server id exists, and the dn-prefixed keys become data node children; for example
    /// dnTWon 12 becomes tWon 12.
    /// </summary>
    public static Dictionary<string, object> LocalPlayerData()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("name", SWGM.shared.sgProfileName);
        data.Add("id", -1);
        System.Collections.Generic.List<object> aliases = new System.Collections.Generic.List<object>();
        aliases.Add(SWGM.PrimarySocialId);
        data.Add("aliases", aliases);
        data.Add("dnCountry", SWGM.shared.sgCountry);
        data.Add("dnTWon", SWGM.shared.sgGamesWon);
        data.Add("dnTLost", SWGM.shared.sgGamesLost);
        data.Add("dnLevel", SWGM.shared.sgLevel);
        data.Add("dnPoints", SWGM.shared.sgGamePoints);
        data.Add("dnSeries", (int)PlayerGameSeries.FleetBattle);

        return data;

        
    }
    /// <summary>
    /// Flattens a Player for JSON. Optional ints are added only when present, with a missing value
    /// read as -1, and chat only when true, so the reverse conversion leaves absent fields absent.
    /// </summary>
    public static Dictionary<string, object> ConvertPlayerData(Player player)
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("name", player.name);
        data.Add("id", player.id);
        System.Collections.Generic.List<object> aliases = new System.Collections.Generic.List<object>();
        aliases.Add(SWGM.PrimarySocialId);
        data.Add("aliases", aliases);
        data.Add("dnCountry", player.dataNode.GetChild<string>("country"));

        int ostate = player.dataNode.GetChild<int>("ostate", -1);
        if (ostate >= 0)
            data.Add("dnOstate", ostate);

        int inviteId = player.dataNode.GetChild<int>("inviteId", -1);
        if (inviteId >= 0)
            data.Add("dnInviteId", inviteId);

        int netv = player.dataNode.GetChild<int>("netv", -1);
        if (netv >= 0)
            data.Add("dnNetv", netv);

        int series = player.dataNode.GetChild<int>("series", -1);
        if (series >= 0)
            data.Add("dnSeries", series);

        bool hasChat = player.dataNode.GetChild<bool>("chat", false);
        if (hasChat)
            data.Add("dnChat", true);

        int tWon = player.dataNode.GetChild<int>("tWon", -1);
        if (tWon >= 0)
            data.Add("dnTWon", tWon);

        int tLost = player.dataNode.GetChild<int>("tLost", -1);
        if (tLost >= 0)
            data.Add("dnTLost", tLost);

        int level = player.dataNode.GetChild<int>("level", -1);
        if (level >= 0)
            data.Add("dnLevel", level);

        int points = player.dataNode.GetChild<int>("points", -1);
        if (points >= 0)
            data.Add("dnPoints", points);

        return data;
    }

    /// <summary>
    /// Rebuilds a Player from the flat form. "name" must exist, because the dictionary indexer
    /// throws otherwise. id and aliases are optional, and each alias entry must be a string or the
    /// foreach cast throws. Each dn-prefixed key becomes a data node child without the prefix; for
    /// example {"name":"N","dnLevel":7} gives name N and level 7.
    /// </summary>
    public static Player ConvertPlayerData(Dictionary<string, object> playerData)
    {
        Player player = new Player();
        player.name = SWHelper.SafeStringCast(playerData["name"]);

        if (playerData.ContainsKey("id"))
        {
            player.id = SWHelper.SafeIntCast(playerData["id"]);
        }

        if (playerData.ContainsKey("aliases"))
        {
            TNet.List<string> aliases = new TNet.List<string>();
            foreach(string alias in (System.Collections.Generic.List<object>)playerData["aliases"])
            {
                aliases.Add(alias);
            }
            player.aliases = aliases;
        }
        else
        {
            Debug.Log("No aliases!");
        }

        // Creates a data node when the new Player has none, before any child is set.
        if (player.data == null)
        {
            player.data = new TNet.DataNode();
        }

        if (playerData.ContainsKey("dnCountry"))
        {
            player.dataNode.SetChild("country", SWHelper.SafeStringCast(playerData["dnCountry"]));
        }

        if (playerData.ContainsKey("dnOstate"))
        {
            player.dataNode.SetChild("ostate", SWHelper.SafeIntCast(playerData["dnOstate"]));
        }

        if (playerData.ContainsKey("dnInviteId"))
        {
            player.dataNode.SetChild("inviteId", SWHelper.SafeIntCast(playerData["dnInviteId"]));
        }

        if (playerData.ContainsKey("dnNetv"))
        {
            player.dataNode.SetChild("netv", SWHelper.SafeIntCast(playerData["dnNetv"]));
        }

        if (playerData.ContainsKey("dnSeries"))
        {
            player.dataNode.SetChild("series", SWHelper.SafeIntCast(playerData["dnSeries"]));
        }

        if (playerData.ContainsKey("dnChat"))
        {
            player.dataNode.SetChild("chat", true);
        }

        if (playerData.ContainsKey("dnTWon"))
        {
            player.dataNode.SetChild("tWon", SWHelper.SafeIntCast(playerData["dnTWon"]));
        }

        if (playerData.ContainsKey("dnTLost"))
        {
            player.dataNode.SetChild("tLost", SWHelper.SafeIntCast(playerData["dnTLost"]));
        }

        if (playerData.ContainsKey("dnLevel"))
        {
            player.dataNode.SetChild("level", SWHelper.SafeIntCast(playerData["dnLevel"]));
        }

        if (playerData.ContainsKey("dnPoints"))
        {
            player.dataNode.SetChild("points", SWHelper.SafeIntCast(playerData["dnPoints"]));
        }

        return player;
    }

    /// <summary>
    /// Helper Method - can't use ArrayList.Contains(player) because objectreference of Player is different because read from other endpoint
    /// </summary>
    public static bool PlayerExistsInList(Player player, ArrayList list)
    {
        
        // Each element is cast to Player, so any other type in the list throws. An empty list
        // returns false.
        foreach (Player listPlayer in list)
        {
            if (SWGM.FriendList.IsSamePlayer(player, listPlayer))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Asks the server for its channel list. The reply is handled by OnChannelListResponse.
    /// </summary>
    public void TNet_GetChannelList()
    {
        TNManager.client.BeginSend(Packet.RequestChannelList);
        TNManager.client.EndSend();
    }

    /// <summary>
    /// Only the latest callback is kept. A second request before the reply replaces the first
    /// callback, and every later reply goes to that one.
    /// </summary>
    public void TNet_GetPlayerList(System.Action<Player[]> callback)
    {
        SWDebug.Log("Get Player List from server!");
        callbackGetPlayerList = callback;
        TNManager.client.BeginSend(Packet.RequestPlayerList);
        TNManager.client.EndSend();
    }

    /// <summary>
    /// Same single-callback rule as the player list: the alias request's reply goes to the most
    /// recent callback.
    /// </summary>
    public void TNet_GetPlayerByAlias(string alias, System.Action<Player> callback)
    {
        callbackGetPlayerByAlias = callback;
        TNManager.client.BeginSend(Packet.RequestGetPlayer).Write(alias);
        TNManager.client.EndSend();
    }

    System.Action<TNet.Player[]> callbackGetPlayerList;
    System.Action<TNet.Player> callbackGetPlayerByAlias;
    /// <summary>
    /// Reads each channel's fields in wire order. The unused values must still be read, because
    /// skipping one would shift the reader and misparse every following channel. A count of zero
    /// reads nothing more.
    /// </summary>
    void OnChannelListResponse(Packet response, System.IO.BinaryReader reader, System.Net.IPEndPoint source)
    {
        int count = reader.ReadInt32();
        SWDebug.Log("Found " + count + " Channels!");
        for(int i = 0; i < count; ++i) {
            int channelId = reader.ReadInt32();
            int playerCount = reader.ReadUInt16();
            int playerLimit = reader.ReadUInt16();
            bool isLocked = reader.ReadBoolean();
            bool isPersistent = reader.ReadBoolean();
            string levelName = reader.ReadString();
            string channelData = reader.ReadString();
            SWDebug.Log("Channel:" + channelId + " - " + playerCount + " Players");
        
        }


        
    }

    /// <summary>
    /// Reads id, name, an aliases object, then a flag that tells whether serialized data bytes
    /// follow. The callback gets the array even when it is empty, and it stays registered for later
    /// replies.
    /// </summary>
    void OnPlayerListResponse(Packet response, System.IO.BinaryReader reader, System.Net.IPEndPoint source)
    {
        int count = reader.ReadInt32();
        SWDebug.Log("Found " + count + " players!");
        TNet.List<Player> players = new TNet.List<Player>();
        for (int i = 0; i < count; ++i)
        {
            Player p = new Player();
            p.id = reader.ReadInt32();
            p.name = reader.ReadString();
            TNet.List<string> aliases = (TNet.List<string>)Serialization.ReadObject(reader);
            if (aliases != null) p.aliases = aliases;
            if (reader.ReadBoolean()) p.data = DataNode.Read((byte[])Serialization.ReadObject(reader));
            players.Add(p);
        }
        

        if (callbackGetPlayerList != null)
        {
            callbackGetPlayerList(players.ToArray());
        }
    }

    /// <summary>
    /// A leading false means the alias was not found, and the callback then receives null.
    /// </summary>
    void OnGetPlayerResponse(Packet response, System.IO.BinaryReader reader, System.Net.IPEndPoint source)
    {
        bool success = reader.ReadBoolean();
        if (success)
        {
            Player player = new Player();
            player.id = reader.ReadInt32();
            player.name = reader.ReadString();
            TNet.List<string> aliases = (TNet.List<string>)Serialization.ReadObject(reader);
            if (aliases != null) player.aliases = aliases;
            if (reader.ReadBoolean()) player.data = DataNode.Read((byte[])Serialization.ReadObject(reader));
            if (callbackGetPlayerByAlias != null)
            {
                callbackGetPlayerByAlias(player);
            }

        }
        else
        {
            if (callbackGetPlayerByAlias != null)
            {
                callbackGetPlayerByAlias(null);
            }
        }
    }

    /// <summary>
    /// Only logs.
    /// </summary>
    void OnPlayerDataSynced(Player player)
    {
        SWDebug.Log("Player Data got synced:" + player.name);
    }

    #endregion

    #region LOSS PROTECTION
    ///Signals we have to handle an autoLoss on an online game
    public bool IsAutoLoss
    {
        get
        {
            // True only while SWGM.shared.msc exists, the mode is random online or online with
            // friends, and the game is in GAMELOOP. Setup or game over do not count.
            if (SWGM.shared.msc != null)
            {
                return (SWGM.shared.gameType == GAMETYPE.GAME_ONLINE_WITH_FRIENDS || SWGM.shared.gameType == GAMETYPE.GAME_ONLINE) &&
                    SWGM.shared.msc.gameState == GameState.GAMELOOP;
            }
            else
                return false;
        }
    }
    
    ///Check if we have an autoloss problem and handle it by asking yes/no to the player. Returns true if an autoloss is detected
    public bool IsHandleAutoLossNotification()
    {
        if (IsAutoLoss)
        {
            // Focus changes caused by the native dialog must not write or delete the loss marker,
            // so focus handling is paused until an answer arrives.
            overrideOnFocus = true;
            // YES calls OnAbortGame and NO calls OnCancelQuitGame on the object with this object's
            // name.
            string[] actYes = new string[] { SWHelper.GetLocalizedString("YES"), "OnAbortGame", name };
            string[] actNo = new string[] { SWHelper.GetLocalizedString("NO"), "OnCancelQuitGame", name };
            SWGM.shared.androidDialog.ShowNativeDialog(SWHelper.GetLocalizedString("Do you really want to exit? Your game will count as loss!"), actYes, actNo);

            return true;
        }

        return false;
    }

    /// <summary>
    /// True from the quit dialog until YES or NO is answered. OnPossibleForcedQuit returns early
    /// while it is set.
    /// </summary>
    bool overrideOnFocus = false;
    ///Answers the no button, if user clicked no
    void OnCancelQuitGame()
    {
        // The game goes on; the main scene is told the abort was cancelled and focus tracking
        // resumes.
        mainSceneController.OnAbortCanceled();

        overrideOnFocus = false;
    }

    /// Answers the yes button
    void OnAbortGame()
    {
        // Logs an analytics event, counts a game against the known opponent, records a loss for
        // the opponent's series (None when unknown), aborts the game and resumes focus tracking.
        Dictionary<string, string> flurryEventParams = new Dictionary<string, string>();
        flurryEventParams.Add("location", "abort window");
        SWFlurryHelper.LogEvent("quitOnlineGame", flurryEventParams);
        //manipulate online stats
        
        if (opponentPlayer != null)
        {
            //game statistics array - update number of games against opponent online game
            SWGM.FriendList.UpdateFriendData(opponentPlayer, false, true, false);
        }

        if (SWGM.OpponentNetworkPlayer != null)
        {
            AddAutoLoss(SWGM.OpponentNetworkPlayer.gameSeries);
        }
        else
        {
            AddAutoLoss(PlayerGameSeries.None);
        }

        mainSceneController.OnAbortCurrentGame();

        overrideOnFocus = false;
    }

    /// Called when android app lost and regain focus
    void OnPossibleForcedQuit(bool focus)
    {
        // Losing focus during an auto-loss state saves "lonlgam" and the opponent's series.
        // Regaining focus in that state removes both. So only a match left without regaining
        // focus, for example an app killed in the background, leaves a marker for
        // OnCheckForcedQuitWhileOnlineGame.
        if (overrideOnFocus)
        {
            SWDebug.Log("Override on Focus");
            return;
        }

        if (!focus && IsAutoLoss)
        {
            //mark as lost..... but set the values only while gamestate is running game!
            SWDebug.Log("Set autoloss");
            
            PlayerPrefs.SetInt("lonlgam", 1);

            if (SWGM.OpponentNetworkPlayer != null)
            {
                PlayerPrefs.SetInt("oppSeries", (int)SWGM.OpponentNetworkPlayer.gameSeries);
            }

            PlayerPrefs.Save();


        }
        else if (focus && IsAutoLoss)
        {
            //we have focus again, delete the key
            SWDebug.Log("UnSet autoloss");

            PlayerPrefs.DeleteKey("lonlgam");
            PlayerPrefs.DeleteKey("oppSeries");
            PlayerPrefs.Save();
        }
    }

    /// Checks if we have not handled a previous autoloss from an online game. If an autoloss has been detected, show a notification
    public void OnCheckForcedQuitWhileOnlineGame()
    {
        SWDebug.Log("Check for autoloss");

        // The keys are deleted and saved before the loss is added, so one stored marker counts at
        // most once. If "oppSeries" is missing, the series falls back to None.
        if (PlayerPrefs.HasKey("lonlgam"))
        {
            PlayerGameSeries oppSeries = (PlayerGameSeries)PlayerPrefs.GetInt("oppSeries", (int)PlayerGameSeries.None);
            //remove key
            PlayerPrefs.DeleteKey("lonlgam");
            PlayerPrefs.DeleteKey("oppSeries");
            PlayerPrefs.Save();


            Dictionary<string, string> flurryEventParams = new Dictionary<string, string>();
            flurryEventParams.Add("location", "force quit");
            SWFlurryHelper.LogEvent("quitOnlineGame", flurryEventParams);
            AddAutoLoss(oppSeries);
            // Tells the player the loss was counted, after the stats have been saved.
            SWGM.shared.ShowProgWindow(SWHelper.GetLocalizedString("You quit a running online match. Your loss count increased by one!"));
        }
    }

    /// <summary>
    /// Resets the fair-games streak and raises the general and online loss counts. Only AirBattle
    /// and SpaceBattle also raise their own counter; for example, SpaceBattle raises
    /// sgGamesOnlineLost_SB, sgGamesLost and sgGamesOnlineLost by one each, while None or
    /// FleetBattle raise only the two general counters. The game is then saved.
    /// </summary>
    void AddAutoLoss(PlayerGameSeries series)
    {
        SWGM.shared.sgFairGamesInRow = 0;//Only applies to non reconnect stuff!

        if (series == PlayerGameSeries.AirBattle)
        {
            SWGM.shared.sgGamesOnlineLost_AB++;
        }
        else if (series == PlayerGameSeries.SpaceBattle)
        {
            SWGM.shared.sgGamesOnlineLost_SB++;
        }

        SWGM.shared.sgGamesLost++;
        SWGM.shared.sgGamesOnlineLost++;
        SWGM.shared.SaveGame(false);
    }



    #endregion
}
