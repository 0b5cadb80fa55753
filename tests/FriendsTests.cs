using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// Jobs 14, 18 and 21: play with friends, the server admin tool, sign-in and the cloud profile. Each
// copy signs in as its own player (the sign-in stand-ins' environment variables); the TNet server
// runs in the test on a free port that the copies get through --set.
public class FriendsTests
{
	static int FreePort()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	static void WithServer(Action<int> run)
	{
		int port = FreePort();
		Assert.True(TNServerInstance.Start(port, 0, 0, null, TNServerInstance.Type.Udp, false), "port " + port + " is busy");
		try { run(port); }
		finally { TNServerInstance.Stop(); }
	}

	static HostCopy Player(string id, string name, string cloud, string args)
	{
		return new HostCopy(null, args, ("FLEETBATTLE_PLAYER_ID", id), ("FLEETBATTLE_PLAYER_NAME", name), ("FLEETBATTLE_CLOUD_PATH", cloud));
	}

	static void OpenFriends(HostCopy c)
	{
		c.Send("wait 2", "click ButtonStart", "wait 2", "click ButtonOnlineMultiplayer", "wait 2", "click ButtonPlayWithFriends");
	}

	[Fact]
	public void Job14_FriendsFindAddSeeOnlineAndOfflineInviteCancelAcceptPlayCountAndDelete()
	{
		// Alice's profile in the cloud has an earlier friend, Carol, who is not on the server.
		string cloud = HostRun.NewData();
		File.WriteAllText(Path.Combine(cloud, "g-alice.json"), "{\"ticks\":1,\"profile\":{\"fList\":[{\"name\":\"Carol Gray\",\"aliases\":[\"g-carol\"],\"won\":2,\"lost\":1}]}}");
		WithServer(port =>
		{
			string args = "--set _TNet_serverConnectPort=" + port;
			using (HostCopy a = Player("g-alice", "Alice Smith", cloud, args))
			using (HostCopy b = Player("g-bob", "Bob Jones", cloud, args))
			{
				OpenFriends(a);
				OpenFriends(b);
				// Only-online friends is the first setting.
				a.WaitFor("(?s)No friends online!.*logged in as .*Alice Smith.*toggleOnline\\[x\\]");
				b.WaitFor("(?s)Your friendlist is empty!.*logged in as .*Bob Jones");
				// Alice finds Bob by part of his name and adds him: he is listed online, Carol offline.
				a.Send("click ButtonFindFriends", "wait 1", "type inputField JON");
				a.WaitFor(@"\n  Bob Jones\n");
				// A new search drops the selected row, and its Add button with it.
				a.Send("click entry_0", "wait 3", "type inputField JON");
				Assert.DoesNotContain("buttonAdd", a.WaitFor(@"\n  Bob Jones\n"));
				a.Send("click entry_0", "wait 0.5", "click buttonAdd");
				a.WaitFor("Bob Jones you won: 0 you lost: 0 Online");
				a.Send("click toggleOnline");
				a.WaitFor("(?s)Bob Jones you won: 0 you lost: 0 Online.*Carol Gray you won: 2 you lost: 1 offline");
				// Bob leaves: he is listed offline too. The setting stays when Alice comes back to the menu.
				b.Send("click ButtonBack");
				a.Send("wait 3", "click buttonRefresh");
				a.WaitFor("(?s)Carol Gray .* offline.*Bob Jones you won: 0 you lost: 0 offline");
				a.Send("click ButtonBack", "wait 3", "click ButtonPlayWithFriends");   // the list reloads 3 s after the last load at the earliest
				a.WaitFor("(?s)Bob Jones you won: 0 you lost: 0 offline.*toggleOnline\\[ \\]");
				b.Send("wait 1", "click ButtonPlayWithFriends");
				b.WaitFor("logged in as");
				// Bob comes back at once, before his list may be asked for again (3 s): the only-online
				// toggle and Alice's invitation below still draw.
				b.Send("click ButtonBack", "wait 1", "click ButtonPlayWithFriends", "wait 1", "click toggleOnline", "wait 0.5", "click toggleOnline");
				b.WaitFor("Your friendlist is empty!");
				a.Send("wait 3", "click buttonRefresh");
				a.WaitFor("Bob Jones you won: 0 you lost: 0 Online");
				// An invitation sent, cancelled, sent again and accepted: the match starts.
				a.Send("click entry_0", "wait 0.5", "click buttonInvite");
				a.WaitFor("invitation sent to .*Bob Jones");
				b.WaitFor("Alice Smith inviting you");
				a.Send("click ButtonCancel");
				b.WaitFor("Alice Smith Online");
				a.Send("wait 1", "click buttonInvite");
				b.WaitFor("Alice Smith inviting you");
				b.Send("click temporary entry", "wait 0.5", "click buttonInvite");
				foreach (HostCopy c in new[] { a, b })
				{
					c.WaitFor("Tap to continue");
					for (int i = 0; i < 10 && !c.WaitFor("Tap to continue|ButtonAuto").Contains("ButtonAuto"); i++) c.Send("wait 1", "tap 480 320", "wait 1");
					c.Send("click ButtonAuto", "wait 1", "click ButtonStart");
				}
				a.WaitFor("GAMELOOP, turn of Player_1");
				// Alice (player 1) sinks Bob's fleet, as Bob's copy shows it, hit after hit.
				string[] fleet = HostCopy.BoardOf(b.WaitFor("GAMELOOP"), "Player_2").Rows;
				foreach (int t in Enumerable.Range(0, 100).Where(t => fleet[t / 10][t % 10] == 'S'))
				{
					a.Send(HostCopy.BoardOf(a.Screen(), "Player_2").Tap(t % 10, t / 10));
					for (int i = 0; i < 20 && "X#".IndexOf(HostCopy.BoardOf(a.Screen(), "Player_2").Rows[t / 10][t % 10]) < 0; i++) Thread.Sleep(300);
				}
				// Bob's copy plays the shots as they come, so his page follows later. At the end each
				// friend's row counts the match: Alice won against Bob, Bob lost against Alice.
				a.WaitFor("Victory!");
				b.WaitFor("Defeat!", 90);
				foreach (HostCopy c in new[] { a, b }) c.Send("wait 1", "click buttonContinue", "wait 4", "click ButtonOnlineMultiplayer", "wait 2", "click ButtonPlayWithFriends");
				foreach (HostCopy c in new[] { a, b }) c.WaitFor("logged in as");
				foreach (HostCopy c in new[] { a, b }) c.Send("wait 3", "click buttonRefresh");   // now that both are back
				a.WaitFor("Bob Jones you won: 1 you lost: 0 Online");
				b.WaitFor("Alice Smith you won: 0 you lost: 1 Online");
				// Alice deletes Bob after the confirm.
				a.Send("click entry_0", "wait 0.5", "click buttonDelete", "wait 1");
				// The window's first button (the cancel slot) is the one titled Delete.
				a.WaitFor("(?s)Remove .*Bob Jones.* from friendslist\\?.*Delete.*Cancel");
				a.Send("click ButtonCancel");
				a.WaitFor("^(?s)(?!.*Bob Jones).*Carol Gray you won: 2 you lost: 1 offline");
			}
		});
	}

