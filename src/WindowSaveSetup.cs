/*
 * Shows a popup for saving the current ship setup into one of three slots; while it is open, game
 * touches are disabled and the static flag is true, and every way out goes through DestroySelf,
 * which turns touches back on.
 */
using UnityEngine;

public class WindowSaveSetup : MonoBehaviour
{
	public static bool WindowSaveSetupShowing = false;
	private bool backKeyPressed;
	public tk2dSlicedSprite background;

	void Start ()
	{
		//backgroundPopUp
		if (background != null) {
			tk2dCamera cam = FindObjectOfType(typeof(tk2dCamera)) as tk2dCamera;
			background.dimensions = cam.TargetResolution;
		}
		if (SWGM.shared.msc != null) {
			SWGM.shared.msc.DisableGameTouches ();
		}
		WindowSaveSetupShowing = true;
	}

	void Update ()
	{
		if (!backKeyPressed && Input.GetKeyUp (KeyCode.Escape)) {
			backKeyPressed = true;
			DestroySelf ();
		}
	}

	public void SaveSlot1 ()
	{
		SWGM.shared.msc.hudButtonsPlaceShip.SaveSlot1 ();
		DestroySelf ();
	}

	public void SaveSlot2 ()
	{
		SWGM.shared.msc.hudButtonsPlaceShip.SaveSlot2 ();
		DestroySelf ();
	}
	
	public void SaveSlot3 ()
	{
		SWGM.shared.msc.hudButtonsPlaceShip.SaveSlot3 ();
		DestroySelf ();
	}

	public void Cancel ()
	{
		DestroySelf ();
	}

	void DestroySelf ()
	{
		// Destruction is deferred to the end of the frame, so the code after this still runs and
		// re-enables touches.
		DestroyObject (gameObject);
		if (SWGM.shared.msc != null) {
			SWGM.shared.msc.EnableGameTouches ();
		}
		WindowSaveSetupShowing = false;
	}
}
