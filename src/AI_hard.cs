/*
 * Scores candidate shots by how many placements of the remaining ships' rotations still fit the
 * board. With no open hits, CreateSearchMap rates every available tile by the ship rotations that
 * can cover it on unshot tiles and prunes tiles that none can cover; the shot is then drawn from
 * the top tenth of that ranking. With open hits, the unshot neighbours of those hits are scored by
 * GetBestValueForTargetPoint, and one of the best is picked at random. When every neighbour scores
 * 0, a rising cheat chance may let the shot read the real ship under the first hit. cheatChance
 * resets when a ship sinks or the hit list is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AI_hard : AI_normal
{
    /// <summary>
    /// Set by CreateBestTargetPointsList, then read and cleared by GetBestAdjacentTile within the
    /// same call.
    /// </summary>
    bool cheatShot;
    int baseCheatChance = 60;
    /// <summary>
    /// Percent chance, from 0 to 100, that a zero-score round becomes a cheat shot. Awake
    /// overwrites this starting value with baseCheatChance.
    /// </summary>
    int cheatChance = 50;
    int cheatStep = 10;
    /// <summary>
    /// PTP entries built by CreateSearchMap, rebuilt on every search-mode shot.
    /// </summary>
    ArrayList searchMap;
    ArrayList forcedShots;

    /// <summary>
    /// Creates the lists inherited from AI_normal as well as its own, because the targeting code
    /// uses hitlist and listRemainingShips without null checks.
    /// </summary>
    void Awake()
    {
        cheatChance = baseCheatChance;
        listRemainingShips = new List<ShipController>();
        hitlist = new List<Vector2>();
        forcedShots = new ArrayList();
        forcedShots.Add(new Vector2(1, 0));
        forcedShots.Add(new Vector2(1, 1));
        forcedShots.Add(new Vector2(0, 1));
        searchMap = new ArrayList();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public override void AdditionalSetup()
    {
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
        // The base call clears the sunk ship's tiles from hitlist and drops the ship from the
        // remaining ships, so later scoring ignores it.
        base.HandleShipDestroyed(ship);
        cheatChance = baseCheatChance;
    }

    public override GridTile GetTargetTile()
    {
        GridTile tile = null;

        if (hitlist.Count == 0)
        {
            cheatChance = baseCheatChance;
            CreateSearchMap();
            searchMap.Sort(new PriorityCompare());
            if (searchMap.Count > 0)
            {
                // Integer math keeps the top 10 percent, with at least one entry. 85 entries give
                // 8, so Random.Range picks one of the first 8 after the descending sort; 5 entries
                // give 0, which is raised to 1, so the best entry is taken.
                int searchSize = (searchMap.Count * 10) / 100;
                searchSize = Mathf.Max(1, searchSize);
                PTP p = (PTP)searchMap[Random.Range(0, searchSize)];
                tile = gcOpponent.displayGrid[(int)p.position.x, (int)p.position.y];
            }
            else
            {
                Debug.LogError("no more points in search list!");
                // Fallback for when every tile was pruned from the search map.
                tile = availableTiles[0];
            }
            // Removed here as well, so the chosen tile is never offered again.
            availableTiles.Remove(tile);
        }
        else
        {
            tile = GetBestAdjacentTile();
            availableTiles.Remove(tile);
        }
        return tile;
    }

    /// <summary>
    /// Collects the unshot tiles around all open hits, keeps those with the top score and returns
    /// one of them at random, unless the scoring step armed a cheat shot.
    /// </summary>
    private GridTile GetBestAdjacentTile()
    {
        List<Vector2> possibleTargetList = new List<Vector2>();

        foreach (Vector2 pos in hitlist)
        {
            AddSurroundingValidPoints(possibleTargetList, pos);
        }


        List<PTP> bestTargetPoints = CreateBestTargetPointsList(possibleTargetList);

        GridTile destTile = null;

        // cheatShot can only have been set by the CreateBestTargetPointsList call just above, when
        // no candidate scored above 0.
        if (cheatShot)
        {
            if (hitlist.Count > 0)
            {
                SWDebug.Log("Cheat!");
                // Uses the actual ship stored on the opponent's tile instead of inferring it from
                // the shots.
                destTile = GetNextTargetPointForDamagedShip();
                if (destTile == null)
                {
                    Debug.LogError("target Tile is null!");
                }
            }
        }

        // This also covers a cheat that finds no unshot tile on that ship.
        if (destTile == null)
        {
            PTP randomPoint = bestTargetPoints[Random.Range(0, bestTargetPoints.Count)];
            destTile = gcOpponent.displayGrid[(int)randomPoint.position.x, (int)randomPoint.position.y];
        }

        // Cleared on every call, so a cheat never carries over to the next shot.
        cheatShot = false;
        return destTile;
    }

    /// <summary>
    /// Looks at the 3x3 block around the hit, diagonals included. The hit itself is excluded
    /// because it is not in the NONE state, and Contains prevents duplicates.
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

    /// <summary>
    /// Scores each candidate as if it had been hit too, returns every candidate tied at the top
    /// score and, when that top score is 0, rolls the cheat chance.
    /// </summary>
    private List<PTP> CreateBestTargetPointsList(List<Vector2> possibleTargetList)
    {
        List<PTP> ret = new List<PTP>();
        List<PTP> unsortedList = new List<PTP>();
        int topPriority = 0;

        foreach (Vector2 currentPoint in possibleTargetList)
        {
            PTP currentValue = new PTP();
            currentValue.position = currentPoint;
            // The copy keeps the real hit list unchanged while each candidate is tried.
            List<Vector2> modifiedHitList = new List<Vector2>(hitlist);
            modifiedHitList.Add(currentPoint);

            Vector2 topLeft = Vector2.zero;
            Vector2 size = GetSizeOfList(modifiedHitList, ref topLeft);

            int priorityValue = GetBestValueForTargetPoint(modifiedHitList, size, topLeft);
            currentValue.priority = priorityValue;
            if (priorityValue > topPriority)
            {
                topPriority = priorityValue;
            }
            unsortedList.Add(currentValue);
        }

        if (topPriority == 0)
        {

            // Random.Range(0, 101) yields 0 to 100, so with cheatChance 60 the roll succeeds on 61
            // of 101 values. Success sets the chance to 100, so every later zero-score round also
            // cheats until a sunk ship or an empty hit list resets it. Failure raises it by
            // cheatStep (60, 70, 80 and so on), capped at 100.
            if (Random.Range(0, 100 + 1) <= cheatChance)
            {
                cheatShot = true;
                cheatChance = 100;
            }
            else
            {
                cheatChance = Mathf.Min(100, cheatChance + cheatStep);
            }
        }


        // When topPriority is 0, every candidate is kept, because scores never go below 0.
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
    /// Slides each fitting rotation of every remaining ship over a window around the hit cluster.
    /// It sums the value of each placement that lies fully on the 10x10 board on tiles that are
    /// either unshot or in hitList. A placement scores the pattern's tile count for every hitList
    /// point it covers, plus 1000 / areaScore if it covers all of them, plus 5000 per point if it
    /// consists only of those points.
    /// </summary>
    private int GetBestValueForTargetPoint(List<Vector2> hitList, Vector2 size, Vector2 topLeft)
    {
        int maxValue = 0;

        int invalidPositions = 0;

        foreach (ShipController ship in listRemainingShips)
        {
            int maxShipValue = 0;
            foreach (AIShipPattern shipPattern in ship.aiListShipPatterns)
            {
                if (size.x <= shipPattern.width && size.y <= shipPattern.height)
                {
                    // Example: hit (4,4) and candidate (5,4) give size (2,1) and topLeft (4,4). A
                    // 3x1 rotation then tries origins with x from 1 to 8 and y from 3 to 5, and
                    // areaScore is (9-1)*(6-3) = 24. Origin (3,4) covers (3,4),(4,4),(5,4); if
                    // (3,4) is unshot, it covers both points and scores 2*3 = 6 plus 1000/24 = 41.
                    int xStart = (int)topLeft.x - (int)shipPattern.width;
                    int yStart = (int)topLeft.y - (int)shipPattern.height;
                    int xEnd = (int)topLeft.x + (int)shipPattern.width + (int)size.x;
                    int yEnd = (int)topLeft.y + (int)shipPattern.height + (int)size.y;

                    // The window area is clamped to the board, so a larger window gives a smaller
                    // all-points bonus.
                    int areaScore = ((Mathf.Clamp(xEnd, 0, 10) - Mathf.Clamp(xStart, 0, 10)) * (Mathf.Clamp(yEnd, 0, 10) - Mathf.Clamp(yStart, 0, 10)));

                    for (int y = yStart; y < yEnd; y++)
                    {
                        for (int x = xStart; x < xEnd; x++)
                        {
                            int currentPatternValue = 0;
                            int hitPosMatches = 0;
                            foreach (Vector2 listPoint in shipPattern.listPatterns)
                            {
                                int px = x + (int)listPoint.x;
                                int py = y + (int)listPoint.y;
                                if (px >= 0 && px < 10 && py >= 0 && py < 10)
                                {
                                    bool hitListMatch = ListHasVector2d(hitList, new Vector2(px, py));
                                    // A shot tile outside the cluster, such as a miss or a sunk
                                    // ship's tile, rules the placement out.
                                    if (gcOpponent.displayGrid[px, py].state != tileState.NONE && !hitListMatch)
                                    {
                                        currentPatternValue = -1;
                                        break;
                                    }
                                    else if (hitListMatch)
                                    {
                                        ++hitPosMatches;
                                        currentPatternValue += shipPattern.listPatterns.Count;
                                    }
                                }
                                else
                                {
                                    currentPatternValue = -1;
                                    break;
                                }
                            }
                            if (currentPatternValue < 0)
                            {
                                ++invalidPositions;
                            }
                            else
                            {
                                if (hitPosMatches == hitList.Count)
                                {
                                    maxValue += 1000 / areaScore;
                                    // True only when the placement is made of the cluster's tiles
                                    // alone, meaning this shot would complete the ship's whole
                                    // shape.
                                    if (hitPosMatches == shipPattern.listPatterns.Count)
                                    {
                                        maxValue += hitPosMatches * 5000;
                                    }
                                }

                                maxValue += currentPatternValue;
                                maxShipValue += currentPatternValue;
                            }
                        }
                    }
                }
            }
        }
        return maxValue;
    }

    /// <summary>
    /// Looks up the ship stored on the tile of the first open hit and returns its first occupied
    /// tile that is still unshot, or null if all are shot.
    /// </summary>
    private GridTile GetNextTargetPointForDamagedShip()
    {
        Vector2 targetPos = hitlist[0];
        GridTile t = gcOpponent.displayGrid[(int)targetPos.x, (int)targetPos.y];

        foreach (Vector2 tilePos in t.ship.occupiedTiles)
        {
            GridTile currentTile = gcOpponent.displayGrid[(int)tilePos.x, (int)tilePos.y];
            if (currentTile.state == tileState.NONE)
            {
                return currentTile;
            }
        }

        return null;
    }

    /// <summary>
    /// Bounding box of the points: topLeft gets the smallest x and y, the result the width and
    /// height in tiles, counting both ends as the ship patterns do.
    /// </summary>
    private Vector2 GetSizeOfList(List<Vector2> list, ref Vector2 topLeft)
    {
        // Needs at least one point; the only caller passes the hit list plus a candidate.
        Vector2 min = list[0], max = list[0];
        foreach (Vector2 p in list)
        {
            min = new Vector2(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y));
            max = new Vector2(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
        }
        topLeft = min;
        return new Vector2(max.x - min.x + 1, max.y - min.y + 1);
    }

    /// <summary>
    /// Compares components exactly, unlike Vector2's ==, which allows a small tolerance.
    /// </summary>
    private bool ListHasVector2d(List<Vector2> list, Vector2 vector)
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

    /// <summary>
    /// Sorts PTP entries by descending priority. Equal priorities compare as 0, so their order
    /// after ArrayList.Sort is not fixed.
    /// </summary>
    private class PriorityCompare : IComparer
    {
        public PriorityCompare()
        {
        }
        public int Compare(System.Object x, System.Object y)
        {
            PTP valx = (PTP)x;
            PTP valy = (PTP)y;

            if (valx.priority > valy.priority)
                return -1;
            if (valx.priority == valy.priority)
                return 0;
            return 1;
        }
    }

    /// <summary>
    /// Rebuilds searchMap with one entry per available tile, whose priority counts the (ship,
    /// rotation) pairs that can cover that tile on unshot tiles. Example: a tile where two
    /// remaining ships fit in all four rotations gets 8. Tiles that no remaining ship can cover are
    /// removed from availableTiles, so search mode never shoots them.
    /// </summary>
    private void CreateSearchMap()
    {
        int highestPriorityValue = 0;
        searchMap.Clear();
        ArrayList collapseList = new ArrayList();
        foreach (GridTile gridTile in availableTiles)
        {
            bool isfield_free = false;
            PTP ptp = new PTP();
            ptp.priority = 0;
            ptp.position = new Vector2(gridTile.x, gridTile.y);
            foreach (ShipController ship in listRemainingShips)
            {
                bool validPattern = false;
                foreach (AIShipPattern shipPattern in ship.aiListShipPatterns)
                {
                    if (!PatternCollidesWithHitMissOrShipAtPosition(shipPattern, gridTile.x, gridTile.y))
                    {
                        ptp.priority++;
                        validPattern = true;
                    }
                }
                if (validPattern) { isfield_free = true; }
            }
            if (!isfield_free) { collapseList.Add(gridTile); }
            else { searchMap.Add(ptp); }
            if (ptp.priority > highestPriorityValue)
            {
                highestPriorityValue = ptp.priority;
            }
        }

        // Removal waits until the loop over availableTiles has ended, because changing a List
        // during foreach throws.
        foreach (GridTile g in collapseList)
        {
            SWDebug.Log("Delete : " + g.x + " / " + g.y);
            availableTiles.Remove(g);
        }
    }

    /// <summary>
    /// Returns false once any on-board placement covers (xPos,yPos) on NONE (unshot) tiles only. Since
    /// pattern points are non-negative, every origin that can reach the target lies within one
    /// pattern size before it.
    /// </summary>
    private bool PatternCollidesWithHitMissOrShipAtPosition(AIShipPattern pattern, int xPos, int yPos)
    {
        int startX, endX, startY, endY;

        // Example: for a 3x1 rotation at (0,0), x runs from -3 to 2 and y from -1 to 0, and origin
        // (0,0) covers (0,0),(1,0),(2,0).
        startX = xPos - (int)pattern.width;
        startY = yPos - (int)pattern.height;
        endX = xPos + (int)pattern.width;
        endY = yPos + (int)pattern.height;

        for (int y = startY; y < endY; y++)
        {
            for (int x = startX; x < endX; x++)
            {
                bool valid = true;
                bool outRange = false;
                bool includesTarget = false;
                foreach (Vector2 localPattern in pattern.listPatterns)
                {
                    int tempX = x + (int)localPattern.x;
                    int tempY = y + (int)localPattern.y;
                    if (tempX >= 0 && tempX < 10 && tempY >= 0 && tempY < 10)
                    {
                        if (tempX == xPos && tempY == yPos)
                        {
                            includesTarget = true;
                        }
                        if (gcOpponent.displayGrid[tempX, tempY].state != tileState.NONE)
                        {
                            valid = false;
                        }
                    }
                    else
                    {
                        // A placement that hangs off the 10x10 board is dropped at its first
                        // outside point.
                        outRange = true;
                        break;
                    }
                }
                if (!outRange && includesTarget && valid)
                {
                    return false;
                }
            }
        }

        return true;
    }
}
