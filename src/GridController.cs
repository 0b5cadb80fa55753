/*
 * Models a square-tile battlefield: a world-space rectangle used to place and snap ships, plus a
 * displayGrid of GridTile records that positions and markers are mapped to and from. Awake creates
 * the tile records and Start derives gridBounds from the transform. The lookup, snapping and
 * marker methods therefore need Start to have run, and they need the object not to move afterwards
 * unless CreateGridBounds is called again. Tile records count y from the top row, while world
 * positions and GetGridTileAtTilePosition count rows from the bottom; the lookups convert between
 * the two.
 */
using UnityEngine;

public class GridController : MonoBehaviour
{
    // Grid-Properties
    public tk2dSpriteCollectionData spriteCollection;
    /// <summary>
    /// In gridBounds, x is the left edge and y is the top edge in world space, so the bottom edge
    /// is y - height rather than the y + height that Rect normally implies.
    /// </summary>
    [HideInInspector]
    public Rect gridBounds;

    // Grid dimensions
    public int gridWidth = 10;
    public int gridHeight = 10;
    /// <summary>
    /// gridBounds and the snapping ignore transform scale, while the editor gizmo multiplies by
    /// localScale, so the two match only at scale 1.
    /// </summary>
    public int gridTileSize = 24;

    // The grid
    public GridTile[,] displayGrid;

    // Game Object
    [HideInInspector]
    public GameObject gridObject;

    void Awake()
    {
        SWDebug.Log("GridController init!");
        gridObject = transform.FindChild("Battlefield").gameObject;
        displayGrid = new GridTile[gridWidth, gridHeight];
        this.ClearDisplayGrid();
    }

    // Use this for initialization
    void Start()
    {
        this.CreateGridBounds();
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(1, 0, 0, 0.1f);
        Gizmos.DrawCube(transform.position, new Vector3(gridWidth * gridTileSize * transform.localScale.x, gridHeight * gridTileSize * transform.localScale.y, 1));
    }

    public void CreateGridBounds()
    {
        gridBounds = new Rect(transform.position.x - gridWidth * gridTileSize * 0.5f, transform.position.y + gridHeight * gridTileSize * 0.5f, gridWidth * gridTileSize, gridHeight * gridTileSize);
    }

    public void ClearDisplayGrid()
    {
        // Every cell gets a fresh GridTile whose x and y equal its array indices, so
        // displayGrid[i, j] holds row j counted from the top. The loop direction does not change
        // the result.
        for (int j = (gridHeight - 1); j >= 0; j--)
        {
            for (int i = 0; i < gridWidth; i++)
            {
                GridTile cell = new GridTile();
                this.displayGrid[i, j] = cell;
                cell.ship = null;
                cell.state = tileState.NONE;
                cell.x = i;
                cell.y = j;
                cell.networkShotIndex = 0;
            }
        }
    }

    /// <summary>
    /// This function allocates a tk2dStaticSpriteBatcher . It is then added as a child to the gameobject, the GridController is attached to.
    /// </summary>
    private void CreateGrid()
    {
        // The first sprite sits on the centre of the top-left tile; for a 10x10 grid of 24-unit
        // tiles at the origin that is (-108, 108). Rows are filled downward and stored at index j
        // * gridWidth + i. The new object replaces the gridObject reference found in Awake.
        SWDebug.Log("Create Grid");
        float currentStartingXPos = transform.position.x - gridWidth * gridTileSize * 0.5f + gridTileSize * 0.5f;
        float currentStartingYPos = transform.position.y + gridHeight * gridTileSize * 0.5f - gridTileSize * 0.5f;
        float currentXPos = currentStartingXPos;
        float currentYPos = currentStartingYPos;

        // Create a game object as a child to make this grid
        gridObject = new GameObject();
        gridObject.name = "GridObject";
        gridObject.transform.parent = this.transform;
        tk2dStaticSpriteBatcher batcher = gridObject.AddComponent<tk2dStaticSpriteBatcher>();
        batcher.batchedSprites = new tk2dBatchedSprite[gridWidth * gridHeight];
        gridObject.transform.position = Vector3.zero;

        // Create batched sprites for the grid
        for (int j = 0; j < gridHeight; j++)
        {
            currentXPos = currentStartingXPos;
            for (int i = 0; i < gridWidth; i++)
            {
                tk2dBatchedSprite sprite = new tk2dBatchedSprite();
                sprite.spriteCollection = spriteCollection;
                sprite.spriteId = spriteCollection.GetSpriteIdByName("gridTile");

                Vector3 position = new Vector3(currentXPos, currentYPos, 0f);
                sprite.relativeMatrix.SetTRS(position, Quaternion.identity, Vector3.one);

                batcher.batchedSprites[j * gridWidth + i] = sprite;

                currentXPos += gridTileSize;
            }
            currentYPos -= gridTileSize;
        }

        batcher.SetFlag(tk2dStaticSpriteBatcher.Flags.GenerateCollider, false);
        batcher.Build();
    }

