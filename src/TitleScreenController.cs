/*
 * Animates the title screen. Awake records each element's resting local position and a title
 * position half a scaled screen height above it. Start begins endless ping-pong idle motion of the
 * ship and the top blob. popIn fades and slides the pieces in and popOut sends them back out;
 * isStart picks the undelayed first-entrance timing and is cleared after the first popIn.
 * OnDestroy kills every tween aimed at these objects.
 */
using UnityEngine;

public class TitleScreenController : MonoBehaviour {

    public float tweenShipMovement = 2;
    public float tweenDuration = 10;
    public float tweenBlobTopDuration = 20;

    public GameObject titleShip;
    public GameObject titleTitle;
    public GameObject titleBlobTop;

    public bool isStart = true;

    //positions
    private Vector3 offsetOutTitle;
    private Vector3 offsetInTitle;
    private Vector3 offsetBlobTop;

    //tweens
    GoTween tweenBlobTop;

    void Awake() {
        if(isStart) {
            SWDebug.Log("is START");
        }
        offsetInTitle = titleTitle.transform.localPosition;
        offsetBlobTop = titleBlobTop.transform.localPosition;

        tk2dCamera camera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<tk2dCamera>();
        // The out position lies half a scaled screen height above the resting title, which puts it
        // above the visible area.
        offsetOutTitle = new Vector3(offsetInTitle.x, offsetInTitle.y + camera.ScaledResolution.y*0.5f, offsetInTitle.z);

        // The Unity object test uses the current menu controller's duration when one exists.
        // Otherwise the inspector value stays.
        tweenDuration = SWGM.shared.curMenuController ? SWGM.shared.curMenuController.tweenDuration : tweenDuration;
    }

	void Start () {
		//idle movement
        Go.to(titleShip.transform, tweenShipMovement, new GoTweenConfig().setEaseType(GoEaseType.SineInOut).vector3Prop("localPosition", new Vector3(0,titleShip.transform.localPosition.y + 10,titleShip.transform.localPosition.z)).setIterations(-1, GoLoopType.PingPong));
        // The blob drift is kept in a field so popOut can stop it and popIn can restart it from
        // the resting position.
        tweenBlobTop = Go.to(titleBlobTop.transform, tweenBlobTopDuration, new GoTweenConfig().setEaseType(GoEaseType.SineInOut).vector3Prop("localPosition", new Vector3(titleBlobTop.transform.localPosition.x + 100,titleBlobTop.transform.localPosition.y,titleBlobTop.transform.localPosition.z)).setIterations(-1, GoLoopType.PingPong));
	}

    void OnDestroy() {
        if(titleShip != null) {
            Go.killAllTweensWithTarget(titleShip.transform);
            Go.killAllTweensWithTarget(titleShip.GetComponent<tk2dSprite>());
        }
        if(titleBlobTop != null) {
            Go.killAllTweensWithTarget(titleBlobTop.transform);
            Go.killAllTweensWithTarget(titleBlobTop.GetComponent<tk2dSprite>());
        }
        if(titleTitle != null) {
            Go.killAllTweensWithTarget(titleTitle.transform);
        }
        // The handle is dropped because the tweens above were already killed.
        tweenBlobTop = null;
    }

    /// <summary>
    /// Shows the title in.
    /// </summary>
    public void popIn() {
        SWMoreGamesController.Show();
		
        tk2dSprite sprShip = titleShip.GetComponent<tk2dSprite>();
        // The first entrance fades the ship from transparent right away. Later entrances wait one
        // tweenDuration, the length of popOut, and fade from whatever alpha popOut left.
        if(isStart)
        {
            sprShip.color = new Color(1,1,1,0);
            Go.to(sprShip, tweenDuration, new GoTweenConfig().setEaseType(GoEaseType.SineOut).colorProp("color", new Color(1,1,1,1)));
        }
        else
        {
            Go.to(sprShip, tweenDuration, new GoTweenConfig().setDelay(tweenDuration).setEaseType(GoEaseType.SineOut).colorProp("color", new Color(1,1,1,1)));
        }

		// With tweenDuration 10, the blob appears after 10 on the first entrance and after 20
		// later, once the ship has faded in.
		float delayBlob = isStart ? tweenDuration : tweenDuration * 2;

        //show top blob
        tk2dSprite sprBlobTop = titleBlobTop.GetComponent<tk2dSprite>();
        // A fade-out still running from popOut is dropped, so its completion cannot hide this fade-in.
        Go.killAllTweensWithTarget(sprBlobTop);
        sprBlobTop.color = new Color(1,1,1,0);
        Go.to(sprBlobTop, tweenDuration, new GoTweenConfig().setDelay(delayBlob).setEaseType(GoEaseType.SineOut).colorProp("color", new Color(1,1,1,1)));
        
        // The drift is restarted from the stored resting position only when popOut has destroyed
        // it. This keeps the offset from adding up on each pop.
        if(tweenBlobTop == null) {
            titleBlobTop.transform.localPosition = offsetBlobTop;
            tweenBlobTop = Go.to(titleBlobTop.transform, tweenBlobTopDuration, new GoTweenConfig().setEaseType(GoEaseType.SineInOut).vector3Prop("localPosition", new Vector3(titleBlobTop.transform.localPosition.x + 100,titleBlobTop.transform.localPosition.y,titleBlobTop.transform.localPosition.z)).setIterations(-1, GoLoopType.PingPong));
        }

        //move title
        titleTitle.transform.localPosition = offsetOutTitle;
        if(isStart)
        {
            Go.to(titleTitle.transform, tweenDuration, new GoTweenConfig().setEaseType(GoEaseType.SineOut).vector3Prop("localPosition", offsetInTitle));
        }
        else
        {
            Go.to(titleTitle.transform, tweenDuration, new GoTweenConfig().setDelay(tweenDuration).setEaseType(GoEaseType.CircOut).vector3Prop("localPosition", offsetInTitle));
        }
            // Every later popIn uses the delayed timing.
            isStart = false;
    }

    /// <summary>
    /// Shows the title out.
    /// </summary>
    public void popOut() {

        SWMoreGamesController.Hide();

        // The title slides up to the stored out position while the blob fades and the ship dims to
        // 0.4 alpha rather than vanishing.
        Go.to(titleTitle.transform, tweenDuration, new GoTweenConfig().setEaseType(GoEaseType.CircIn).vector3Prop("localPosition", offsetOutTitle));

        //hide blob top
        tk2dSprite sprBlobTop = titleBlobTop.GetComponent<tk2dSprite>();
        Go.to(sprBlobTop, tweenDuration, new GoTweenConfig().setEaseType(GoEaseType.SineOut).colorProp("color", new Color(1,1,1,0)).onComplete(
        (a) => killTweens()));

        tk2dSprite sprShip = titleShip.GetComponent<tk2dSprite>();
        Go.to(sprShip, tweenDuration, new GoTweenConfig().setEaseType(GoEaseType.SineOut).colorProp("color", new Color(1,1,1,0.4f)));

        // The blob's drift is stopped and cleared so popIn can rebuild it from the resting
        // position.
        if(tweenBlobTop != null) {
            tweenBlobTop.destroy();
            tweenBlobTop = null;
        }
    }

    void killTweens() {
        tk2dSprite sprBlobTop = titleBlobTop.GetComponent<tk2dSprite>();
        // When the blob fade-out completes, any other tweens on the sprite are killed and alpha is
        // forced to 0, so the blob ends fully hidden.
        if(sprBlobTop != null) {
            Go.killAllTweensWithTarget(sprBlobTop);
        }
        sprBlobTop.color = new Color(1,1,1,0);
    }
}
