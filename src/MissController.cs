/*
 * Plays the ShipMiss sound when created and, after a 0.5 s delay, fades the cross sprite to white
 * at 34% opacity over durationTween.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class MissController : MonoBehaviour
{
	public tk2dSprite cross;

	public float durationTween = 0.5f;

	private void Start()
	{
		MasterAudio.PlaySound("ShipMiss");
		Go.to(cross, durationTween, new GoTweenConfig().setDelay(0.5f).setEaseType(GoEaseType.SineInOut).colorProp("color", new Color(1f, 1f, 1f, 0.34f)));
	}

	private void Update()
	{
	}
}