    // Ship hits bounds
    public Vector3 ShipHitsBounds(tk2dSprite ship, Vector3 newPosition)
    {
        // The proposed move is checked against the ship's box rotated by its z angle (floored to
        // whole degrees) and made positive, so at 90 degrees the width and height swap.
        Bounds bounds = ship.GetUntrimmedBounds();
        GameObject shipObj = ship.gameObject;
        Vector3 centerPoint = bounds.center;
        Vector3 extents = bounds.extents;

        centerPoint = Quaternion.AngleAxis(Mathf.Floor(shipObj.transform.localEulerAngles.z), Vector3.forward) * centerPoint;
        extents = Quaternion.AngleAxis(Mathf.Floor(shipObj.transform.localEulerAngles.z), Vector3.forward) * extents;
        extents = new Vector3(Mathf.Abs(extents.x), Mathf.Abs(extents.y), Mathf.Abs(extents.z));

        float yourActualX = newPosition.x;
        float yourActualY = newPosition.y;

        // Left
        if ((newPosition.x + centerPoint.x - extents.x) <= gridBounds.x)
        {
            // Touching or crossing an edge rejects the move on that axis only, keeping the ship's
            // current coordinate; the other axis can still move.
            yourActualX = ship.transform.position.x;
        }
        // Right
        else if ((newPosition.x + centerPoint.x + extents.x) >= (gridBounds.x + gridBounds.width))
        {
            yourActualX = ship.transform.position.x;
        }
        // Top
        if ((newPosition.y + centerPoint.y + extents.y) >= gridBounds.y)
        {
            yourActualY = ship.transform.position.y;
        }
        // Bottom
        else if ((newPosition.y + centerPoint.y - extents.y) <= ((gridBounds.y - gridBounds.height)))
        {
            yourActualY = ship.transform.position.y;
        }

        float currentXPos = (yourActualX) - gridBounds.x;
        // Snaps to the centre of the column that contains the point. With the left edge at -120
        // and 24-unit tiles, x = -100 gives floor(20 / 24) = 0 and becomes -108.
        yourActualX = gridBounds.x + Mathf.Floor((currentXPos) / gridTileSize) * gridTileSize + gridTileSize * 0.5f;

        float currentYPos = (yourActualY) - (gridBounds.y - gridBounds.height);
        // Rows are snapped the same way, measured up from the bottom edge.
        yourActualY = (gridBounds.y - gridBounds.height) + Mathf.Floor((currentYPos) / gridTileSize) * gridTileSize + gridTileSize * 0.5f;

        return new Vector3(yourActualX, yourActualY, ship.transform.position.z);
    }

    // Ship hits bounds
    public void KeepShipWithinBounds(tk2dSprite ship)
    {
        // Unlike ShipHitsBounds, this moves the ship itself. Any edge that overlaps the grid edge
        // is pushed back so the rotated box lies exactly on it, and there is no snapping to tiles.
        Bounds bounds = ship.GetUntrimmedBounds();
        GameObject shipObj = ship.gameObject;
        Vector3 centerPoint = bounds.center;
        Vector3 extents = bounds.extents;

        centerPoint = Quaternion.AngleAxis(Mathf.Floor(shipObj.transform.localEulerAngles.z), Vector3.forward) * centerPoint;
        extents = Quaternion.AngleAxis(Mathf.Floor(shipObj.transform.localEulerAngles.z), Vector3.forward) * extents;
        extents = new Vector3(Mathf.Abs(extents.x), Mathf.Abs(extents.y), Mathf.Abs(extents.z));

        float yourActualX = shipObj.transform.position.x;
        float yourActualY = shipObj.transform.position.y;

        // Left
        if ((shipObj.transform.position.x + centerPoint.x - extents.x) <= gridBounds.x)
        {
            yourActualX = gridBounds.x + extents.x - centerPoint.x;
        }
        // Right
        else if ((shipObj.transform.position.x + centerPoint.x + extents.x) >= (gridBounds.x + gridBounds.width))
        {
            yourActualX = gridBounds.x + gridBounds.width - centerPoint.x - extents.x;
        }
        // Top
        if ((shipObj.transform.position.y + centerPoint.y + extents.y) >= gridBounds.y)
        {
            yourActualY = gridBounds.y - centerPoint.y - extents.y;
        }
        // Bottom
        else if ((shipObj.transform.position.y + centerPoint.y - extents.y) <= ((gridBounds.y - gridBounds.height)))
        {
            yourActualY = gridBounds.y - gridBounds.height - centerPoint.y + extents.y;
        }

        shipObj.transform.position = new Vector3(yourActualX, yourActualY, shipObj.transform.position.z);
    }

