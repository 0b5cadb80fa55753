// StartScene: title, menus, options, profile, statistics and the network lobbies, built in code,
// with the prefabs that its scripts instantiate.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

static partial class Scenes
{
	// Menu objects with their buttons: the button's name and the MenuController method it sends.
	static readonly string[][] menus =
	{
		new[] { "MenuStart", "ButtonStart", "buttonStartGame" },
		new[] { "MenuSelectGameType", "ButtonSingleplayer", "buttonSingleplayer", "ButtonOnlineMultiplayer", "buttonOnlineMultiplayer", "ButtonLocalMultiplayer", "buttonLocalMultiplayer" },
		new[] { "MenuDifficulty", "ButtonEasy", "buttonSetEasyDifficulty", "ButtonNormal", "buttonSetNormalDifficulty", "ButtonHard", "buttonSetHardDifficulty" },
		new[] { "MenuLocalMultiplayer", "ButtonHotseat", "buttonPlayHotseated", "ButtonWifi", "buttonPlayNetwork", "ButtonBluetooth", "buttonPlayBluetooth" },
		new[] { "MenuNetwork", "ButtonCreateGame", "buttonCreateGame", "ButtonConnect", "buttonConnectToServer" },
		new[] { "MenuOnline", "ButtonQuickMatch", "buttonPlayQuickmatch", "ButtonPlayWithFriends", "buttonPlayWithFriends" },
		new[] { "MenuPlayWithFriends", "ButtonFindFriends", "buttonFindFriends" },
		new[] { "MenuOptions" },
	};

	/// <summary>
	/// Later steps look objects up by name or take components added by earlier ones, so the order
	/// of these steps matters.
	/// </summary>
	static void BuildStartScene()
	{
		Camera();
		Build.Sprite("BackgroundStartScene", null, 960, 640).transform.localPosition = new Vector3(0, 0, 10);
		GameObject top = Build.Obj("AnchorTop", null, 0, 320), center = Build.Obj("AnchorCenter", null);

		GameObject sc = Build.Obj("SceneController", null);
		Build.Add<FirstOfAllLoadedScript>(sc);
		Build.Add<StartSceneController>(sc);
		Build.Fsm(sc, "FSM_StartMenu");
		Build.Add<SceneInitDoneScript>(sc);
		Managers();

		GameObject title = Build.Obj("Title", null, 0, 150);
		TitleScreenController tsc = title.AddComponent<TitleScreenController>();
		tsc.titleShip = Build.Sprite("TitleShip", title.transform, 300, 120, 0, -60).gameObject;
		tsc.titleTitle = Build.Label("TitleTitle", title.transform, "FLEET BATTLE", 0, 60).gameObject;
		tsc.titleTitle.AddComponent<tk2dSprite>();
		tsc.titleBlobTop = Build.Sprite("TitleBlobTop", title.transform, 400, 100, 0, 120).gameObject;

		foreach (string[] m in menus)
		{
			// Each menu starts at x 1440, outside the 960-wide background, until a script moves it
			// in.
			GameObject menu = Build.Obj(m[0], null, 1440, 0);
			menu.AddComponent<MenuController>();
			// m holds a menu name, then name and method pairs. Buttons stack down from y 60: the
			// first pair at 60, the second at 0, the third at -60.
			for (int i = 1; i < m.Length; i += 2)
				Build.Button(m[i], menu.transform, menu, m[i + 1], 0, 60 - 60 * (i / 2)).gameObject.AddComponent<BSUITweenButton>();
		}
		// This must come after the loop, as GameObject.Find only sees objects that already exist
		// and are active.
		GameObject.Find("ButtonOnlineMultiplayer").AddComponent<ActivatableButton>();
		GameObject start = GameObject.Find("MenuStart");
		// Back and Options sit at the bottom corners and, like the bar below, send their messages
		// to MenuStart.
		Build.Button("ButtonBack", null, start, "buttonGoBack", -400, -280, 80, 40);
		Build.Button("ButtonOptions", null, start, "buttonShowOptions", 400, -280, 80, 40);
		GameObject bar = Build.Obj("ifaceGameCenter", null, 0, -280);
		Build.Button("ButtonLeaderboard", bar.transform, start, "buttonGameCircleShowLeaderboard");
		Build.Button("ButtonAchievements", bar.transform, start, "buttonGameCircleShowAchievements");
		Build.Button("ButtonNoAds", bar.transform, start, "buttonRemoveAds");

		MatchmakingInterfaceController mm = Build.Obj("Matchmaking", top.transform, 0, -200).AddComponent<MatchmakingInterfaceController>();
		// Series rows AB and SB sit 50 units apart, and each toggle sends toggleSeries to its own
		// row.
		mm.firstEntry = Series("AB", mm.transform, 0);
		mm.secondEntry = Series("SB", mm.transform, -50);

		GameObject friends = Build.Obj("SLFriendsList", top.transform, 0, -250);
		SLFriendsList fl = Build.Add<SLFriendsList>(friends);
		Scroll(fl.scrollableArea, fl.templateButton);
		// This must come before the Wire call below, which takes the tk2dUIItem that PlayerEntry
		// adds; without it GetComponent gives null.
		PlayerEntry(fl.templateButton);
		Build.Wire(fl.templateButton.GetComponent<tk2dUIItem>(), friends, "ButtonListElement");
		Build.Wire(fl.buttonRefresh, friends, "ButtonRefresh");
		Build.Wire(fl.buttonDelete, friends, "ButtonDelete");
		Build.Wire(fl.buttonInvite, friends, "ButtonSendInvitation");
		Build.Label("Text", fl.buttonInvite.transform, "");
		Build.Toggle(fl.toggleOnline, friends, "ToggleOnlineFriends");
		SharePopUp(center.transform);
	}

