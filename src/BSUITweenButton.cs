using UnityEngine;

/// <summary>
/// A menu button that its MenuController scales out (hideButton) and back in (showButton) over the
/// given seconds, 0 meaning at once. While hidden its collider is off, so it takes no touches.
/// </summary>
public class BSUITweenButton : MonoBehaviour
{
	private Vector3 shownScale;

	private void Awake()
	{
		shownScale = transform.localScale;
	}

	public void hideButton(float duration)
	{
		Tween(Vector3.zero, duration, false);
	}

	public void showButton(float duration)
	{
		Tween(shownScale, duration, true);
	}

	/// <summary>Back to shown at once, stopping any tween.</summary>
	public void ResetButton()
	{
		Tween(shownScale, 0f, true);
	}

	private void Tween(Vector3 scale, float duration, bool touchable)
	{
		Go.killAllTweensWithTarget(transform);
		Collider c = GetComponent<Collider>();
		if (c != null) c.enabled = touchable;
		if (duration > 0f)
			Go.to(transform, duration, new GoTweenConfig().setEaseType(GoEaseType.QuadInOut).vector3Prop("localScale", scale));
		else
			transform.localScale = scale;
	}
}