	// Job 18: the admin tool connects to the server and lists its channels and players, with their
	// aliases and data: here Alice waiting for a quick match in a channel of her own.
	[Fact]
	public void Job18_TheAdminToolListsTheServersChannelsAndPlayers()
	{
		WithServer(port =>
		{
			string args = "--set _TNet_serverConnectPort=" + port;
			using (HostCopy a = Player("g-alice", "Alice Smith", HostRun.NewData(), args))
			using (HostCopy tool = new HostCopy(null, "--scene ServerTool " + args))
			{
				a.Send("wait 2", "click ButtonStart", "wait 2", "click ButtonOnlineMultiplayer", "wait 2", "click ButtonQuickMatch");
				a.WaitFor("searching opponent");
				Assert.DoesNotContain("Channels:", tool.WaitFor("ConnectServer"));
				tool.Send("click ConnectServer");
				Assert.Contains("connected to server 127.0.0.1:" + port, tool.WaitFor("Channels: 1"));
				tool.Send("click GetPlayerList");
				tool.WaitFor("Players: 2");
				Assert.Matches(@"Name:Alice Smith ID:\d+ Aliases:g-alice", tool.Output);
				Assert.Matches("(?s)Rank:.*country = germany", tool.Output);
			}
		});
	}

	// Job 21, sign-in and the cloud profile, on the Amazon build (GameCircle): the sign-in fills the
	// empty profile name and the end of a game uploads the profile under the social id ("amz_" and
	// the player's id); a fresh data folder signed in as the same player gets it back, the same
	// player on the Google Play build (its own social id) does not.
	[Fact]
	public void Job21_SignInNamesTheProfileAndTheCloudBringsItBackIntoAFreshDataFolder()
	{
		string cloud = HostRun.NewData(), amazon = "--seed 3 --set _androidVersion=Amazon", s;
		Func<string, string, HostBatch> carol = (args, dir) => new HostBatch(HostRun.NewData(), args, ("FLEETBATTLE_PLAYER_ID", "carol-7"), ("FLEETBATTLE_PLAYER_NAME", "Carol"), ("FLEETBATTLE_CLOUD_PATH", dir));
		using (HostBatch c = carol(amazon, cloud))
		{
			Assert.Contains("[ifName] = \"Carol\"", c.Do("wait 3", "click ButtonStart", "wait 2", "screen"));
			// A game against the computer to its end, the name changed first. Carol fires beside a hit
			// first, else on every second tile.
			s = c.Do("type ifName Captain Carol", "click ButtonSingleplayer", "wait 1", "click ButtonEasy", "wait 4", "tap 100 300", "wait 2.5",
				"click ButtonAuto", "wait 0.5", "click ButtonStart", "wait 3", "screen");
			for (int i = 0; i < 300 && !s.Contains("GAMEOVER"); i++)
			{
				HostCopy.Board b = s.Contains("GAMELOOP, turn of Player_1") ? HostCopy.BoardOf(s, "Player_2") : null;
				if (b == null || b.Step < 20) { s = c.Do("wait 2", "screen"); continue; }
				Func<int, int, char> at = (x, y) => x < 0 || y < 0 || x > 9 || y > 9 ? ' ' : b.Rows[y][x];
				int t = Enumerable.Range(0, 100).Where(k => at(k % 10, k / 10) == '.').OrderBy(k =>
					new[] { (1, 0), (-1, 0), (0, 1), (0, -1) }.Any(d => at(k % 10 + d.Item1, k / 10 + d.Item2) == 'X') ? 0 : 1 + (k % 10 + k / 10) % 2).First();
				s = c.Do(b.Tap(t % 10, t / 10), "wait 3", "screen");
			}
		}
		Assert.True(File.Exists(Path.Combine(cloud, "amz_carol-7.json")), "nothing uploaded for amz_carol-7");
		using (HostBatch again = carol(amazon, cloud))
			Assert.Matches("(?s)\\[ifName\\] = \"Captain Carol\".*(Won|Lost): 1", again.Do("wait 3", "click ButtonStart", "wait 2", "screen"));
		using (HostBatch google = carol("", cloud))
			Assert.Matches("(?s)\\[ifName\\] = \"Carol\".*Won: 0.*Lost: 0", google.Do("wait 3", "click ButtonStart", "wait 2", "screen"));
	}
}
