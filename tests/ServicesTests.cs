/*
 * Tests ads, the remove-ads purchase, achievements and analytics in one of two ways. Some start
 * the game as a separate process through HostRun and search its text output. Others create the
 * game's components in this process, advance frames with Engine.Step and compare the static record
 * lists: Appodeal.Requests, PlayGamesPlatform.Reports, AGSClient.Reports, FlurryAgent.Events and
 * AndroidJavaObject.Calls. These lists are cleared just before the step being checked, so earlier
 * activity does not show up. Static settings that a test changes are set back at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AppodealAds.Unity.Api;
using GooglePlayGames;
using Unibill;
using UnityEngine;
using Xunit;

// Jobs 19-22: ads, the remove-ads purchase, achievements and leaderboard, analytics. The services are
// stand-ins that record what they were asked.
public class ServicesTests
{
	/// <summary>
	/// Frames(90) gives a freshly loaded scene time to build its buttons before GameObject.Find
	/// looks for them.
	/// </summary>
	static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Step(); }

	// Ends an in-process run: every object goes, as when the game quits.
	static void Clear()
	{
		// Destroy is deferred until the end of a frame, so the step that follows is what actually
		// removes the objects.
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>()) UnityEngine.Object.Destroy(go);
		Engine.Step();
	}

	[Fact]
	public void AdsComeAtTheirMomentsAndEveryThirdInterstitialIsTheSharePopUp()
	{
		string data = HostRun.NewData();
		// All four runs share one data folder, so they count as successive launches. The first
		// launch shows the top banner but no interstitial.
		string first = HostRun.Run(data, "wait 2", "screen", "click Interface");
		Assert.Contains("(iconSpaceBattle: iconSpaceBattle)", first);
		Assert.Contains("getLaunchIntentForPackage(example.moregames.second)", first);
		Assert.Contains("Appodeal: initialize INTERSTITIAL|BANNER_TOP", first);
		Assert.Contains("Appodeal: show BANNER_TOP", first);
		Assert.DoesNotContain("show INTERSTITIAL", first);
		Assert.True(File.Exists(Path.Combine(data, "iconSpaceBattle.png")), "the more-games icons were not loaded");
		// The second and third launches each show an interstitial.
		for (int i = 0; i < 2; i++) Assert.Contains("Appodeal: show INTERSTITIAL", HostRun.Run(data, "wait 2"));
		// On the third interstitial moment the share pop-up comes instead of an ad. Splitting on
		// "> screen" gives parts[0] with the log before the first dump, parts[1] with the screen
		// right away and parts[2] with the screen four seconds later.
		string share = HostRun.Run(data, "wait 2", "screen", "wait 4", "screen", "click goCloseButton", "wait 1", "key escape", "wait 1");
		string[] parts = share.Split("> screen");
		Assert.DoesNotContain("show INTERSTITIAL", share);
		Assert.Contains("Appodeal: hide BANNER_TOP", parts[0]);
		// The close button is missing at first and only appears on the later screen.
		Assert.DoesNotContain(", goCloseButton", parts[1]);
		Assert.Contains(", goCloseButton", parts[2]);
		// Everything after the click on the close button: the banner comes back and the more-games
		// banner view is created.
		string closed = share.Substring(share.IndexOf("> click goCloseButton"));
		Assert.Contains("Appodeal: show BANNER_TOP", closed);
		Assert.Contains("com.google.unity.AdMobPlugin.createBannerView(com.unity3d.player.UnityPlayer.currentActivity, local-moregames-banner, IAB_MRECT, 17, True)", closed);

		InneractiveAdsManager ia = new GameObject("InneractiveAdsManager").AddComponent<InneractiveAdsManager>();
		Engine.Step();
		ia.ShowInterstitial();
		Assert.Contains("com.inneractive.InneractiveAdPlugin.getInneractiveAdInstance().displayAd()", AndroidJavaObject.Calls);
		Clear();
	}

	[Fact]
	public void OnlyATestsOwnCallCompletesTheRemoveAdsPurchaseWhichStopsTheAds()
	{
		Application.persistentDataPath = HostRun.NewData();
		// Scenes.Register is found by name in the FleetBattleHost assembly and invoked by
		// reflection, with public and non-public flags so its access level does not matter.
		Type.GetType("Scenes, FleetBattleHost").GetMethod("Register", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, null);
		Engine.LoadScene("StartScene");
		Frames(90);
		tk2dUIItem noAds = GameObject.Find("ButtonNoAds").GetComponent<tk2dUIItem>();
		// The click goes through, but no purchase completes, so ads are not removed.
		Assert.True(noAds.SimulateClick());
		Assert.False(SWGM.shared.HasAddsRemoved);
		// An entry written in the clear beside the encrypted ones is not the game's.
		ES2.Save<string>("noadsenabled", "game.txt?tag=brimbontor", null);
		Assert.False(SWGM.shared.HasAddsRemoved);
		// Only after this flag does the next click complete the purchase. Requests is cleared so
		// that the assertion below sees only what the purchase itself asked for.
		Unibiller.TestCompleteNextPurchase = true;
		Appodeal.Requests.Clear();
		noAds.SimulateClick();
		Assert.True(SWGM.shared.HasAddsRemoved);
		Assert.False(noAds.gameObject.activeSelf);
		Assert.Equal(new[] { "hide BANNER_TOP" }, Appodeal.Requests);
		List<string> log = new List<string>();
		// Captures the log lines written while restoring, then sends logging back to the console.
		Debug.Sink = log.Add;
		GameObject.Find("ButtonOptions").GetComponent<tk2dUIItem>().SimulateClick();
		Frames(60);
		GameObject.Find("buttonRestorePurchases").GetComponent<tk2dUIItem>().SimulateClick();
		Debug.Sink = Console.WriteLine;
		Assert.Contains("Unibill: restore found no purchases", log);
		// Reloading the start scene requests no ad shows, so the purchase still holds after a
		// scene load.
		Application.LoadLevel("StartScene");
		Frames(90);
		Assert.DoesNotContain(Appodeal.Requests, r => r.StartsWith("show"));
		Clear();
	}

	// A game's checks: lost without sinking one, first hit, the first kill of each ship type,
	// twenty misses in a row, won without losing a ship, fair play, 25 online wins.
	static void Checks()
	{
		PlayerController p = Player();
		p.CheckAchievementLostNoEnemySunk();
		p.CheckFirstHitAchievement();
		foreach (string ship in new[] { "Battleship", "Carrier", "Cruiser", "Destroyer", "Patrolboat", "Submarine" })
		{
			// A fresh player and a fresh ship object named ship_<type> for each type make every
			// one a first kill.
			GameObject go = new GameObject("ship_" + ship);
			go.SetActive(false);
			Player().CheckKillAchievements(go.AddComponent<ShipController>());
		}
		// Twenty calls reach the count of twenty misses in a row.
		for (int i = 0; i < 20; i++) p.CheckTwentyMissesAchievement();
		p.CheckAchievementWonNoShipLost();
		// The counters are set to exactly the thresholds and then zeroed again, since SWGM.shared
		// outlives the test.
		SWGM.shared.sgFairGamesInRow = 30;
		PlayerController.CheckAchievementFairPlay();
		SWGM.shared.sgGamesOnlineWon = 25;
		PlayerController.CheckAchievementOnlineGameWins();
		SWGM.shared.sgFairGamesInRow = SWGM.shared.sgGamesOnlineWon = 0;
	}

	static PlayerController Player()
	{
		GameObject go = new GameObject("Player_1");
		go.SetActive(false);
		return go.AddComponent<PlayerController>();
	}

	[Fact]
	public void AchievementsAndScoreReachTheSignedInPlayersServiceWithTheIdsTheCodeNames()
	{
		Environment.SetEnvironmentVariable("FLEETBATTLE_PLAYER_NAME", "Ann");
		Environment.SetEnvironmentVariable("FLEETBATTLE_CLOUD_PATH", HostRun.NewData());
		try
		{
			// A separate run with the player name set checks that both service screens are
			// requested.
			string output = HostRun.Run(HostRun.NewData(), "wait 2", "click ButtonLeaderboard", "click ButtonAchievements");
			Assert.Contains("Google Play Games: leaderboard UI asked for", output);
			Assert.Contains("Google Play Games: achievements UI asked for", output);

			Application.persistentDataPath = HostRun.NewData();
			new GameObject("GooglePlayManager").AddComponent<GooglePlayManager>();
			Engine.Step();
			PlayGamesPlatform.Reports.Clear();
			Checks();
			GooglePlayManager.SubmitHighscore(120);
			// Reports must match in the order Checks calls the checks: twelve achievements at 100,
			// then the score.
			Assert.Equal(new[] { "LOST_NO_ENEMY_SUNK", "FIRST_SHOT_HIT", "BATTLESHIP_FIRST", "CARRIER_FIRST", "CRUISER_FIRST", "DESTROYER_FIRST",
				"PATROLBOAT_FIRST", "SUBMARINE_FIRST", "TWENTY_MISSES", "WON_NO_SHIP_LOST", "FAIR_PLAYER", "ONLINE_WINS_25" }
				.Select(a => "Ann achievement GPG_ACHIEVEMENT_ID_" + a + " 100").Append("Ann score GPGS_LEADERBOARD_ID_HIGHSCORE 120"), PlayGamesPlatform.Reports);

			// Switches to the other store build, so the same checks go to the SWGameCircleManager
			// path instead.
			SWProjectSettings.androidVersion = AndroidVersion.Amazon;
			SWGameCircleManager gc = new GameObject("SWGameCircleManager").AddComponent<SWGameCircleManager>();
			Engine.Step();
			AGSClient.Reports.Clear();
			Checks();
			gc.SubmitScore(120);
			Assert.Equal(new[] { "ph", "fsh", "dfb", "flc", "dfc", "dfd", "dfp", "dfs", "20nh", "bos" }.Select(a => "fleetbattle_ach_" + a)
				.Concat(new[] { "TODO", "TODO" }).Select(a => "Ann achievement " + a + " 100").Append("Ann score fleetbattle_lb_highscore 120"), AGSClient.Reports);

			// A player request that fails (nobody signed in) logs nobody in.
			AGSClient.Shutdown();
			// Cleared first, so the null afterwards shows that the failed request set nothing.
			SWGM.PrimarySocialId = null;
			AGSPlayerClient.RequestLocalPlayer(1);
			Assert.Null(SWGM.PrimarySocialId);
		}
		finally
		{
			// Build type, environment variables and the social id are static, so they are set back
			// even when an assertion fails.
			SWProjectSettings.androidVersion = AndroidVersion.GooglePlay;
			Environment.SetEnvironmentVariable("FLEETBATTLE_PLAYER_NAME", null);
			Environment.SetEnvironmentVariable("FLEETBATTLE_CLOUD_PATH", null);
			SWGM.PrimarySocialId = null;
			Clear();
		}
	}

	[Fact]
	public void AnalyticsSessionsAndEventsReachFlurryWithThePrefixFromTheSettings()
	{
		Application.persistentDataPath = HostRun.NewData();
		FlurryAgent.Events.Clear();
		GameObject ads = new GameObject("AdManager");
		ads.AddComponent<AdManager>();
		Engine.Step();
		SWFlurryHelper.LogEvent("options.share");
		SWFlurryHelper.LogEvent("quickchat", new Dictionary<string, string> { { "emoji", "3" } });
		UnityEngine.Object.Destroy(ads);
		Engine.Step();
		// Creating AdManager and running one frame gives init and session start. Each event gets
		// the fleetbattle. prefix with its parameters appended as {key=value}. Destroying
		// AdManager and stepping gives session end.
		Assert.Equal(new[] { "init", "session start", "fleetbattle.options.share", "fleetbattle.quickchat {emoji=3}", "session end" }, FlurryAgent.Events);
	}
}
