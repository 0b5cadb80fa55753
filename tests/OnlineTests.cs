using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// Jobs 11-13: online matches over TNet through the server stand-in, chat, disconnects. The copies of
// the game run as processes in real time; the server runs in the test on the settings' port.
public class OnlineTests
{
	const int Port = 5129;
	static readonly List<(int x, int y)> AllTiles = Enumerable.Range(0, 100).Select(i => (i % 10, i / 10)).ToList();

	// Runs frames of this process (its TNet client) until done, for at most a minute.
	static void Until(Func<bool> done)
	{
		for (DateTime end = DateTime.Now.AddMinutes(1); !done() && DateTime.Now < end; Thread.Sleep(10)) Engine.Step();
		Assert.True(done(), "no answer over the network");
	}

	static void WithServer(Action run)
	{
		Assert.True(TNServerInstance.Start(Port, 0, 0, null, TNServerInstance.Type.Udp, false), "port " + Port + " is busy: another server or test run");
		try { run(); }
		finally { TNServerInstance.Stop(); }
	}

	static void QuickMatch(HostCopy c, string name, string profile = "#", string inOnlineMenu = "#")
	{
		c.Send("wait 2", "click ButtonStart", "wait 2", "type ifName " + name, profile, "wait 1", "click ButtonOnlineMultiplayer", "wait 2",
			inOnlineMenu, "click ButtonQuickMatch");
	}

	static void PlaceFleet(HostCopy c)
	{
		// The VS page goes on a tap once it is in.
		c.WaitFor("Tap to continue");
		for (int i = 0; i < 10 && !c.WaitFor("Tap to continue|ButtonAuto").Contains("ButtonAuto"); i++) c.Send("wait 1", "tap 480 320", "wait 1");
		c.Send("click ButtonAuto", "wait 1", "click ButtonStart");
	}

	// The tiles of a player's fleet as its own copy shows them.
	static List<(int x, int y)> Fleet(HostCopy own, string player)
	{
		string[] rows = HostCopy.BoardOf(own.Screen(), player).Rows;
		return AllTiles.Where(t => rows[t.y][t.x] == 'S').ToList();
	}

	// On its own turn, with the target's board the big one, the shooter fires once at the first tile
	// of the list not shot yet and waits for the mark there; after a miss also for the turn to pass.
	// False when it was not its turn or the tap did not fire (a page was still on).
	static bool Fire(HostCopy c, string me, string target, IEnumerable<(int x, int y)> tiles)
	{
		string s = c.Screen();
		HostCopy.Board board = HostCopy.BoardOf(s, target);
		if (!s.Contains("GAMELOOP, turn of " + me) || board.Step <= HostCopy.BoardOf(s, me).Step) return false;
		var t = tiles.First(v => board.Rows[v.y][v.x] == '.' || board.Rows[v.y][v.x] == 'S');
		c.Send(board.Tap(t.x, t.y));
		for (int i = 0; i < 12; i++, Thread.Sleep(500))
		{
			char mark = HostCopy.BoardOf(c.Screen(), target).Rows[t.y][t.x];
			if (mark == 'X' || mark == '#') return true;
			if (mark != 'o') continue;
			for (int j = 0; j < 40 && c.Screen().Contains("GAMELOOP, turn of " + me); j++) Thread.Sleep(500);
			return true;
		}
		return false;
	}

	// Waits until a shot (a miss, hit or sunk mark) is on the player's board.
	static void WaitForShotOn(HostCopy c, string player)
	{
		for (DateTime end = DateTime.Now.AddSeconds(30); DateTime.Now < end; Thread.Sleep(500))
			if (string.Concat(HostCopy.BoardOf(c.Screen(), player).Rows).IndexOfAny("oX#".ToCharArray()) >= 0) return;
		Assert.Fail("no shot on " + player + "'s board");
	}

	// Alice (France, Air Battle matchmaking off) waits first and is player 1; Bob (Space Battle off)
	// joins her. Both see each other on the VS page, place their fleets and reach the first turn.
	static void Online(Action<HostCopy, HostCopy, List<(int x, int y)>, List<(int x, int y)>> play)
	{
		WithServer(() =>
		{
			using (HostCopy a = new HostCopy())
			using (HostCopy b = new HostCopy())
			{
				QuickMatch(a, "Alice", "click buttonFlag\nwait 1\nclick france", "click ToggleAB");
				a.WaitFor("searching opponent");
				QuickMatch(b, "Bob", inOnlineMenu: "click ToggleSB");
				// The VS page: each sees the other's name, Bob also Alice's flag.
				a.WaitFor("(?s)(?=.*Tap to continue)(?=.*Bob)");
				b.WaitFor(@"(?s)(?=.*Tap to continue)(?=.*Alice)(?=.*\(spriteFlagIcon: france\))");
				PlaceFleet(a);
				PlaceFleet(b);
				a.WaitFor("GAMELOOP, turn of Player_1");
				b.WaitFor("GAMELOOP, turn of Player_1");
				play(a, b, Fleet(a, "Player_1"), Fleet(b, "Player_2"));
			}
		});
	}

