/*
 * Drives one panel of the start menu and the controls that all panels share. Each MenuController
 * moves its own panel in or out. The back button, the options button and the bottom bar of
 * leaderboard, achievement and no-ads buttons are static: the first instance to wake finds and
 * places them, and OnDestroy clears them so the next scene repeats that setup. The current panel
 * is held in SWGM.shared.curMenuController, and popIn records the panel it replaces in
 * previousMenuName. Button handlers mostly set game state in SWGM.shared and then send a named
 * event to the FSM_StartMenu PlayMaker state machine.
 */
#define DEBUG
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

public class MenuController : MonoBehaviour
{
	/// <summary>
	/// When this panel is left, "Bluetooth" is appended to previousMenuName, so the two network
	/// menus record different names.
	/// </summary>
	public bool isBluetoothNetwork;

	public float tweenDuration = 1f;

	public GameObject[] listButtons = new GameObject[0];

	private Vector3 offsetOut;

	private Vector3 offsetIn;

	public static Vector3 offsetOutGameCircle;

	public static Vector3 offsetInGameCircle;

	public MenuType menuType;

	private StartSceneController sceneController;

	private PlayMakerFSM fsmStartMenu;

	public static Vector3 offsetInLeftBottomButton;

	public static Vector3 offsetOutLeftBottomButton;

	public static Vector3 offsetInRightBottomButton;

	public static Vector3 offsetOutRightBottomButton;

	public static GameObject goBackButton;

	/// <summary>
	/// Latched when Escape is handled and cleared on key release or by delayedShow, so holding the
	/// key triggers only one action.
	/// </summary>
	public static bool backKeyPressed;

	public static GameObject goInterfaceGameCircle;

	public static GameObject goOptionsButton;

	private static WindowStatistics windowStatistics;

	private static WindowOptions windowOptions;

	/// <summary>
	/// Name of the panel that was current before the latest popIn; buttonGoBack reads it, and
	/// openPreviousMenu sends it as an FSM event.
	/// </summary>
	public static string previousMenuName = string.Empty;

	private void Awake()
	{
		tk2dCamera cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<tk2dCamera>();
		// Out of view, the panel sits one and a half scaled screen widths to the right; in view it
		// is centred at x = 0, and both keep its y and z.
		offsetOut = new Vector3(cam.ScaledResolution.x * 1.5f, base.transform.localPosition.y, base.transform.localPosition.z);
		offsetIn = new Vector3(0f, base.transform.localPosition.y, base.transform.localPosition.z);
		if (goBackButton == null)
		{
			goBackButton = GameObject.Find("ButtonBack");
			if (goBackButton != null)
			{
				// Shown, the button's centre is half its collider width plus 10 units in from the
				// left screen edge: on a 1024-wide screen with an extent of 40 that is -512 + 40 +
				// 10 = -462. Hidden is 128 units left of and below its scene position, and it
				// starts hidden.
				float x = (0f - cam.ScreenExtents.size.x) * 0.5f + goBackButton.GetComponent<Collider>().bounds.extents.x + 10f;
				offsetInLeftBottomButton = new Vector3(x, goBackButton.GetComponent<Collider>().bounds.extents.y + 10f, goBackButton.transform.localPosition.z);
				offsetOutLeftBottomButton = new Vector3(goBackButton.transform.localPosition.x - 128f, goBackButton.transform.localPosition.y - 128f, goBackButton.transform.localPosition.z);
				goBackButton.transform.localPosition = offsetOutLeftBottomButton;
			}
		}
		if (goOptionsButton == null)
		{
			goOptionsButton = GameObject.Find("ButtonOptions");
			// Mirrors the back button: 10 units in from the right edge when shown, 128 units right
			// and down when hidden.
			float x = cam.ScreenExtents.size.x * 0.5f - goOptionsButton.GetComponent<Collider>().bounds.extents.x - 10f;
			offsetInRightBottomButton = new Vector3(x, goOptionsButton.GetComponent<Collider>().bounds.extents.y + 10f, goOptionsButton.transform.localPosition.z);
			SWDebug.Log("Options offset pos:" + offsetInRightBottomButton);
			offsetOutRightBottomButton = new Vector3(goOptionsButton.transform.localPosition.x + 128f, goOptionsButton.transform.localPosition.y - 128f, goOptionsButton.transform.localPosition.z);
			goOptionsButton.transform.localPosition = offsetOutRightBottomButton;
		}
		if (goInterfaceGameCircle == null)
		{
			goInterfaceGameCircle = GameObject.Find("ifaceGameCenter");
			// The bar is aligned with the options button's shown height. Its hidden position is
			// the same y with the sign flipped, and it starts hidden before its buttons are
			// spaced.
			goInterfaceGameCircle.transform.localPosition = new Vector3(goInterfaceGameCircle.transform.localPosition.x, offsetInRightBottomButton.y, goInterfaceGameCircle.transform.localPosition.z);
			offsetInGameCircle = goInterfaceGameCircle.transform.localPosition;
			offsetOutGameCircle = new Vector3(offsetInGameCircle.x, 0f - offsetInGameCircle.y, offsetInGameCircle.z);
			goInterfaceGameCircle.transform.localPosition = offsetOutGameCircle;
			OrganizeMiddleBottomButtons();
		}
	}

