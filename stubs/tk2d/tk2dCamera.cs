// Stand-in for 2D Toolkit (tk2d): the tk2d camera, camera anchors and tk2dSystem, written from the
// calls in src/. The camera measures the screen (UnityEngine.Screen) through the Unity camera on
// its object, so its sizes agree with Camera.ScreenToWorldPoint.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	// The Unity camera that draws; one is added when the object has none.
	public Camera ScreenCamera { get { return GetComponent<Camera>(); } }

	void Awake() { if (GetComponent<Camera>() == null) gameObject.AddComponent<Camera>(); }

	// The screen size in pixels.
	public Vector2 TargetResolution { get { return new Vector2(Screen.width, Screen.height); } }

	// The screen size in world units.
	public Vector2 ScaledResolution
	{
		get
		{
			Camera cam = ScreenCamera;
			float unit = cam != null ? cam.orthographicSize * 2 / Screen.height : 1;
			return TargetResolution * unit;
		}
	}

	// The visible area in world units, centred on the camera.
	public Rect ScreenExtents
	{
		get
		{
			Vector2 s = ScaledResolution;
			return new Rect(transform.position.x - s.x / 2, transform.position.y - s.y / 2, s.x, s.y);
		}
	}
}

// Anchors an object to a camera's screen. src only sets its camera and reads its pixel offset; with
// nothing drawn, the stand-in does not move the object.
public class tk2dCameraAnchor : MonoBehaviour
{
	public Camera AnchorCamera { get; set; }
	public Vector2 AnchorOffsetPixels { get; set; }
}

public static class tk2dSystem
{
	// The asset platform ("2x", "4x") the sprite collections load for.
	public static string CurrentPlatform { get; set; } = "";
}