    // Keep ship local within bounds
    public void KeepShipWithinLocalBounds(tk2dSprite ship)
    {
        Bounds bounds = ship.GetUntrimmedBounds();
        GameObject shipObj = ship.gameObject;
        Vector3 centerPoint = bounds.center;
        Vector3 extents = bounds.extents;

        centerPoint = Quaternion.AngleAxis(Mathf.Floor(shipObj.transform.localEulerAngles.z), Vector3.forward) * centerPoint;
        extents = Quaternion.AngleAxis(Mathf.Floor(shipObj.transform.localEulerAngles.z), Vector3.forward) * extents;
        extents = new Vector3(Mathf.Abs(extents.x), Mathf.Abs(extents.y), Mathf.Abs(extents.z));

        float newXPos = shipObj.transform.localPosition.x;
        float newYPos = shipObj.transform.localPosition.y;

        // The limits are a box of the grid's size centred on zero in the ship's local space, so
        // only the grid size is used here, not its position.
        float localGridboundsLeft = -this.gridBounds.width * 0.5f;
        float localGridboundsRight = this.gridBounds.width * 0.5f;
        float localGridboundsTop = this.gridBounds.height * 0.5f;
        float localGridboundsBottom = -this.gridBounds.height * 0.5f;
        // Left
        if ((newXPos + centerPoint.x - extents.x) <= localGridboundsLeft)
        {
            newXPos = localGridboundsLeft + extents.x - centerPoint.x;
        }
        // Right
        else if ((newXPos + centerPoint.x + extents.x) >= localGridboundsRight)
        {
            newXPos = localGridboundsRight - centerPoint.x - extents.x;
        }
        // Top
        if ((newYPos + centerPoint.y + extents.y) >= localGridboundsTop)
        {
            newYPos = localGridboundsTop - centerPoint.y - extents.y;
        }
        // Bottom
        else if ((newYPos + centerPoint.y - extents.y) <= localGridboundsBottom)
        {
            newYPos = localGridboundsBottom - centerPoint.y + extents.y;
        }

        // Snapping after clamping can move the ship again by up to half a tile.
        newXPos = this.RoundLocalGridWise(newXPos);
        newYPos = this.RoundLocalGridWise(newYPos);

        shipObj.transform.localPosition = new Vector3(newXPos, newYPos, shipObj.transform.localPosition.z);
    }

    public float RoundLocalGridWise(float value)
    {
        // Rounds to the nearest value of the form k * gridTileSize + gridTileSize / 2. With a tile
        // size of 24, 30 becomes 36, 5 becomes 12 and -5 becomes -12. These values match the tile
        // centres of a grid centred on zero only when the tile count on that axis is even.
        return Mathf.Round((value - gridTileSize * 0.5f) / gridTileSize) * gridTileSize + gridTileSize * 0.5f;
    }

    public GridTile GetGridTileAtPosition(Vector3 position)
    {
        // The column is counted from the left edge and the row from the bottom edge, both floored.
        // Points outside the grid give indices that the next call turns into null.
        int xPos = (int)Mathf.Floor((position.x - gridBounds.x) / gridTileSize);
        int yPos = (int)Mathf.Floor((position.y - (gridBounds.y - gridBounds.height)) / gridTileSize);

        return GetGridTileAtTilePosition(xPos, yPos);
    }

