/*
 * Manages one player's fleet during a game of ship placement and shooting. On the first Update
 * after start, or after OnHandleReInit, init can swap the ship objects for prefabs of the chosen
 * series. It then numbers the ships, places them at preset spots, registers them with the HUD and
 * hides or locks them. Later calls place ships at random, check for overlaps, mark board cells,
 * count points and report achievements to GameCircle on Amazon builds or Google Play on others.
 * Score and streak fields such as points, hits, misses and missesInSuccession are shared between
 * the scoring and achievement methods and are changed in place.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerController : MonoBehaviour {
	/// <summary>
	/// Ship objects, each of which must carry a ShipController. Their order sets the IDs given in
	/// CreateShipList, and their names are the keys that PositionShipsInGrid and
	/// CheckKillAchievements look up.
	/// </summary>
	public List<GameObject> listShips;
	public GridController gridController;
	private bool initDone = false;

	public int shipPoints;
	public int points;
	public int misses;
	public AITYPE aiType;
	[HideInInspector]
	public AI ai;
	[HideInInspector]
	public Hashtable htEnemyData;
	[HideInInspector]
	public int hits;
	public int startShipPoints;
	public int shipsDestroyed;
	public int ownShipsDestroyed;

	public bool isFirstKill = true;
	public int missesInSuccession;

	public PlayerGameSeries gameSeries = PlayerGameSeries.FleetBattle;

	/// <summary>
	/// Only the object named "Player_2" in an AI game gets an AI component, and its class follows
	/// the global aiType setting. For any other player, or an aiType not handled here, ai stays
	/// null, and later code reads that null as a human player.
	/// </summary>
	private void Awake() {
		if (string.Equals(name, "Player_2")) {
			if (SWGM.shared.gameType == GAMETYPE.GAME_AI) {
				aiType = SWGM.shared.aiType;

				if (aiType == AITYPE.Dumb) {
					ai = gameObject.AddComponent<AI>();
				}
				else if (aiType == AITYPE.Normal) {
					ai = gameObject.AddComponent<AI_normal>();
				}
				else if (aiType == AITYPE.Hard) {
					ai = gameObject.AddComponent<AI_hard>();
				}
			}
		}
	}

	private void OnDestroy()
	{
	}

	/// <summary>
	/// init is run lazily on the first frame, and again after OnHandleReInit clears initDone.
	/// </summary>
	private void Update() {
		if (initDone == false) {
			init();
		}
	}

	public void init() {
		SWDebug.Log("Player Init");

		MainSceneController msc = GameObject.Find("MainSceneController").GetComponent<MainSceneController>();

		// Only a non-FleetBattle series loads replacement prefabs, so FleetBattle keeps the ships
		// already placed in the scene.
		if (gameSeries != PlayerGameSeries.FleetBattle) {
			if (gameSeries == PlayerGameSeries.FleetBattle) {
				LoadShipPrefabs("FleetBattle");
			}
			else if (gameSeries == PlayerGameSeries.AirBattle) {
				LoadShipPrefabs("AirBattle");
			}
			else if (gameSeries == PlayerGameSeries.SpaceBattle) {
				LoadShipPrefabs("SpaceBattle");
			}
		}

		// CreateShipList runs first so each ShipController has its player, ID and grid controller
		// before PositionShipsInGrid marks its tiles.
		CreateShipList();
		PositionShipsInGrid();
		msc.hudFleet.PositionCloneShips(this);

		// An AI player is pointed at the other player's grid, which it will shoot at.
		if (ai) ai.gcOpponent = (msc.player_1 == this) ? msc.player_2.gridController : msc.player_1.gridController;

		if (this == msc.player_2) {
			msc.initGridScaleAndPosition();
		}

		// Taken together, both branches hide the fleet of player_2 and of any AI player, while a
		// human player_1 keeps their own ships visible.
		if (ai == null && msc.player_2 == this) {
			enableShipVisibility(false);
		}
		else if (ai != null) {
			enableShipVisibility(false);
		}

		enableShipTouch(false);
		initDone = true;

		// player_2 sends "Init finished" to the setup state machine, after the grid scale call
		// above.
		if (this == msc.player_2) {
			msc.fsmGameSetup.Fsm.Event("Init finished");
		}
	}

	/// <summary>
	/// Only clears the flag, so init runs again on the next Update.
	/// </summary>
	public void OnHandleReInit()
	{
		if (initDone)
		{
			initDone = false;
		}
	}

	/// <summary>
	/// Swaps each ship for an instance of the resource at "Ships/&lt;series&gt;/&lt;ship name&gt;".
	/// The copy takes the old ship's parent, scale and name, because later lookups go by name. The
	/// old ship and its extra sprite are then destroyed, and listShips is swapped for the new list.
	/// </summary>
	private void LoadShipPrefabs(string series) {
		List<GameObject> resultList = new List<GameObject>();

		foreach (GameObject ship in listShips) {
			string path = "Ships/" + series + "/" + ship.name;
			SWDebug.Log("Path:" + path);
			GameObject instObj = (GameObject)Instantiate(Resources.Load(path));
			instObj.transform.parent = ship.transform.parent;
			instObj.transform.localScale = ship.transform.localScale;
			instObj.name = ship.name;
			resultList.Add(instObj);

			ShipController sc = ship.GetComponent<ShipController>();
			if (sc.representingSprite != null) {
				Destroy(sc.representingSprite.gameObject);
			}
				

			Destroy(ship);
		}
		listShips = resultList;
	}

	/// <summary>
	/// Numbers ships from 1 in list order, for example the third ship gets shipID 3, which
	/// GetShipById matches later. Ships of an AI player are never touchable.
	/// </summary>
	private void CreateShipList() {
		int shipId = 1;
		foreach (GameObject ship in listShips) {
			ShipController sc = ship.GetComponent<ShipController>();
			sc.playerController = this;
			sc.shipID = shipId;
			sc.gridController = gridController;

			if (ai != null) {
				sc.touchEnabled = false;
			}

			shipId++;
		}
	}

	/// <summary>
	/// Each ship name must be one of the six keys added below for the current series. A name that
	/// is not a key gives a null from the Hashtable, and unboxing that null into a Vector2 throws.
	/// The positions are local coordinates.
	/// </summary>
	private void PositionShipsInGrid() {
		Rect gridBounds = gridController.gridBounds;
		float newX = gridBounds.x;
		float newY = gridBounds.y - gridBounds.height;
		Hashtable htPositions = new Hashtable();

		if (gameSeries == PlayerGameSeries.FleetBattle) {
			htPositions.Add("ship_Battleship", new Vector2(-108f, -60f));
			htPositions.Add("ship_Carrier", new Vector2(-60f, -84f));
			htPositions.Add("ship_Submarine", new Vector2(-12f, -84f));
			htPositions.Add("ship_Destroyer", new Vector2(36, -84f));
			htPositions.Add("ship_Patrolboat", new Vector2(60f, -108));
			htPositions.Add("ship_Cruiser", new Vector2(-36f, -84));
		}
		else if (gameSeries == PlayerGameSeries.AirBattle) {
			htPositions.Add("ship_Battleship", new Vector2(-84f, -84f));
			htPositions.Add("ship_Carrier", new Vector2(-12, -36f));
			htPositions.Add("ship_Submarine", new Vector2(-36f, -108f));
			htPositions.Add("ship_Destroyer", new Vector2(60, -108f));
			htPositions.Add("ship_Patrolboat", new Vector2(108f, -84f));
			htPositions.Add("ship_Cruiser", new Vector2(12f, -108f));
		}
		else if (gameSeries == PlayerGameSeries.SpaceBattle)
		{
			htPositions.Add("ship_Battleship", new Vector2(-84f, -84f));
			htPositions.Add("ship_Carrier", new Vector2(-12, -84f));
			htPositions.Add("ship_Cruiser", new Vector2(-60f, -60f));
			htPositions.Add("ship_Destroyer", new Vector2(84, -60f));
			htPositions.Add("ship_Patrolboat", new Vector2(84f, -108f));
			htPositions.Add("ship_Submarine", new Vector2(36, -108f));
		}


		foreach (GameObject ship in listShips) {
			Vector2 vectPos = (Vector2)htPositions[ship.name];
			Vector3 newPos = new Vector3(vectPos.x, vectPos.y, ship.transform.localPosition.z);
			ship.transform.localPosition = newPos;
			ship.GetComponent<ShipController>().SetOccupiedTiles(false, true);
			// The total fleet size, found by adding up ship sizes, becomes both the remaining
			// points and startShipPoints.
			shipPoints += ship.GetComponent<ShipController>().shipSize;
		}
		startShipPoints = shipPoints;
	}

	// Random ship positions
	public void AutoPositionShips() {
		// All occupied tiles are cleared first, so a ship being placed is not checked against its
		// own or another ship's old cells.
		foreach (GameObject ship in listShips) {
			ShipController sc = ship.GetComponent<ShipController>();
			sc.occupiedTiles.Clear();
		}

		foreach (GameObject ship in listShips) {
			ShipController sc = ship.GetComponent<ShipController>();
			bool canBePlaced = false;

			while (!canBePlaced) {
				// The int overload of Random.Range leaves out the maximum, so the column and row
				// are each 0 to 8.
				Vector2 gridPosition = new Vector2(Random.Range(0, 9), Random.Range(0, 9)); // limit to 9
				// A turn made on a failed attempt is not undone, so the next attempt starts from
				// the turned ship.
				for (int i = 0; i < Random.Range(0, 3); i++) {
					ship.transform.Rotate(new Vector3(0, 0, 90));
					sc.RotateShipPointsCCW();
				}

				// Finds the centre of the chosen tile; y counts down from the grid's top edge. For
				// example, with gridBounds.x = 0, a tile size of 24 and column 2, x = 0 + 48 + 12
				// = 60.
				float x = gridController.gridBounds.x + gridPosition.x * gridController.gridTileSize + gridController.gridTileSize * 0.5f;
				float y = gridController.gridBounds.y - gridPosition.y * gridController.gridTileSize - gridController.gridTileSize * 0.5f;

				ship.transform.position = new Vector3(x, y, ship.transform.position.z);
				// The ship is clamped back inside the grid before the collision test, so the
				// tested spot can differ from the picked tile.
				gridController.KeepShipWithinLocalBounds(ship.GetComponent<tk2dSprite>());

				// Tiles are only marked once a free spot is found, and later ships then collide
				// with this one.
				if (!sc.CollidesWithOtherShip()) {
					canBePlaced = true;
					sc.SetOccupiedTiles(true, true);
				}
			}

		}
	}

	// Check if ships are colliding, signal it if possible
	public bool HasValidShipPositions() {
		bool ret = true;
		// Every ship is tested, with no early return, so each overlapping ship is flashed, not
		// just the first one.
		foreach (GameObject ship in listShips) {
			ShipController sc = ship.GetComponent<ShipController>();
			if (sc.CollidesWithOtherShip()) {
				sc.sprite.color = new Color(1f, 0f, 0f, 1f);
				// Fades the red back to white over one second, after a one-second delay.
				Go.to(sc.sprite, 1f, new GoTweenConfig().setDelay(1f).setEaseType(GoEaseType.QuadInOut).colorProp("color", new Color(1f, 1f, 1f, 1f)));
				ret = false;
			}
		}

		// The sound plays once per call, however many ships overlap.
		if (!ret) DarkTonic.MasterAudio.MasterAudio.PlaySound("ShipMiss");
		return ret;
	}

	/// <summary>
	/// Counts distinct occupied tiles, so cells shared by two ships count once. For example, ships
	/// of size 3 and 2 that share one cell give 4 points. Both the start points and the remaining
	/// points are reset to this count.
	/// </summary>
	public void CalculateShipPoints() {
		ArrayList arrToCheck = new ArrayList();

		foreach (GameObject ship in listShips) {
			ShipController sc = ship.GetComponent<ShipController>();
			foreach (Vector2 v in sc.occupiedTiles) {
				if (!(arrToCheck.Contains(v))) {
					arrToCheck.Add(v);
				}
			}
		}

		startShipPoints = arrToCheck.Count;
		shipPoints = startShipPoints;
	}

	public void enableShipTouch(bool enable) {
		foreach (GameObject ship in listShips) {
			ShipController sc = ship.GetComponent<ShipController>();
			sc.touchEnabled = enable;
		}
	}

	public void enableShipVisibility(bool enable) {
		enableShipVisibility(enable, false);
	}

	/// <summary>
	/// A fully damaged ship, where shipDamage equals shipSize, ignores enable. It is drawn unless
	/// dontDrawDestroyedShips is set, so sunk ships stay visible on a hidden fleet.
	/// </summary>
	public void enableShipVisibility(bool enable, bool dontDrawDestroyedShips) {
		foreach (GameObject ship in listShips) {
			ShipController sc = ship.GetComponent<ShipController>();
			if (sc.shipDamage != sc.shipSize)
				sc.rendererSprite.enabled = enable;
			else
			{
				if (dontDrawDestroyedShips)
					sc.rendererSprite.enabled = false;
				else
					sc.rendererSprite.enabled = true;

			}
		}
	}

	/// <summary>
	/// Ships follow the grid through the two-argument overload, so sunk ships stay drawn even when
	/// enable is false.
	/// </summary>
	public void enableGridVisibility(bool enable) {
		gridController.gridObject.GetComponent<Renderer>().enabled = enable;
		enableShipVisibility(enable);
	}

	/// <summary>
	/// Tile coordinates from occupiedTiles are cast to ints and used as displayGrid indices, so
	/// they must lie inside that array.
	/// </summary>
	public void SetShipsOnDisplayGrid() {
		foreach (GameObject ship in listShips) {
			ShipController sc = ship.GetComponent<ShipController>();
			foreach (Vector2 t in sc.occupiedTiles) {
				gridController.displayGrid[(int)t.x, (int)t.y].ship = sc;
			}
		}
	}

	public List<Vector3> GetAllLocalShipPositions() {
		List<Vector3> ret = new List<Vector3>();
		foreach (GameObject ship in listShips) {
			ret.Add(ship.transform.localPosition);
		}
		return ret;
	}

	/// <summary>
	/// Returns null when no ship has the ID.
	/// </summary>
	public ShipController GetShipById(int id) {
		foreach (GameObject ship in listShips) {
			ShipController sc = ship.GetComponent<ShipController>();
			if (sc.shipID == id)
				return sc;
		}
		return null;
	}

	// Game Logic
	public void AddGamePointForHit() {
		points += 1;
	}

	/// <summary>
	/// Worth twice the ship's size, for example 8 points for a ship of size 4.
	/// </summary>
	public void AddGamePointsForShipDestroyed(ShipController ship) {
		points += ship.shipSize * 2;
	}

	/// <summary>
	/// The bonus curve is read at the given miss count, and results under 1 are raised to 1. The
	/// parameter hides the misses field.
	/// </summary>
	public float GetMultiplierForMisses(int misses) {
		return Mathf.Max(1f, SWGM.shared.msc.bonusCurve.Evaluate(misses));
	}

	#region achievements
	public void CheckKillAchievements(ShipController ship)
	{
		// The kill is counted before the network check, so shipsDestroyed grows for both players.
		shipsDestroyed++;
		// In a network game, achievements are only checked for the local player's controller. The
		// other side's controller returns here.
		if ((SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_1 && this == SWGM.shared.msc.player_2) || (SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_2 && this == SWGM.shared.msc.player_1))
			return;

		// Only this player's first kill in a game can earn an achievement, and the name of the
		// sunk ship chooses which one.
		if (isFirstKill)
		{
			isFirstKill = false;

			// Amazon builds look up a GameCircle manager in the scene and log an error if there is
			// none. Other builds use the Google Play manager.
			if (SWProjectSettings.androidVersion == AndroidVersion.Amazon)
			{
				SWGameCircleManager GCManager = FindObjectOfType(typeof(SWGameCircleManager)) as SWGameCircleManager;

				if (GCManager != null)
				{

					if (ship.gameObject.name == "ship_Battleship")
					{
						SWDebug.Log("Achievement: Hood");
						GCManager.SubmitAchievement("fleetbattle_ach_dfb",100f);
					}

					if (ship.gameObject.name == "ship_Carrier")
					{
						SWDebug.Log("Achievement: Kaga");
						GCManager.SubmitAchievement("fleetbattle_ach_flc",100f);
					}

					if (ship.gameObject.name == "ship_Cruiser")
					{
						SWDebug.Log("Achievement: Graf Spee");
						GCManager.SubmitAchievement("fleetbattle_ach_dfc",100f);
					}

					if (ship.gameObject.name == "ship_Destroyer")
					{
						SWDebug.Log("Achievement: Takanami");
						GCManager.SubmitAchievement("fleetbattle_ach_dfd",100f);
					}

					if (ship.gameObject.name == "ship_Patrolboat")
					{
						SWDebug.Log("Achievement: PT-109");
						GCManager.SubmitAchievement("fleetbattle_ach_dfp",100f);
					}

					if (ship.gameObject.name == "ship_Submarine")
					{
						SWDebug.Log("Achievement: U-47");
						GCManager.SubmitAchievement("fleetbattle_ach_dfs",100f);
					}
				}
				else
					Debug.LogError("Couldn't find GameCircle Manager");
			}
			else
			{
				GooglePlayManager GPManager = GooglePlayManager.Instance;
				
				if (GPManager != null)
				{
					if (ship.gameObject.name == "ship_Battleship")
					{
						SWDebug.Log("Achievement: Hood");
						GooglePlayManager.SubmitAchievement("GPG_ACHIEVEMENT_ID_BATTLESHIP_FIRST");
					}
					
					if (ship.gameObject.name == "ship_Carrier")
					{
						SWDebug.Log("Achievement: Kaga");
						GooglePlayManager.SubmitAchievement("GPG_ACHIEVEMENT_ID_CARRIER_FIRST");
					}
					
					if (ship.gameObject.name == "ship_Cruiser")
					{
						SWDebug.Log("Achievement: Graf Spee");
						GooglePlayManager.SubmitAchievement("GPG_ACHIEVEMENT_ID_CRUISER_FIRST");
					}			
					
					if (ship.gameObject.name == "ship_Destroyer")
					{
						SWDebug.Log("Achievement: Takanami");
						GooglePlayManager.SubmitAchievement("GPG_ACHIEVEMENT_ID_DESTROYER_FIRST");
					}
					
					if (ship.gameObject.name == "ship_Patrolboat")
					{
						SWDebug.Log("Achievement: PT-109");
						GooglePlayManager.SubmitAchievement("GPG_ACHIEVEMENT_ID_PATROLBOAT_FIRST");
					}	
					
					if (ship.gameObject.name == "ship_Submarine")
					{
						SWDebug.Log("Achievement: U-47");
						GooglePlayManager.SubmitAchievement("GPG_ACHIEVEMENT_ID_SUBMARINE_FIRST");		
					}
				}
			}


		}

	}

	public void CheckFirstHitAchievement()
	{
		if ((SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_1 && this == SWGM.shared.msc.player_2) || (SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_2 && this == SWGM.shared.msc.player_1))
			return;

		// A hit ends the run of misses in a row.
		missesInSuccession = 0;
		// Both counts are zero only when this is the player's first shot. hits is raised after the
		// check, so this branch fires once.
		if (hits == 0 && misses == 0)
		{
			if (SWProjectSettings.androidVersion == AndroidVersion.Amazon)
			{
				SWGameCircleManager GCManager = FindObjectOfType(typeof(SWGameCircleManager)) as SWGameCircleManager;
				
				if (GCManager != null)
				{
					GCManager.SubmitAchievement("fleetbattle_ach_fsh",100f);
				}
			}
			else
			{
				if (GooglePlayManager.Instance != null)
				{
					GooglePlayManager.SubmitAchievement("GPG_ACHIEVEMENT_ID_FIRST_SHOT_HIT");
				}

			}


			SWDebug.Log("Achievement: Sechster Sinn");
		}

		hits++;
	}
		
	public void CheckTwentyMissesAchievement()
	{
		if ((SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_1 && this == SWGM.shared.msc.player_2) || (SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_2 && this == SWGM.shared.msc.player_1))
			return;


		missesInSuccession ++;

		// Exact equality means the achievement fires once per streak, at the twentieth miss in a
		// row. A hit resets the streak.
		if (missesInSuccession == 20)
		{
			if (SWProjectSettings.androidVersion == AndroidVersion.Amazon)
			{
				SWGameCircleManager GCManager = FindObjectOfType(typeof(SWGameCircleManager)) as SWGameCircleManager;
				
				if (GCManager != null)
				{
					GCManager.SubmitAchievement("fleetbattle_ach_20nh",100f);
				}
			}
			else
			{
				if (GooglePlayManager.Instance != null)
				{
					GooglePlayManager.SubmitAchievement("GPG_ACHIEVEMENT_ID_TWENTY_MISSES");
				}				
			}

			SWDebug.Log("Achievement: Kap Matapan");
		}
	}

	/// <summary>
	/// There is no network-player check here, unlike the hit and kill checks.
	/// </summary>
	public void CheckAchievementWonNoShipLost()
	{
		if (ownShipsDestroyed <= 0)
		{
			if (SWProjectSettings.androidVersion == AndroidVersion.Amazon)
			{
				SWGameCircleManager GCManager = FindObjectOfType(typeof(SWGameCircleManager)) as SWGameCircleManager;
				
				if (GCManager != null)
				{
					GCManager.SubmitAchievement("fleetbattle_ach_bos",100f);
				}
			}
			else
			{
				if (GooglePlayManager.Instance != null)
				{
					GooglePlayManager.SubmitAchievement("GPG_ACHIEVEMENT_ID_WON_NO_SHIP_LOST");
				}				
			}

			SWDebug.Log("Achievement: Schlacht von Sluis");
		}
	}

	public void CheckAchievementLostNoEnemySunk()
	{
		// The player's whole fleet is gone and they sank no enemy ship.
		if (shipPoints <= 0 && shipsDestroyed == 0)
		{
			if (SWProjectSettings.androidVersion == AndroidVersion.Amazon)
			{
				SWGameCircleManager GCManager = FindObjectOfType(typeof(SWGameCircleManager)) as SWGameCircleManager;
				
				if (GCManager != null)
				{
					GCManager.SubmitAchievement("fleetbattle_ach_ph",100f);
				}
			}
			else
			{
				if (GooglePlayManager.Instance != null)
				{
					GooglePlayManager.SubmitAchievement("GPG_ACHIEVEMENT_ID_LOST_NO_ENEMY_SUNK");
				}				
			}

			SWDebug.Log("Achievement: Pearl Harbor");
		}
	}

	public static void CheckAchievementFairPlay()
	{
		// Fires only when the global count is exactly 30.
		if (SWGM.shared.sgFairGamesInRow == 30)
		{
			if (SWProjectSettings.androidVersion == AndroidVersion.Amazon)
			{
				SWGameCircleManager GCManager = FindObjectOfType(typeof(SWGameCircleManager)) as SWGameCircleManager;
				
				if (GCManager != null)
				{
					GCManager.SubmitAchievement("TODO",100f);
				}
			}
			else
			{
				if (GooglePlayManager.Instance != null)
				{
					GooglePlayManager.SubmitAchievement("GPG_ACHIEVEMENT_ID_FAIR_PLAYER");
				}				
			}

			SWDebug.Log("Achievement: Fair Player");
		}
	}

	/// <summary>
	/// Only the exact win counts of 25, 50, 150 and 300 pick an ID. Any other count leaves
	/// achievementID null, and nothing is sent.
	/// </summary>
	public static void CheckAchievementOnlineGameWins()
	{
		string achievementID = null;

		if (SWGM.shared.sgGamesOnlineWon == 25) {
			if (SWProjectSettings.androidVersion == AndroidVersion.Amazon) {
				achievementID = "TODO";
			}
			else {
				achievementID = "GPG_ACHIEVEMENT_ID_ONLINE_WINS_25";
			}
		}
		else if (SWGM.shared.sgGamesOnlineWon == 50) {
			if (SWProjectSettings.androidVersion == AndroidVersion.Amazon) {
				achievementID = "TODO";
			}
			else {
				achievementID = "GPG_ACHIEVEMENT_ID_ONLINE_WINS_50";
			}
		}
		else if (SWGM.shared.sgGamesOnlineWon == 150)
		{
			if (SWProjectSettings.androidVersion == AndroidVersion.Amazon) {
				achievementID = "TODO";
			}
			else {
				achievementID = "GPG_ACHIEVEMENT_ID_ONLINE_WINS_150";
			}
		}
		else if (SWGM.shared.sgGamesOnlineWon == 300)
		{
			if (SWProjectSettings.androidVersion == AndroidVersion.Amazon) {
				achievementID = "TODO";
			}
			else {
				achievementID = "GPG_ACHIEVEMENT_ID_ONLINE_WINS_300";
			}
		}

		if (achievementID != null) {
			// The platform is checked again here to pick the service, in the same way as the other
			// achievement methods.
			if (SWProjectSettings.androidVersion == AndroidVersion.Amazon) {
				SWGameCircleManager GCManager = FindObjectOfType(typeof(SWGameCircleManager)) as SWGameCircleManager;

				if (GCManager != null) {
					GCManager.SubmitAchievement(achievementID, 100f);
				}
			}
			else {
				if (GooglePlayManager.Instance != null) {
					GooglePlayManager.SubmitAchievement(achievementID);
				}
			}

			SWDebug.Log("Achievement unlocked:"+achievementID);
		}
	}
	#endregion
}
