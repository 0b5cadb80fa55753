// Stand-in for EasyTouch (Hedgehog Team): the static gesture events and the Gesture they carry,
// written from the calls in src/. There is no touch screen: the host raises gestures with
// EasyTouch.RaiseTap and EasyTouch.RaiseDrag at screen points (pixels, origin bottom left).
using System;
using UnityEngine;

public class Gesture
{
	public Vector2 position;
	// The object whose collider is under the finger where the touch began (null if none).
	public GameObject pickObject;
}

public static class EasyTouch
{
	public static event Action<Gesture> On_TouchStart, On_TouchUp, On_SimpleTap, On_DragStart, On_Drag, On_DragEnd, On_Swipe;

	// A short touch: touch start, touch up, simple tap.
	public static void RaiseTap(Vector2 screenPos)
	{
		GameObject picked = Pick(screenPos);
		Raise(On_TouchStart, screenPos, picked);
		Raise(On_TouchUp, screenPos, picked);
		Raise(On_SimpleTap, screenPos, picked);
	}

	// A finger moved from one point to another in steps of a few pixels, as a finger's frames come:
	// a drag of the picked object when the touch began on one (drag start, drags, drag end), else a
	// swipe; touch start first, touch up last.
	public static void RaiseDrag(Vector2 from, Vector2 to)
	{
		int steps = Math.Max(1, (int)Math.Ceiling(Vector2.Distance(from, to) / 4));
		GameObject picked = Pick(from);
		Raise(On_TouchStart, from, picked);
		if (picked != null) Raise(On_DragStart, from, picked);
		for (int i = 1; i <= steps; i++)
			Raise(picked != null ? On_Drag : On_Swipe, from + (to - from) * ((float)i / steps), picked);
		if (picked != null) Raise(On_DragEnd, to, picked);
		Raise(On_TouchUp, to, picked);
	}

	// As in Unity, a handler's exception is logged and the next gesture still comes.
	static void Raise(Action<Gesture> handlers, Vector2 pos, GameObject picked)
	{
		if (handlers == null) return;
		try { handlers(new Gesture { position = pos, pickObject = picked }); }
		catch (Exception e) { Debug.LogException(e); }
	}

	// The nearest collider hit by the main camera's ray through the point.
	static GameObject Pick(Vector2 pos)
	{
		Camera cam = Camera.main;
		if (cam == null) return null;
		Ray ray = cam.ScreenPointToRay(pos);
		GameObject best = null;
		float dist = float.MaxValue;
		foreach (Collider c in UnityEngine.Object.FindObjectsOfType<Collider>())
		{
			RaycastHit hit;
			if (c.Raycast(ray, out hit, float.MaxValue) && hit.distance < dist) { dist = hit.distance; best = c.gameObject; }
		}
		return best;
	}
}
