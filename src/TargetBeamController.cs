/*
 * Draws two crosshair beams over the grid. During player aiming, SetPosition snaps them to tile
 * centres and fades them in or out. For opponent shots, AITweenToShotStart sweeps them from a far
 * corner to the target in time with a warning sound, and AITweenToShotFinished fades them and
 * reports back to the game loop. In non-AI games, shots arriving out of order wait in shotList
 * until curNetworkIndex reaches their networkShotIndex.
 */
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class TargetBeamController : MonoBehaviour {
	
	public tk2dSlicedSprite xBeam;
	public tk2dSlicedSprite yBeam;
	
	public float durationTweenIn = 0.5f;
	public float durationAiTween = 1f;
	
	GoTween xBeamTweener;
	GoTween yBeamTweener;
	
	/// <summary>
	/// Network shots received while a sweep is running or before their turn.
	/// </summary>
	List<GridTile> shotList;
	Vector2 lastPosition;
	
	/// <summary>
	/// The networkShotIndex expected for the next sweep. It moves up by one for each sweep started
	/// in a non-AI game, and ResetBeam sets it back to zero.
	/// </summary>
	int curNetworkIndex;

	void Start () {
		// Both beams start fully transparent. Each is scaled along y to the grid height so it
		// spans the whole grid.
		lastPosition = new Vector2(0,0);
		xBeam.color = new Color(1,1,1,0);
		yBeam.color = new Color(1,1,1,0);
		float gridHeight = SWGM.shared.msc.curPlayer.gridController.gridHeight;
		xBeam.transform.localScale = new Vector3(1,gridHeight,1);
		yBeam.transform.localScale = new Vector3(1,gridHeight,1);
		
		shotList = new List<GridTile>();
	}

	void OnDestroy() {
		Go.killAllTweensWithTarget(xBeam);
		Go.killAllTweensWithTarget(xBeam.transform);
		Go.killAllTweensWithTarget(yBeam);
		Go.killAllTweensWithTarget(yBeam.transform);
	}

	public void SetPosition(Vector2 pos, bool tileSnap) {
		// The cursor is tested against the other player's grid. gridBounds.y is the top edge, and
		// the grid extends height units downward.
		Rect viewBox = SWGM.shared.msc.curPlayer == SWGM.shared.msc.player_1 ? SWGM.shared.msc.player_2.gridController.gridBounds : SWGM.shared.msc.player_1.gridController.gridBounds;
		
		if(pos.x >= viewBox.x && pos.x <= viewBox.x + viewBox.width && pos.y >= viewBox.y - viewBox.height && pos.y <= viewBox.y) {
			int size = SWGM.shared.msc.curPlayer.gridController.gridTileSize;
			ShowBeam(true);
			
			float tempX = pos.x;
			float tempY = pos.y;
			float deltaX = tempX - viewBox.x;
			// Snaps to the tile centre. With viewBox.x 0, size 40 and pos.x 95: floor(95/40)=2, so
			// x becomes 80+20=100. y works the same way from the bottom edge.
			tempX = viewBox.x + Mathf.Floor(deltaX/size)*size + size*0.5f;
			
			float deltaY = tempY - (viewBox.y - viewBox.height);
			tempY = (viewBox.y - viewBox.height) + Mathf.Floor(deltaY/size)*size + size*0.5f;
			
			// The snap sound plays only when the snapped cell changes, not on every move.
			if(lastPosition.x != tempX || lastPosition.y != tempY) {
				MasterAudio.PlaySound("GridSnap");
				lastPosition = new Vector2(tempX, tempY);
			}
			
			xBeam.transform.position = new Vector3(viewBox.x, tempY, xBeam.transform.position.z);
			yBeam.transform.position = new Vector3(tempX, viewBox.y, yBeam.transform.position.z);
			
		} else {
			ShowBeam(false);
		}
	}
	
	public void ShowBeam(bool show)
	{
		if(show)
		{
			// A non-null tweener means the beam is already fading in, so repeated calls while
			// aiming do not restart the fade.
			if(xBeamTweener == null)
			{
				xBeamTweener = Go.to(xBeam, durationTweenIn, new GoTweenConfig().setEaseType(GoEaseType.SineInOut).colorProp("color", new Color(1,1,1,1)));
			}
			if(yBeamTweener == null)
			{
				yBeamTweener = Go.to(yBeam, durationTweenIn, new GoTweenConfig().setEaseType(GoEaseType.SineInOut).colorProp("color", new Color(1,1,1,1)));
			}
		}
		else
		{
			// Hiding destroys any running fade and sets alpha to 0 at once. The fields are cleared
			// so the next show starts a fresh fade.
			if(xBeamTweener != null)
			{
				xBeamTweener.destroy();
				xBeamTweener = null;
			}
			if(yBeamTweener != null)
			{
				yBeamTweener.destroy();
				yBeamTweener = null;
			}
			xBeam.color = new Color(1,1,1,0);
			yBeam.color = new Color(1,1,1,0);
		}	
	}

	public void AITweenToShotStart(GridTile targetTile)
	{
		// Only non-AI (network) games need ordering. A sweep in progress, shown by a non-null
		// xBeamTweener, or an index other than the expected one sends the shot to the queue.
		if(SWGM.shared.gameType != GAMETYPE.GAME_AI)
		{
			if(xBeamTweener != null || targetTile.networkShotIndex != curNetworkIndex)
			{
				SWDebug.Log("Store shot in List: Index:" + targetTile.networkShotIndex + "Cur Network Index:" + curNetworkIndex);
				shotList.Add(targetTile);
				return;
			}
			else
			{
				curNetworkIndex++;
			}
		}
		
		Vector2 startTileCoords;
		int gridWidth = SWGM.shared.msc.opponent.gridController.gridWidth;
		Rect gridBounds = SWGM.shared.msc.opponent.gridController.gridBounds;
		// The sweep starts from the corner opposite the target's quadrant, with gridWidth used for
		// both axes. With gridWidth 10 and target (2,7): x≤5 and y>5, so it starts at (10,0).
		if(targetTile.x <= gridWidth*0.5f && targetTile.y <= gridWidth*0.5f)
		{
			startTileCoords = new Vector2(gridWidth,gridWidth);
		}
		else if(targetTile.x > gridWidth*0.5f && targetTile.y <= gridWidth*0.5f)
		{
			startTileCoords = new Vector2(0,gridWidth);
		}
		else if(targetTile.x <= gridWidth*0.5f && targetTile.y > gridWidth*0.5f)
		{
			startTileCoords = new Vector2(gridWidth,0);
		}
		else
		{
			startTileCoords = new Vector2(0,0);
		}

		Vector2 startPos = GetRealWorldPosition(startTileCoords);
		Vector2 endPos = GetRealWorldPosition(new Vector2(targetTile.x, targetTile.y));
		
		//play warning sound: 
		float currentShootingSoundTime = DarkTonic.MasterAudio.MasterAudio.PlaySound("AIBeamMovement").ActingVariation.GetComponent<AudioSource>().clip.length;
		
		//set xBeam
   	    xBeam.transform.position = new Vector3(gridBounds.x, startPos.y, xBeam.transform.position.z);
		xBeamTweener = Go.to(xBeam, currentShootingSoundTime, new GoTweenConfig().setEaseType(GoEaseType.SineInOut).colorProp("color", new Color(1,1,1,1)));
		Go.to(xBeam.transform, currentShootingSoundTime, new GoTweenConfig().setEaseType(GoEaseType.SineInOut).vector3Prop("position", new Vector3(gridBounds.x, endPos.y,xBeam.transform.position.z)));	
		
		//set yBeam
		yBeam.transform.position = new Vector3(startPos.x, gridBounds.y, yBeam.transform.position.z);
		// Only the y beam's fade carries the completion callback, which ends the sweep.
		yBeamTweener = Go.to(yBeam, currentShootingSoundTime, new GoTweenConfig().setEaseType(GoEaseType.SineInOut).colorProp("color", new Color(1,1,1,1)).onComplete(
			(obj) => AITweenToShotFinished(targetTile))
		);
		Go.to(yBeam.transform, currentShootingSoundTime, new GoTweenConfig().setEaseType(GoEaseType.SineInOut).vector3Prop("position", new Vector3(endPos.x, gridBounds.y,yBeam.transform.position.z)));		
	}

	public void AITweenToShotFinished(GridTile data)
	{
		GridTile targetTile = data;
		
		if(data != null && targetTile == null)
		{
			SWDebug.LogError("Target Tile is NULL");
		}
		// The fades are started and the fields nulled straight away, so a queued shot can start
		// before the fade-out finishes.
		xBeamTweener = Go.to(xBeam, durationAiTween*0.5f, new GoTweenConfig().setEaseType(GoEaseType.SineInOut).colorProp("color", new Color(1,1,1,0), false));		
		xBeamTweener = null;
		
		yBeamTweener = Go.to(yBeam, durationAiTween*0.5f, new GoTweenConfig().setEaseType(GoEaseType.SineInOut).colorProp("color", new Color(1,1,1,0)).onComplete( (obj) => onBeamTweenComplete()) );
		yBeamTweener = null;
		
		// The game loop is told the sweep has ended as soon as the fade-out begins, not when it
		// completes.
		SWGM.shared.msc.GAMELOOP_aiTweenToShotFinished(targetTile);
	}

	void onBeamTweenComplete()
	{
		// After a fade-out, the queued shot matching curNetworkIndex is started, if there is one.
		// AITweenToShotStart then moves the index on, so the queue drains one shot per sweep.
		if(shotList.Count > 0)
		{
			GridTile targetTile = null;
			foreach(GridTile tile in shotList)
			{
				if(tile.networkShotIndex == curNetworkIndex)
				{
					targetTile = tile;	
					break;
				}
			}
			if(targetTile != null)
			{
				AITweenToShotStart(targetTile);
				shotList.Remove(targetTile);
			}
		}
	}

	public void ResetBeam()
	{
		// Call before a new round of network shots so numbering restarts at zero.
		curNetworkIndex = 0;
	}
	
	Vector2 GetRealWorldPosition(Vector2 tileCoords)
	{
		Rect gridBounds = SWGM.shared.msc.opponent.gridController.gridBounds;
		int tileSize = SWGM.shared.msc.opponent.gridController.gridTileSize;
		// Maps tile coordinates to the tile centre, with y counting down from the top edge. With
		// bounds (0,400), tile size 40 and coords (2,3): x=0+80+20=100, y=400−120−20=260.
		float xNew = gridBounds.x + tileCoords.x * tileSize + tileSize * 0.5f;
		float yNew = gridBounds.y - tileCoords.y * tileSize - tileSize * 0.5f;
		
		return new Vector2(xNew,yNew);
	}

}
