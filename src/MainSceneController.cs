/*
 * Runs one match scene of a two-player grid shooting game: it sizes the background and grids,
 * drives ship placement and the shooting loop, scores the result and tears the scene down. Two
 * PlayMaker state machines do the sequencing, calling the private SETUP_, GAMESETUP_, GAMELOOP_
 * and NETWORK_ methods and getting answers back through Fsm.Event strings. curPlayer and opponent
 * are swapped between turns, and touch input only becomes a shot while gameState is GAMELOOP and a
 * human owns the turn. Networked games mirror each placement and shot to the peer over UNet, TNet
 * or Unity's NetworkView, depending on the game type. If the peer drops out mid-game, an AI
 * component takes over that player's side.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;
using System;
using System.Collections.Generic;
using Target = TNet.Target;
using PrinoroMiniJSON;

public class MainSceneController : MonoBehaviour
{
	/// <summary>
	/// Scene-assigned controllers for the two sides; player_1 is also the reference used for grid
	/// sizing and for the default local player.
	/// </summary>
	public PlayerController player_1;
	public PlayerController player_2;
	
	/// <summary>
	/// The side whose grid is being shot at this turn; it is always the one of player_1 and
	/// player_2 that curPlayer is not, kept that way by setNextPlayer and the placement methods.
	/// </summary>
	[HideInInspector] public PlayerController opponent;
	[HideInInspector] public PlayerController curPlayer;
	[HideInInspector] public PlayMakerFSM fsmGameSetup;
	[HideInInspector] public PlayMakerFSM fsmGameLoop;
	[HideInInspector] public SWNetworkManager networkManager;
	public IfaceEnemyFleetController hudFleet;
	public TargetBeamController beamController;
	public IfaceController hudButtonsPlaceShip;
	public GameObject backButton;
	public GameObject chatButton;
	public AnimationCurve bonusCurve;
	
	public float adHeight = 24f;
	public float dividerHeight = 36f;
	public float margin = 12f;
	public float maxSmallGridScale = 0.5f;
	public bool touchEnabled = true;
	
	/// <summary>
	/// Gates touch handling and FSM routing: GAMESETUP sends NETWORK_ events to fsmGameSetup, any
	/// other state sends them to fsmGameLoop.
	/// </summary>
	public GameState gameState;
	
	private List<GridTile> listTilesShot = new List<GridTile>();
	/// <summary>
	/// Computed in initGridScaleAndPosition; topGridPosition ends up holding the world position of
	/// player_2's grid parent.
	/// </summary>
	private Vector3 topGridPosition;
	private Vector3 bottomGridPosition;
	private Vector3 topGridScale;
	
	private GameObject background;
	/// <summary>
	/// z the background had in the scene, saved by Start before it is moved to -50 so
	/// SETUP_pushBackgroundInBack can put it back.
	/// </summary>
	private float backgroundStoredZ = 0.0f;
	
	/// <summary>
	/// Set only when GAMEOVER_GetResults raised the level, and cleared once the rating prompt has
	/// been shown, so the prompt appears at most once per promotion.
	/// </summary>
	private bool playerHasBeenPromoted = false;
	
	/// <summary>
	/// Set by RPC_OpponentFinishedGame; once true, OnOpponentDisconnected skips the AI takeover
	/// because the peer has already reached game over.
	/// </summary>
	[HideInInspector] public bool opponentFinishedGame = false;
	
	private DividerController divController;
	/// <summary>
	/// Shot counter sent with each outgoing network shot; the receiver stores it on the target tile
	/// as networkShotIndex.
	/// </summary>
	[HideInInspector] public int rpcNetworkShotIndex;
	
	/// <summary>
	/// Stops Escape from opening a second exit dialog; it stays true until OnAbortCurrentGame or
	/// OnAbortCanceled resets it.
	/// </summary>
	private bool backKeyPressed = false;
	/// <summary>
	/// Result values for the results screen, filled by GAMEOVER_GetResults: multi, total, score,
	/// previousLevel, previousScore, and win and promotion when they apply.
	/// </summary>
	public Hashtable htResult;
	public bool opponentDisconnected;
	
	
	private void Awake()
	{
		SWDebug.Log("Realtime Since Startup:" + Time.realtimeSinceStartup);
	   	// Whichever FSM is named FSM_GameLoop drives the turns; every other PlayMaker FSM on this
	   	// object is taken as the setup FSM.
	   	PlayMakerFSM[]pMakers  = GetComponents<PlayMakerFSM>();
		foreach (PlayMakerFSM fsm in pMakers)
		{
			if (fsm.FsmName == "FSM_GameLoop")
			{
				fsmGameLoop = fsm;
			} 	
			else 
			{
				fsmGameSetup = fsm;
			}
		}
		
		// Destroy back button it is still alive!
		if (backButton != null) Destroy(backButton);
	}
	
	void Start ()
	{
		// Several references are looked up by scene name or tag here, so the scene must contain
		// objects named Divider and Background and a camera tagged MainCamera.
		divController = GameObject.Find("Divider").GetComponent<DividerController>();
		networkManager = GameObject.FindObjectOfType<SWNetworkManager>();
		networkManager.mainSceneController = this;
		chatButton.SetActive(false);
		
		tk2dCamera cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<tk2dCamera>();
		background = GameObject.Find("Background");
		
		if(cam == null)
		{
			Debug.Log("Camera is null!");
		}
		if(background == null)
		{
			Debug.Log("background is null!");
		}
		if(background.GetComponent<tk2dSprite>() == null)
		{
			Debug.Log("Sprite is null!");
		}
		
		
		// Scales the background uniformly so its untrimmed height fills the camera's scaled
		// height; for example, a 960-unit tall screen and a 480-unit sprite give a factor of 2.
		var factor = cam.ScaledResolution.y / background.GetComponent<tk2dSprite>().GetUntrimmedBounds().size.y;
		background.transform.localScale = new Vector3(factor, factor, 1);
		
		// The stored z is restored when placement starts; until then, and again at game over and
		// the rating prompt, the background sits at z -50.
		backgroundStoredZ = background.transform.localPosition.z;
		background.transform.localPosition = new Vector3(background.transform.localPosition.x,
		 												background.transform.localPosition.y,
		 												-50f);
		
		
		curPlayer = player_1;
		opponent  = player_2;
		
		// After an AI game no start menu is requested; every other mode asks for
		// MenuSelectGameType.
		if (SWGM.shared.gameType == GAMETYPE.GAME_AI)
		{
			SWGM.shared.ShowMenuAtStart = null;
		}
		else
		{
			SWGM.shared.ShowMenuAtStart = "MenuSelectGameType";
		}
		
		if(SWGM.shared.gameType == GAMETYPE.GAME_AI)
		{
			player_2.aiType = SWGM.shared.aiType;
		}
		else if(SWGM.shared.gameType == GAMETYPE.GAME_HOTSEATED)
		{
			// Hot-seat games are two humans on one device, so both sides lose their AI type and
			// any AI component already on player_2 is destroyed.
			player_1.aiType = AITYPE.None;
			player_2.aiType = AITYPE.None;
			if(player_2.ai != null)
			{
				SWDebug.LogWarning("Player 2 has an ai assigned!");
				DestroyObject(player_2.ai);
				player_2.ai = null;
			}
		}
		
		if(SWMoreGamesController.Instance != null)
		{
			SWMoreGamesController.Instance.Init();
		}
		
		
	}
	
	private void ButtonQuitPressed()
	{
		// While the auto-loss notification is being handled, the quit dialog is not offered at
		// all.
		if (networkManager.IsHandleAutoLossNotification()) return;
	    DisableGameTouches();
		// The dialog calls back OnAbortCurrentGame or OnAbortCanceled by name on this gameObject;
		// game touches stay disabled until one of them runs.
		SWGM.shared.ShowConfirmWindow(Lang.GetText(SWGM.shared.defaultLocDict, "Do you want to exit?", "Do you want to exit?"),gameObject, "OnAbortCurrentGame", "OnAbortCanceled", "YES", "NO", false);
	}
	
	private void ButtonChatPressed()
	{
		SWDebug.Log("Open Chat Dialog");
		// Only one chat line may exist; it is loaded from Resources and placed under the
		// AnchorUpperCenter object at a fixed offset.
		if(FindObjectOfType(typeof(SLChatLine))==null)
		{
			GameObject goChatPrefab = (GameObject)Instantiate(Resources.Load("Prefabs/SLChatLine"), Vector3.zero, Quaternion.identity);
	    	GameObject goUpperCenterAnchor = GameObject.Find("AnchorUpperCenter");
		    goChatPrefab.transform.parent = goUpperCenterAnchor.transform;
			goChatPrefab.transform.localPosition = new Vector3(-140f, -12f, -30f);
		}
	}
	
	void Update () {
	   // The back key is ignored while the save-setup window is open or an exit dialog is already
	   // pending.
	   if(!WindowSaveSetup.WindowSaveSetupShowing && !backKeyPressed)
		{
			if(Input.GetKeyUp(KeyCode.Escape))
			{
				if(!networkManager.IsHandleAutoLossNotification())
				{
					// Each action array holds the button label, the callback method name and the
					// name of the object that receives it.
					string[] lblActions  = new string[]{Lang.GetText(SWGM.shared.defaultLocDict, "YES", "YES"),"OnAbortCurrentGame",  "MainSceneController"};
					string[] lblActions2 = new string[]{Lang.GetText(SWGM.shared.defaultLocDict, "NO", "NO"),  "OnAbortCanceled", "MainSceneController"};
					SWGM.shared.androidDialog.ShowNativeDialog(
						Lang.GetText(SWGM.shared.defaultLocDict, "Do you want to exit?","Do you want to exit?"),
						lblActions,lblActions2);
				}
				backKeyPressed = true;
			}
		}
	}
	
	
	/// <summary>
	/// Parameterless overload for callers with no message; it does the same as the string overload.
	/// </summary>
	public void OnAbortCurrentGame()
	{
		OnAbortCurrentGame(null);
	}
	
	public void OnAbortCurrentGame(string message)
	{	
		// The network manager is told the game was aborted before the scene is torn down.
		if(SWNetworkManager.current != null)
		{
			SWNetworkManager.current.OnGameCreatedAborted();	
		}
		
		GAMEOVER_LoadStartScene();
		HideBannerAd();
		backKeyPressed = false;
	}
	
	// callback from dialog:
	public void OnAbortCanceled() {
		OnAbortCanceled(null);
	}
	
	public void OnAbortCanceled(string message)
	{
		SWDebug.Log("On Cancel Abort");
		// Touches come back only when the device owns the current turn: any non-network game, or a
		// network game whose local player is curPlayer.
		if(SWGM.shared.networkPlayer == NETWORKPLAYER.NONE 	|| 
		  (curPlayer == player_1 && SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_1) ||
		  (curPlayer == player_2 && SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_2))
		{
			SWDebug.Log("Enable GameTouch");
			EnableGameTouches();
		}
		
		backKeyPressed = false;
	}
	
	
	/// <summary>
	/// True in the two online modes while the game loop runs; the state of the connection itself is
	/// not checked.
	/// </summary>
	public bool IsOpponentDisconnectedAndAITakesControl
	{
		get 
		{
			return ((SWGM.shared.gameType == GAMETYPE.GAME_ONLINE || SWGM.shared.gameType == GAMETYPE.GAME_ONLINE_WITH_FRIENDS) && gameState == GameState.GAMELOOP);
		}
	}
	
	
	public void OnOpponentDisconnected()
	{
		opponentDisconnected = true;
		SWDebug.Log("MainScene:OnOpponentDisconnected");
		
		PlayerController tmpLocal = null;
		PlayerController tmpOpponent = null;
		
		// When this device is PLAYER_1 the AI goes onto player_2, otherwise onto player_1, and the
		// other controller becomes the AI's opponent.
		if(SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_1)
		{
			tmpLocal = player_2;
			tmpOpponent = player_1;
			
		}
		else
		{
			tmpLocal = player_1;
			tmpOpponent = player_2;	
		}
		
		// Errors from the transport are silenced before the forced disconnect and stay silenced
		// until OnDestroy resets the flag.
		networkManager.surpressNetworkErrors = true;
		
		if(SWNetworkManager.useUNetNetworking)
		{
			UNetManager.current.ForceDisconnect();
		}
		else
		{
			networkManager.TNetOnAbortedGame();
		}
		
		
				
		// If the peer already reported game over, the connection is closed but no AI takeover
		// happens.
		if(opponentFinishedGame) return;
		
		// From here on the match counts as an AI game with OnlineOverride, which
		// GAMEOVER_GetResults still books as an online win or loss.
		SWGM.shared.gameType = GAMETYPE.GAME_AI;
		SWGM.shared.aiType = AITYPE.OnlineOverride;
		
		AI ai= tmpLocal.gameObject.AddComponent<AI>();
		ai.SetupAIForDisconnectedOpponent(tmpLocal, tmpOpponent);
		
		SWDebug.Log("Current State:" + fsmGameLoop.ActiveStateName);
		// The AI normally gets its turn through the game-loop FSM; if that side's turn is already
		// waiting for a shot, the FSM will not call again, so the AI is started by hand.
		if(curPlayer == tmpLocal && fsmGameLoop.ActiveStateName.EndsWith("waiting for Shot"))
		{
			// local player is waiting for new shot ai has to take control!
			GAMELOOP_handlePlayerAi();
		}
	}
	
	
	
	
	/// <summary>
	/// Touch handlers are bound only while the component is enabled.
	/// </summary>
	private void OnEnable()
	{
		EasyTouch.On_TouchStart += On_TouchStart;
		EasyTouch.On_Drag += On_Drag;
		EasyTouch.On_SimpleTap += On_SimpleTap;
		EasyTouch.On_TouchUp += On_TouchUp;
		EasyTouch.On_Swipe += On_Swipe;
	}
	
	private void OnDisable()
	{
		EasyTouch.On_TouchStart -= On_TouchStart;
		EasyTouch.On_Drag -= On_Drag;
		EasyTouch.On_SimpleTap -= On_SimpleTap;
		EasyTouch.On_TouchUp -= On_TouchUp;
		EasyTouch.On_Swipe -= On_Swipe;
	}
	
	/// <summary>
	/// Unsubscribing again after OnDisable is harmless, since removing a delegate that is not
	/// attached leaves a C# event unchanged.
	/// </summary>
	private void OnDestroy()
	{
		EasyTouch.On_TouchStart -= On_TouchStart;
		EasyTouch.On_Drag -= On_Drag;
		EasyTouch.On_SimpleTap -= On_SimpleTap;
		EasyTouch.On_TouchUp -= On_TouchUp;
		EasyTouch.On_Swipe -= On_Swipe;
		
		if (SWGM.shared.networkManager != null)
			SWGM.shared.networkManager.surpressNetworkErrors = false;
	}
	
	void On_SimpleTap(Gesture gesture)
	{
	}
	
	/// <summary>
	/// Pressing down starts aiming: the beam follows the finger in world space, but only when no
	/// overlay is open and a human owns the turn.
	/// </summary>
	public void On_TouchStart(Gesture gesture)
	{
		if (WindowProgScript.isShowing || SLChatLine.isShowing)
		{
			return;
		}
		
		if(touchEnabled && gameState == GameState.GAMELOOP && curPlayer.ai == null)
		{
			beamController.SetPosition(Camera.main.ScreenToWorldPoint(gesture.position),true);
		}
	}
	
	private void On_Swipe(Gesture gesture)
	{	
		if (WindowProgScript.isShowing || SLChatLine.isShowing)
		{
			return;
		}
		
		if(touchEnabled && gameState == GameState.GAMELOOP && curPlayer.ai == null)
		{
			beamController.SetPosition(Camera.main.ScreenToWorldPoint(gesture.position), true);
		}
	}
	
	/// <summary>
	/// A drag is handled exactly like a swipe, so the beam tracks the finger while it moves.
	/// </summary>
	public void On_Drag(Gesture gesture)
	{
		On_Swipe(gesture);
	}
	
	/// <summary>
	/// Lifting the finger fires the shot at the tile under it, hides the beam and, in a network
	/// game, sends the same shot to the peer.
	/// </summary>
	private void On_TouchUp(Gesture gesture)
	{
		if (WindowProgScript.isShowing || SLChatLine.isShowing)
		{
			return;
		}
		
		if(touchEnabled && gameState == GameState.GAMELOOP && curPlayer.ai == null)
		{
			// The counter is read before the shot is processed, and this earlier value is the one
			// sent to the peer; the increment only affects later shots.
			int tempIndex = rpcNetworkShotIndex;
			
			bool gridExists = false;
			// The shot is applied locally first; a miss, an already-shot tile or a touch outside
			// the enemy grid gives gridExists false and nothing is sent.
			GridTile gridTile = GAMELOOP_registerTouchAsShot(Camera.main.ScreenToWorldPoint(gesture.position), out gridExists);
			beamController.ShowBeam(false);
			
			
			SWDebug.Log("GridExists:" + gridExists);
			
			if(gridExists && !opponentDisconnected)
			{			
				// Only the device whose network player owns the turn sends; in local games neither
				// condition holds, so nothing is sent.
				if( (SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_1 && SWGM.shared.msc.curPlayer == SWGM.shared.msc.player_1) ||
					(SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_2 && SWGM.shared.msc.curPlayer == SWGM.shared.msc.player_2))
				{
					rpcNetworkShotIndex++;
					
					SWDebug.Log("RPC... shooting index:" + rpcNetworkShotIndex +" TempIndex:" + tempIndex + "Field:" + gridTile.x + "/" + gridTile.y);
					
					int x = gridTile.x;
					int y = gridTile.y;
					
					// Online, Wi-Fi and online-with-friends use UNet or TNet, whichever is
					// configured, and every other network mode uses the NetworkView RPC.
					if(SWGM.shared.gameType == GAMETYPE.GAME_ONLINE || 
					   SWGM.shared.gameType == GAMETYPE.GAME_WIFI || 
					   SWGM.shared.gameType == GAMETYPE.GAME_ONLINE_WITH_FRIENDS)
					{
						
						if(SWNetworkManager.useUNetNetworking)
						{
							UNetManager.current.RPC_SendShootAtTile(x, y, tempIndex);
						}
						else
						{
							// TNet messages use RFC_ names and the NetworkView calls use RPC_
							// names; each pair refers to the same action.
							SWGM.shared.networkManager.tno.Send("RFC_networkPlayerShotAtTile", Target.Others, x,y, tempIndex);
						}				
					}
					else
					{
						
						SWGM.shared.networkManager.GetComponent<NetworkView>().RPC("RPC_networkPlayerShotAtTile", RPCMode.Others, x, y, tempIndex);
					}
				}
			}
		}
	}
	
	#region SETUP-GAME GAME-STATE
	
	/// <summary>
	/// Only network games act here: the local player becomes curPlayer, and on the PLAYER_2 device
	/// the grids are swapped so the local grid takes the place player_1's grid normally has.
	/// </summary>
	private void InitShipPlacement()
	{
		if(SWGM.shared.networkPlayer != NETWORKPLAYER.NONE)
		{
			curPlayer = player_1;
			opponent = player_2;
			
			if(SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_2)
			{
				curPlayer = player_2;
				opponent = player_1;
				
				swapGrids();
			}
			
			// Only the local side's grid and ships are shown and draggable; the peer's fleet stays
			// hidden.
			curPlayer.enableGridVisibility(true);
			curPlayer.enableShipTouch(true);
			curPlayer.enableShipVisibility(true);
			
			opponent.enableGridVisibility(false);
			opponent.enableShipTouch(false);
			opponent.enableShipVisibility(false);
			
			// Moves the background back to its stored z, undoing the -50 set in Start.
			SETUP_pushBackgroundInBack();
			
			PageController.current.touchEnabled = true;
			PageController.current.enablePlacementInterfaceOnPopOut = true;
			
			if(SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_2)
			{
				PageController.current.SetDividerText("#Player_2#: Place your ships!", false);
				
			}
			else
			{
				PageController.current.SetDividerText("#Player_1#: Place your ships!", false);
				
			}
		}
	}
	
	
	/// <summary>
	/// Ends placement with player_2 as curPlayer and player_1 as opponent, with both grids hidden
	/// and ship dragging off.
	/// </summary>
	private void ShipPlacementFinished()
	{
		curPlayer = player_2;
		opponent = player_1;
		
		curPlayer.enableGridVisibility(false);
		curPlayer.enableShipTouch(false);
		
		opponent.enableGridVisibility(false);
		opponent.enableShipTouch(false);
		
		// The PLAYER_2 device swapped grids in InitShipPlacement, so it keeps that layout and
		// shows its own ships; every other device swaps now and hides player_2's ships.
		if(SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_2)
		{
			curPlayer.enableShipVisibility(true);
		}
		else
		{
			swapGrids();
			curPlayer.enableShipVisibility(false);
			
		}
		
		PageController.current.TransitionOut();
	}
	
	
	/// <summary>
	/// The chat button appears only in online games, and only when the peer's data reports a netv
	/// above 0 with chat enabled and the local chat option is on.
	/// </summary>
	private void HandleShowChatButton()
	{
		if(SWGM.shared.gameType == GAMETYPE.GAME_ONLINE || 
		   SWGM.shared.gameType == GAMETYPE.GAME_ONLINE_WITH_FRIENDS)
		{
			if(networkManager.opponentPlayer != null)
			{
				// Missing keys fall back to 0 and false, so a peer that sends neither never gets
				// the button.
				int version = networkManager.opponentPlayer.dataNode.GetChild<int>("netv",0);
				bool chatAvailable = networkManager.opponentPlayer.dataNode.GetChild<bool>("chat",false);
				
				SWDebug.Log("NETV:" + version + " Chat:" + chatAvailable);
				if(version > 0 && chatAvailable && SWGM.shared.optionsChat)
				{
					chatButton.SetActive(true);
				}
			}
		}
	}
	
	
	private void cbButtonPressed_AUTO()
	{
		curPlayer.AutoPositionShips();
	}
	
	/// <summary>
	/// Confirms placement. The HUD is hidden first and shown again only if the layout is invalid,
	/// so a bad layout lets the player go on editing.
	/// </summary>
	private void cbButtonPressed_START()
	{
		hudButtonsPlaceShip.ShowInterface(false);
		// When player_1 is AI-controlled, the setup FSM goes straight to the AI fight and no
		// validation or network message is sent.
		if (player_1.ai!=null) {
			fsmGameSetup.Fsm.Event ("start_ai_fight");
			return;
		}
		
		if(curPlayer.HasValidShipPositions())
		{
			HandleShowChatButton();
			
			// Simultaneous placement in a network game: each side tells the peer it is done, and
			// the networkManager flag decides who finishes.
			if(SWGM.shared.isSimultaneousShipPlacing)
			{
				if(SWGM.shared.networkPlayer != NETWORKPLAYER.NONE)
				{
					if(SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_1)
					{
						if(SWGM.shared.gameType == GAMETYPE.GAME_ONLINE || 
						   SWGM.shared.gameType == GAMETYPE.GAME_WIFI || 
						   SWGM.shared.gameType == GAMETYPE.GAME_ONLINE_WITH_FRIENDS)
						{
							
							if(SWNetworkManager.useUNetNetworking)
							{
								UNetManager.current.RPC_SendPlayer_1_PlacedShips();
							}
							else
							{
								SWGM.shared.networkManager.tno.Send("RFC_Player1PlacedShips",Target.Others);
							}		
						}
						else
						{
							
							SWGM.shared.networkManager.GetComponent<NetworkView>().RPC("RPC_Player1PlacedShips", RPCMode.Others);
						}
					}
					else
					{
						if(SWGM.shared.gameType == GAMETYPE.GAME_ONLINE || 
						   SWGM.shared.gameType == GAMETYPE.GAME_WIFI || 
						   SWGM.shared.gameType == GAMETYPE.GAME_ONLINE_WITH_FRIENDS)
						{
							
							if(SWNetworkManager.useUNetNetworking)
							{
								UNetManager.current.RPC_SendPlayer_2_PlacedShips();
							}
							else
							{
								SWGM.shared.networkManager.tno.Send("RFC_Player2PlacedShips",Target.Others);
							}		
							
						}
						else
						{
							
							SWGM.shared.networkManager.GetComponent<NetworkView>().RPC("RPC_Player2PlacedShips", RPCMode.Others);
						}
						
					}
					
					
					PageController pageController = PageController.current;
					
					// The flag is shared with RPC_Player1PlacedShips and RPC_Player2PlacedShips,
					// so whichever event comes second, the local button or the peer's message,
					// fires players_placing_ships_finished; the first one only sets the flag and
					// shows the waiting page.
					if(networkManager.onePlayerAlreadyPlacedShips)
					{
						pageController.isOnlyTransition = true;
						pageController.SetText(String.Empty);
						pageController.TransitionIn();
						pageController.LockTouchInput();
						
						fsmGameSetup.Fsm.Event("players_placing_ships_finished");
					}
					else
					{
						
						networkManager.onePlayerAlreadyPlacedShips = true;
						pageController.isOnlyTransition = true;
						pageController.SetText("waiting for opponent...");
						pageController.TransitionIn();
						pageController.LockTouchInput();
					}
					
				}
				else
				{
					// Simultaneous placement without a network (same device) moves on through the
					// setup FSM per player, with nothing sent.
					if(curPlayer == player_1)
					{
						fsmGameSetup.Fsm.Event("Player_1_has_placed_ships");
						
					}
					else
					{
						fsmGameSetup.Fsm.Event("Player_2_has_placed_ships");
						
					}
				}
			}
			else
			{
				// Turn-based placement: the setup FSM advances first and, in a network game, the
				// peer is then told which player finished.
				if(curPlayer == player_1)
				{
					fsmGameSetup.Fsm.Event("Player_1_has_placed_ships");
					
					if(SWGM.shared.networkPlayer != NETWORKPLAYER.NONE)
					{
						if(SWGM.shared.gameType == GAMETYPE.GAME_ONLINE || 
						   SWGM.shared.gameType == GAMETYPE.GAME_WIFI || 
						   SWGM.shared.gameType == GAMETYPE.GAME_ONLINE_WITH_FRIENDS)
						{
							if(SWNetworkManager.useUNetNetworking)
							{
								UNetManager.current.RPC_SendPlayer_1_PlacedShips();
							}
							else
							{
								SWGM.shared.networkManager.tno.Send("RFC_Player1PlacedShips",Target.Others);
							}
						}
						else
						{
							SWGM.shared.networkManager.GetComponent<NetworkView>().RPC("RPC_Player1PlacedShips", RPCMode.Others);
						}
					}
				}
				else
				{
					fsmGameSetup.Fsm.Event("Player_2_has_placed_ships");
				
					if(SWGM.shared.networkPlayer != NETWORKPLAYER.NONE)
					{
						if(SWGM.shared.gameType == GAMETYPE.GAME_ONLINE || 
						   SWGM.shared.gameType == GAMETYPE.GAME_WIFI || 
						   SWGM.shared.gameType == GAMETYPE.GAME_ONLINE_WITH_FRIENDS)
						{
							if(SWNetworkManager.useUNetNetworking)
							{
								UNetManager.current.RPC_SendPlayer_2_PlacedShips();
							}
							else
							{
								SWGM.shared.networkManager.tno.Send("RFC_Player2PlacedShips",Target.Others);
							}
						}
						else
						{
							SWGM.shared.networkManager.GetComponent<NetworkView>().RPC("RPC_Player2PlacedShips", RPCMode.Others);
						}
					}
				}
			}
		}
		else
		{
			hudButtonsPlaceShip.ShowInterface(true);
		}
	}
	
	#endregion
	

	
	#region NETWORK FUNCTIONS
	/// <summary>
	/// Peer message that player 1 is done placing. In simultaneous mode the second completion
	/// finishes setup, and the first only shows a notice and plays a warning sound.
	/// </summary>
	public void RPC_Player1PlacedShips()
	{
		SWDebug.Log("RPC--- player 1 finished ship placement");
		
		if(SWGM.shared.isSimultaneousShipPlacing)
		{
			if(networkManager.onePlayerAlreadyPlacedShips)
			{
				fsmGameSetup.Fsm.Event("players_placing_ships_finished");
			}
			else
			{
				PageController.current.SetDividerText("#Player_1# has placed ships", true);
				MasterAudio.PlaySound("Warn");
			}
			
			// Set in both branches, so a later local confirmation sees that the peer is already
			// done.
			networkManager.onePlayerAlreadyPlacedShips = true;
		}
		else
		{
			// Turn-based mode: the PLAYER_1 device already advanced its own FSM in
			// cbButtonPressed_START, so only the other device reacts, with an automatic page
			// transition.
			if(SWGM.shared.networkPlayer != NETWORKPLAYER.PLAYER_1)
			{
				PageController.current.isAutoTransition = true;
				fsmGameSetup.Fsm.Event("Player_1_has_placed_ships");
			}
		}
	}
	
	/// <summary>
	/// Mirror of RPC_Player1PlacedShips for player 2, with the same flag handling.
	/// </summary>
	public void RPC_Player2PlacedShips()
	{
		SWDebug.Log("RPC--- player 2 finished ship placement");
		
		if(SWGM.shared.isSimultaneousShipPlacing)
		{
			if(networkManager.onePlayerAlreadyPlacedShips)
			{
				fsmGameSetup.Fsm.Event("players_placing_ships_finished");
			}
			else
			{
				PageController.current.SetDividerText("#Player_2# has placed ships", true);
				MasterAudio.PlaySound("Warn");
			}
			
			networkManager.onePlayerAlreadyPlacedShips = true;
		}
		else
		{
			if(SWGM.shared.networkPlayer != NETWORKPLAYER.PLAYER_2)
			{
				PageController.current.isAutoTransition = true;
				fsmGameSetup.Fsm.Event("Player_2_has_placed_ships");
			}
		}
	}
	
	/// <summary>
	/// Applies a ship placement from the peer to opponent's ship with that id; unknown ids are
	/// ignored.
	/// </summary>
	public void RPC_SetShipPosition(Vector3 shipPosition, Quaternion shipRotation, int shipId)
	{
		if(curPlayer == null) Debug.Log("Cur Player is null!");
		
		ShipController ship = opponent.GetShipById(shipId);
				
		if(ship != null)
		{		
			// x and y are snapped to the grid with RoundLocalGridWise before use, z is taken as
			// received, and the occupied tiles are then recalculated from the new pose.
			ship.transform.localPosition = new Vector3(  ship.gridController.RoundLocalGridWise(shipPosition.x),
														 ship.gridController.RoundLocalGridWise(shipPosition.y),
		                          						 shipPosition.z);
			ship.SetShipRotation(shipRotation);
			ship.SetOccupiedTiles(false, true);
		}
	}
	
	#endregion
	
	#region GAME-STATE SETUP

	/// <summary>
	/// Lays out the top area: the enemy fleet HUD is scaled to the height left above the bottom
	/// grid, and player_2's grid is shrunk and placed in that HUD.
	/// </summary>
	public void initGridScaleAndPosition()
	{
		tk2dCamera cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<tk2dCamera>();
		
		Rect displayBounds = player_1.gridController.gridBounds;
	
		// Calc Scale and position for top grid
		bottomGridPosition = player_1.gridController.gridObject.transform.parent.position;
		// Height left above the bottom grid after half the grid's height, its position, the ad
		// strip, the divider and a margin are taken off.
		float upperBound = cam.ScaledResolution.y - displayBounds.height * 0.5f - bottomGridPosition.y - adHeight - dividerHeight - margin;
		
		// Capped at 30 percent of the screen height; on a 960-unit screen the top area is at most
		// 288 units tall.
		upperBound = Mathf.Min(0.3f * cam.ScaledResolution.y, upperBound);
		
		// fleetFactor scales the HUD background so its height equals upperBound.
		float fleetFactor = upperBound / hudFleet.hudBackground.GetBounds().size.y;
		hudFleet.transform.localScale = new Vector3(fleetFactor, fleetFactor, hudFleet.hudBackground.scale.z);
		
		hudFleet.gameObject.transform.localPosition = new Vector3(  hudFleet.gameObject.transform.localPosition.x,
		                                                            hudFleet.gameObject.transform.localPosition.y - adHeight, 
		                                                            hudFleet.gameObject.transform.localPosition.z);
		
		// Background width is the screen width divided by fleetFactor, so after scaling the HUD
		// spans the full screen width.
		hudFleet.hudBackground.dimensions = new Vector2(cam.ScaledResolution.x * (1.0f/fleetFactor),
		                                                 hudFleet.hudBackground.dimensions.y);
		
		// Makes the top grid 130 units wide before the HUD scale; for example a 10-tile grid with
		// 26-unit tiles is 260 wide, giving 0.5 times fleetFactor.
		float scale = (130f / (player_1.gridController.gridWidth * player_1.gridController.gridTileSize)) * fleetFactor;
		
		topGridScale = new Vector3(scale, scale, 1f);
		
		// Placed 100 scaled units in from the HUD's left edge, at the HUD's height.
		topGridPosition = new Vector3(
			hudFleet.gameObject.transform.localPosition.x - hudFleet.hudBackground.dimensions.x * 0.5f * fleetFactor + 100 * fleetFactor,
			hudFleet.gameObject.transform.localPosition.y,
			player_2.gridController.gridObject.transform.localPosition.z);
		
		player_2.gridController.gridObject.transform.parent.localPosition = topGridPosition;
		
		// Get world position
		topGridPosition = player_2.gridController.gridObject.transform.parent.position;
		
		// Apply scale
		player_2.gridController.gridObject.transform.parent.localScale = topGridScale;
		
		// Bounds are rebuilt after the move and rescale, so hit tests match where the grid now
		// appears.
		player_2.gridController.CreateGridBounds();
		
	}
	
	#endregion
	
	#region BASIC-GAME-FUNCTIONS
		
	private void activateCurrentPlayer(bool active)
	{
		curPlayer.enableGridVisibility(active);
		curPlayer.enableShipTouch(active);
	}
	
	/// <summary>
	/// Hands the turn over: the shooter becomes the opponent and the other controller becomes
	/// curPlayer.
	/// </summary>
	private void setNextPlayer()
	{
		opponent = curPlayer;
		curPlayer = curPlayer == player_1 ? player_2 : player_1;
	}
	
	#endregion
	
	
	#region GAME-SETUP-GAME-STATE FUNCTIONS
	
	/// <summary>
	/// Entered from the setup FSM; the game music starts only if the music option is on.
	/// </summary>
	private void SETUP_setup()
	{
		gameState = GameState.GAMESETUP;
		
		if(SWGM.shared.optionsMusic)
		{
			MasterAudio.ChangePlaylistByName("musicGame", true);
		}
		
	}
	
	/// <summary>
	/// Turns dragging and visibility on for one side; 1 selects player_1 and any other number
	/// player_2.
	/// </summary>
	private void SETUP_activatePlayer(int playerNumber)
	{
		PlayerController tmpPlayer = playerNumber == 1 ? player_1 : player_2;
		
		tmpPlayer.enableShipTouch(true);
		tmpPlayer.enableShipVisibility(true);
	}
	
	private void SETUP_deactivatePlayer(int playerNumber)
	{
		PlayerController tmpPlayer = playerNumber == 1 ? player_1 : player_2;
		
		tmpPlayer.enableShipTouch(false);
		tmpPlayer.enableShipVisibility(false);
	}
	
	private void SETUP_pushBackgroundInBack()
	{
		SWDebug.Log("background Z:" + backgroundStoredZ);
		background.transform.localPosition = new Vector3(background.transform.localPosition.x,
		 												background.transform.localPosition.y,
		 													backgroundStoredZ);
	}
	
	#endregion
	
	#region GAME-LOOP-GAME-STATE FUNCTIONS
	
	/// <summary>
	/// Starts the shooting phase: ships are copied to the display grids, both grids and the HUD are
	/// shown, any AI is initialised, and the ship points used by the game-over check are counted.
	/// </summary>
	private void GAMELOOP_setup()
	{
		gameState = GameState.GAMELOOP;
		player_1.SetShipsOnDisplayGrid();
		player_2.SetShipsOnDisplayGrid();
		
		player_1.gridController.ShowGrid(true);
		player_2.gridController.ShowGrid(true);
		
		hudFleet.ShowBackground(true);
		
		if(player_1.ai)
		{
			player_1.ai.SetupAI();
		}
		if(player_2.ai)
		{
			player_2.ai.SetupAI();
		}
		
		player_1.CalculateShipPoints();
		player_2.CalculateShipPoints();
		IngameChatController.current.OnStartGameLoop();
		DividerController.current.OnStartGameLoop();
		
	}
	
	/// <summary>
	/// Tells the setup FSM whether player 1 has an AI component, so it can branch to automatic or
	/// manual placement.
	/// </summary>
	private void GAMESETUP_player1isAi()
	{
		if(player_1.ai != null)
		{
			fsmGameSetup.Fsm.Event("P1_is_AI");
		}
		else
		{
			fsmGameSetup.Fsm.Event("P1_is_human");
		}
	}

	private void GAMESETUP_player2isAi()
	{
		if(player_2.ai != null)
		{
			fsmGameSetup.Fsm.Event("P2_is_AI");
		}
		else
		{
			fsmGameSetup.Fsm.Event("P2_is_human");
		}
	}

	
	/// <summary>
	/// AI placement is immediate: ships are auto-positioned and the FSM is told right away.
	/// </summary>
	private void GAMESETUP_player1aiPlaceShips()
	{	
		SWDebug.Log("P1 placed ships!");
		player_1.AutoPositionShips();
		fsmGameSetup.Fsm.Event("P1_AI_placed_ships");
	}

	
	private void GAMESETUP_player2aiPlaceShips()
	{
		player_2.AutoPositionShips();
		fsmGameSetup.Fsm.Event("P2_AI_placed_ships");
	}
	
	#endregion
	
	#region GAME-LOOP-GAME-STATE FUNCTIONS
	
	/// <summary>
	/// Shows the given side's ships and points it the fleet HUD at that player at the start of a
	/// turn.
	/// </summary>
	private void GAMELOOP_activatePlayer(int playerNumber)
	{
		PlayerController tmpPlayer = playerNumber == 1 ? player_1 : player_2;
		tmpPlayer.enableShipVisibility(true);
		
		hudFleet.ShowEnemyFleet(true, tmpPlayer);
		hudFleet.SetPointsForPlayer(tmpPlayer);
	}
	
	// After player has finished his round
	private void GAMELOOP_deactivatePlayer(int playerNumber)
	{
		PlayerController tmpPlayer = playerNumber == 1 ? player_1 : player_2;
		
		if((SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_1 && playerNumber == 2) ||
			(SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_2 && playerNumber == 1))
		{
			int playerIndex = playerNumber == 1 ? 2 : 1;
			GAMELOOP_resetNetworkPlayerProfileView(playerIndex);
		}
		
		tmpPlayer.enableShipVisibility(false);
		
		hudFleet.ShowEnemyFleet(false, tmpPlayer);
	}
	
	private void GAMELOOP_opponentAbortedShowProfileForAI()
	{
		if(opponentDisconnected)
		{
			if(curPlayer.ai != null)
			{
				int playerNumber = (curPlayer == player_1) ? 2 : 1;
				GAMELOOP_showNetworkAIPlayerProfileView(playerNumber);
			}
		}
		}
	
	/// <summary>
	/// Hides both fleets and the other grid and shows the enemy profile; unlike
	/// GAMELOOP_showNetworkPlayerProfileView, it also hides the fleet HUD for otherPlayer.
	/// </summary>
	public void GAMELOOP_showNetworkAIPlayerProfileView(int playerNumber)
	{
		PlayerController tmpPlayer = playerNumber == 1 ? player_1 : player_2;
		PlayerController otherPlayer = playerNumber == 1 ? player_2 : player_1;
		
		tmpPlayer.enableShipVisibility(true);
		otherPlayer.enableShipVisibility(false, true);
		
		hudFleet.ShowEnemyFleet(false, tmpPlayer);
		hudFleet.ShowEnemyFleet(false, otherPlayer);
		
		hudFleet.ShowBackground(false);
		otherPlayer.gridController.ShowGrid(false);
		otherPlayer.gridController.ShowGridObjects(false);
		
		
		tmpPlayer.gridController.ShowGridObjects(true);
		
		hudFleet.ShowEnemyProfile(true);
		
	}
	
	/// <summary>
	/// Shown while the peer takes its turn: the given side's ships and grid objects stay visible,
	/// the other grid is hidden and the enemy profile replaces the fleet background.
	/// </summary>
	public void GAMELOOP_showNetworkPlayerProfileView(int playerNumber)
	{
		PlayerController tmpPlayer = playerNumber == 1 ? player_1 : player_2;
		PlayerController otherPlayer = playerNumber == 1 ? player_2 : player_1;
		
		tmpPlayer.enableShipVisibility(true);
		otherPlayer.enableShipVisibility(false, true);
		
		hudFleet.ShowEnemyFleet(false, tmpPlayer);
		
		hudFleet.ShowBackground(false);
		otherPlayer.gridController.ShowGrid(false);
		otherPlayer.gridController.ShowGridObjects(false);
		
		
		tmpPlayer.gridController.ShowGridObjects(true);
		
		hudFleet.ShowEnemyProfile(true);
		
	}
	
	/// <summary>
	/// Undoes the profile view: both grids, both grids' objects and the fleet background are shown
	/// again and the enemy profile is hidden.
	/// </summary>
	public void GAMELOOP_resetNetworkPlayerProfileView(int playerNumber)
	{
		PlayerController tmpPlayer = playerNumber == 1 ? player_1 : player_2;
		PlayerController otherPlayer = playerNumber == 1 ? player_2 : player_1;
		
		tmpPlayer.enableShipVisibility(false);
		otherPlayer.enableShipVisibility(true, false);
		
		hudFleet.ShowEnemyFleet(true, tmpPlayer);
		
		hudFleet.ShowBackground(true);
		tmpPlayer.gridController.ShowGrid(true);
		otherPlayer.gridController.ShowGrid(true);
		
		otherPlayer.gridController.ShowGridObjects(true);
		tmpPlayer.gridController.ShowGridObjects(true);
		
		hudFleet.ShowEnemyProfile(false);
		
	}
	
	
	#region USER INTERACTION TARGETING
	/// <summary>
	/// Branch answers for the game-loop FSM, telling it whether each side is AI- or
	/// human-controlled.
	/// </summary>
	private void GAMELOOP_player1isAi()
	{
		if(player_1.ai != null)
		{
			fsmGameLoop.Fsm.Event("P1_is_AI");
		}
		else
		{
			fsmGameLoop.Fsm.Event("P1_is_human");
		}
	}

	private void GAMELOOP_player2isAi()
	{
		if(player_2.ai != null)
		{
			fsmGameLoop.Fsm.Event("P2_is_AI");
		}
		else
		{
			fsmGameLoop.Fsm.Event("P2_is_human");
		}
	}
	
	/// <summary>
	/// For an AI turn the AI chooses a tile and the beam tweens toward it; the turn timer display
	/// is handled in either case.
	/// </summary>
	private void GAMELOOP_handlePlayerAi()
	{
		if(curPlayer.ai != null)
		{
			GridTile tmpTile = curPlayer.ai.GetTargetTile();
			beamController.AITweenToShotStart(tmpTile);
		}
		
		hudFleet.HandleShowTimer();
	}
	
	/// <summary>
	/// Applies a shot at once, with no beam animation.
	/// </summary>
	public void GAMELOOP_ForcePlayerShot(GridTile targetTile)
	{
		CurrentPlayerShotsAtTargetTile(targetTile);
	}
	
	/// <summary>
	/// Incoming shot from the peer. Coordinates outside the opponent's display grid, or a missing
	/// grid or tile, are dropped with no effect.
	/// </summary>
	public void RPC_networkPlayerShotAtTile(int xPos, int yPos, int index)
	{
		GridTile[,] displayGrid = opponent.gridController.displayGrid;
		if(displayGrid == null ||
		   xPos < 0 || xPos >= displayGrid.GetLength(0) ||
		   yPos < 0 || yPos >= displayGrid.GetLength(1))
		{
			SWDebug.LogWarning("RPC:incoming shot outside grid:" + xPos + " / " + yPos);
			return;
		}
		
		GridTile targetTile = displayGrid[xPos, yPos];
		if(targetTile == null)
		{
			return;
		}
		// Only the index is stored and the beam tween started; the shot itself is applied later
		// through CurrentPlayerShotsAtTargetTile, not here.
		targetTile.networkShotIndex = index;
		SWDebug.Log("RPC:incoming shot:" + xPos + " / " + yPos + " Index:" + index);
		beamController.AITweenToShotStart(targetTile);
	}
	
	
	
	public void GAMELOOP_aiTweenToShotFinished(GridTile targetTile)
	{
		CurrentPlayerShotsAtTargetTile(targetTile);
	}
	
	/// <summary>
	/// Swaps the world position, local scale and parent of the two grid transforms, then rebuilds
	/// both grids' bounds for hit testing.
	/// </summary>
	private void swapGrids()
	{
		Vector3 pos = player_1.gridController.transform.position;
		Vector3 scale = player_1.gridController.transform.localScale;
		
		player_1.gridController.transform.localScale = player_2.gridController.transform.localScale;
		player_1.gridController.transform.position = player_2.gridController.transform.position;
		
		player_2.gridController.transform.position = pos;
		player_2.gridController.transform.localScale = scale;
		
		Transform tmpParent = player_1.gridController.transform.parent;
		player_1.gridController.transform.parent = player_2.gridController.transform.parent;
		player_2.gridController.transform.parent = tmpParent;
		
		player_1.gridController.CreateGridBounds();
		player_2.gridController.CreateGridBounds();
	}
	
	/// <summary>
	/// Maps a touch to a tile on the non-current player's grid; empty space or a tile already
	/// marked HIT or MISS gives null and gridExists false.
	/// </summary>
	private GridTile GAMELOOP_registerTouchAsShot(Vector3 touchPosition, out bool gridExists)
	{	
		GridController tmpGridController = curPlayer == player_1 ? player_2.gridController : player_1.gridController;
		GridTile tmpTile = tmpGridController.GetGridTileAtPosition(touchPosition);
			
		if(tmpTile == null || tmpTile != null && (tmpTile.state == tileState.MISS || tmpTile.state == tileState.HIT))
		{
			gridExists = false;
			SWDebug.Log("RETURN NULL");
			return null;
		}
		gridExists = true;
		
		CurrentPlayerShotsAtTargetTile(tmpTile);
		
		return tmpTile;
	}
	
	/// <summary>
	/// Resolves one shot against the non-current player's grid and reports the outcome to the
	/// game-loop FSM as a hit or, after a delay, a miss.
	/// </summary>
	private void CurrentPlayerShotsAtTargetTile(GridTile targetTile)
	{
		GridController tmpGridController = curPlayer == player_1 ? player_2.gridController : player_1.gridController;
	
		if(targetTile != null)
		{
			hudFleet.StopTimer();
			
			// Repeat shots are ignored, although the timer has already been stopped.
			if(targetTile.state == tileState.MISS || targetTile.state == tileState.HIT)
			{
				SWDebug.Log("Already shot there");
				return;
			}
				
			if(targetTile.ship)
			{
				SWDebug.Log("HIT");
				
				GameObject explosion = tmpGridController.ShowHitOnTile(targetTile);
				targetTile.state = tileState.HIT;
				
				// Hot-seat games and the AI side (player_2) in AI games skip the first-hit
				// achievement.
				if(SWGM.shared.gameType == GAMETYPE.GAME_HOTSEATED || (SWGM.shared.gameType == GAMETYPE.GAME_AI && curPlayer == player_2))
				{
					
				}
				else
					{curPlayer.CheckFirstHitAchievement();}
				
					
				// Each hit adds one damage; the ship sinks once damage reaches its size, so a
				// size-3 ship sinks on its third hit.
				targetTile.ship.shipDamage++;
				curPlayer.AddGamePointForHit();
					
				if(curPlayer.ai)
				{
					curPlayer.ai.HandleShotResult(targetTile);
				}
				
				if(targetTile.ship.shipDamage >= targetTile.ship.shipSize)
				{
					explosion.GetComponent<HitPointController>().isActive = false;
					targetTile.ship.SetShipDestroyed();
					targetTile.ship.playerController.ownShipsDestroyed++;
					
					curPlayer.AddGamePointsForShipDestroyed(targetTile.ship);
					
					if(curPlayer.ai)
					{
						curPlayer.ai.HandleShipDestroyed(targetTile.ship);
					}
					else if(SWGM.shared.gameType != GAMETYPE.GAME_HOTSEATED)
					{
						curPlayer.CheckKillAchievements(targetTile.ship);
					}
				}
				
				// The owner loses one ship point per hit; GAMELOOP_checkForGameOver ends the game
				// when the target's points fall to 0.
				targetTile.ship.playerController.shipPoints--;
				hudFleet.SetPoints();
				
				// A hit keeps the turn, and the FSM decides what follows.
				fsmGameLoop.Fsm.Event(curPlayer == player_1 ? "P1_hit" : "P2_hit");
			}
			else
			{
				SWDebug.Log("MISS");
				
				tmpGridController.ShowMissOnTile(targetTile);
				targetTile.state = tileState.MISS;
				curPlayer.misses++;
				if(curPlayer.ai)
				{
					curPlayer.ai.HandleShotResult(targetTile);
				}
				else if(SWGM.shared.gameType != GAMETYPE.GAME_HOTSEATED)
				{
					curPlayer.CheckTwentyMissesAchievement();
				}
				// A miss resets the beam and the shot counter and locks touches; the miss event
				// fires after 1.5 seconds so the miss can be seen.
				beamController.ResetBeam();
				rpcNetworkShotIndex = 0;
				touchEnabled = false;
				StartCoroutine("crGAMELOOP_playerMissed");
			}	
		}
	}
	
	
	private IEnumerator crGAMELOOP_playerMissed()
	{
		yield return new WaitForSeconds(1.5f);
		GAMELOOP_cbPlayerMissed();
	}
	
	private void GAMELOOP_cbPlayerMissed()
	{
		fsmGameLoop.Fsm.Event(curPlayer == player_1 ? "P1_miss" : "P2_miss");
	}
	
	/// <summary>
	/// Checks the player that was just shot at: 0 or fewer ship points means the shooter won,
	/// otherwise play continues.
	/// </summary>
	private void GAMELOOP_checkForGameOver()
	{
		PlayerController tmpPlayer = curPlayer == player_1 ? player_2 : player_1;
		
		if(tmpPlayer.shipPoints <= 0)
		{
			fsmGameLoop.Fsm.Event(curPlayer == player_1 ? "P1_game_over" : "P2_game_over");
		}
		else
		{
			fsmGameLoop.Fsm.Event(curPlayer == player_1 ? "P1_continue" : "P2_continue");
		}
	}
	#endregion
	
	#endregion
	
	#region GAME-OVER-GAME-STATE FUNCTIONS
	
	/// <summary>
	/// During placement, a human current player also gets ship dragging and the placement HUD back;
	/// in the game loop only the flag changes.
	/// </summary>
	public void EnableGameTouches()
	{
		touchEnabled = true;
		
		if(curPlayer.ai == null && gameState != GameState.GAMELOOP)
		{
			curPlayer.enableShipTouch(true);
			hudButtonsPlaceShip.ShowInterface(true);
		}
	}
	
	public void DisableGameTouches()
	{
		touchEnabled = false;
		
		if(curPlayer.ai == null && gameState != GameState.GAMELOOP)
		{
			curPlayer.enableShipTouch(false);
			hudButtonsPlaceShip.ShowInterface(false);
		}
	}
	
	// Save results
	public void GAMEOVER_GetResults()
	{	
		gameState = GameState.GAMEOVER;
		
		if(SWGM.shared.gameType == GAMETYPE.GAME_HOTSEATED)
		{
			return;
		}
		
		htResult = new Hashtable();
		
		gameState = GameState.GAMEOVER;
		
		// The local player is player_2 only on the PLAYER_2 device; AI and other local games score
		// player_1.
		PlayerController tmpPlayer = player_1;
		if(SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_2)
		{
			tmpPlayer = player_2;
		}
		
		float mult = tmpPlayer.GetMultiplierForMisses(tmpPlayer.misses);
		
		htResult.Add("multi", mult);
		
		// Final score is points times the miss multiplier, truncated to an int; for example 1200
		// points at 1.5 gives 1800.
		int total = (int)(tmpPlayer.points * mult);
		
		htResult.Add("total", total);
		htResult.Add("score", tmpPlayer.points);
		htResult.Add("previousLevel", SWGM.shared.sgLevel);
		htResult.Add("previousScore", SWGM.shared.sgGamePoints);
		
		SWGM.shared.sgGamePoints += total;
		
		if(total > SWGM.shared.sgBestScore)
		{
			SWGM.shared.sgBestScore = total;
		}
		
		bool gameWon = false;
		
		// The local player won if any of their ship points are left.
		if(tmpPlayer.shipPoints > 0)
		{
			gameWon = true;
		}
		
		if(SWGM.shared.gameType == GAMETYPE.GAME_AI)
		{
			if(SWGM.shared.aiType == AITYPE.Dumb)
			{
				if(gameWon)
				{
					SWGM.shared.sgGamesAIEasyWon++;
				}
				else
				{
					SWGM.shared.sgGamesAIEasyLost++;
				}
			}
			else if(SWGM.shared.aiType == AITYPE.Normal)
			{
				if(gameWon)
				{
					SWGM.shared.sgGamesAINormalWon++;
				}
				else
				{
					SWGM.shared.sgGamesAINormalLost++;
				}
			}
			else if(SWGM.shared.aiType == AITYPE.Hard)
			{
				if(gameWon)
				{
					SWGM.shared.sgGamesAIDifficultWon++;
				}
				else
				{
					SWGM.shared.sgGamesAIDifficultLost++;
				}
			}
			else if(SWGM.shared.aiType == AITYPE.OnlineOverride)
			{
				// An online game taken over by the AI after a disconnect still counts as an online
				// result for the local player.
				if(gameWon)
				{
					SWGM.shared.sgGamesOnlineWon += 1;
					PlayerController.CheckAchievementOnlineGameWins();
					GAMEOVER_AddWinToOtherGameSeries();
				}
				else
				{
					SWGM.shared.sgGamesOnlineLost += 1;
					GAMEOVER_AddLossToOtherGameSeries();
				}
				SWGM.shared.sgFairGamesInRow += 1;;
				PlayerController.CheckAchievementFairPlay();
			}	
		}
		else if(SWGM.shared.gameType == GAMETYPE.GAME_ONLINE || SWGM.shared.gameType == GAMETYPE.GAME_ONLINE_WITH_FRIENDS)
		{
			if(gameWon)
			{
				SWGM.shared.sgGamesOnlineWon += 1;
				PlayerController.CheckAchievementOnlineGameWins();
				GAMEOVER_AddWinToOtherGameSeries();
			}
			else
			{
				SWGM.shared.sgGamesOnlineLost += 1;
				GAMEOVER_AddLossToOtherGameSeries();
			}
			
			SWGM.shared.sgFairGamesInRow += 1;;
			PlayerController.CheckAchievementFairPlay();
		}
		else if(SWGM.shared.gameType == GAMETYPE.GAME_WIFI || SWGM.shared.gameType == GAMETYPE.GAME_BLUETOOTH)
		{
			
			if(gameWon)
			{
				SWGM.shared.sgGamesLocalWon++;
				GAMEOVER_AddLocalWinToOtherGameSeries();
			}
			else
			{
				SWGM.shared.sgGamesLocalLost++;
				GAMEOVER_AddLocalLossToOtherGameSeries();
			}
		}
		else if(SWGM.shared.gameType == GAMETYPE.GAME_HOTSEATED)
		{
			SWGM.shared.sgTotalGamesHotseated++;
		}
		
		
		if(gameWon)
		{
			htResult.Add("win", 1);
			SWGM.shared.sgGamesWon++;
			
			if(tmpPlayer.ai == null)
			{
				tmpPlayer.CheckAchievementWonNoShipLost();
			}
			
			// Friend data is updated with the result and the opponent-quit flag only when an
			// opponent profile is known.
			if(networkManager != null && 
				networkManager.opponentPlayer != null)
			{
				SWDebug.Log("Update friend data: " + networkManager.opponentPlayer.name);
				SWGM.FriendList.UpdateFriendData(networkManager.opponentPlayer, true, false, networkManager.opponentQuitGame);
			}
		}
		else
		{
			SWGM.shared.sgGamesLost++;
			
			if(tmpPlayer.ai == null)
			{
				tmpPlayer.CheckAchievementLostNoEnemySunk();
			}
			
			if(networkManager != null && 
				networkManager.opponentPlayer != null)
			{
				SWGM.FriendList.UpdateFriendData(networkManager.opponentPlayer, false, true, networkManager.opponentQuitGame);
			}
		}
		
		// Check, if user got promoted
		bool gotPromoted = false;
		// Levels can rise more than once per game: the level keeps going up while the next level
		// has a threshold that the accumulated points reach, so 3 with enough points for levels 4
		// and 5 ends at 5.
		while(SWGM.shared.htWinsForLevel.ContainsKey(SWGM.shared.sgLevel + 1) &&
		       SWGM.shared.sgGamePoints >= (int)SWGM.shared.htWinsForLevel[SWGM.shared.sgLevel + 1])
		{
			SWGM.shared.sgLevel++;
			gotPromoted = true;
		}
		
		if(gotPromoted)
		{
			playerHasBeenPromoted = true;
			htResult.Add("promotion", 1);
		}
		
		// Progress is saved before the score goes to the leaderboard, either Amazon GameCircle or
		// Google Play depending on the Android build.
		SWGM.shared.SaveGame(true);
		
		
		if(SWProjectSettings.androidVersion == AndroidVersion.Amazon)
		{
			SWGameCircleManager gc = FindObjectOfType(typeof(SWGameCircleManager)) as SWGameCircleManager;
			if(gc != null)
			{
				
				if(SWProjectSettings.androidVersion == AndroidVersion.Amazon)
				{
					gc.SubmitScore(SWGM.shared.sgGamePoints);
				}
				
			}
			else
			{
				SWDebug.Log("SWGCM nort found!");
			}
			
		}
		else
		{
			GooglePlayManager.SubmitHighscore(SWGM.shared.sgGamePoints);
		}
		
		// Sends message to receiver that the winner has finished
		if(SWGM.shared.networkPlayer != NETWORKPLAYER.NONE)
		{
			NETWORK_winnerFinished();
		}
	}
	
	/// <summary>
	/// Counts online wins by the opponent's game series; other series get no per-series counter.
	/// </summary>
	private void GAMEOVER_AddWinToOtherGameSeries()
	{
		PlayerController opp = SWGM.OpponentNetworkPlayer;
		if(opp!=null)
		{
			if(opp.gameSeries == PlayerGameSeries.AirBattle)
			{
				SWGM.shared.sgGamesOnlineWon_AB ++;
			}
			else if(opp.gameSeries == PlayerGameSeries.SpaceBattle)
			{
				SWGM.shared.sgGamesOnlineWon_SB ++;
			}
		}
	}
	
	private void GAMEOVER_AddLossToOtherGameSeries()
	{
		PlayerController opp = SWGM.OpponentNetworkPlayer;
		if(opp!=null)
		{
			if(opp.gameSeries == PlayerGameSeries.AirBattle)
			{
				SWGM.shared.sgGamesOnlineLost_AB ++;
			}
			else if(opp.gameSeries == PlayerGameSeries.SpaceBattle)
			{
				SWGM.shared.sgGamesOnlineLost_SB ++;
			}
		}
	}
	
	private void GAMEOVER_AddLocalWinToOtherGameSeries()
	{
		PlayerController opp = SWGM.OpponentNetworkPlayer;
		if(opp!=null)
		{
			if(opp.gameSeries == PlayerGameSeries.AirBattle)
			{
				SWGM.shared.sgGamesLocalWon_AB ++;
			}
			else if(opp.gameSeries == PlayerGameSeries.SpaceBattle)
			{
				SWGM.shared.sgGamesLocalWon_SB ++;
			}
		}
	}
	
	private void GAMEOVER_AddLocalLossToOtherGameSeries()
	{
		PlayerController opp = SWGM.OpponentNetworkPlayer;
		if(opp!=null)
		{
			if(opp.gameSeries == PlayerGameSeries.AirBattle)
			{
				SWGM.shared.sgGamesLocalLost_AB ++;
			}
			else if(opp.gameSeries == PlayerGameSeries.SpaceBattle)
			{
				SWGM.shared.sgGamesLocalLost_SB ++;
			}
		}
	}
	
	public void GAMEOVER_checkIsHotseated()
	{
		if(SWGM.shared.gameType == GAMETYPE.GAME_HOTSEATED)
		{
			fsmGameLoop.Fsm.Event("is_hotseated");
			return;
		}
		
		fsmGameLoop.Fsm.Event("is_not_hotseated");
		return;
	}
	
	/// <summary>
	/// Creates the promotion/results page under AnchorCenter unless one already exists.
	/// </summary>
	public void GAMEOVER_showResults()
	{
		GameObject tmpPromo= GameObject.Find("PromotionPage");
		if(tmpPromo == null)
		{
			SWDebug.Log("Create Promopage");
			tmpPromo= (GameObject)Instantiate(Resources.Load("Prefabs/PromotionPage"));
			tmpPromo.transform.parent = GameObject.Find("AnchorCenter").transform;
		}
			
	}
	
	
	// Called from hot seated mode only --> shows Game Over page
	public void GAMEOVER_ShowGameOverScreen()
	{
	
		gameState = GameState.GAMEOVER;
		PageController pageController = GameObject.Find("Page").GetComponent<PageController>();
		
		
		SWFlurryHelper.LogEvent("hotseatedgame");
		
		if(player_1.shipPoints > 0)
		{
			pageController.SetText("Player 1 is the winner!");
		}
		else
		{
			pageController.SetText("Player 2 is the winner!");
		}
		pageController.TransitionIn();
		
	}
	
		
	/// <summary>
	/// Returns to the start scene: the background goes back to z -50, the network session is closed
	/// and shared state is cleared before StartScene loads.
	/// </summary>
	public void GAMEOVER_LoadStartScene()
	{
		background.transform.localPosition = new Vector3(background.transform.localPosition.x,
		 												background.transform.localPosition.y,
		 													-50f);
		
		if(SWGM.shared.networkPlayer != NETWORKPLAYER.NONE)
		{
			if(SWGM.shared.gameType == GAMETYPE.GAME_ONLINE || 
				SWGM.shared.gameType == GAMETYPE.GAME_WIFI ||
				SWGM.shared.gameType == GAMETYPE.GAME_ONLINE_WITH_FRIENDS)
			{
				if(SWNetworkManager.useUNetNetworking)
				{
					UNetManager.current.ForceDisconnect();
				}
				else
				{
					SWGM.shared.networkManager.TNetGameFinished();
				}
			}
			else
			{
				// Legacy networking: the PLAYER_1 device acted as host, so it removes its
				// master-server listing before disconnecting.
				if(SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_1)
				{
					MasterServer.UnregisterHost();
				}
				
				Network.Disconnect();
			}
		}
		
		AdManager.HideAdBanner(); 
		if(networkManager!=null) 
		{
			networkManager.startSceneController = null;
			networkManager.opponentPlayer = null;
			networkManager.opponentQuitGame = false;
		}
		
		
		
		// The state is set to INACTIVE through SWGM.shared.msc before that reference is nulled, so
		// the old controller is no longer treated as active.
		SWGM.shared.networkPlayer = NETWORKPLAYER.NONE;
		SWGM.shared.msc.gameState = GameState.INACTIVE;
		SWGM.shared.msc = null;
		
		if(networkManager != null)
		{
			networkManager.onePlayerAlreadyPlacedShips = false;
		}
		
		Application.LoadLevel("StartScene");
	}
	
	public void GAMEOVER_showAdAtNextGameStart()
	{
	}
	#endregion
	
	#region NETWORK FUNCTIONS
	
	
	
	/// <summary>
	/// Sends the finished notice unless the peer has already disconnected.
	/// </summary>
	public void NETWORK_winnerFinished()
	{
		if(!opponentDisconnected)
		{
			if(SWGM.shared.gameType == GAMETYPE.GAME_ONLINE || 
				SWGM.shared.gameType == GAMETYPE.GAME_WIFI || 
				SWGM.shared.gameType == GAMETYPE.GAME_ONLINE_WITH_FRIENDS)
			{
				if(SWNetworkManager.useUNetNetworking)
				{
					UNetManager.current.RPC_SendOpponentFinishedGame();
				}
				else
				{
					SWGM.shared.networkManager.tno.Send("RFC_OpponentFinishedGame",Target.Others);
				}
			}
			else
			{
				SWGM.shared.networkManager.GetComponent<NetworkView>().RPC("RPC_OpponentFinishedGame", RPCMode.Others);
			}
		}
		
		
	}
	
	public void RPC_OpponentFinishedGame()
	{
		opponentFinishedGame = true;
	}
	
	/// <summary>
	/// Answers the FSM that asked: the setup FSM during GAMESETUP and the game-loop FSM otherwise.
	/// </summary>
	public void NETWORK_isNetworkGame()
	{
		
		if(SWGM.shared.networkPlayer == NETWORKPLAYER.NONE)
		{
			SWDebug.Log("is No network game!");
			
			
			if(gameState == GameState.GAMESETUP)
			{
				fsmGameSetup.Fsm.Event("is_no_network_game");
				
			}
			else
			{
				fsmGameLoop.Fsm.Event("is_no_network_game");
			}
			return;
		}
		
		SWDebug.Log("is network game!");
		
		if(gameState == GameState.GAMESETUP)
		{
			fsmGameSetup.Fsm.Event("is_network_game");
			
		}
		else
		{
			fsmGameLoop.Fsm.Event("is_network_game");
		}
	}
	
	/// <summary>
	/// The current player counts as the network player when curPlayer matches this device's player
	/// slot; in non-network games that never happens.
	/// </summary>
	public void NETWORK_isCurrentPlayerNetworkPlayer()
	{
		if((curPlayer == player_1 && SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_1) ||
			(curPlayer == player_2 && SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_2))
		{
			if(gameState == GameState.GAMESETUP)
			{
				fsmGameSetup.Fsm.Event("is_current_network_player");
			
			}
			else
			{
				fsmGameLoop.Fsm.Event("is_current_network_player");
			}
			
		}
		else
		{
			if(gameState == GameState.GAMESETUP)
			{
				fsmGameSetup.Fsm.Event("is_not_current_network_player");
			
			}
			else
			{
				fsmGameLoop.Fsm.Event("is_not_current_network_player");
			}
		}
	}
	
	public void NETWORK_CheckIsSimultanousShipPlacing()
	{
		if(SWGM.shared.isSimultaneousShipPlacing)
		{
			fsmGameSetup.Fsm.Event("is_simultanous_placing");
		}
		else
		{
			fsmGameSetup.Fsm.Event("is_not_simultanous_placing");
		}
	}
	
	/// <summary>
	/// The opponent's data counts as received once opponent.htEnemyData is set by
	/// RPC_receivedOpponentsData.
	/// </summary>
	public void NETWORK_AlreadyReceivedOpponentsData()
	{
		if(opponent.htEnemyData != null)
		{
			fsmGameSetup.Fsm.Event("already_received_opponents_data");
		}
		else
		{
			fsmGameSetup.Fsm.Event("has_not_received_opponents_data");
		}
	}
	
	/// <summary>
	/// Sends the local profile and stats to the peer: field by field over UNet, as a JSON
	/// dictionary over TNet, or as JSON over a NetworkView RPC for the other modes.
	/// </summary>
	public void NETWORK_sendPlayerData()
	{
		if(SWGM.shared.gameType == GAMETYPE.GAME_ONLINE || 
			SWGM.shared.gameType == GAMETYPE.GAME_WIFI ||
			SWGM.shared.gameType == GAMETYPE.GAME_ONLINE_WITH_FRIENDS)
		{
			if(SWGM.shared.networkManager == null)
			{
				Debug.Log("FUCKING NETWORKMANAGER IS NULL!");
			}
			
			if(SWNetworkManager.useUNetNetworking)
			{
				UNetManager.current.RPC_SendPlayerData(SWGM.shared.sgCountry, 
										 SWGM.shared.sgProfileName, 
										 SWGM.shared.sgGamesWon, 
										 SWGM.shared.sgGamesLost, 
										 SWGM.shared.sgLevel, 
										 SWGM.shared.sgGamePoints);
			}
			else if(SWGM.shared.networkManager.tno != null)
			{				
				Dictionary<string, object> dict;
				if(SWGM.shared.gameType == GAMETYPE.GAME_WIFI)
				{
					dict = SWNetworkManager.LocalPlayerData();
				}
				else
				{
					dict = SWNetworkManager.ConvertPlayerData(TNManager.player);
				}
				
				// Stat keys are added only when missing, so values already in the dictionary are
				// kept.
				if(!dict.ContainsKey("dnTWon"))
				{
					dict.Add("dnTWon", SWGM.shared.sgGamesWon);
				}
				if(!dict.ContainsKey("dnTLost"))
				{
					dict.Add("dnTLost", SWGM.shared.sgGamesLost);
				}
				if(!dict.ContainsKey("dnLevel"))
				{
					dict.Add("dnLevel", SWGM.shared.sgLevel);
				}
				if(!dict.ContainsKey("dnPoints"))
				{
					dict.Add("dnPoints", SWGM.shared.sgGamePoints);
				}
				
				
				SWGM.shared.networkManager.tno.Send("RFC_receivedOpponentsData_V3",Target.Others, Json.Serialize(dict));
			} else {
				Debug.Log("For some reason tno is null!");
			}
		}
		else
		{
			Dictionary<string, object> dict = SWNetworkManager.LocalPlayerData();
			SWGM.shared.networkManager.GetComponent<NetworkView>().RPC("RPC_receivedOpponentsData2", RPCMode.Others, Json.Serialize(dict));
		}
	}

	/// <summary>
	/// Stores the peer's profile on the remote side's controller, which is player_2 on the PLAYER_1
	/// device and player_1 otherwise.
	/// </summary>
	public void RPC_receivedOpponentsData(string country, string profileName, int gamesWon, int gamesLost, int level, int gamePoints, int series = -1)
	{
		Hashtable htTmp = new Hashtable();
		htTmp.Add("Country", country);
		htTmp.Add("Name", profileName);
		htTmp.Add("Won", gamesWon);
		htTmp.Add("Lost", gamesLost);
		htTmp.Add("Level", level);
		htTmp.Add("Points", gamePoints);
		htTmp.Add("Series", series);
		
		if(SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_1)
		{
			SWDebug.Log("Player 2 series:" + series);
			player_2.htEnemyData = htTmp;
			// A series of -1 (the default) means none was sent, so the controller keeps its series
			// and is not reinitialised.
			if(series>=0) 
			{
				player_2.gameSeries = (PlayerGameSeries)series;
				player_2.OnHandleReInit();
			}
		}
		else
		{
			SWDebug.Log("Player 1 series:" + series);
			player_1.htEnemyData = htTmp;
			if(series>=0) 
			{
				player_1.gameSeries = (PlayerGameSeries)series;
				player_1.OnHandleReInit();
			}
		}
				
		fsmGameSetup.Fsm.Event("has_received_opponents_data");
		
		hudFleet.SetEnemyProfile();
		SWGM.shared.HandleSeriesAlertWindow();	// Show alert only once for multiplayer
	}
	
	public void EnableShipVisibilityForPlayer(int playerNumber)
	{
		if(playerNumber == 1)
		{
			player_1.enableShipVisibility(true);
		}
		else
		{
			player_2.enableShipVisibility(true);
		
		}
	}
	
	public void DisableShipVisibilityForPlayer(int playerNumber)
	{
		if(playerNumber == 1)
		{
			player_1.enableShipVisibility(false);
		}
		else
		{
			player_2.enableShipVisibility(false);
			
		}
	}
	
	#endregion
	
	
	
	#region --- DIVIDER ---
	
	public void DIVIDER_transitionIn()
	{
		divController.OnTransitionIn();
	}
	
	#endregion
	
	#region --- DIALOG ---
	
	/// <summary>
	/// Same ownership test as OnAbortCanceled: touches come back only if the device owns the turn
	/// or the game is not networked.
	/// </summary>
	public void CheckAndEnableGameTouches()
	{
		if(SWGM.shared.networkPlayer == NETWORKPLAYER.NONE 	 || 
		   (SWGM.shared.msc.curPlayer == player_1 && SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_1) ||
		   (SWGM.shared.msc.curPlayer == player_2 && SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_2))
		{
			EnableGameTouches();
		}
	}
	#endregion
	
	#region WINDOWS RATING
	
	/// <summary>
	/// The rating prompt appears only after a promotion this game, if the player has not rated and
	/// has reached at least level 7; the FSM is told which way it went.
	/// </summary>
	public void ShowRatingsWindow()
	{
		background.transform.localPosition = new Vector3(background.transform.localPosition.x,
		 												background.transform.localPosition.y,
		 													-50f);
		
		if(playerHasBeenPromoted && !SWGM.shared.sgHasRated && SWGM.shared.sgLevel >= 7)
		{
			string[] lblActions1  = new string[]{Lang.GetText(SWGM.shared.defaultLocDict, "YES", "YES"),"OnProceedRatings",  "MainSceneController"};
			string[] lblActions2 = new string[]{Lang.GetText(SWGM.shared.defaultLocDict, "NO", "NO"),  "OnAbortRatings", "MainSceneController"};
			SWGM.shared.androidDialog.ShowNativeDialog(
				Lang.GetText(SWGM.shared.defaultLocDict, "please rate the game","Please rate the game if you like it!"),
				lblActions1,lblActions2);
			
			
			playerHasBeenPromoted = false;
			fsmGameLoop.Fsm.Event("shows_ratings_window");
			
			return;
		}
		fsmGameLoop.Fsm.Event("dont_show_ratings_window");
	}
	
	public void OnProceedRatings()
	{
		OnProceedRatings(null);
	}
	
	/// <summary>
	/// Rating counts as done as soon as the store link opens, and it is saved at once so the prompt
	/// does not come back.
	/// </summary>
	public void OnProceedRatings(string message)
	{
		SWGM.shared.sgHasRated = true;
		SWGM.shared.SaveGame(true);
		Application.OpenURL(SWGM.shared.GetDownloadLink());
		fsmGameLoop.Fsm.Event("proceed");
	}
	
	public void OnAbortRatings()
	{
		OnAbortRatings(null);
	}

	public void OnAbortRatings(string message)
	{
		fsmGameLoop.Fsm.Event("proceed");
	}

	
	#endregion
	
	#region ADS

	/// <summary>
	/// Each ad call looks up the AdManager in the scene again rather than keeping a reference.
	/// </summary>
	public void ShowBannerAdShipPlacement()
	{
		AdManager ads = FindObjectOfType(typeof(AdManager)) as AdManager;
		ads.ShowBannerShipPlacement();
	}
	
	public void ShowBannerAdPromotionAndResultsScreen()
	{
		AdManager ads = FindObjectOfType(typeof(AdManager)) as AdManager;
		ads.ShowBannerResultsPromotionPage();
	}
	
	public void HideBannerAd()
	{
		AdManager ads = FindObjectOfType(typeof(AdManager)) as AdManager;
		ads.HideBanner();
	}
	
	public void ShowInterstitialAd()
	{
		AdManager ads = FindObjectOfType(typeof(AdManager)) as AdManager;
		ads.ShowInterstitial();
		
	}
	
	#endregion
}
