/*
 * Picks shot targets on the opponent's grid from a list of tiles not yet chosen, and builds each
 * ship's shape in four rotations for subclasses to score against. SetupAI or
 * SetupAIForDisconnectedOpponent must run before GetTargetTile, because they create availableTiles
 * and fill it from gcOpponent's displayGrid. The virtual hooks do nothing here; subclasses
 * override them to track hits, remaining ships and smarter targeting. CreateAIShipPatternList
 * stores its rotations on the ship and also hands the ship to AddShipToRemainingShipList.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class AI : MonoBehaviour
{
    public GridController gcOpponent;
    /// <summary>
    /// Tiles still eligible as targets. Every pick removes its tile, so no tile is chosen twice.
    /// The list is null until one of the setup methods runs.
    /// </summary>
    protected List<GridTile> availableTiles;

    public virtual void AdditionalSetup() { }
    public virtual GridTile GetTargetTile()
    {
        // Random.Range with int arguments excludes the upper bound, so every index in the list can
        // come up.
        GridTile tile = availableTiles[Random.Range(0, availableTiles.Count)];
        availableTiles.Remove(tile);
        return tile;
    }
    public virtual void AddShipToRemainingShipList(ShipController ship) { }
    public virtual void HandleShotResult(GridTile targetTile) { }
    public virtual void HandleShipDestroyed(ShipController ship) { }



    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetupAI()
    {
        // The list is reused on a repeat setup, so a new game starts from a full board instead of
        // appending to the old one.
        if (availableTiles == null)
        {
            availableTiles = new List<GridTile>();
        }
        else
        {
            availableTiles.Clear();
        }

        for (int x = 0; x < gcOpponent.gridWidth; x++)
        {
            for (int y = 0; y < gcOpponent.gridHeight; y++)
            {
                availableTiles.Add(gcOpponent.displayGrid[x, y]);
            }
        }

        // Runs after the list is full, so overrides can read or prune availableTiles.
        AdditionalSetup();
    }

    /// <summary>
    /// Takes over shooting for a player mid-game: only tiles still in the NONE state are added,
    /// because the rest were already shot. Unlike SetupAI, this does not call AdditionalSetup.
    /// </summary>
    public void SetupAIForDisconnectedOpponent(PlayerController pc, PlayerController opponent)
    {
        gcOpponent = opponent.gridController;
        pc.ai = this;

        if (availableTiles == null)
        {
            availableTiles = new List<GridTile>();
        }
        else
        {
            availableTiles.Clear();
        }

        for (int x = 0; x < gcOpponent.gridWidth; x++)
        {
            for (int y = 0; y < gcOpponent.gridHeight; y++)
            {
                if (gcOpponent.displayGrid[x, y].state == tileState.NONE)
                {
                    availableTiles.Add(gcOpponent.displayGrid[x, y]);
                }
            }
        }
    }



    /// <summary>
    /// Shifts the ship's tiles so their smallest x and y are 0, then stores this shape and three
    /// successive rotations in ship.aiListShipPatterns. Example: tiles (3,5),(4,5),(5,5) give
    /// (0,0),(1,0),(2,0) with width 3 and height 1; the first rotation gives (0,0),(0,1),(0,2) with
    /// width 1 and height 3.
    /// </summary>
    public void CreateAIShipPatternList(ShipController ship)
    {
        List<AIShipPattern> patternList = new List<AIShipPattern>();
        AddShipToRemainingShipList(ship);

        List<Vector2> listNormalizedShipPattern = new List<Vector2>();

        // Find top left    
        float minHeight, maxHeight, minWidth, maxWidth;
        Vector2 topLeft, bottomRight;
        // Minimums start at the grid size and maximums at 0, so any on-grid tile replaces them;
        // the <= and >= comparisons make ties harmless.
        minHeight = ship.gridController.gridHeight;
        maxHeight = 0;
        minWidth = ship.gridController.gridWidth;
        maxWidth = 0;
        foreach (Vector2 tilePos in ship.occupiedTiles)
        {
            if (tilePos.x <= minWidth)
                minWidth = tilePos.x;
            if (tilePos.x >= maxWidth)
                maxWidth = tilePos.x;
            if (tilePos.y <= minHeight)
                minHeight = tilePos.y;
            if (tilePos.y >= maxHeight)
                maxHeight = tilePos.y;
        }

        topLeft = new Vector2(minWidth, minHeight);
        bottomRight = new Vector2(maxWidth, maxHeight);

        float topLeftX = topLeft.x;
        float topLeftY = topLeft.y;
        // These are spans (max minus min), one less than the tile counts stored in the patterns.
        float width = bottomRight.x - topLeft.x;
        float height = bottomRight.y - topLeft.y;

        foreach (Vector2 tilePos in ship.occupiedTiles)
        {
            listNormalizedShipPattern.Add(new Vector2(tilePos.x - topLeftX, tilePos.y - topLeftY));
        }


        AIShipPattern pattern0 = new AIShipPattern();
        pattern0.width = width + 1;
        pattern0.height = height + 1;
        pattern0.listPatterns = new List<Vector2>(listNormalizedShipPattern);
        patternList.Add(pattern0);

        float tempFloat;
        for (int i = 0; i < 3; i++)
        {
            AIShipPattern pattern = new AIShipPattern();
            // The rotation uses the height from before the swap below, because the mapping (x,y)
            // to (height - y, x) needs the old height to keep x non-negative. Afterwards the box's
            // width and height trade places.
            listNormalizedShipPattern = Rotate2dPointsCCW(listNormalizedShipPattern, height);

            tempFloat = width;
            width = height;
            height = tempFloat;

            pattern.width = width + 1;
            pattern.height = height + 1;
            pattern.listPatterns = new List<Vector2>(listNormalizedShipPattern);
            patternList.Add(pattern);
        }

        ship.aiListShipPatterns = patternList;
    }

    /// <summary>
    /// Normalizes a cluster of points to its bounding box the same way CreateAIShipPatternList
    /// does, but adds each point twice: once as is and once mirrored top to bottom within the box.
    /// Example: (0,0),(1,0),(1,1) has a height span of 1 and adds (0,1),(1,1),(1,0), so the list
    /// covers the full 2x2 box; a flat row gives exact duplicates. offsetGrid keeps the box's
    /// corner on the board.
    /// </summary>
    public AIShipPattern GetNormalizedShipPattern(List<Vector2> list)
    {
        List<Vector2> newList = new List<Vector2>();

        // Find top left    
        float minHeight, maxHeight, minWidth, maxWidth;
        Vector2 topLeft, bottomRight;
        minHeight = gcOpponent.gridHeight;
        maxHeight = 0;
        minWidth = gcOpponent.gridWidth;
        maxWidth = 0;
        foreach (Vector2 tilePos in list)
        {
            if (tilePos.x <= minWidth)
                minWidth = tilePos.x;
            if (tilePos.x >= maxWidth)
                maxWidth = tilePos.x;
            if (tilePos.y <= minHeight)
                minHeight = tilePos.y;
            if (tilePos.y >= maxHeight)
                maxHeight = tilePos.y;
        }

        topLeft = new Vector2(minWidth, minHeight);
        bottomRight = new Vector2(maxWidth, maxHeight);

        float topLeftX = topLeft.x;
        float topLeftY = topLeft.y;
        float width = bottomRight.x - topLeft.x;
        float height = bottomRight.y - topLeft.y;

        foreach (Vector2 tilePos in list)
        {
            newList.Add(new Vector2(tilePos.x - topLeftX, tilePos.y - topLeftY));
            newList.Add(new Vector2(tilePos.x - topLeftX, height - (tilePos.y - topLeftY)));
        }

        AIShipPattern newShipPattern = new AIShipPattern()
        {
            offsetGrid = topLeft,
            width = width + 1,
            height = height + 1,
            listPatterns = new List<Vector2>(newList)
        };
        return newShipPattern;
    }

    /// <summary>
    /// Maps (x,y) to (height - y, x), where height is the span of the y values. Points in a box
    /// from 0 to width by 0 to height land in a box from 0 to height by 0 to width, so the result
    /// stays normalized.
    /// </summary>
    public static List<Vector2> Rotate2dPointsCCW(List<Vector2> list, float height)
    {
        List<Vector2> rotatedList = new List<Vector2>();
        foreach (Vector2 tilePos in list)
        {
            Vector2 rotatedPos = new Vector2(-tilePos.y + height, tilePos.x);
            rotatedList.Add(rotatedPos);
        }
        return rotatedList;
    }
}