	/// <summary>
	/// Re-spaces the bottom bar on whichever MenuController is found, which hides the no-ads button
	/// once SWGM.shared reports ads removed. Nothing happens if no menu exists.
	/// </summary>
	public static void OnNoAdsPurchaseSuccessfulCompleted()
	{
		MenuController menuController = UnityEngine.Object.FindObjectOfType<MenuController>();
		if (menuController != null)
		{
			menuController.OrganizeMiddleBottomButtons();
		}
	}

	private void OrganizeMiddleBottomButtons()
	{
		GameObject buttonLeaderboard = goInterfaceGameCircle.transform.FindChild("ButtonLeaderboard").gameObject;
		GameObject buttonAchievements = goInterfaceGameCircle.transform.FindChild("ButtonAchievements").gameObject;
		GameObject buttonNoAds = goInterfaceGameCircle.transform.FindChild("ButtonNoAds").gameObject;
		// The span between the corner buttons is split into (buttons + 1) gaps, and leaderboard
		// and achievements sit at ±offsetX. For a span of 800: three buttons give 800/4 = 200. With
		// ads removed, two buttons give 800/3 × 0.5 ≈ 133.
		float span = offsetInRightBottomButton.x - offsetInLeftBottomButton.x;
		float buttonCount = 3f;
		float spacingScale = 1f;
		if (SWGM.shared.HasAddsRemoved)
		{
			buttonCount = 2f;
			buttonNoAds.SetActive(value: false);
			spacingScale = 0.5f;
		}
		float offsetX = span / (buttonCount + 1f) * spacingScale;
		buttonLeaderboard.transform.localPosition = new Vector3(0f - offsetX, buttonLeaderboard.transform.localPosition.y, buttonLeaderboard.transform.localPosition.z);
		buttonAchievements.transform.localPosition = new Vector3(offsetX, buttonAchievements.transform.localPosition.y, buttonAchievements.transform.localPosition.z);
	}

	private void Start()
	{
		// If several state machines share this name the last match is kept. HideButtons with zero
		// duration hides the shared controls at once, without tweens.
		sceneController = GameObject.Find("SceneController").GetComponent<StartSceneController>();
		PlayMakerFSM[] fsms = sceneController.GetComponents<PlayMakerFSM>();
		foreach (PlayMakerFSM fsm in fsms)
		{
			if (fsm.FsmName == "FSM_StartMenu")
			{
				fsmStartMenu = fsm;
			}
		}
		HideButtons(0f);
	}

