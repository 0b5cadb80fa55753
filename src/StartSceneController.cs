/*
 * Drives the start menu scene. Start links this controller to the SWNetworkManager, scales the
 * background to the camera and picks out the PlayMaker FSM named FSM_StartMenu. Menu callbacks
 * route into the network manager, and network callbacks become FSM events. HandleShowMenu and
 * initSetup read and reset shared settings in SWGM. The static dontShowNextAd flag is kept across
 * scene loads to skip a single interstitial ad.
 */
using UnityEngine;
using LostPolygon.AndroidBluetoothMultiplayer;

public class StartSceneController : MonoBehaviour {

    public SWNetworkManager         networkManager;
    PlayMakerFSM                    fsmStartMenu;

    #region Singleton
    
    private static StartSceneController     _instance;
    
    public static StartSceneController Instance
    {
        get 
        {
            // Falls back to a scene search when Awake has not run yet or OnDestroy has cleared the
            // field.
            if (_instance == null)
            {
                _instance = FindObjectOfType<StartSceneController>();
            }
            return _instance;
        }
    }


    void Awake()
    {
        // The newest instance to wake replaces any earlier one as the singleton.
        _instance = this;
        SWDebug.Log("Startscene awake");

    }

    #endregion


    /// <summary>
    /// Static, so it survives scene changes. initSetup skips one interstitial while it is true and
    /// then clears it.
    /// </summary>
    public static bool dontShowNextAd = false;

	// Use this for initialization
	void Start () {

        SWDebug.Log("Startscene start");
        // Start depends on the network manager for the back link and for the reset below. A
        // missing manager is only logged, and later menu callbacks that use networkManager will
        // then fail.
        networkManager = FindObjectOfType(typeof(SWNetworkManager)) as SWNetworkManager;
        if(networkManager != null)
        {
            networkManager.startSceneController = this;
        } else {
            Debug.LogError("SWNetwork Manager is missing... please add one to the StartScene!");
        }

        //check screen scale
        tk2dCamera cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<tk2dCamera>();
        GameObject bg = GameObject.Find("BackgroundStartScene");
        // The factor fits the background's untrimmed height to the scaled screen height. With a
        // screen 960 high and a sprite 640 high, the scale is 1.5 on both axes.
        float scale = cam.ScaledResolution.y / bg.GetComponent<tk2dSprite>().GetUntrimmedBounds().size.y;
        bg.transform.localScale = new Vector3(scale, scale, 1);

        //search for fsm for start menu
        PlayMakerFSM[] machines = GetComponents<PlayMakerFSM>();
        // Each matching FSM overwrites the field, so if several share the name the last one wins.
        // If none matches, fsmStartMenu stays null and every FSM_ call throws.
        foreach(PlayMakerFSM m in machines) {
            if(m.FsmName == "FSM_StartMenu") {
                fsmStartMenu = m;
            }
        }
        
       
        SWMoreGamesController.Instance.Init();
        
        AdManager.Current.ShowBanner();

        // reset the start variable to false (may be true from a finished multiplayer game where this was not true)
        if(networkManager != null)
        {
            networkManager.onePlayerAlreadyPlacedShips = false;
        }
    }

#region Editor Methods

	void OnDestroy()
	{

        if (networkManager != null) {
            networkManager.startSceneController = null;
        }

        _instance = null;
	}

#endregion

    #region Clean Up SCENE    
    
    void CleanUpSceneAtStart() {
        //destroy all other NEtwork Managers
        SWNetworkManager[] managers = FindObjectsOfType(typeof(SWNetworkManager)) as SWNetworkManager[];
        // Keeps the first manager the search returns and destroys the game objects of all others.
        // The loop below does the same for GameCircleManager.
        bool destroy = false;
        foreach(var man in managers) {
            if(destroy)
                DestroyObject(man.gameObject);
            else
                destroy = true;
        }

        //destroy all game circle managers
        GameCircleManager[] gameCircleManagers = FindObjectsOfType(typeof(GameCircleManager)) as GameCircleManager[];
        destroy = false;
        foreach (var man in gameCircleManagers) {
            if (destroy)
                DestroyObject(man.gameObject);
            else
                destroy = true;
        }
    }

    #endregion //CLEAN UP

	#region changeSceneToMainScene
    
    public void LoadMainScene() {
        AdManager.Current.HideBanner();
        // The menu controller reference is cleared before leaving, because TitleScreenController
        // reads it on Awake to pick its tween duration.
        SWGM.shared.curMenuController = null;

        // A Bluetooth server stops listening for devices before the level changes.
        if(AndroidBluetoothMultiplayer.GetCurrentMode() == BluetoothMultiplayerMode.Server)
        {
            networkManager.StopListeningForBluetoothDevices();
        }

        Application.LoadLevel("MainScene");
    }
    
    #endregion


#region Network