	[Fact]
	public void TwoCopiesMeetOnlineAndPlayAWholeMatchTurnByTurn()
	{
		Online((a, b, fleetA, fleetB) =>
		{
			List<(int x, int y)> waterA = AllTiles.Except(fleetB).ToList(), waterB = AllTiles.Except(fleetA).ToList();
			int shots = 0, turnsOfB = 0;
			for (int i = 0; i < 200 && !a.Screen().Contains("GAMEOVER"); i++)
			{
				if (Fire(a, "Player_1", "Player_2", shots % 8 == 3 ? waterA : fleetB)) shots++;
				else if (Fire(b, "Player_2", "Player_1", waterB)) turnsOfB++;
				else Thread.Sleep(500);
			}
			Assert.True(turnsOfB > 0, "Bob never had a turn");
			// The results: Alice's card counts the win, Bob's the loss.
			string endA = a.WaitFor("(?s)(?=.*Victory!)(?=.*Won: 1)"), endB = b.WaitFor("(?s)(?=.*Defeat!)(?=.*Lost: 1)");
			// Each shot arrived on the other copy: both show the same marks on both boards.
			foreach (string player in new[] { "Player_1", "Player_2" })
				Assert.Equal(HostCopy.BoardOf(endA, player).Rows.Select(r => r.Replace('S', '.')), HostCopy.BoardOf(endB, player).Rows.Select(r => r.Replace('S', '.')));
			Assert.DoesNotContain("S", string.Concat(HostCopy.BoardOf(endB, "Player_2").Rows));
		});
	}

	[Fact]
	public void AChatLineAndAnEmojiReachTheOpponent()
	{
		Online((a, b, fleetA, fleetB) =>
		{
			a.Send("click ButtonChat", "wait 1", "click entry_1", "wait 0.5", "click buttonSend", "wait 2");
			b.WaitFor("Alice:</color> Good luck!");
			a.Send("click ButtonChat", "wait 1", "click Tab4", "wait 1", "click entry_2", "wait 0.5", "click buttonSend");
			b.WaitFor(@"Alice:</color>\s*\n\s*\(emoji\w+: People_003\)");
		});
	}

	[Fact]
	public void WhenTheOpponentQuitsTheComputerTakesOver()
	{
		Online((a, b, fleetA, fleetB) =>
		{
			Assert.True(Fire(a, "Player_1", "Player_2", AllTiles.Except(fleetB)));
			b.WaitFor("GAMELOOP, turn of Player_2");
			b.Send("click ButtonQuit", "wait 1", "click YES");
			b.WaitFor("StartScene(.|\n)*Lost: 1");
			// Bob's turn is taken by the computer on Alice's copy: a shot lands on her board.
			WaitForShotOn(a, "Player_1");
		});
	}

	[Fact]
	public void AKilledCopyCountsTheLossAtItsNextStart()
	{
		Online((a, b, fleetA, fleetB) =>
		{
			b.Kill();
			Assert.True(Fire(a, "Player_1", "Player_2", AllTiles.Except(fleetB)));
			WaitForShotOn(a, "Player_1");
			using (HostCopy again = new HostCopy(b.Data))
			{
				again.WaitFor("You quit a running online match. Your loss count increased by one!");
				again.Send("click ButtonCancel", "wait 1", "click ButtonStart");
				again.WaitFor("Lost: 1");
			}
		});
	}

	// The test itself is the opponent (player 1): its shot with index 1 arrives before the one with
	// index 0, and the copy fires them in index order.
	[Fact]
	public void ShotsArrivingOutOfOrderAreFiredInTheirOrder()
	{
		WithServer(() =>
		{
			GameObject go = new GameObject("SWNetworkManager");
			TNObject tno = go.AddComponent<TNObject>();
			try
			{
				TNManager.Connect("127.0.0.1", Port);
				Until(() => TNManager.isConnected);
				TNManager.CreateGameChannel(null, false, 2, MatchmakingInterfaceController.matchmakingPassword, 1, 7);
				Until(() => TNManager.isInChannel);
				using (HostCopy a = new HostCopy())
				{
					QuickMatch(a, "Alice");
					Until(() => TNManager.players.Count > 0);
					tno.Send("RFC_receivedOpponentsData_V3", TNet.Target.Others, "{\"name\":\"Tester\",\"dnCountry\":\"france\",\"dnLevel\":1,\"dnSeries\":1,\"dnNetv\":1}");
					PlaceFleet(a);
					tno.Send("RFC_Player1PlacedShips", TNet.Target.Others);
					a.WaitFor("GAMELOOP, turn of Player_1");
					List<(int x, int y)> fleet = Fleet(a, "Player_2");
					tno.Send("RFC_networkPlayerShotAtTile", TNet.Target.Others, fleet[1].x, fleet[1].y, 1);
					Thread.Sleep(4000);
					Assert.Equal('S', HostCopy.BoardOf(a.Screen(), "Player_2").Rows[fleet[1].y][fleet[1].x]);
					tno.Send("RFC_networkPlayerShotAtTile", TNet.Target.Others, fleet[0].x, fleet[0].y, 0);
					Thread.Sleep(6000);
					string[] rows = HostCopy.BoardOf(a.Screen(), "Player_2").Rows;
					Assert.All(fleet.Take(2), t => Assert.Contains(rows[t.y][t.x], "X#"));
				}
			}
			finally
			{
				TNManager.Disconnect();
				UnityEngine.Object.Destroy(go);
				Engine.Step();
			}
		});
	}
}