	private void Update()
	{
		// Escape is ignored while a progress window or the more-games popup is open, and until the
		// previous press is released. On the start panel it either quits (Amazon build with ads
		// removed) or creates the close-game ad layer once. On other panels it destroys open
		// windows tagged "window" and goes back only if none were found, so one press closes a
		// window and the next one leaves the menu.
		if (SWGM.shared.progWindow == null && !backKeyPressed && !SWMoreGamesController.popUpIsShowing && Input.GetKeyDown(KeyCode.Escape))
		{
			if (SWGM.shared.curMenuController != null && SWGM.shared.curMenuController.name == "MenuStart")
			{
				if (SWProjectSettings.androidVersion == AndroidVersion.Amazon && SWGM.shared.HasAddsRemoved)
				{
					Application.Quit();
				}
				else
				{
					if (CloseGameAdLayer.Instance == null)
					{
						CloseGameAdLayer.CreateInstance();
					}
				}
			}
			else
			{
				GameObject[] windows = GameObject.FindGameObjectsWithTag("window");
				foreach (GameObject window in windows)
				{
					Object.DestroyObject(window);
				}
				if (windows == null || windows.Length == 0)
				{
					buttonGoBack();
				}
			}
			backKeyPressed = true;
		}
		if (backKeyPressed && Input.GetKeyUp(KeyCode.Escape))
		{
			backKeyPressed = false;
		}
	}

	/// <summary>
	/// Stops tweens on the shared controls and clears the statics, so the next MenuController to
	/// wake finds and places them again.
	/// </summary>
	private void OnDestroy()
	{
		if (goOptionsButton != null)
		{
			Go.killAllTweensWithTarget(goOptionsButton.transform);
		}
		if (goBackButton != null)
		{
			Go.killAllTweensWithTarget(goBackButton.transform);
		}
		if (goInterfaceGameCircle != null)
		{
			Go.killAllTweensWithTarget(goInterfaceGameCircle.transform);
		}
		goOptionsButton = null;
		goBackButton = null;
		goInterfaceGameCircle = null;
	}

	/// <summary>
	/// The panel jumps into view at once; only the shared controls are tweened. If another panel
	/// was current, that panel is popped out and the controls come back through delayedShow after
	/// tweenDuration, which lets its hide tween finish first. If this panel was already current,
	/// nothing more happens.
	/// </summary>
	public void popIn()
	{
		bool otherWasCurrent = false;
		bool alreadyCurrent = false;
		base.gameObject.transform.localPosition = offsetIn;
		if (SWGM.shared.curMenuController != null)
		{
			previousMenuName = SWGM.shared.curMenuController.name;
			if (SWGM.shared.curMenuController.isBluetoothNetwork)
			{
				previousMenuName += "Bluetooth";
			}
			if (SWGM.shared.curMenuController == this)
			{
				alreadyCurrent = true;
			}
			else
			{
				otherWasCurrent = true;
				SWGM.shared.curMenuController.popOut();
			}
		}
		// Has to be set before ShowButtons runs, because ShowButtons reads curMenuController.name.
		SWGM.shared.curMenuController = this;
		if (!alreadyCurrent)
		{
			if (otherWasCurrent)
			{
				StartCoroutine("delayedShow");
			}
			else
			{
				ShowButtons(tweenDuration);
			}
		}
	}

	private IEnumerator delayedShow()
	{
		yield return new WaitForSeconds(tweenDuration);
		backKeyPressed = false;
		ShowButtons(tweenDuration);
	}

	public void popOut()
	{
		HideButtons(tweenDuration);
	}

