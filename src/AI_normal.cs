/*
 * Shoots at random until it scores a hit, then aims at the unshot tiles around its open hits. Each
 * candidate is added to the hit cluster, normalized with GetNormalizedShipPattern, and scored by
 * how many offsets inside any remaining ship rotation contain the whole cluster. The
 * highest-scoring candidates win, with ties broken at random. HandleShotResult and
 * HandleShipDestroyed keep hitlist limited to hits on ships not yet sunk, while
 * CreateAIShipPatternList fills listRemainingShips.
 */
using UnityEngine;
using System.Collections.Generic;

public class AI_normal : AI
{
    /// <summary>
    /// Ships not yet sunk; only their rotations count when scoring.
    /// </summary>
    protected List<ShipController> listRemainingShips;
    /// <summary>
    /// Hits on ships not yet sunk. An empty list switches GetTargetTile back to random shots.
    /// </summary>
    protected List<Vector2> hitlist;

    void Awake()
    {
        listRemainingShips = new List<ShipController>();
        hitlist = new List<Vector2>();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    #region AI_BASE_METHODS
    public override void AdditionalSetup()
    {

    }

    public override void AddShipToRemainingShipList(ShipController ship)
    {
        listRemainingShips.Add(ship);
    }

    public override void HandleShotResult(GridTile targetTile)
    {
        if (targetTile.state == tileState.HIT)
        {
            hitlist.Add(new Vector2(targetTile.x, targetTile.y));
        }
    }

    public override void HandleShipDestroyed(ShipController ship)
    {
        foreach (Vector2 tilePos in ship.occupiedTiles)
        {

            // The sunk ship's hit tiles leave the list, so its cluster no longer steers targeting.
            if (hitlist.Remove(new Vector2(tilePos.x, tilePos.y)))
            {
                SWDebug.Log("REMOVED FROM HITLIST!");
            }
        }
        if (listRemainingShips.Remove(ship))
        {
            SWDebug.Log("REMOVED SHIP FROM REMAINING SHIPO LIST");
        }
    }

    public override GridTile GetTargetTile()
    {
        GridTile tile = null;


        if (hitlist.Count == 0)
        {
            // Random.Range with ints excludes the maximum, so every available tile can be drawn.
            tile = availableTiles[Random.Range(0, availableTiles.Count)];
            availableTiles.Remove(tile);
        }
        else
        {
            tile = GetBestAdjacentTile();
            availableTiles.Remove(tile);
        }
        return tile;
    }
    #endregion

    #region PRIVAT_METHODS

    private GridTile GetBestAdjacentTile()
    {
        List<Vector2> possibleTargetList = new List<Vector2>();

        foreach (Vector2 pos in hitlist)
        {
            AddSurroundingValidPoints(possibleTargetList, pos);
        }

        List<PTP> bestTargetPoints = CreateBestTargetPointsList(possibleTargetList);

        PTP randomPoint = bestTargetPoints[Random.Range(0, bestTargetPoints.Count)];
        GridTile destTile = gcOpponent.displayGrid[(int)randomPoint.position.x, (int)randomPoint.position.y];

        return destTile;
    }

    /// <summary>
    /// Scans the 3x3 block around the hit, diagonals included. The bounds check keeps it on the
    /// board, Contains drops duplicates from overlapping blocks, and only unshot tiles qualify.
    /// </summary>
    private void AddSurroundingValidPoints(List<Vector2> destList, Vector2 sourcePoint)
    {
        for (int y = (int)sourcePoint.y - 1; y <= (int)sourcePoint.y + 1; y++)
        {
            for (int x = (int)sourcePoint.x - 1; x <= (int)sourcePoint.x + 1; x++)
            {
                if (x >= 0 && x < gcOpponent.gridWidth && y >= 0 && y < gcOpponent.gridHeight
                    && !destList.Contains(new Vector2(x, y))
                     && gcOpponent.displayGrid[x, y].state == tileState.NONE
                    )
                {
                    destList.Add(new Vector2(x, y));
                }
            }
        }
    }

    private List<PTP> CreateBestTargetPointsList(List<Vector2> possibleTargetList)
    {
        List<PTP> ret = new List<PTP>();
        List<PTP> unsortedList = new List<PTP>();
        int topPriority = 0;

        foreach (Vector2 currentPoint in possibleTargetList)
        {
            PTP currentValue = new PTP();
            currentValue.position = currentPoint;
            List<Vector2> modifiedHitList = new List<Vector2>(hitlist);
            modifiedHitList.Add(currentPoint);
            // The copy of hitlist keeps the real list unchanged while each candidate is tried.
            AIShipPattern normalizedPattern = GetNormalizedShipPattern(modifiedHitList);

            int priorityValue = GetBestValueForPattern(normalizedPattern);
            currentValue.priority = priorityValue;
            if (priorityValue > topPriority)
            {
                topPriority = priorityValue;
            }
            unsortedList.Add(currentValue);
        }

        // Keeps all candidates tied at the top score; if all score 0, all of them are kept.
        foreach (PTP val in unsortedList)
        {
            if (val.priority == topPriority)
            {
                ret.Add(val);
            }
        }

        return ret;
    }
    /// <summary>
    /// Counts, over every rotation of every remaining ship, the offsets at which all cluster points
    /// land on pattern points; board state is not checked. Example: cluster (4,4),(5,4) normalizes
    /// to (0,0),(1,0) with width 2 and height 1. A straight 3-tile ship fits at offsets 0 and 1 in
    /// each of its two horizontal rotations, adding 4, while its vertical rotations are skipped as
    /// too narrow.
    /// </summary>
    private int GetBestValueForPattern(AIShipPattern pattern)
    {
        int maxValue = 0;

        foreach (ShipController ship in listRemainingShips)
        {
            foreach (AIShipPattern shipPattern in ship.aiListShipPatterns)
            {
                if (pattern.width <= shipPattern.width && pattern.height <= shipPattern.height)
                {
                    for (int y = 0; y <= shipPattern.height - pattern.height; y++)
                    {
                        for (int x = 0; x <= shipPattern.width - pattern.width; x++)
                        {
                            bool matchingPattern = true;
                            foreach (Vector2 listPoint in pattern.listPatterns)
                            {
                                if (!ListHasVector2d(shipPattern.listPatterns, new Vector2(listPoint.x + x, listPoint.y + y)))
                                {
                                    matchingPattern = false;
                                    break;
                                }
                            }

                            if (matchingPattern)
                            {
                                maxValue++;
                            }
                        }
                    }
                }
            }
        }

        return maxValue;
    }

    bool ListHasVector2d(List<Vector2> list, Vector2 vector)
    {
        foreach (Vector2 listElem in list)
        {
            if (listElem.x == vector.x && listElem.y == vector.y)
            {
                return true;
            }
        }
        return false;
    }
    #endregion
}