    /// <summary>
    /// Subtracting half a tile makes tile centres land exactly on an index. In a 10-wide grid of
    /// 24-unit tiles, x = 12 gives 120 / 24 = 5, while x = 0 gives 4.5 and truncates to 4. The int
    /// cast truncates toward zero, so values just left of column 0's centre, such as -115, still
    /// give 0.
    /// </summary>
    public GridTile GetGridTileAtLocalPosition(Vector3 position)
    {
        //+ 0.5f because of the tile orientation ;)
        int xPos = (int)((position.x + gridBounds.width * 0.5f - this.gridTileSize * 0.5f) / this.gridTileSize);
        int yPos = (int)((position.y + gridBounds.height * 0.5f - this.gridTileSize * 0.5f) / this.gridTileSize);

        return GetGridTileAtTilePosition(xPos, yPos);
    }

    public GridTile GetGridTileAtTilePosition(int x, int y)
    {
        // Valid indices run from 0 to width - 1 and from 0 to height - 1. The y index counts from
        // the bottom and is flipped to the top-based array row, so y = 0 returns the record whose
        // own y is gridHeight - 1.
        if (x > -1 && x < gridWidth && y > -1 && y < gridHeight)
        {
            return displayGrid[x, gridHeight - 1 - y];
        }

        return null;
    }

    public GameObject ShowHitOnTile(GridTile tile)
    {
        int xPos = tile.x;
        int yPos = tile.y;

        // Computes the centre of the tile from its top-based y; for example, tile (5, 4) in a
        // 10x10 grid of 24-unit tiles at the origin lies at (12, 12).
        float tilePos_X = gridBounds.x + xPos * gridTileSize + gridTileSize * 0.5f;
        float tilePos_Y = gridBounds.y - yPos * gridTileSize - gridTileSize * 0.5f;

        GameObject hitMarker = (GameObject)Instantiate(Resources.Load("Prefabs/Hit"));
        hitMarker.transform.parent = this.transform;
        // Only x and y come from the tile; z stays as the prefab set it.
        hitMarker.transform.position = new Vector3(tilePos_X, tilePos_Y, hitMarker.transform.position.z);
        hitMarker.transform.localScale = new Vector3(1f, 1f, 0);
        // The tile must hold a ship, because the marker is added to that ship's list of hit
        // markers.
        tile.ship.listHitPoints.Add(hitMarker);
        return hitMarker;
    }

    public Vector3 GetGridTilePosition(GridTile tile)
    {
        int xPos = tile.x;
        int yPos = tile.y;

        float tilePos_X = gridBounds.x + xPos * gridTileSize + gridTileSize * 0.5f;
        float tilePos_Y = gridBounds.y - yPos * gridTileSize - gridTileSize * 0.5f;

        return new Vector3(tilePos_X, tilePos_Y, 0);
    }

    public void ShowMissOnTile(GridTile tile)
    {
        int xPos = tile.x;
        int yPos = tile.y;

        float tilePos_X = gridBounds.x + xPos * gridTileSize + gridTileSize * 0.5f;
        float tilePos_Y = gridBounds.y - yPos * gridTileSize - gridTileSize * 0.5f;

        // Miss markers are parented to the grid but not recorded anywhere else, and nothing is
        // returned.
        GameObject missMarker = (GameObject)Instantiate(Resources.Load("Prefabs/Miss"));
        missMarker.transform.parent = this.transform;
        missMarker.transform.position = new Vector3(tilePos_X, tilePos_Y, missMarker.transform.position.z);
        missMarker.transform.localScale = new Vector3(1f, 1f, 0);
    }

    public void ShowGrid(bool show)
    {
        // Toggles only the renderer on gridObject's tk2dSprite; its children are left as they are.
        tk2dSprite sprite = gridObject.GetComponent<tk2dSprite>();
        sprite.GetComponent<Renderer>().enabled = show;
    }

    public void ShowGridObjects(bool show)
    {
        GameObject[] listOfGameObjectsWithGridobjectTag;

        listOfGameObjectsWithGridobjectTag = GameObject.FindGameObjectsWithTag("gridobject");

        foreach (GameObject go in listOfGameObjectsWithGridobjectTag)
        {
            // Only tagged objects whose direct parent has this object's name are changed. Because
            // matching is by name, a same-named grid elsewhere has its objects toggled too.
            if (go.transform.parent.gameObject.name == this.gameObject.name)
            {
                // Renderers on inactive children are not returned here, so they keep their current
                // state.
                Renderer[] listOfAllRendererAtMySelfAndChildren = go.GetComponentsInChildren<Renderer>();

                foreach (Renderer r in listOfAllRendererAtMySelfAndChildren)
                {
                    r.enabled = show;
                }
            }
        }
    }
}