	/// <summary>
	/// With a positive duration each shared control tweens to its hidden spot, and the corner
	/// buttons are deactivated when their tween ends. With zero duration they are deactivated at
	/// once and the bar is moved at once. The bar uses half the duration, so with 1 s it is gone
	/// after 0.5 s.
	/// </summary>
	private void HideButtons(float duration)
	{
		BSUITweenButton[] buttons = GetComponentsInChildren<BSUITweenButton>();
		foreach (BSUITweenButton button in buttons)
		{
			button.hideButton(duration);
		}
		if (goOptionsButton != null)
		{
			Go.killAllTweensWithTarget(goOptionsButton.transform);
			if (duration > 0f)
			{
				Go.to(goOptionsButton.transform, duration, new GoTweenConfig().setEaseType(GoEaseType.QuadInOut).vector3Prop("localPosition", offsetOutRightBottomButton)
					.onComplete(delegate
					{
						disableOptionsButton();
					}));
			}
			else
			{
				disableOptionsButton();
			}
		}
		if (goBackButton != null)
		{
			Go.killAllTweensWithTarget(goBackButton.transform);
			if (duration > 0f)
			{
				Go.to(goBackButton.transform, duration, new GoTweenConfig().setEaseType(GoEaseType.QuadInOut).vector3Prop("localPosition", offsetOutLeftBottomButton)
					.onComplete(delegate
					{
						disableBackButton();
					}));
			}
			else
			{
				disableBackButton();
			}
		}
		if (goInterfaceGameCircle != null)
		{
			Go.killAllTweensWithTarget(goInterfaceGameCircle.transform);
			if (duration > 0f)
			{
				Go.killAllTweensWithTarget(goInterfaceGameCircle.transform);
				Go.to(goInterfaceGameCircle.transform, duration * 0.5f, new GoTweenConfig().setEaseType(GoEaseType.SineIn).vector3Prop("localPosition", offsetOutGameCircle));
			}
			else
			{
				goInterfaceGameCircle.transform.localPosition = offsetOutGameCircle;
			}
		}
	}

	private void enablePocketChangeButton()
	{
	}

	private void disablePocketChangeButton()
	{
	}

	private void enableOptionsButton()
	{
		goOptionsButton.SetActive(value: true);
	}

	private void disableOptionsButton()
	{
		goOptionsButton.SetActive(value: false);
	}

	private void enableBackButton()
	{
		goBackButton.SetActive(value: true);
	}

	private void disableBackButton()
	{
		goBackButton.SetActive(value: false);
	}

	private void setIsBluetoothNetwork(bool value)
	{
		isBluetoothNetwork = value;
	}

	/// <summary>
	/// The corner buttons are activated and tweened in, except the options button on MenuOptions
	/// and the back button on MenuStart. With zero duration they are activated but left where they
	/// are, and the bar does not move.
	/// </summary>
	private void ShowButtons(float duration)
	{
		BSUITweenButton[] buttons = GetComponentsInChildren<BSUITweenButton>();
		foreach (BSUITweenButton button in buttons)
		{
			button.showButton(duration);
		}
		if (goOptionsButton != null)
		{
			if (SWGM.shared.curMenuController.name != "MenuOptions")
			{
				enableOptionsButton();
				if (duration > 0f)
				{
					Go.to(goOptionsButton.transform, duration, new GoTweenConfig().setEaseType(GoEaseType.QuadInOut).vector3Prop("localPosition", offsetInRightBottomButton));
				}
			}
		}
		else
		{
			Debug.Log("Options Button is null!");
		}
		if (goBackButton != null && SWGM.shared.curMenuController.name != "MenuStart")
		{
			enableBackButton();
			if (duration > 0f)
			{
				Go.to(goBackButton.transform, duration, new GoTweenConfig().setEaseType(GoEaseType.QuadInOut).vector3Prop("localPosition", offsetInLeftBottomButton));
			}
		}
		if (goInterfaceGameCircle != null && duration > 0f)
		{
			Go.killAllTweensWithTarget(goInterfaceGameCircle.transform);
			Go.to(goInterfaceGameCircle.transform, duration, new GoTweenConfig().setEaseType(GoEaseType.SineOut).vector3Prop("localPosition", offsetInGameCircle));
		}
	}

	/// <summary>
	/// Moves the panel to offsetOut; popOut by itself only hides the buttons and leaves the panel
	/// in place.
	/// </summary>
	public void cbTweenOut()
	{
		base.gameObject.transform.localPosition = offsetOut;
	}

	/// <summary>
	/// Only one statistics window exists at a time: the static reference blocks a second one until
	/// DismissProfileWindow clears it.
	/// </summary>
	private void ShowStatisticsWindow()
	{
		if (windowStatistics == null)
		{
			GameObject window = (GameObject)Object.Instantiate(Resources.Load("Prefabs/WindowStatistics"));
			windowStatistics = window.GetComponent<WindowStatistics>();
			GameObject anchorTop = GameObject.Find("AnchorTop");
			window.transform.parent = anchorTop.transform;
		}
	}