    void OnMasterServerEvent(MasterServerEvent msEvent) {
        // A successful master server registration makes this device player 1. The host list event
        // is only logged, and every other event counts as an error.
        if (msEvent == MasterServerEvent.RegistrationSucceeded) {
            SWDebug.Log("Server registered");
            SWGM.shared.networkPlayer = NETWORKPLAYER.PLAYER_1;
        } else if (msEvent == MasterServerEvent.HostListReceived) {
            SWDebug.Log("Host list received");
        } else {
            SWDebug.Log("Some Server Error");
        }
    }

    void OnConnectedToServer() {
        SWDebug.Log("Player 2 connected to Server");
        // The joining side becomes player 2 before the FSM is told about the connection.
        SWGM.shared.networkPlayer = NETWORKPLAYER.PLAYER_2;
        fsmStartMenu.Fsm.Event("Connected To Server");
    }
    
    void OnPlayerConnected(NetworkPlayer player) {
        fsmStartMenu.Fsm.Event("Player Connected");
    }
    
    void OnPlayerDisconnected(NetworkPlayer player) {
        //nothing to do here
    }

    void OnDisconnectedFromServer(NetworkDisconnection info) {
    }

	#endregion

	
    #region MainMenu Callbacks

    public void CreateGame() {
        networkManager.StartServer();
    }

    /// <summary>
    /// Passing true makes any call to this method a compile error.
    /// </summary>
    [System.Obsolete("this method is obsolete!", true)]
    public void ConnectToServer() {
        networkManager.ConnectToServer();
    }

    public void CreateBluetoothGame() {
        networkManager.StartBluetoothServer();
    }

    public void ConnectToBluetoothGame() {
        networkManager.ConnectToBluetoothGame();
    }

    public void ConnectToOnlineGame() {
        networkManager.TNet_Connect();
    }

    public void FindOnlineOpponent()
    {
        // The static switch chooses UNet matchmaking through CrossNetManager. Otherwise it uses
        // the TNet random opponent path.
        if(SWNetworkManager.useUNetNetworking)
        {
            CrossNetManager.instance.StartMatchMaking();
        }
        else
        {
            networkManager.TNet_StartOnlineGameWithRandomOpponent();
        }
    }

    #endregion


    #region FSM Functions

    /// <summary>
    /// Sends an event, e.g. a button was clicked etc...
    /// </summary>
    /// <param name="eventname">name of the event</param>
    public void FSM_sendEvent(string eventname) {
        fsmStartMenu.Fsm.Event(eventname);        
    }
    
    /// <summary>
    /// Changes the state. This should only be done if the current state has finished.
    /// </summary>
    /// <param name="stateName">name of the new state</param>
    public void FSM_changeState(string stateName) {
        fsmStartMenu.Fsm.SetState(stateName);
    }

    /// <summary>
    /// Handles the show menu at start event.
    /// If this event is recieved, the start scene was changed from game and the title image was already popped out,
    /// so spring right in the menu.
    /// </summary>
    public void HandleShowMenu() {

        // ShowMenuAtStart holds an FSM event name. A name ending in "Bluetooth" also sets the game
        // type, and any name other than "MenuStart" pops the title out at once without the start
        // animation. Example: "MenuBluetooth" sets the Bluetooth type, pops out the title and
        // fires that event.
        if(SWGM.shared.ShowMenuAtStart != null) {
            if(SWGM.shared.ShowMenuAtStart.EndsWith("Bluetooth")) {
                SWGM.shared.gameType = GAMETYPE.GAME_BLUETOOTH;
            }
            if(SWGM.shared.ShowMenuAtStart != "MenuStart") {
                TitleScreenController titleController = FindObjectOfType<TitleScreenController>();
                if(titleController != null) {
                    titleController.isStart = false;
                    titleController.popOut();
                }
            }
            fsmStartMenu.Fsm.Event(SWGM.shared.ShowMenuAtStart);
        } else {
            fsmStartMenu.Fsm.Event("MenuStart");
        } 

        // The value is cleared so a later start goes back to the default "MenuStart" path.
        SWGM.shared.ShowMenuAtStart = null;                
    }

    #endregion

    #region initSetup
    
    public void initSetup() {
        //set the cur language
        GetComponent<FirstOfAllLoadedScript>().SelectLanguage();

        //is this now a forced quit or not???
        SWNetworkManager.current.OnCheckForcedQuitWhileOnlineGame();
        
        // Sound and music off both set master levels to zero. With music on, the first
        // PlaylistController instance switches to "musicTitle", so at least one instance must
        // exist.
        if(!SWGM.shared.optionsSound) {
            DarkTonic.MasterAudio.MasterAudio.MasterVolumeLevel = 0;
        }
        if(!SWGM.shared.optionsMusic) {
            DarkTonic.MasterAudio.MasterAudio.PlaylistMasterVolume = 0;
        } else {
            DarkTonic.MasterAudio.PlaylistController.Instances[0].ChangePlaylist("musicTitle", true);
        }
        
        // The flag suppresses exactly one ad: this call skips it and resets the flag.
        if(!dontShowNextAd) {
            ShowInterstitialAd();
        } else {
            dontShowNextAd = false;
        }
    }

    public void ShowInterstitialAd()
    {
        AdManager.Current.ShowInterstitial();
    }
    #endregion
}