	// The share pop-up under a scene's AnchorCenter, where SWMoreGamesController.Init finds it.
	static void SharePopUp(Transform center)
	{
		GameObject share = Build.Obj("SharePopUp", center, 0, 0, -140);
		SWSharePopUpController sp = Build.Add<SWSharePopUpController>(share);
		Build.Button("ButtonShare", share.transform, share, "ButtonShareCallback");
		// tk2d UI items are hit through colliders, so the close button needs one before its
		// tk2dUIItem.
		sp.goCloseButton.AddComponent<BoxCollider>();
		Build.Wire(sp.goCloseButton.AddComponent<tk2dUIItem>(), share, "ButtonCloseCallback");
	}

	// The managers of the first scene; they keep themselves with DontDestroyOnLoad and a second copy
	// destroys itself when the scene is loaded again.
	static void Managers()
	{
		GameObject nm = Build.Obj("SWNetworkManager", null);
		Build.Add<SWNetworkManager>(nm);
		nm.AddComponent<NetworkView>();
		GameObject ads = Build.Obj("AdManager", null);
		ads.AddComponent<AdManager>();
		ads.AddComponent<AdMobPlugin>();
		Build.Obj("GooglePlayManager", null).AddComponent<GooglePlayManager>();
		Build.Obj("SWGameCircleManager", null).AddComponent<SWGameCircleManager>();
		Build.Obj("UniBillWrapper", null).AddComponent<UniBillWrapper>();
		GameObject cn = Build.Obj("CrossNetManager", null);
		cn.AddComponent<CrossNet>();
		cn.AddComponent<CrossNetManager>();
		GameObject un = Build.Obj("UNetManager", null);
		un.AddComponent<UNetManager>();
		un.AddComponent<SWNetworkDiscovery>();
		GameObject mg = Build.Obj("SWMoreGames", null);
		// Anchored half a screen from the lower left: at the centre, and a whole screen off when hidden.
		mg.AddComponent<tk2dCameraAnchor>().AnchorOffsetPixels = new Vector2(480, 320);
		SWMoreGamesController mgc = mg.AddComponent<SWMoreGamesController>();
		// A touch on Interface sends InterfaceTouched to SWMoreGames; baseEntry sits under
		// Interface.
		mgc.tfInterface = Build.Button("Interface", mg.transform, mg, "InterfaceTouched").transform;
		mgc.baseEntry = Build.Obj("GameEntry", mgc.tfInterface).AddComponent<SWGameEntry>();
	}

	static MatchmakingSeriesController Series(string name, Transform parent, float y)
	{
		GameObject go = Build.Obj("Series" + name, parent, 0, y);
		MatchmakingSeriesController s = Build.Add<MatchmakingSeriesController>(go);
		// The toggle is named after its series, e.g. ToggleAB under SeriesAB, so Show tells the
		// two toggles apart.
		s.toggle.name = "Toggle" + name;
		Build.Toggle(s.toggle, go, "toggleSeries");
		Art(s.icon);
		return s;
	}