	private void ShowOptionsWindow()
	{
		// Any open statistics window is dismissed before the options window is created.
		if (windowOptions == null)
		{
			DismissProfileWindow();
			GameObject window = (GameObject)Object.Instantiate(Resources.Load("Prefabs/WindowOptions"));
			windowOptions = window.GetComponent<WindowOptions>();
			GameObject anchorCenter = GameObject.Find("AnchorCenter");
			window.transform.parent = anchorCenter.transform;
		}
	}

	private void ShowSearchFriendsWindow()
	{
		// Existence is checked with a scene search rather than a stored reference, and the window
		// is placed at a fixed offset under AnchorTop.
		if (Object.FindObjectOfType<SLSearchFriends>() == null)
		{
			GameObject window = (GameObject)Object.Instantiate(Resources.Load("Prefabs/SLSearchFriends"), Vector3.zero, Quaternion.identity);
			GameObject anchorTop = GameObject.Find("AnchorTop");
			window.transform.parent = anchorTop.transform;
			window.transform.localPosition = new Vector3(-140f, -70f, -30f);
		}
	}

	public static void ShowStatisticsDetails()
	{
		if (Object.FindObjectOfType<SLStatistics>() == null)
		{
			GameObject window = (GameObject)Object.Instantiate(Resources.Load("Prefabs/SLStatistics"), Vector3.zero, Quaternion.identity);
			GameObject anchorTop = GameObject.Find("AnchorTop");
			window.transform.parent = anchorTop.transform;
			window.transform.localPosition = new Vector3(-140f, -70f, -30f);
		}
	}

	public void buttonGoBack()
	{
		// Leaving options restores the panel of the menu it was opened from, because
		// buttonShowOptions popped that panel out.
		if (SWGM.shared.curMenuController.name.Equals("MenuOptions"))
		{
			if (previousMenuName.Equals("MenuPlayWithFriends"))
			{
				SLFriendsList.current.popIn(false);
			}
			else if (previousMenuName.Equals("MenuOnline"))
			{
				MatchmakingInterfaceController.Instance.popIn();
			}
		}
		DismissProfileWindow();
		DismissOptionsWindow();
		// Leaving the friends menu disconnects from its server and empties the friend list;
		// leaving the online menu hides the matchmaking panel. The FSM event is sent only after
		// this teardown.
		if (SWGM.shared.curMenuController.name.Equals("MenuPlayWithFriends"))
		{
			SWNetworkManager.current.TNet_PWF_Disconnect();
			SLFriendsList.current.popOut();
			SWGM.FriendList.Clean();
		}
		else if (SWGM.shared.curMenuController.name.Equals("MenuOnline"))
		{
			MatchmakingInterfaceController.Instance.popOut();
		}
		fsmStartMenu.Fsm.Event("Go Back");
	}

	private void openPreviousMenu()
	{
		// previousMenuName is sent as an event name, so its values, including any "Bluetooth"
		// suffix, must match events in the state machine.
		fsmStartMenu.Fsm.Event(previousMenuName);
	}

	private void DismissProfileWindow()
	{
		// The reference is dropped after popOut, so the next Show call creates a fresh window.
		if (windowStatistics != null)
		{
			windowStatistics.popOut();
			windowStatistics = null;
		}
	}

	private void DismissOptionsWindow()
	{
		if (windowOptions != null)
		{
			windowOptions.popOut();
			windowOptions = null;
		}
	}

	private void buttonStartGame()
	{
		TitleScreenController titleScreenController = Object.FindObjectOfType<TitleScreenController>();
		if (titleScreenController != null)
		{
			titleScreenController.popOut();
		}
		fsmStartMenu.Fsm.Event("Start Game");
	}

