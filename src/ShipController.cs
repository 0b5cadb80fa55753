/*
 * Controls one ship on a placement grid. Touch events let a player drag it with grid snapping,
 * tint it red while its tiles overlap another ship, and tap it to turn it 90 degrees. Its shape is
 * measured once, by raycasting its collider when shipSize is zero, and is then kept as
 * normalizedShipPoints plus a center. GetOccupiedTilesByGrid uses these to give the grid tiles for
 * any position. Rotations must turn those points in step with the transform, and SetOccupiedTiles
 * recomputes tiles and, during setup, sends the new pose to the other peer. A representing sprite
 * with per-tile hit-point sprites is built from the same points and pulsed by a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class ShipController : MonoBehaviour {
	
	[HideInInspector]
	public PlayerController playerController;
	[HideInInspector]
	public tk2dSprite sprite;
	[HideInInspector]
	public GridController gridController;
	
	/// <summary>
	/// Grid coordinates as (x, y), with x counted from the grid's left edge and y from its top
	/// edge, the order the measuring scan produces.
	/// </summary>
	public List<Vector2> occupiedTiles;
	private Vector2 lastDragPosition;
	
	public bool touchEnabled = true;
	
	public tk2dSprite representingSprite;
	public MeshRenderer rendererSprite;
	
	public List<AIShipPattern> aiListShipPatterns;
	
	/// <summary>
	/// Tile offsets from the ship's bounding-box corner with y pointing up. For example, a
	/// horizontal three-tile ship is (0,0), (1,0), (2,0).
	/// </summary>
	public List<Vector2> normalizedShipPoints;
	public Vector2 centerNormalizedShipPoints = Vector2.zero;
	/// <summary>
	/// Extent minus one in each axis, so that three-tile ship has size (2, 0).
	/// </summary>
	public Vector2 sizeNormalizedShipPoints = Vector2.zero;
	
	[HideInInspector()]
	public List<GameObject> listHitPoints;
	public List<tk2dSlicedSprite> listRepresentingSpriteHitPoints;
	
	private Collider mCollider;
	
	/// <summary>
	/// Zero means the shape has not been measured yet. The first SetOccupiedTiles call fills it
	/// with the tile count, and later calls reuse the stored shape.
	/// </summary>
	public int shipSize;
	public int shipDamage;
	public int shipID;

	/// <summary>
	/// Fraction of the box (size + 1) that picks which point becomes the center, the point that
	/// sits on the grid tile under the ship's local position.
	/// </summary>
	public Vector2 anchorPoint;
	
	
	void Awake(){
		occupiedTiles = new List<Vector2>();
		sprite = GetComponent<tk2dSprite>();
		mCollider = sprite.GetComponent<Collider>();
		listHitPoints = new List<GameObject>();
		rendererSprite = sprite.GetComponent<MeshRenderer>();
	}

	// Use this for initialization
	void Start () {
		// The sprite may already be set in the inspector or by SetNormalizedShipPoints, which also
		// creates it when missing.
		if(representingSprite == null){
			CreateRepresentingSprite();
		}
		
		lastDragPosition = new Vector2(0,0);
  	}
	
	/// <summary>
	/// Parented to this transform, so it moves and rotates with the ship and shows the same sprite
	/// id.
	/// </summary>
	void CreateRepresentingSprite(){
		GameObject sp = ((GameObject)Instantiate(Resources.Load("Prefabs/BSSprite"), Vector3.zero, Quaternion.identity));
		representingSprite = sp.GetComponent<tk2dSprite>();
		representingSprite.SetSprite(sprite.spriteId);
		sp.transform.parent = transform;  
	}
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// EasyTouch events are static, so every ship receives every gesture. Each handler checks
	/// pickObject so that only the touched ship reacts, and OnDisable and OnDestroy remove the
	/// handlers again.
	/// </summary>
	void OnEnable(){ 
		EasyTouch.On_TouchStart += On_TouchStart;
		EasyTouch.On_Drag += On_Drag; 
		EasyTouch.On_DragStart+=On_DragStart;
		EasyTouch.On_DragEnd += On_DragEnd;
		EasyTouch.On_SimpleTap += On_SimpleTap;
	}
	
	void OnDisable(){
		EasyTouch.On_TouchStart -= On_TouchStart;
		EasyTouch.On_Drag -= On_Drag;
		EasyTouch.On_DragStart -= On_DragStart;
		EasyTouch.On_DragEnd -= On_DragEnd;
		EasyTouch.On_SimpleTap -= On_SimpleTap;
	}
	
	void OnDestroy(){
		EasyTouch.On_TouchStart -= On_TouchStart;
		EasyTouch.On_Drag -= On_Drag;
		EasyTouch.On_DragStart -= On_DragStart;
		EasyTouch.On_DragEnd -= On_DragEnd;
		EasyTouch.On_SimpleTap -= On_SimpleTap;
	}
	
	void On_SimpleTap (Gesture gesture)
	{
		if(touchEnabled && gesture.pickObject == gameObject){
			RotateShip();
			MasterAudio.PlaySound("ButtonDownDefault");
		}
	}
	public void On_TouchStart(Gesture gesture){
		if(touchEnabled && gesture.pickObject == gameObject){
			
		}
	}
	void On_DragStart(Gesture gesture){
		if(touchEnabled && gesture.pickObject == gameObject){
			// Moves the ship one unit toward the camera while it is dragged. On_DragEnd adds the
			// unit back.
			transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 1);
		}
	}
	public void On_Drag(Gesture gesture){
		if(touchEnabled && gesture.pickObject == gameObject){		
			// The ship takes whatever position gridController.ShipHitsBounds gives for the
			// finger's world point.
			transform.position = gridController.ShipHitsBounds(sprite, Camera.main.ScreenToWorldPoint(gesture.position));
			
			// The snap sound plays only when x or y differs from the last played position, so
			// holding still stays silent.
			if(transform.position.x != lastDragPosition.x || transform.position.y != lastDragPosition.y){
				MasterAudio.PlaySound("GridSnap");
				lastDragPosition = new Vector2(transform.position.x, transform.position.y);
			}
			
			// Compares this ship's tiles at its current pose with the stored tiles of the other
			// ships. The result only changes the tint.
			if(CollidesWithOtherShip()){
				sprite.color = new Color(1,0,0,1);
			}else{
				sprite.color = new Color(1,1,1,1);
			
			}
		}
	}
	void On_DragEnd(Gesture gesture){
		if(touchEnabled && gesture.pickObject == gameObject){	
			// Rounds local x and y onto the grid and restores z, then recomputes the tiles for the
			// dropped pose.
			transform.localPosition = new Vector3(gridController.RoundLocalGridWise(transform.localPosition.x),gridController.RoundLocalGridWise(transform.localPosition.y), transform.localPosition.z+1);
			SetOccupiedTiles();
			sprite.color = new Color(1,1,1,1);
		}
	}
	
	
	/// <summary>
	/// Sets the occupied tiles.
	/// </summary>
	
	public void SetOccupiedTiles(bool sendRPC = true, bool isFirstTime = true){//GAMESETUP if necessary
		
		if(occupiedTiles == null){
			occupiedTiles = new List<Vector2>();
		}
		// Measuring pass: a ray is cast from 15 units in front of each tile center along +z
		// against this ship's collider only. Tile size is scaled by the grid's x scale. On a
		// 10-wide grid the first probe x is center - 5t + t/2.
		if(shipSize==0){
			float tileSize = gridController.gridTileSize*gridController.transform.localScale.x;
			float xMin = gridController.transform.position.x - (gridController.gridWidth*tileSize)*0.5f;
			float yMax = gridController.transform.position.y + (gridController.gridHeight*tileSize)*0.5f;
			float y = yMax;

			for(int columnIterator = 0; columnIterator < gridController.gridHeight; columnIterator++){
				
				float x = xMin;
				
				for(int rowIterator = 0; rowIterator < gridController.gridWidth; rowIterator++){
					
					Vector3 testPosition = new Vector3(x+tileSize*0.5f,y-tileSize*0.5f, transform.position.z-15);
	
					Ray testRay = new Ray(testPosition, Vector3.forward);

					RaycastHit hit = new RaycastHit();
					if(mCollider.Raycast(testRay, out hit, 1000)){
						occupiedTiles.Add(new Vector2(rowIterator,columnIterator));
					}
					x+=tileSize;
				}
				y-=tileSize;
			}
			
			// A count that differs from the expected count for a known name is logged and reported
			// through SWFlurryHelper. The measured count is still used.
			if((name.Equals("ship_Cruiser") && occupiedTiles.Count!=4) ||
				(name.Equals("ship_Carrier") && occupiedTiles.Count!=6) ||
				(name.Equals("ship_Submarine") && occupiedTiles.Count!=4) ||
				(name.Equals("ship_Destroyer") && occupiedTiles.Count!=3) ||
				(name.Equals("ship_Battleship") && occupiedTiles.Count!=5) ||
				(name.Equals("ship_Patrolboat") && occupiedTiles.Count!=2)){
				Debug.LogError("! "+name+" has wrong Size: "+occupiedTiles.Count);
				Dictionary<string, string> flurryParams = new Dictionary<string, string>();
				flurryParams.Add("Version", Application.version);
				flurryParams.Add("Ship", name+" size:"+occupiedTiles.Count);
				SWFlurryHelper.LogEvent("error.shipsizeWrong", flurryParams);
			}
		}
		
		// Runs only on the measuring call. It fixes shipSize, builds the normalized points and
		// hit-point sprites, and gives this ship to the opposing side's AI, if one exists, so it
		// can build its patterns.
		if(shipSize==0){ 
			shipSize = occupiedTiles.Count;
		
			SetNormalizedShipPoints();
			if(playerController == SWGM.shared.msc.player_1 && SWGM.shared.msc.player_2.ai!=null){
				SWGM.shared.msc.player_2.ai.CreateAIShipPatternList(this);
			}
			if(playerController == SWGM.shared.msc.player_2 && SWGM.shared.msc.player_1.ai!=null){
				SWGM.shared.msc.player_1.ai.CreateAIShipPatternList(this);
			}
			
		}
		// Replaces the raycast list with tiles derived from the points and the grid tile under the
		// ship, so later calls never raycast.
		occupiedTiles = GetOccupiedTilesByGrid();
		
		// Sends only when sendRPC is set, the game is in GAMESETUP and curPlayer is the side this
		// device plays. UNet or TNet carries it in online, wifi and friends games, and a
		// NetworkView RPC carries it otherwise.
		if(sendRPC && SWGM.shared.msc.gameState == GameState.GAMESETUP){
				if((SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_1 && SWGM.shared.msc.curPlayer == SWGM.shared.msc.player_1) || //send it ONLY if the ship belongs to the local player
					(SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_2 && SWGM.shared.msc.curPlayer == SWGM.shared.msc.player_2)){
					//send RPC
					if(SWGM.shared.gameType == GAMETYPE.GAME_ONLINE || SWGM.shared.gameType == GAMETYPE.GAME_WIFI || SWGM.shared.gameType == GAMETYPE.GAME_ONLINE_WITH_FRIENDS){
						//ONLINE
						SWDebug.Log("SEND: RFC_SetShipPosition");
						if(SWNetworkManager.useUNetNetworking) {
							UNetManager.current.RPC_SendSetShipPosition(transform.localPosition, transform.localRotation, shipID);
						}else{
							SWGM.shared.networkManager.tno.Send("RFC_SetShipPosition", TNet.Target.Others, new object[]{transform.localPosition, transform.localRotation,shipID});
						}
					}else{
						SWDebug.Log("SEND: RPC_SetShipPosition");
						SWGM.shared.networkManager.GetComponent<NetworkView>().RPC("RPC_SetShipPosition", RPCMode.Others, new object[]{transform.localPosition, transform.localRotation,shipID});
					}
				}
		
		}
		
	}
	/// <summary>
	/// Same probe grid as the measuring pass, but with the unscaled gridTileSize and a debug line
	/// drawn to each hit. It returns a new list and leaves occupiedTiles alone.
	/// </summary>
	List<Vector2> GetCollidingTiles(){
		
		List<Vector2> tmpOccupiedTiles = new List<Vector2>();
		
		float xMin = gridController.transform.position.x - (gridController.gridWidth*gridController.gridTileSize) * 0.5f;
		float yMax = gridController.transform.position.y + (gridController.gridHeight*gridController.gridTileSize) * 0.5f;
		float y = yMax;
		
		for(int columnIterator = 0; columnIterator < gridController.gridHeight; columnIterator++){
			
			float x = xMin;
			
			for(int rowIterator = 0; rowIterator < gridController.gridWidth; rowIterator++){
				
				Vector3 testPosition = new Vector3(x+gridController.gridTileSize*0.5f,y-gridController.gridTileSize*0.5f, transform.position.z-15);
				
				Ray testRay = new Ray(testPosition, Vector3.forward*100);
				
				
				RaycastHit hit = new RaycastHit();
				if(mCollider.Raycast(testRay, out hit, 1000)){
					Debug.DrawLine(testRay.origin, hit.point, new Color(1f, .75f, .75f, 1f), 1);
					
					tmpOccupiedTiles.Add(new Vector2(rowIterator,columnIterator));	
				}
				x+=gridController.gridTileSize;
			}
			y-=gridController.gridTileSize;
		}
		
		return tmpOccupiedTiles;
	}
	/// <summary>
	/// Returns true at the first tile shared with any other object tagged "ship" in the owner's
	/// listShips, and false if none is shared.
	/// </summary>
	public bool CollidesWithOtherShip(){
		
		List<Vector2> tmpOccupiedTiles = GetOccupiedTilesByGrid();
	
		foreach(GameObject ship in playerController.listShips){
			if(ship.tag=="ship" && gameObject != ship){
				foreach(Vector2 v in tmpOccupiedTiles){
					ShipController sc = ship.GetComponent<ShipController>();
					foreach(Vector2 v2 in sc.occupiedTiles){
						if(v == v2){
							return true;
						}
					}
				}
				
			}
		}
		
		return false;
	
	}
	/// <summary>
	/// The points must turn with the transform before SetOccupiedTiles runs, or the tiles would be
	/// computed for the old orientation.
	/// </summary>
	void RotateShip(){
		transform.Rotate(new Vector3(0,0,90));
		gridController.KeepShipWithinLocalBounds(sprite);
		RotateShipPointsCCW();
		SetOccupiedTiles();
	}
	/// <summary>
	/// Turns the points 90° CCW once per step from the current z to the new z, wrapping past 360.
	/// Example: 270 to 90 becomes 270 to 450, so two steps. Angles count to the nearest quarter
	/// turn, so 89.99 is 90 and 359.99 is 0. Tiles are not recomputed here.
	/// </summary>
	public void SetShipRotation(Quaternion rotation){
		float newZ = Mathf.Round(rotation.eulerAngles.z / 90f) * 90f % 360f;
		float curZ = Mathf.Round(transform.localRotation.eulerAngles.z / 90f) * 90f % 360f;
		
		if(newZ < curZ){
			newZ += 360;
		}
		for(float rotZ = curZ; rotZ < newZ ; rotZ+= 90){
			RotateShipPointsCCW();
		}
		
		// The exact incoming rotation is applied. Only the point turning uses the rounded angles.
		transform.localRotation = rotation;
	
	}
	/// <summary>
	/// Hides the hit-point sprites, shows the ship half transparent and tints the representing
	/// sprite red.
	/// </summary>
	public void SetShipDestroyed(){
		StopRepresentingSpriteAnimation();
		foreach(tk2dSlicedSprite hitPointSprite in listRepresentingSpriteHitPoints){
			hitPointSprite.color = new Color(
				hitPointSprite.color.r,
				hitPointSprite.color.g,
				hitPointSprite.color.b,
				0);
		}
		GetComponent<Renderer>().enabled = true;
		sprite.color = new Color(1,1,1,0.5f);
		representingSprite.color = new Color(1,0.1f,0.1f,1);
		
		// Finalizes only active hit points, then clears the list, so a second call finalizes
		// nothing.
		foreach(GameObject hp in listHitPoints){
			HitPointController hpc = hp.GetComponent<HitPointController>();
			if(hpc.isActive){
				hpc.FinalizeHit();
			}
		}
		listHitPoints.Clear();
	}
	/// <summary>
	/// The bounds start at the grid size and at zero, so the first tile sets both.
	/// </summary>
	void SetNormalizedShipPoints(){
		float miny = gridController.gridHeight;
		float maxy = 0;
		float minx = gridController.gridWidth;
		float maxx = 0;
		
		//gets concise min max dim of shipPoints
		foreach(Vector2 vec in occupiedTiles){
			if(vec.x <= minx){
				minx = vec.x;
			}
			if(vec.x >= maxx){
				maxx = vec.x;
			}
			if(vec.y <= miny){
				miny = vec.y;
			}
			if(vec.y >= maxy){
				maxy = vec.y;
			}
		}
		
		Vector2 minPoint = new Vector2(minx,miny);
		Vector2 maxPoint = new Vector2(maxx, maxy);
		
		//gets size of ship in "Points"
		sizeNormalizedShipPoints.x = maxPoint.x - minPoint.x;
		sizeNormalizedShipPoints.y = maxPoint.y - minPoint.y;
		
		
		
		
		
		
		if(normalizedShipPoints == null){
			normalizedShipPoints = new List<Vector2>();
		}else{
			normalizedShipPoints.Clear();
		}
		//calculates center point 
		centerNormalizedShipPoints = new Vector2(Mathf.Floor((sizeNormalizedShipPoints.x+1)*anchorPoint.x), Mathf.Floor((sizeNormalizedShipPoints.y+1)*anchorPoint.y));

		
		// Spaces the hit-point sprites at 0.8 of a tile inside the representing sprite.
		float gridMultiplier = 0.8f; //modifies sprite size
		float gridTileSize = gridController.gridTileSize * gridMultiplier;
		
		listRepresentingSpriteHitPoints = new List<tk2dSlicedSprite>();
		
		if(representingSprite == null){
			CreateRepresentingSprite();
		}
		
		// y is flipped so points grow upward. Trace: tiles (2,5), (3,5), (4,5) give size (2,0) and
		// points (0,0), (1,0), (2,0). With anchorPoint (0.5, 0.5) the center is (floor(1.5),
		// floor(0.5)) = (1, 0).
		foreach(Vector2 vec in occupiedTiles){
			
			//these need to be inverted for y
			Vector2 calcVector = new Vector2(vec.x - minx,
			    sizeNormalizedShipPoints.y-(vec.y-miny));	//invert y calc  
			
			normalizedShipPoints.Add(calcVector);
			
			//SET REPRESENTING SPRITE
			
				GameObject spGo = ((GameObject)Instantiate(Resources.Load("Prefabs/BSShipHitPoint"), Vector3.zero, Quaternion.identity));
				spGo.transform.parent = representingSprite.transform; 
				// Positions are relative to the center point, so that point sits at the
				// representing sprite's origin. Each sprite starts inactive at half alpha.
				spGo.transform.localPosition = new Vector3((calcVector.x-centerNormalizedShipPoints.x)*gridTileSize, 
				                                      (calcVector.y - centerNormalizedShipPoints.y)*gridTileSize, 1);
				tk2dSlicedSprite sp = spGo.GetComponent<tk2dSlicedSprite>();
				
					Color col = Color.white;
					sp.color = new Color(col.r,col.g,col.b,0.5f);
					listRepresentingSpriteHitPoints.Add (sp);
					sp.gameObject.SetActive(false);
		
		}
	}
	public void RotateShipPointsCCW(){
		normalizedShipPoints = AI.Rotate2dPointsCCW(normalizedShipPoints,sizeNormalizedShipPoints.y);
		
		// The center (cx, cy) becomes (size.y - cy, cx) and the sizes swap. Example: center (1,0)
		// with size (2,0) becomes center (0,1) with size (0,2).
		centerNormalizedShipPoints = new Vector2( -centerNormalizedShipPoints.y + sizeNormalizedShipPoints.y, centerNormalizedShipPoints.x);

		//flip for switched axis
		float temp = sizeNormalizedShipPoints.x ;
		sizeNormalizedShipPoints.x = sizeNormalizedShipPoints.y;
		sizeNormalizedShipPoints.y = temp;
	}
	
	public List<Vector2> GetOccupiedTilesByGrid(){
		
		List<Vector2> tmpOccupiedTiles = new List<Vector2>();
		
		GridTile gt = gridController.GetGridTileAtLocalPosition(transform.localPosition);
		
		foreach(Vector2 v in normalizedShipPoints){
			
			Vector2 tilePos;
			tilePos = new Vector2();
			
			// x adds the point offset and y subtracts it, because points grow upward while grid y
			// grows downward. Example: with grid tile (3,5), center (1,0) and points (0,0), (1,0),
			// (2,0), the tiles are (2,5), (3,5), (4,5).
			tilePos.x = gt.x-centerNormalizedShipPoints.x+v.x;
			tilePos.y = gt.y-v.y+(centerNormalizedShipPoints.y);
			tmpOccupiedTiles.Add(tilePos);
		}
		
		return tmpOccupiedTiles;
	}
	
	public void StartRepresentingSpriteAnimation(int position){
		representingSprite.color = new Color(
			representingSprite.color.r,
			representingSprite.color.g,
			representingSprite.color.b,
			1); 
		foreach(tk2dSlicedSprite sp in listRepresentingSpriteHitPoints){
			sp.color = new Color(
			sp.color.r,
			sp.color.g,
			sp.color.b,
			0);
		}
		
		// The start is staggered by position: position 2 waits 3 seconds.
		StartCoroutine(delayedRepSpriteAnimationStart(position * 1.5f));
	}
	IEnumerator delayedRepSpriteAnimationStart(float delay){
		yield return new WaitForSeconds(delay);
		// Loops until stopped. It fades the ship sprite out and the hit points to half over 0.5 s,
		// waits 1 s, reverses, then waits 8 s. The hit points take the ship sprite's RGB.
		while(true){
		
			Go.to(representingSprite, 0.5f, new GoTweenConfig()
		         .colorProp("color", new Color(representingSprite.color.r,representingSprite.color.g,representingSprite.color.b,0)));
        
			foreach(tk2dSlicedSprite slsp in listRepresentingSpriteHitPoints){
				Go.to(slsp, 0.5f, new GoTweenConfig()
			         .colorProp("color", new Color(representingSprite.color.r,representingSprite.color.g,representingSprite.color.b, 0.5f)));
	        }
		   	yield return new WaitForSeconds(1);
			Go.to(representingSprite, 0.5f, new GoTweenConfig()
		          .colorProp("color", new Color(representingSprite.color.r,representingSprite.color.g,representingSprite.color.b,1 )));
		
			foreach(tk2dSlicedSprite slsp in listRepresentingSpriteHitPoints){
				Go.to(slsp, 0.5f, new GoTweenConfig()
			         .colorProp("color", new Color(representingSprite.color.r,representingSprite.color.g,representingSprite.color.b, 0)));
	        }
		  	yield return new WaitForSeconds(8);
		}
	}
	/// <summary>
	/// Stops every coroutine on this component, then kills the tweens, so alphas stay wherever they
	/// were.
	/// </summary>
	public void StopRepresentingSpriteAnimation(){
		StopAllCoroutines();
		Go.killAllTweensWithTarget(representingSprite);
		foreach(tk2dSlicedSprite slsp in listRepresentingSpriteHitPoints){
			Go.killAllTweensWithTarget(slsp);
		}
	}
	
	public Hashtable GetShipPositionData(){
		Hashtable data = new Hashtable();
		
		data.Add("x", transform.localPosition.x);
		data.Add("y", transform.localPosition.y);
		data.Add("z", transform.localPosition.z);
		// The x, y and z values are local, while rot is the world-space z angle.
		data.Add("rot", transform.eulerAngles.z);
		
		return data;
	}
	
	/// <summary>
	/// The keys x, y, z and rot must all be present, since the Dictionary indexer throws on a
	/// missing key.
	/// </summary>
	public void SetShipPositionByData(Dictionary<string, object> dict){
		Vector3 pos = Vector3.zero;
		pos.x = SWHelper.SafeFloatCast(dict["x"]);
		pos.y = SWHelper.SafeFloatCast(dict["y"]);
		pos.z = SWHelper.SafeFloatCast(dict["z"]);
		
		// Keeps the current x and y euler angles and takes only z from the data.
		Quaternion rot = Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x,transform.rotation.eulerAngles.y, SWHelper.SafeFloatCast(dict["rot"])));
		
		transform.localPosition = pos;
		// The rotation goes first, so the points are turned before SetOccupiedTiles derives the
		// tiles and possibly sends them.
		SetShipRotation(rot);
		SetOccupiedTiles();
	}
}