	/// <summary>
	/// Moves the row template under a fresh Content container, keeping its local position
	/// (SetParent with false), and gives it a 300×40 collider so rows can be touched.
	/// </summary>
	static void Scroll(tk2dUIScrollableArea area, GameObject template)
	{
		area.contentContainer = Build.Obj("Content", area.transform);
		template.transform.SetParent(area.contentContainer.transform, false);
		template.AddComponent<BoxCollider>().size = new Vector3(300, 40, 1);
	}

	// A friend or server row: ListEntryPlayer with its flag, texts and backgrounds.
	static void PlayerEntry(GameObject row)
	{
		ListEntryPlayer e = Build.Add<ListEntryPlayer>(row);
		Art(e.countryFlag);
		Art(e.spriteSeries);
		row.AddComponent<tk2dUIItem>();
	}

	// The placeholder art: one collection that knows every sprite name the scripts ask for.
	static tk2dSpriteCollectionData collection;
	/// <summary>
	/// The collection is built on the first call and kept with DontDestroyOnLoad, so every scene's
	/// sprites share it. It holds the country names, "1" to "30", "absb_1" to "absb_30",
	/// SWGM.emojis and three icons. SWGM.shared is read on that first call.
	/// </summary>
	public static T Art<T>(T sprite) where T : tk2dBaseSprite
	{
		if (collection == null)
		{
			GameObject go = new GameObject("SpriteCollection");
			Object.DontDestroyOnLoad(go);
			collection = go.AddComponent<tk2dSpriteCollectionData>();
			IEnumerable<string> names = SWGM.shared.listCountries
				.Concat(Enumerable.Range(1, 30).SelectMany(i => new[] { i.ToString(), "absb_" + i }))
				.Concat(SWGM.emojis).Concat(new[] { "iconAirBattle", "iconSpaceBattle", "gridTile" });
			foreach (string n in names) collection.spriteDefinitions.Add(new tk2dSpriteDefinition { name = n });
		}
		sprite.Collection = collection;
		sprite.SetSprite(-1);
		return sprite;
	}

	/// <summary>
	/// Each path maps to a builder, so these prefabs are made in code when asked for.
	/// </summary>
	static void RegisterStartPrefabs()
	{
		Resources.Register("Prefabs/profile", () => Profile(Build.Obj("profile", null), false).gameObject);
		Resources.Register("Prefabs/WindowStatistics", () =>
		{
			GameObject go = Build.Obj("WindowStatistics", null, 0, -200);
			WindowStatistics ws = Build.Add<WindowStatistics>(go);
			ws.blob.AddComponent<tk2dSprite>();
			// The statistics window's profile is the editable one; Prefabs/profile is not.
			ws.profile = Profile(Build.Obj("Profile", go.transform), true);
			return go;
		});
		Resources.Register("Prefabs/WindowOptions", () =>
		{
			GameObject go = Build.Obj("WindowOptions", null);
			WindowOptions wo = Build.Add<WindowOptions>(go);
			Build.Toggle(wo.checkboxSound, go, "buttonSoundPressed");
			Build.Toggle(wo.checkboxMusic, go, "buttonMusicPressed");
			Build.Toggle(wo.checkboxChat, go, "buttonChatPressed");
			string[] buttons = { "buttonShare", "buttonMoreGames", "buttonFacebook", "buttonTwitter", "buttonRestorePurchases" };
			// Each button is named after the message it sends; they stack down by 50, from y 0 to
			// -200.
			for (int i = 0; i < buttons.Length; i++) Build.Button(buttons[i], go.transform, go, buttons[i], 0, -50 * i);
			return go;
		});
		Resources.Register("Prefabs/SLSelectCountry", () =>
		{
			GameObject go = Build.Obj("SLSelectCountry", null);
			go.tag = "window";
			SLCountrySelectController c = Build.Add<SLCountrySelectController>(go);
			Scroll(c.scrollableArea, c.templateButton);
			Build.Wire(c.templateButton.AddComponent<tk2dUIItem>(), go, "listButtonPressed");
			GameObject graphic = Art(Build.Sprite("ButtonGraphic", c.templateButton.transform, 40, 30)).gameObject;
			Build.Label("Text", graphic.transform, "");
			Build.Button("ButtonClose", go.transform, go, "buttonClose");
			return go;
		});
		Resources.Register("Prefabs/SLStatistics", () =>
		{
			GameObject go = Build.Obj("SLStatistics", null);
			go.tag = "window";
			SLStatistics s = Build.Add<SLStatistics>(go);
			s.scrollableArea.contentContainer = Build.Obj("Content", s.scrollableArea.transform);
			// Statistics rows are not placed through Scroll, so unlike the other list templates
			// they get no collider.
			s.templateEntry = Build.Add<DefaultListEntry>(Build.Obj("Entry", s.scrollableArea.contentContainer.transform));
			s.templateSmallEntry = Build.Add<DefaultListEntry>(Build.Obj("SmallEntry", s.scrollableArea.contentContainer.transform));
			Build.Button("ButtonClose", go.transform, go, "ButtonClose");
			return go;
		});
		Resources.Register("Prefabs/WindowProg", () => Window("WindowProg"));
		Resources.Register("Prefabs/WindowBig", () => Window("WindowBig"));
		// The LAN game list: a row per server found, named by its index, with a child "Text".
		Resources.Register("Prefabs/SLSelectNetworkGame", () =>
		{
			GameObject go = Build.Obj("SLSelectNetworkGame", null);
			go.tag = "window";
			SLSelectNetworkGameController c = Build.Add<SLSelectNetworkGameController>(go);
			Scroll(c.scrollableArea, c.templateButton);
			Build.Wire(c.templateButton.AddComponent<tk2dUIItem>(), go, "listButtonPressed");
			Build.Label("Text", c.templateButton.transform, "");
			c.textInfo.text = "searching...";
			Build.Button("ButtonRefresh", go.transform, go, "refreshButtonPressed", -100, -200);
			Build.Button("ButtonClose", go.transform, go, "buttonClose", 100, -200);
			return go;
		});
		// The friend search: a name field (its end of edit searches, as the scene bound it to the open
		// window), the players found as rows like the friends list's, add and close.
		Resources.Register("Prefabs/SLSearchFriends", () =>
		{
			GameObject go = Build.Obj("SLSearchFriends", null);
			go.tag = "window";
			SLSearchFriends s = Build.Add<SLSearchFriends>(go);
			Scroll(s.scrollableArea, s.templateButton);
			PlayerEntry(s.templateButton);
			Build.Wire(s.templateButton.GetComponent<tk2dUIItem>(), go, "ButtonListElement");
			Build.Wire(s.buttonAdd, go, "ButtonAddFriend");
			Build.Button("ButtonClose", go.transform, go, "ButtonClose", 100, -200);
			s.inputField.onEndEdit.AddListener(text => SLSearchFriends.current.OnSearchFriend(text));
			return go;
		});
	}

