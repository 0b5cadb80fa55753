/*
 * Loops a pair of bubble sprites. Both start transparent, the left fades in over one second, then
 * the right fades in. After a one-second delay both fade out together, and the right fade-out's
 * onComplete starts the cycle again. Only the tween completion callbacks move the chain forward.
 */
using UnityEngine;

public class ShareButtonAnimationScript : MonoBehaviour {
	
	public tk2dSprite leftBubble;
	public tk2dSprite rightBubble;
	
	/// <summary>
	/// Alpha is zeroed first so each fade starts from invisible. The false passed to colorProp
	/// makes the target an absolute colour, not an offset.
	/// </summary>
	void Start(){
		leftBubble.color = new Color(1,1,1,0);
		rightBubble.color = new Color(1,1,1,0);
		
		startBubbles();
	}
	
	void startBubbles(){
		//open up bubbles
		GoTween leftBubbleTween = Go.to(leftBubble, 1, new GoTweenConfig()
		                                .setEaseType(GoEaseType.QuadOut)
		                                .colorProp("color", new Color(1,1,1,1), false)
		                                .onComplete(obj => showRightBubble())
		                                );
	}
	
	void showRightBubble(){
		GoTween rightBubbleTween = Go.to(rightBubble, 1, new GoTweenConfig()
		                                 .setEaseType(GoEaseType.QuadOut)
		                                 .colorProp("color", new Color(1,1,1,1), false)
		                                 .onComplete(obj => closeBothBubbles())
		                                 );
	}
	
	void closeBothBubbles(){
		//close down bubbles
		GoTween leftBubbleTween = Go.to(leftBubble, 1, new GoTweenConfig()
		                                .setDelay(1)
		                                .setEaseType(GoEaseType.QuadOut)
		                                .colorProp("color", new Color(1,1,1,0), false)
		                                );
		GoTween rightBubbleTween = Go.to(rightBubble, 1, new GoTweenConfig()
		                                 .setDelay(1)
		                                 .setEaseType(GoEaseType.QuadOut)
		                                 .colorProp("color", new Color(1,1,1,0), false)
		                                 .onComplete(obj => startBubbles())
		                                 );
	}
	
	/// <summary>
	/// Killing both sprites' tweens also cuts the onComplete chain, which would otherwise go on
	/// starting new tweens after this object is gone.
	/// </summary>
	void OnDestroy(){
		Go.killAllTweensWithTarget(leftBubble);
		Go.killAllTweensWithTarget(rightBubble);
	}
}
