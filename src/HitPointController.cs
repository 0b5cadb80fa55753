/*
 * Shows the marker for a hit on a grid tile. An active marker pulses its glow between half and
 * full alpha and its circle between normal and 1.2 scale, then plays the hit sound. An inactive
 * marker strips its animated parts at once and plays the destroyed sound. FinalizeHit ends the
 * pulsing later on, and OnDestroy kills any tweens still bound to the sprites.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class HitPointController : MonoBehaviour {
	
  public tk2dSprite circle;
  public tk2dSprite hitpoint;
  public tk2dSprite glow;

  private GoTween tweenGlow;
  private GoTween tweenCircle;

  public bool isActive = true;
  public float durationTween = 0.5f;

  void Start() {
    if(isActive) {
      if(glow) {
        // The glow starts at half alpha so the ping-pong loop swings from 0.5 to 1 and back, each
        // leg lasting durationTween seconds. An iteration count of -1 repeats it until the tween
        // is destroyed.
        glow.color = new Color(1, 1, 1, 0.5f);
        tweenGlow = Go.to(glow, durationTween, new GoTweenConfig()
        .setEaseType(GoEaseType.SineInOut)
        .colorProp("color", new Color(1, 1, 1, 1), false)
        .setIterations(-1, GoLoopType.PingPong));
      }
      if(circle) {    
        tweenCircle = Go.to(circle, durationTween, new GoTweenConfig()
        .setEaseType(GoEaseType.SineInOut)
        .vector3Prop("scale", new Vector3(1.2f, 1.2f, 1), false)
        .setIterations(-1, GoLoopType.PingPong));
      }
      MasterAudio.PlaySound("ShipHit");
    } else {
      FinalizeHit();
      MasterAudio.PlaySound("ShipDestroyed");
    }
  }

  void OnDestroy() {
    Go.killAllTweensWithTarget(glow);
    Go.killAllTweensWithTarget(circle);
  }

  /// <summary>
  /// The tweens are destroyed before their target sprites, and every reference is nulled, so
  /// calling this again, or letting OnDestroy run afterwards, finds nothing left to destroy.
  /// </summary>
  public void FinalizeHit() {
    if(tweenGlow != null)
      tweenGlow.destroy();
    tweenGlow = null;
    if(tweenCircle != null)
      tweenCircle.destroy();
    tweenCircle = null;
    if(circle != null) DestroyObject(circle.gameObject);
    circle = null;
    if(glow != null) DestroyObject(glow.gameObject);
    glow = null;
  }

}