	// The profile card; editable, it has the name field and the flag button.
	static ProfileController Profile(GameObject go, bool editable)
	{
		ProfileController p = Build.Add<ProfileController>(go);
		p.isEditable = editable;
		Art(p.spriteRankIcon);
		Art(p.spriteFlagIcon);
		Art(p.spriteSeries);
		Art(p.buttonFlag.gameObject.AddComponent<tk2dSprite>());
		p.ifName.textComponent = Build.Label("Text", p.ifName.transform, "");
		p.ifName.placeholder = Build.Label("Placeholder", p.ifName.transform, "Enter your name");
		// The placeholder is built but kept inactive, so Show does not print "Enter your name".
		p.ifName.placeholder.gameObject.SetActive(false);
		Build.Wire(p.buttonFlag, go, "buttonFlagPressed");
		Build.Button("ButtonStatistics", go.transform, go, "buttonStatisticsPressed", 0, -100);
		foreach (Text value in new[] { p.textValueWon, p.textValueLost, p.textValuePoints })
			Build.Label("Label", value.transform, value.name.Substring(9) + ":");
		return p;
	}

	// The message window: a text, a cancel button, a confirm button and a don't-show toggle.
	static GameObject Window(string name)
	{
		GameObject go = Build.Obj(name, null);
		WindowProgScript w = Build.Add<WindowProgScript>(go);
		// Renamed so Show lists the buttons as ButtonCancel and ButtonConfirm.
		Build.Wire(w.textButtonCancel.gameObject.AddComponent<tk2dUIItem>(), go, "ButtonCancelPressed").gameObject.name = "ButtonCancel";
		w.textButtonCancel.text = "Cancel";
		Build.Wire(w.goButtonConfirm.AddComponent<tk2dUIItem>(), go, "ButtonConfirmPressed").gameObject.name = "ButtonConfirm";
		Build.Label("Text", w.goButtonConfirm.transform, "OK");
		Build.Toggle(w.toggleDontShow, go, "ToggleDontShow");
		return go;
	}
}
