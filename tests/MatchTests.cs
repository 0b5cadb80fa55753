/*
 * Offline matches are checked in two ways. Scripted command batches run through HostBatch, and
 * their printed screens are parsed back by Boards, State and Target. In-process tests step Engine
 * frames and read MainSceneController, PlayerController and SWGM.shared directly. In-process tests
 * load MainScene through Placement, then Ready, Fight and MyTurn tap through the setup and
 * game-loop state machines. All tests share SWGM.shared and every live object, so a snapshot of
 * SWGM's public instance fields is taken when the test object is built, and Dispose destroys every
 * GameObject and puts those fields back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

// Jobs 6-10: offline matches in MainScene, through the start command, and the rules they rest on,
// in-process on the host's own scenes.
public class MatchTests : IDisposable
{
	// From the title through the menus to ship placement, then more commands.
	static string[] ToPlacement(string menu, string mode, params string[] more)
	{
		// The four-second wait lets the mode's scene load before the tap at (100, 300), the same
		// tap Ready sends in-process once placement begins; the extra commands run after the last
		// 2.5 s wait.
		return new[] { "wait 3", "click ButtonStart", "wait 1", "click " + menu, "wait 1", "click " + mode, "wait 4", "tap 100 300", "wait 2.5" }.Concat(more).ToArray();
	}

	// A board as `screen` prints it: cell[x, y] is . S X # or o; ships by name with their tiles.
	class Board
	{
		/// <summary>
		/// x and y are the screen position of tile (0,0), step is the spacing between tiles, and
		/// points is the ship points printed on the header line.
		/// </summary>
		public int x, y, points; public float step;
		public char[,] cell = new char[10, 10];
		/// <summary>
		/// ships maps a ship name to its printed "tiles ..." text; at maps it to its origin as "x
		/// y", ready to drop into a tap or drag command.
		/// </summary>
		public Dictionary<string, string> ships = new Dictionary<string, string>(), at = new Dictionary<string, string>();
		/// <summary>
		/// Rows go down the screen as cy grows, so y falls: with x 100, y 500 and step 48, At(2, 3)
		/// gives "196 356".
		/// </summary>
		public string At(int cx, int cy) { return Math.Round(x + cx * step) + " " + Math.Round(y - cy * step); }
		/// <summary>
		/// Counts the cells holding any of the given characters, so Count("X#") is hits plus sunk
		/// tiles.
		/// </summary>
		public int Count(string of) { return cell.Cast<char>().Count(c => of.IndexOf(c) >= 0); }
		/// <summary>
		/// Off-board cells read as a blank, so Aim can look one and two tiles out without checking
		/// bounds.
		/// </summary>
		public char this[int cx, int cy] { get { return cx < 0 || cy < 0 || cx > 9 || cy > 9 ? ' ' : cell[cx, cy]; } }
		/// <summary>
		/// Walks the board row by row with x fastest, so First() yields the topmost, then leftmost,
		/// match.
		/// </summary>
		public IEnumerable<(int, int)> All(char c) { for (int i = 0; i < 100; i++) if (cell[i % 10, i / 10] == c) yield return (i % 10, i / 10); }
	}

	/// <summary>
	/// Each player's header line is followed by one skipped line, ten grid rows and then a run of
	/// ship lines; a later header for the same player overwrites the earlier board.
	/// </summary>
	static Dictionary<string, Board> Boards(string screen)
	{
		var res = new Dictionary<string, Board>();
		string[] lines = screen.Split('\n');
		for (int i = 0; i < lines.Length; i++)
		{
			// The column step is parsed with the invariant culture so a decimal point reads the
			// same on every machine.
			Match m = Regex.Match(lines[i], @"(Player_\d)'s board.*: tile \(0,0\) at (-?\d+),(-?\d+), next column \+([\d.]+) x.*ship points (-?\d+)");
			if (!m.Success) continue;
			Board b = res[m.Groups[1].Value] = new Board { x = int.Parse(m.Groups[2].Value), y = int.Parse(m.Groups[3].Value),
				step = float.Parse(m.Groups[4].Value, System.Globalization.CultureInfo.InvariantCulture), points = int.Parse(m.Groups[5].Value) };
			for (int r = 0; r < 10; r++)
			{
				// Token 0 of a grid row is its row label, so cell col is token col + 1.
				string[] c = lines[i + 2 + r].Split(' ', StringSplitOptions.RemoveEmptyEntries);
				for (int col = 0; col < 10; col++) b.cell[col, r] = c[col + 1][0];
			}
			// Ship lines start twelve lines after the header and stop at the first line that does
			// not match.
			for (i += 12; i < lines.Length && (m = Regex.Match(lines[i], @"(ship_\w+).*?: (tiles .*), origin .* at (-?\d+),(-?\d+)")).Success; i++)
			{
				b.ships[m.Groups[1].Value] = m.Groups[2].Value;
				b.at[m.Groups[1].Value] = m.Groups[3].Value + " " + m.Groups[4].Value;
			}
			// Steps back so the outer loop's i++ lands on the line that ended the ship run, which
			// may be the next header.
			i--;
		}
		return res;
	}

	/// <summary>
	/// Gives the first marker's text, such as "GAMEOVER" or "GAMELOOP, turn of Player_1", or an
	/// empty string when the screen has none.
	/// </summary>
	static string State(string screen) { return Regex.Match(screen, @"-- (\w+(, turn of Player_\d)?) --").Groups[1].Value; }

	// The big board, when it is the one the player to move shoots at.
	static Board Target(string screen, string shooter)
	{
		var boards = Boards(screen);
		// Null unless it is the shooter's turn; otherwise it is the other player's board drawn
		// with a step over 20, so a small board never counts as the target.
		return State(screen) == "GAMELOOP, turn of " + shooter ? boards.Where(b => b.Key != shooter && b.Value.step > 20).Select(b => b.Value).FirstOrDefault() : null;
	}

	// The next shot: beside an open hit (in line with a second one first), else a chequerboard tile.
	static string Aim(Board b)
	{
		var free = b.All('.').Select(t =>
		{
			// Tiles where x + y is even score 1, the rest 0, so empty play covers a chequerboard.
			int score = (t.Item1 + t.Item2) % 2 == 0 ? 1 : 0;
			foreach (var (dx, dy) in new[] { (1, 0), (-1, 0), (0, 1), (0, -1) })
				if (b[t.Item1 + dx, t.Item2 + dy] == 'X') score = Math.Max(score, b[t.Item1 + 2 * dx, t.Item2 + 2 * dy] == 'X' ? 3 : 2);
			return (score, t);
		});
		// The sort is stable, so ties go to the tile All gives first: with hits at (4,4) and
		// (5,4), both (3,4) and (6,4) score 3, and (3,4) is chosen.
		var pick = free.OrderByDescending(f => f.score).First().t;
		return b.At(pick.Item1, pick.Item2);
	}

	[Fact]
	public void Job6_AMatchAgainstTheComputerGoesTurnByTurnToGameOver()
	{
		// A fixed seed keeps the computer's fleet and shots the same on every run.
		using (HostBatch g = new HostBatch(HostRun.NewData(), "--seed 2"))
		{
			g.Do(ToPlacement("ButtonSingleplayer", "ButtonHard", "click ButtonAuto", "wait 0.5", "click ButtonStart", "wait 3"));
			string s = "", turn = "";
			int handovers = 0;
			// At most 1500 half-second polls; the loop ends as soon as the state begins with
			// GAMEOVER.
			for (int i = 0; i < 1500 && !State(s).StartsWith("GAMEOVER"); i++)
			{
				s = g.Do("wait 0.5", "screen");
				// A handover is a change from Player_1's turn to Player_2's between two polls.
				if (turn.EndsWith("Player_1") && State(s).EndsWith("Player_2")) handovers++;
				turn = State(s);
				Board target = Target(s, "Player_1");
				// Player_1 shoots only when Target finds the enemy board in front on their own
				// turn.
				if (target != null) g.Do("tap " + Aim(target));
			}
			Assert.StartsWith("GAMEOVER", State(s));
			var end = Boards(s);
			Board mine = end["Player_1"], theirs = end["Player_2"];
			// A miss hands the turn over, a hit does not; the computer shot back; each hit takes a ship
			// point; a sunk ship's tiles show #; points are one a hit and twice the size of each ship sunk.
			Assert.Equal(theirs.Count("o"), handovers);
			// The fleet has 24 tiles, and every hit or sunk tile took one ship point away.
			Assert.Equal(24 - theirs.Count("X#"), theirs.points);
			Assert.Equal(24 - mine.Count("X#"), mine.points);
			Assert.True(mine.points == 0 || theirs.points == 0);
			Assert.True(theirs.Count("#") > 0 && mine.Count("o") > 0);
			// A full sinking scores 24 hits plus 2 × 24 sunk tiles, that is 72.
			Assert.Contains("result: points " + (theirs.Count("X#") + 2 * theirs.Count("#")) + ",", s);
		}
	}

	[Fact]
	public void Job7_HotseatPutsThePageBetweenTurnsAndEndsOnTheWinnerPage()
	{
		using (HostBatch g = new HostBatch(HostRun.NewData(), "--seed 1"))
		{
			// Hotseat places Player_1's fleet first; the next batch starts it and places
			// Player_2's.
			Board fleet1 = Boards(g.Do(ToPlacement("ButtonLocalMultiplayer", "ButtonHotseat", "click ButtonAuto", "wait 0.5", "screen")))["Player_1"];
			Board fleet2 = Boards(g.Do("click ButtonStart", "wait 3", "tap 100 300", "wait 2.5", "click ButtonAuto", "wait 0.5", "screen"))["Player_2"];
			string s = g.Do("click ButtonStart", "wait 3", "tap 100 300", "wait 2", "screen");
			// A water tile of Player_2's fleet, so Player_1's shot misses and the turn passes.
			var (x, y) = fleet2.All('.').First();
			s = g.Do("tap " + Target(s, "Player_1").At(x, y), "wait 3", "screen");
			// The page hides the board until the next player taps; on their turn only their own fleet shows.
			Assert.Equal("GAMELOOP, turn of Player_2", State(s));
			Assert.Contains("It's the enemy's turn!", s);
			// On Player_2's turn Player_1's board shows no ships, while Player_2's shows their own
			// fleet unchanged.
			Assert.Empty(Boards(s)["Player_1"].ships);
			Assert.Equal(fleet2.ships, Boards(s)["Player_2"].ships);
			s = g.Do("tap 100 300", "wait 2", "screen");
			(x, y) = fleet1.All('.').First();
			s = g.Do("tap " + Target(s, "Player_2").At(x, y), "wait 3", "screen");
			Assert.Equal("GAMELOOP, turn of Player_1", State(s));
			Assert.Contains("Player 1: It's your turn!", s);
			Board target = Target(g.Do("tap 100 300", "wait 2", "screen"), "Player_1");
			// Every ship tile of Player_2 is tapped 0.1 s apart; hits keep the turn, so the whole
			// fleet sinks in one turn.
			s = g.Do(fleet2.All('S').SelectMany(t => new[] { "tap " + target.At(t.Item1, t.Item2), "wait 0.1" }).Concat(new[] { "wait 3", "screen" }).ToArray());
			Assert.Equal(24, Boards(s)["Player_2"].Count("#"));
			Assert.Contains("Player 1 is the winner!", s);
			s = g.Do("tap 100 300", "wait 3", "screen");
			Assert.Contains("== StartScene ==", s);
			Assert.Contains("ButtonSingleplayer", s);
		}
	}

	/// <summary>
	/// All digit runs as numbers; the test reads the first four as the first and last tile's x and
	/// y.
	/// </summary>
	static int[] Nums(string s) { return Regex.Matches(s, @"\d+").Select(m => int.Parse(m.Value)).ToArray(); }

	[Fact]
	public void Job8_ShipsArePlacedByAutoTapAndDragOverlapsAreRefusedAndASlotKeepsAPlacement()
	{
		string data = HostRun.NewData();
		Dictionary<string, string> saved;
		using (HostBatch g = new HostBatch(data, "--seed 5"))
		{
			Board b = Boards(g.Do(ToPlacement("ButtonSingleplayer", "ButtonEasy", "click ButtonAuto", "wait 0.5", "screen")))["Player_1"];
			int[] d = Nums(b.ships["ship_Destroyer"]);
			b = Boards(g.Do("tap " + b.at["ship_Destroyer"], "wait 0.5", "screen"))["Player_1"];
			int[] turned = Nums(b.ships["ship_Destroyer"]);
			// A tap turns the ship, so its extents swap: a run of (0, 2) before becomes (2, 0)
			// after.
			Assert.Equal((d[2] - d[0], d[3] - d[1]), (turned[3] - turned[1], turned[2] - turned[0]));
			// Slot 2 keeps the turned layout before any overlap is made.
			g.Do("click ButtonSave", "wait 1", "click ButtonSaveSlot2", "wait 1");
			saved = b.ships;
			// The key list is copied because b is replaced inside the loop; the boat is dragged
			// onto each other ship's origin until the board shows fewer than 24 S cells, meaning
			// two ships share a tile.
			foreach (string other in b.at.Keys.Where(k => k != "ship_Patrolboat").ToList())
				if (b.Count("S") == 24) b = Boards(g.Do("drag " + b.at["ship_Patrolboat"] + " " + b.at[other], "wait 0.5", "screen"))["Player_1"];
			Assert.True(b.Count("S") < 24, "the patrol boat could not be moved onto another ship");
			// With ships overlapping, Start is refused: a miss sound plays, setup goes on and
			// ButtonStart stays in the last button list.
			string s = g.Do("click ButtonStart", "wait 2", "screen");
			Assert.Contains("sound ShipMiss", s);
			Assert.Equal("GAMESETUP, turn of Player_1", State(s));
			Assert.Contains("ButtonStart", s.Substring(s.LastIndexOf("buttons:")));
		}
		// The same data folder with a new seed: slot 2 still brings back the saved layout, and the
		// match can start.
		using (HostBatch g = new HostBatch(data, "--seed 6"))
		{
			Assert.Equal(saved, Boards(g.Do(ToPlacement("ButtonSingleplayer", "ButtonEasy", "click ButtonSlot2", "wait 1", "screen")))["Player_1"].ships);
			Assert.StartsWith("GAMELOOP", State(g.Do("click ButtonStart", "wait 3", "screen")));
		}
	}

	[Fact]
	public void Job10_QuitOrBackAsksFirstNoPlaysOnYesGoesToTheStartScene()
	{
		using (HostBatch g = new HostBatch(HostRun.NewData(), "--seed 1"))
		{
			// The quit button asks first; ButtonConfirm closes the question and the next tap at
			// tile (0,0) still lands a shot.
			string s = g.Do(ToPlacement("ButtonSingleplayer", "ButtonEasy", "click ButtonAuto", "wait 0.5", "click ButtonStart", "wait 3", "tap 100 300", "wait 2", "click ButtonQuit", "wait 1", "screen"));
			Assert.Contains("Do you want to exit?", s);
			s = g.Do("click ButtonConfirm", "wait 1", "screen");
			Assert.DoesNotContain("Do you want to exit?", s);
			s = g.Do("tap " + Target(s, "Player_1").At(0, 0), "wait 0.2", "screen");
			Assert.NotEqual('.', Boards(s)["Player_2"].cell[0, 0]);
			// Escape asks the same question as a dialog, and YES leaves for the start scene.
			s = g.Do("key escape", "wait 1");
			Assert.Contains("Dialog: Do you want to exit? [YES] [NO]", s);
			s = g.Do("click YES", "wait 3", "screen");
			Assert.Contains("== StartScene ==", s);
			Assert.Contains("ButtonStart", s);
		}
	}

	// ---- in-process: the host's scenes on the engine stand-in ----
	readonly Dictionary<FieldInfo, object> kept = typeof(SWGM).GetFields(BindingFlags.Public | BindingFlags.Instance).ToDictionary(f => f, f => f.GetValue(SWGM.shared));

	// Every object goes, as when the game quits, and the shared game state is as it was.
	public void Dispose()
	{
		// Object.Destroy takes effect at the end of a frame, so one Engine.Step runs before the
		// fields are put back.
		foreach (GameObject go in Object.FindObjectsOfType<GameObject>()) Object.Destroy(go);
		Engine.Step();
		foreach (var f in kept) f.Key.SetValue(SWGM.shared, f.Value);
	}

	static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Step(); }
	/// <summary>
	/// Up to 3000 frames, then asserts, so a condition never reached fails instead of hanging.
	/// </summary>
	static void Until(Func<bool> done) { for (int i = 0; i < 3000 && !done(); i++) Engine.Step(); Assert.True(done()); }
	/// <summary>
	/// Fails with the button's name if the simulated click is not taken, then gives two frames for
	/// it to act.
	/// </summary>
	static void Click(string name) { Assert.True(GameObject.Find(name).GetComponent<tk2dUIItem>().SimulateClick(), name); Frames(2); }
	static void Tap(Vector3 at) { EasyTouch.RaiseTap(new Vector2(at.x, at.y)); Frames(2); }
	/// <summary>
	/// Reads the same text screen the batch runs print, through Show.Screen in FleetBattleHost.
	/// </summary>
	static string Screen() { return (string)Type.GetType("Show, FleetBattleHost").GetMethod("Screen").Invoke(null, null); }
	static IEnumerable<GridTile> Tiles(PlayerController p) { return p.gridController.displayGrid.Cast<GridTile>().ToList(); }
	/// <summary>
	/// Taps the screen position of that tile on the given player's grid.
	/// </summary>
	static void Shoot(PlayerController at, GridTile t) { Tap(at.gridController.GetGridTilePosition(t)); }

	// MainScene in-process for a game against the computer, at ship placement.
	static MainSceneController Placement(AITYPE ai)
	{
		// A fresh data folder keeps saves from other tests out; seed 4 fixes auto placement and
		// the computer's choices.
		Application.persistentDataPath = HostRun.NewData();
		UnityEngine.Random.InitState(4);
		// Scenes.Register is called by reflection, and may be non-public, before MainScene can
		// load.
		Type.GetType("Scenes, FleetBattleHost").GetMethod("Register", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, null);
		SWGM.shared.gameType = GAMETYPE.GAME_AI;
		SWGM.shared.aiType = ai;
		Engine.LoadScene("MainScene");
		return Ready(null);
	}

	static MainSceneController Ready(MainSceneController old)
	{
		MainSceneController msc = null;
		// After Play Again the old controller can still be found, so only a different one in the
		// "P1 places ships" state counts.
		Until(() => (msc = Object.FindObjectOfType<MainSceneController>()) != null && msc != old && msc.fsmGameSetup.ActiveStateName == "P1 places ships");
		Tap(new Vector3(100, 300));
		Until(() => msc.hudButtonsPlaceShip.listButtons[0].enabled);
		return msc;
	}

	static MainSceneController Fight(MainSceneController msc)
	{
		Click("ButtonAuto");
		Click("ButtonStart");
		MyTurn(msc);
		return msc;
	}

	static void MyTurn(MainSceneController msc)
	{
		// Tapping past the turn page moves the loop from "P1 own turn" to "P1 waiting for Shot".
		Until(() => msc.fsmGameLoop.ActiveStateName == "P1 own turn");
		Tap(new Vector3(100, 300));
		Until(() => msc.fsmGameLoop.ActiveStateName == "P1 waiting for Shot");
	}

	[Fact]
	public void Job9_ResultsCountSaveAndPromoteThenPlayAgainOrContinue()
	{
		SWGM s = SWGM.shared;
		MainSceneController msc = Fight(Placement(AITYPE.Hard));
		// The profile is zeroed so the counts below start from known values.
		s.sgLevel = 1;
		s.sgGamePoints = s.sgBestScore = s.sgGamesAIDifficultWon = s.sgGamesWon = 0;
		Func<int[]> profile = () => new[] { s.sgGamePoints, s.sgBestScore, s.sgLevel, s.sgGamesAIDifficultWon, s.sgGamesWon };
		// Hits keep the turn, so the whole fleet sinks before the computer shoots.
		foreach (GridTile t in Tiles(msc.player_2).Where(t => t.ship != null)) Shoot(msc.player_2, t);
		Until(() => Object.FindObjectOfType<PromotionLayerController>()?.textRank.text.Length > 0);
		Frames(30);
		string screen = Screen();
		foreach (string text in new[] { "Victory!", "Points: 288", "Promoted!", "Seaman Apprentice", "Next rank:", "buttonPlayAgain", "buttonContinue" })
			Assert.Contains(text, screen);
		// 288 is four times the 72 points of a full sinking, with no misses.
		Assert.Equal(new[] { 288, 288, 2, 1, 1 }, profile());

		s.IsFirstStart = false;
		PlayerPrefs.SetInt("SWMGpucnt", 0);
		Click("buttonPlayAgain");
		Assert.Equal(1, PlayerPrefs.GetInt("SWMGpucnt"));   // its interstitial counts toward the share pop-up
		msc = Fight(Ready(msc));
		// One miss first, so this win includes a computer turn before the rest of the fleet is
		// sunk.
		Shoot(msc.player_2, Tiles(msc.player_2).First(t => t.ship == null));
		MyTurn(msc);
		// Only ship tiles not yet shot.
		foreach (GridTile t in Tiles(msc.player_2).Where(t => t.ship != null && t.state == tileState.NONE)) Shoot(msc.player_2, t);
		Until(() => Object.FindObjectOfType<PromotionPageController>() != null);
		Frames(90);
		int total = (int)msc.htResult["total"];
		Assert.InRange(total, 73, 287);
		Assert.Equal(new[] { 288 + total, 288, 3, 2, 2 }, profile());
		Click("buttonContinue");
		Until(() => Application.loadedLevelName == "StartScene");
		Frames(120);
		Assert.Contains("ButtonSingleplayer", Screen());
	}

	[Fact]
	public void ShotsHitOrMissWhereTheyFallAShipSinksOnItsLastTileAndTheLastShipEndsTheGame()
	{
		MainSceneController msc = Fight(Placement(AITYPE.Dumb));
		PlayerController me = msc.player_1, foe = msc.player_2;
		GridTile[] water = Tiles(foe).Where(t => t.ship == null).ToArray();
		GridTile hit = Tiles(foe).First(t => t.ship != null);
		// A second shot on the same tile changes nothing: one point, 23 ship points left and still
		// waiting for a shot.
		Shoot(foe, hit);
		Shoot(foe, hit);
		Assert.Equal((tileState.HIT, 1, 23, "P1 waiting for Shot"), (hit.state, me.points, foe.shipPoints, msc.fsmGameLoop.ActiveStateName));
		// A miss ends the turn: no second shot until the computer has had its turn.
		Shoot(foe, water[0]);
		Shoot(foe, water[1]);
		Assert.Equal((tileState.MISS, tileState.NONE, 1, 1), (water[0].state, water[1].state, me.misses, me.points));
		MyTurn(msc);
		var shot = Tiles(me).Where(t => t.state != tileState.NONE).ToList();
		Assert.NotEmpty(shot);
		// Each of the computer's shots on my board is a hit exactly where a ship lies.
		Assert.All(shot, t => Assert.Equal(t.ship != null, t.state == tileState.HIT));
		Assert.Equal(24 - shot.Count(t => t.ship != null), me.shipPoints);
		foreach (ShipController ship in foe.listShips.Select(g => g.GetComponent<ShipController>()))
		{
			var left = Tiles(foe).Where(t => t.ship == ship && t.state == tileState.NONE).ToList();
			int points = me.points;
			foreach (GridTile t in left)
			{
				Assert.NotEqual(ship.shipSize, ship.shipDamage);
				Shoot(foe, t);
			}
			// Sinking adds one point per hit plus twice the ship's size: a size-4 ship with one
			// tile already hit gives 3 + 8 = 11.
			Assert.Equal((ship.shipSize, points + left.Count + 2 * ship.shipSize), (ship.shipDamage, me.points));
		}
		// All six ships sunk: score 72 and a win.
		Assert.Equal((GameState.GAMEOVER, 0, 6, 72, 1), (msc.gameState, foe.shipPoints, foe.ownShipsDestroyed, (int)msc.htResult["score"], (int)msc.htResult["win"]));
	}

	[Fact]
	public void ResultsMultiplyThePointsByTheMissCurveCountPerModeAndPromoteThroughEveryLevelReached()
	{
		MainSceneController msc = Placement(AITYPE.Normal);
		PlayerController me = msc.player_1;
		SWGM s = SWGM.shared;
		string[] names = { "sgGamePoints", "sgLevel", "sgBestScore", "sgGamesAINormalWon", "sgGamesAIDifficultLost", "sgGamesAIEasyWon", "sgGamesWon", "sgGamesLost" };
		Func<int[]> profile = () => names.Select(n => (int)typeof(SWGM).GetField(n).GetValue(s)).ToArray();
		s.sgLevel = 1;
		s.sgGamePoints = 500;
		s.sgBestScore = 100;
		int[] before = profile();
		// Sets the player's counts, then asks the controller for the results of a game ending now.
		Func<AITYPE, int, int, int, Hashtable> result = (ai, points, misses, shipPoints) =>
		{
			s.aiType = ai;
			me.points = points;
			me.misses = misses;
			me.shipPoints = shipPoints;
			msc.GAMEOVER_GetResults();
			return msc.htResult;
		};
		// A win after 10 misses: 72 x 3; 716 points reach level 2 (180) and 3 (540), not 4 (1260).
		Hashtable r = result(AITYPE.Normal, 72, 10, 5);
		Assert.Equal((3f, 216, 1, 1), ((float)r["multi"], (int)r["total"], (int)r["win"], (int)r["promotion"]));
		Assert.Equal(new[] { 716, 3, 216 }, profile().Take(3));
		// A loss after 60 misses: no bonus, no promotion, the best score stays.
		r = result(AITYPE.Hard, 30, 60, 0);
		// 716 + 30 = 746.
		Assert.Equal((1f, 30, false, false), ((float)r["multi"], (int)r["total"], r.ContainsKey("win"), r.ContainsKey("promotion")));
		Assert.Equal(new[] { 746, 3, 216 }, profile().Take(3));
		// Reaching a threshold exactly promotes.
		r = result(AITYPE.Dumb, 514, 50, 1);
		// Ship points above zero count as a win: per-mode counts rise for the Normal win, the Hard
		// loss and the Dumb win, giving two wins and one loss in all.
		int[] now = { 1260, 4, 514, before[3] + 1, before[4] + 1, before[5] + 1, before[6] + 2, before[7] + 1 };
		Assert.Equal(now, profile());
		// Zeroing and reloading shows the results were saved, not only held in memory.
		foreach (string n in names) typeof(SWGM).GetField(n).SetValue(s, 0);
		s.LoadGame();
		Assert.Equal(now, profile());
	}

	// The computer's next shots (asked 20 times) on a fleet placed by hand, after hits and misses
	// placed by hand: beside a hit (the hard one where the misses leave room), then along the line,
	// then, once that ship sinks, beside the hit on the other ship.
	[Fact]
	public void TheNormalAndHardComputerShootBesideAHitThenAlongTheLineAndStayOnADamagedShipAfterASinking()
	{
		foreach (Type kind in new[] { typeof(AI_normal), typeof(AI_hard) })
		{
			GameObject go = new GameObject("Grid");
			new GameObject("Battlefield").transform.parent = go.transform;
			GridController grid = go.AddComponent<GridController>();
			AI ai = (AI)new GameObject("Computer").AddComponent(kind);
			ai.gcOpponent = grid;
			// Each array is an inclusive rectangle x0, y0, x1, y1; the six ships have 3, 4, 6, 5,
			// 4 and 2 tiles, 24 in all.
			foreach (int[] f in new[] { new[] { 4, 3, 4, 5 }, new[] { 5, 2, 5, 5 }, new[] { 0, 0, 0, 5 }, new[] { 9, 0, 9, 4 }, new[] { 0, 9, 3, 9 }, new[] { 7, 9, 8, 9 } })
			{
				GameObject s = new GameObject("ship");
				s.SetActive(false);
				ShipController sc = s.AddComponent<ShipController>();
				sc.gridController = grid;
				sc.occupiedTiles = new List<Vector2>();
				for (int x = f[0]; x <= f[2]; x++)
					for (int y = f[1]; y <= f[3]; y++) { sc.occupiedTiles.Add(new Vector2(x, y)); grid.displayGrid[x, y].ship = sc; }
				sc.shipSize = sc.occupiedTiles.Count;
				ai.CreateAIShipPatternList(sc);
			}
			ai.SetupAI();
			// Acts as a real shot: marks the tile, adds damage, reports it, and reports a sinking
			// once damage reaches the ship's size.
			Action<int, int> shot = (x, y) =>
			{
				GridTile t = grid.displayGrid[x, y];
				t.state = t.ship != null ? tileState.HIT : tileState.MISS;
				if (t.ship != null) t.ship.shipDamage++;
				ai.HandleShotResult(t);
				if (t.ship != null && t.ship.shipDamage == t.ship.shipSize) ai.HandleShipDestroyed(t.ship);
			};
			// Twenty picks are collected as a set because a pick may vary; Subset needs every pick
			// to be one of the expected tiles.
			Func<HashSet<string>> next = () => new HashSet<string>(Enumerable.Range(0, 20).Select(i => ai.GetTargetTile()).Select(t => t.x + "," + t.y));
			// Misses at (2,4) and (6,4), then a hit at (4,4) on the vertical ship from (4,3) to
			// (4,5).
			shot(2, 4);
			shot(6, 4);
			shot(4, 4);
			Assert.Subset(kind == typeof(AI_hard) ? new HashSet<string> { "4,3", "4,5" } : new HashSet<string> { "3,4", "5,4", "4,3", "4,5" }, next());
			// A second hit below fixes the line: the next shot goes to either end, (4,3) or (4,6).
			shot(4, 5);
			Assert.Subset(new HashSet<string> { "4,3", "4,6" }, next());
			// (5,5) hits the other ship, and (4,3) makes the first ship's damage 3 of 3, so it
			// sinks; the shots then go beside (5,5), skipping the hit at (4,5).
			shot(5, 5);
			shot(4, 3);
			Assert.Subset(new HashSet<string> { "5,4", "5,6", "6,5" }, next());
		}
	}

	[Fact]
	public void AutoPlacementKeepsTheFleetApartOnTheBoardTurnsAndDragsStayOnItAndOverlapsAreFlagged()
	{
		PlayerController me = Placement(AITYPE.Dumb).player_1;
		var ships = me.listShips.Select(g => g.GetComponent<ShipController>()).ToList();
		// Every ship's position maps to a grid tile, and all occupied tiles lie within 0 to 9.
		Func<bool> onBoard = () => ships.All(s => me.gridController.GetGridTileAtPosition(s.transform.position) != null)
			&& ships.SelectMany(s => s.occupiedTiles).All(v => v.x >= 0 && v.x < 10 && v.y >= 0 && v.y < 10);
		for (int i = 0; i < 30; i++)
		{
			Click("ButtonAuto");
			Assert.True(onBoard());
			// 24 distinct tiles means no two ships share one.
			Assert.Equal(24, ships.SelectMany(s => s.occupiedTiles).Distinct().Count());
			Assert.True(me.HasValidShipPositions());
		}
		ShipController boat = ships.Last(), carrier = ships.First();
		// The tile list is copied; the boat is dragged onto carrier tiles until it collides.
		foreach (Vector2 v in carrier.occupiedTiles.ToList())
			if (!boat.CollidesWithOtherShip())
			{
				Vector3 to = me.gridController.GetGridTilePosition(me.gridController.displayGrid[(int)v.x, (int)v.y]);
				EasyTouch.RaiseDrag(boat.transform.position, to);
				Frames(2);
			}
		Assert.False(me.HasValidShipPositions());
		// Both overlapping ships, and only those, are drawn with a low green channel.
		Assert.Equal(new[] { carrier, boat }, ships.Where(s => s.sprite.color.g < 0.5f));
		// A tap turns a ship in place; no turn may push it off the board.
		foreach (ShipController s in ships) { Tap(s.transform.position); Assert.True(onBoard()); }
		EasyTouch.RaiseDrag(boat.transform.position, me.gridController.GetGridTilePosition(me.gridController.displayGrid[0, 0]));
		// A drag far past the right edge stops the boat at the last column.
		EasyTouch.RaiseDrag(boat.transform.position, new Vector2(950, 10));
		Frames(2);
		Assert.True(onBoard());
		Assert.Equal(9, boat.occupiedTiles.Max(v => v.x));   // a long drag goes as far as the board does
	}

	[Fact]
	public void ThePageBetweenTurnsClosesOnceAndGivesTheTouchesBack()
	{
		MainSceneController msc = Placement(AITYPE.Dumb);
		Click("ButtonAuto");
		Click("ButtonStart");
		Until(() => msc.fsmGameLoop.ActiveStateName == "P1 own turn");
		// A series alert asked for in an earlier network game, with no opponent now: no window, touches on.
		PageController.isShowSeriesAlertWindowAfterTransitionOut = true;
		Tap(new Vector3(100, 300));
		Until(() => msc.fsmGameLoop.ActiveStateName == "P1 waiting for Shot");
		Frames(5);
		// Touches must be back on after the page, or the next shot would be ignored.
		Assert.True(msc.touchEnabled);
		Shoot(msc.player_2, Tiles(msc.player_2).First(t => t.ship == null));
		// The computer's page leaves by itself; a tap while it leaves closes it no second time.
		PageController page = PageController.current;
		// Waits for the page's label to show fully, then for its fade to begin.
		Until(() => page.labelText.color.a == 1f);
		Until(() => page.labelText.color.a < 1f);
		// ScrollOpen requests are counted so the assertion below can show exactly one more, from a
		// single close.
		int scrolls = DarkTonic.MasterAudio.MasterAudio.Requests.Count(r => r.StartsWith("sound ScrollOpen"));
		Tap(new Vector3(100, 300));
		Frames(120);
		Assert.Equal(scrolls + 1, DarkTonic.MasterAudio.MasterAudio.Requests.Count(r => r.StartsWith("sound ScrollOpen")));
	}

	[Fact]
	public void ASlotGivesEveryShipBackItsPlaceAndTurnAndAnEmptySlotChangesNothing()
	{
		MainSceneController msc = Placement(AITYPE.Dumb);
		// Each ship's name with its tiles sorted by x × 10 + y, so the same layout always gives
		// the same text.
		Func<string> layout = () => string.Join(" ", msc.player_1.listShips.Select(g => g.name + string.Concat(g.GetComponent<ShipController>().occupiedTiles.OrderBy(v => v.x * 10 + v.y))));
		Click("ButtonAuto");
		string placed = layout();
		var log = new List<string>();
		Action<string> sink = Debug.Sink;
		// Log lines are collected while the empty slot is clicked; the old sink is put back before
		// the assertions run.
		Debug.Sink = log.Add;
		Click("ButtonSlot3");
		Debug.Sink = sink;
		// An empty slot only logs a warning sound and leaves the layout as it was.
		Assert.StartsWith("[MasterAudio] sound Warn", Assert.Single(log));
		Assert.Equal(placed, layout());
		Click("ButtonSave");
		Click("ButtonSaveSlot1");
		for (int k = 0; k < 6; k++)
			for (int i = 0; i <= k % 4; i++) Tap(msc.player_1.listShips[k].transform.position);
		Click("ButtonAuto");
		Assert.NotEqual(placed, layout());
		Click("ButtonSlot1");
		Assert.Equal(placed, layout());
	}
}
