using System;
using System.Linq;
using System.Threading;
using Xunit;

// Jobs 15-17: local network games between two copies of the game run as processes in real time,
// meeting over loopback: TNet LAN, UNet with discovery and CrossNet matchmaking, Bluetooth with
// the legacy Network. Alice sets up the game (player 1), Bob joins; both see each other on the VS
// page, place their fleets, and Alice's first shot at Bob's fleet shows on Bob's board.
public class LocalNetworkTests
{
	// A copy that goes through the menus; the copies find each other through this test's own folder.
	static HostCopy Start(string net, string name, string args, params string[] buttons)
	{
		HostCopy c = new HostCopy(null, args, ("FLEETBATTLE_NET_DIR", net));
		c.Send(new[] { "wait 2", "click ButtonStart", "wait 2", "type ifName " + name }.Concat(buttons.SelectMany(b => new[] { "click " + b, "wait 1.5" })).ToArray());
		return c;
	}

	static void Place(HostCopy c)
	{
		c.WaitFor("Tap to continue");
		for (int i = 0; i < 10 && !c.WaitFor("Tap to continue|ButtonAuto").Contains("ButtonAuto"); i++) c.Send("wait 1", "tap 480 320", "wait 1");
		c.Send("click ButtonAuto", "wait 1", "click ButtonStart");
	}

	static T Until<T>(Func<T> get, Func<T, bool> done, int seconds = 30)
	{
		T v = get();
		for (DateTime end = DateTime.Now.AddSeconds(seconds); !done(v) && DateTime.Now < end; Thread.Sleep(1000)) v = get();
		return v;
	}

	// Both copies meet, place their fleets, and Alice's shot at Bob's fleet shows on Bob's board.
	static void Play(HostCopy alice, HostCopy bob)
	{
		alice.WaitFor(@"VS[\s\S]*\bBob\b");   // the opponent's profile card, as it arrived over the network
		bob.WaitFor(@"VS[\s\S]*\bAlice\b");
		Place(alice);
		Place(bob);
		alice.WaitFor("GAMELOOP, turn of Player_1");
		int at = string.Concat(HostCopy.BoardOf(bob.WaitFor("GAMELOOP, turn of Player_1"), "Player_2").Rows).IndexOf('S'), x = at % 10, y = at / 10;
		// A tap while the board still moves to the front is not taken: tap until the shot shows.
		Until(() => { HostCopy.Board b = HostCopy.BoardOf(alice.Screen(), "Player_2"); if (b.Step > 20 && b.Rows[y][x] == '.') alice.Send(b.Tap(x, y)); return b.Rows[y][x]; }, m => m != '.');
		Assert.Contains(Until(() => HostCopy.BoardOf(bob.Screen(), "Player_2").Rows[y][x], m => m != 'S'), "X#");
	}

	[Fact]
	public void Job15_TNetLanServerIsListedJoinedAndPlayed()
	{
		string net = HostRun.NewData();
		using (HostCopy alice = Start(net, "Alice", "", "ButtonLocalMultiplayer", "ButtonWifi", "ButtonCreateGame"))
		{
			alice.WaitFor("ButtonCreateGame");   // after the click: the server runs
			using (HostCopy bob = Start(net, "Bob", "", "ButtonSingleplayer", "ButtonEasy"))
			{
				// Bob has been in a game first: the start scene, loaded again, still hears of servers at
				// once (the window's own fallback draws after 5 s).
				bob.Send("wait 3", "key escape", "wait 1", "click YES", "wait 4", "click ButtonStart", "wait 2",
					"click ButtonLocalMultiplayer", "wait 1.5", "click ButtonWifi", "wait 1.5");
				bob.WaitFor("ButtonConnect");
				bob.Send("click ButtonConnect");
				Assert.Contains("Alice's Fleet Battle Game", bob.WaitFor(@"buttons:.*, 0\b", 3));
				bob.Send("click 0");
				Play(alice, bob);
			}
		}
	}

	[Fact]
	public void Job16_UNetLanByDiscoveryAndCrossNetMatchmaking()
	{
		const string unet = "--set _useUNetAndCrossNet=true";
		string net = HostRun.NewData();
		using (HostCopy alice = Start(net, "Alice", unet, "ButtonLocalMultiplayer", "ButtonWifi", "ButtonCreateGame"))
		using (HostCopy bob = Start(net, "Bob", unet, "ButtonLocalMultiplayer", "ButtonWifi", "ButtonConnect"))
			Play(alice, bob);
		// Alice finds no match and creates one; Bob finds hers and joins it. When Bob leaves, her match
		// goes with him: Carol's quick match finds none and creates her own.
		using (HostCopy alice = Start(net, "Alice", unet, "ButtonOnlineMultiplayer", "ButtonQuickMatch"))
		{
			alice.WaitFor("searching opponent");
			using (HostCopy bob = Start(net, "Bob", unet, "ButtonOnlineMultiplayer", "ButtonQuickMatch"))
				Play(alice, bob);
			Until(() => alice.Output, o => o.Contains("Your opponent disconnected!"));
			using (HostCopy carol = Start(net, "Carol", unet, "ButtonOnlineMultiplayer", "ButtonQuickMatch"))
				Assert.Contains("match created: Carol's Game", Until(() => carol.Output, o => o.Contains("match created")));
		}
	}

	[Fact]
	public void Job17_BluetoothDevicePickerThenLegacyNetworkMatch()
	{
		string net = HostRun.NewData();
		using (HostCopy alice = Start(net, "Alice", "", "ButtonLocalMultiplayer", "ButtonBluetooth", "ButtonCreateGame"))
		{
			alice.WaitFor("Waiting for other player");
			using (HostCopy bob = Start(net, "Bob", "", "ButtonLocalMultiplayer", "ButtonBluetooth", "ButtonConnect"))
				Play(alice, bob);
		}
	}
}