	private void buttonSingleplayer()
	{
		DismissProfileWindow();
		// Singleplayer clears networkPlayer as well as choosing AI play; the network handlers
		// below set only gameType.
		SWGM.shared.gameType = GAMETYPE.GAME_AI;
		SWGM.shared.networkPlayer = NETWORKPLAYER.NONE;
		fsmStartMenu.Fsm.Event("Singleplayer");
	}

	private void buttonOnlineMultiplayer()
	{
		DismissProfileWindow();
		fsmStartMenu.Fsm.Event("Online Multiplayer");
	}

	private void buttonLocalMultiplayer()
	{
		DismissProfileWindow();
		fsmStartMenu.Fsm.Event("Local Multiplayer");
	}

	private void buttonShowOptions()
	{
		TitleScreenController titleScreenController = Object.FindObjectOfType<TitleScreenController>();
		if (titleScreenController != null)
		{
			titleScreenController.popOut();
		}
		if (SWGM.shared.curMenuController.name == "MenuPlayWithFriends")
		{
			SLFriendsList.current.popOut();
		}
		else if (SWGM.shared.curMenuController.name == "MenuOnline")
		{
			MatchmakingInterfaceController.Instance.popOut();
		}
		fsmStartMenu.Fsm.Event("Show Options");
	}

	[System.Obsolete("obsolete moethod!")]
	private void buttonPlayVsAI()
	{
		DismissProfileWindow();
		SWGM.shared.gameType = GAMETYPE.GAME_AI;
		SWGM.shared.networkPlayer = NETWORKPLAYER.NONE;
		fsmStartMenu.Fsm.Event("Play vs AI");
	}

	private void buttonPlayHotseated()
	{
		DismissProfileWindow();
		SWGM.shared.gameType = GAMETYPE.GAME_HOTSEATED;
		SWGM.shared.networkPlayer = NETWORKPLAYER.NONE;
		fsmStartMenu.Fsm.Event("Play Hotseated");
	}

	private void buttonPlayNetwork()
	{
		DismissProfileWindow();
		SWGM.shared.gameType = GAMETYPE.GAME_WIFI;
		fsmStartMenu.Fsm.Event("Network Game");
	}

	private void buttonPlayBluetooth()
	{
		DismissProfileWindow();
		SWGM.shared.gameType = GAMETYPE.GAME_BLUETOOTH;
		fsmStartMenu.Fsm.Event("Play Via Bluetooth");
	}

	private void buttonPlayOnline()
	{
		DismissProfileWindow();
		SWGM.shared.gameType = GAMETYPE.GAME_ONLINE;
		fsmStartMenu.Fsm.Event("Play Online");
	}

	private void buttonPlayQuickmatch()
	{
		DismissProfileWindow();
		SWGM.shared.gameType = GAMETYPE.GAME_ONLINE;
		fsmStartMenu.Fsm.Event("Play Quick Match");
	}

	private void buttonPlayWithFriends()
	{
		if (string.IsNullOrEmpty(SWGM.PrimarySocialId))
		{
			// Without a social id, a confirm window asks the player to log in and names the Amazon
			// or Google Play service according to androidVersion. Its button calls OnLogIn on this
			// object by name.
			string serviceName = ((SWProjectSettings.androidVersion != AndroidVersion.Amazon) ? SWHelper.GetLocalizedString("Google Play Service") : SWHelper.GetLocalizedString("Amazon Game Circle"));
			string buttonTitle = "< Log In >";
			string message = "you have to be logged in in #social service#";
			Hashtable placeholders = new Hashtable();
			placeholders.Add("#social service#", serviceName);
			SWGM.shared.ShowConfirmWindow(SWHelper.GetLocalizedPlaceholderExchangedString(message, placeholders), base.gameObject, null, "OnLogIn", null, buttonTitle, false);
		}
		else
		{
			fsmStartMenu.Fsm.Event("Play With Friends");
		}
	}

	public void OnLogIn()
	{
		GooglePlayManager.LogIn();
	}

	public void MenuOnline()
	{
		DismissProfileWindow();
		MatchmakingInterfaceController.Instance.popIn();
	}

