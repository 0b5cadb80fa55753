/*
 * Tests the computer player's AI code through two of its entry points. The first builds the ship
 * pattern list from a ship's occupied tiles and checks four entries with their points, width and
 * height. The second resets the AI on a two-tile board again and again and checks that its first
 * target falls on each tile at least once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The computer's ship patterns, from the game's own AI code.
public class AiTests
{
	/// <summary>
	/// Writes a pattern as its points, then its width and height. For example, a two-tile bar gives
	/// "0,0 1,0 w2 h1", so whole lists can be compared as strings.
	/// </summary>
	static string Points(AIShipPattern p)
	{
		return string.Join(" ", p.listPatterns.Select(v => v.x + "," + v.y)) + " w" + p.width + " h" + p.height;
	}

	[Fact]
	public void ShipPatternListHoldsTheFootprintAndItsThreeQuarterTurns()
	{
		GameObject go = new GameObject("Player");
		go.SetActive(false);
		GridController grid = go.AddComponent<GridController>();
		ShipController ship = go.AddComponent<ShipController>();
		AI ai = go.AddComponent<AI>();
		ship.gridController = grid;
		// This is an L of four tiles. Shifted so that its smallest x and y are 0, it gives (0,0)
		// (1,0) (2,0) (2,1), which spans 3 columns and 2 rows. That is the first expected entry,
		// "w3 h2".
		ship.occupiedTiles = new List<Vector2> { new Vector2(3, 5), new Vector2(4, 5), new Vector2(5, 5), new Vector2(5, 6) };
		ai.CreateAIShipPatternList(ship);
		Assert.Equal(new[]
		{
			"0,0 1,0 2,0 2,1 w3 h2",
			"1,0 1,1 1,2 0,2 w2 h3",
			"2,1 1,1 0,1 0,0 w3 h2",
			"0,2 0,1 0,0 1,0 w2 h3",
		}, ship.aiListShipPatterns.Select(Points));
	}

	[Fact]
	public void TheComputersRandomShotCanFallOnEveryFreeTile()
	{
		GameObject go = new GameObject("Opponent");
		go.SetActive(false);
		GridController grid = go.AddComponent<GridController>();
		grid.gridWidth = 2;
		grid.gridHeight = 1;
		// The array literal is 2 by 1, so its first index runs along x and matches gridWidth 2 and
		// gridHeight 1.
		grid.displayGrid = new GridTile[,] { { new GridTile { x = 0 } }, { new GridTile { x = 1 } } };
		AI ai = go.AddComponent<AI>();
		ai.gcOpponent = grid;
		HashSet<int> first = new HashSet<int>();
		// Each round calls SetupAI again before taking one target. The test passes only if the x
		// values of those targets include both 0 and 1.
		for (int i = 0; i < 40; i++)
		{
			ai.SetupAI();
			first.Add(ai.GetTargetTile().x);
		}
		Assert.Equal(new[] { 0, 1 }, first.OrderBy(x => x));
	}
}