	/// <summary>
	/// Hides the matchmaking panel first. It then connects to the friends server and shows the
	/// friends list only when not already connected, setting gameType before the connection starts.
	/// </summary>
	public void MenuPlayeWithFriends()
	{
		MatchmakingInterfaceController.Instance.popOut();
		if (!SLFriendsList.current.isConnectedToServer)
		{
			SLFriendsList.current.Reset();
			SWGM.shared.gameType = GAMETYPE.GAME_ONLINE_WITH_FRIENDS;
			SWNetworkManager.current.TNet_PWF_ConnectToServer();
			SLFriendsList.current.popIn(true);
		}
	}

	private void buttonFindFriends()
	{
		fsmStartMenu.Fsm.Event("Find Friends");
		ShowSearchFriendsWindow();
	}

	private void buttonSetEasyDifficulty()
	{
		// Each difficulty handler stores its AI type in SWGM.shared before sending the matching
		// event.
		SWGM.shared.aiType = AITYPE.Dumb;
		fsmStartMenu.Fsm.Event("Difficulty Easy");
	}

	private void buttonSetNormalDifficulty()
	{
		SWGM.shared.aiType = AITYPE.Normal;
		fsmStartMenu.Fsm.Event("Difficulty Normal");
	}

	private void buttonSetHardDifficulty()
	{
		SWGM.shared.aiType = AITYPE.Hard;
		fsmStartMenu.Fsm.Event("Difficulty Hard");
	}

	private void buttonCreateGame()
	{
		fsmStartMenu.Fsm.Event("Create Game");
	}

	private void buttonConnectToServer()
	{
		// Bluetooth and online games connect through the scene controller. Any other game type is
		// treated as a local network game: UNet starts a LAN client when enabled, otherwise TNet
		// shows its server list.
		if (SWGM.shared.gameType == GAMETYPE.GAME_BLUETOOTH)
		{
			SWDebug.Log("Connect to bluetooth game");
			sceneController.ConnectToBluetoothGame();
		}
		else if (SWGM.shared.gameType == GAMETYPE.GAME_ONLINE)
		{
			sceneController.ConnectToOnlineGame();
		}
		else if (SWNetworkManager.useUNetNetworking)
		{
			UNetManager.current.StartLANClient();
		}
		else
		{
			SWNetworkManager.current.TNet_ShowLocalServerList();
		}
	}

	private void buttonFindOpponent()
	{
		// Sent through the component's SendEvent, unlike the other handlers, which call Fsm.Event.
		fsmStartMenu.SendEvent("Find Opponent");
	}

	private void buttonPocketChange()
	{
		SWFlurryHelper.LogEvent("pocketchangeshop");
	}

	private void buttonGameCircleShowLeaderboard()
	{
		// On the Amazon build the leaderboard opens through the SWGameCircleManager found in the
		// scene; otherwise it opens through Google Play.
		if (SWProjectSettings.androidVersion == AndroidVersion.Amazon)
		{
			SWDebug.Log("Show Leaderboards!");
			SWGameCircleManager gameCircleManager = Object.FindObjectOfType(typeof(SWGameCircleManager)) as SWGameCircleManager;
			gameCircleManager.ShowLeaderboard();
		}
		else
		{
			GooglePlayManager.ShowLeaderboards();
		}
	}

	private void buttonGameCircleShowAchievements()
	{
		if (SWProjectSettings.androidVersion == AndroidVersion.Amazon)
		{
			SWDebug.Log("Show Achievements!");
			SWGameCircleManager gameCircleManager = Object.FindObjectOfType(typeof(SWGameCircleManager)) as SWGameCircleManager;
			gameCircleManager.ShowAchievements();
		}
		else
		{
			GooglePlayManager.ShowAchievements();
		}
	}

	/// <summary>
	/// Starts the in-app purchase of the remove-ads product through UniBillWrapper.
	/// </summary>
	private void buttonRemoveAds()
	{
		UniBillWrapper.current.InitPurchase("prinoro.fleetbattle.removeads");
	}

	private void buttonTest()
	{
	}

	private void buttonGetHosts()
	{
	}
}
