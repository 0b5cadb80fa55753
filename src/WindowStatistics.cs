/*
 * Slides a statistics panel in and out and loops a drifting, fading-in blob. Awake records the
 * resting and offscreen positions. Start parks the panel offscreen and calls popIn. popOut saves
 * the profile when editable, then destroys the object once its tween ends.
 */
using UnityEngine;

public class WindowStatistics : MonoBehaviour
{
	[HideInInspector]
	public Vector3 offsetOut;
	public ProfileController profile;
	public GameObject blob;

	private Vector3 offsetIn;
	public float tweenBlobDuration = 10.0f;
	public bool profileIsEditable = true;
	private float tweenDuration = 0.5f;

	void Awake ()
	{
		offsetIn = transform.localPosition;
		tk2dCamera cam = GameObject.FindGameObjectWithTag ("MainCamera").GetComponent<tk2dCamera>();
		// Offscreen y is 1.8 times the camera's scaled height, so a height of 1024 gives y =
		// 1843.2.
		offsetOut = new Vector3(offsetIn.x,cam.ScaledResolution.y*1.8f,transform.localPosition.z);

		profile.isEditable = profileIsEditable;
	} // Awake

	/**
	 * Start
	 **/
	void Start ()
	{	
		transform.localPosition = offsetOut;


		tk2dSprite spriteBlob = blob.GetComponent<tk2dSprite> ();

		// Uses the current menu controller's tweenDuration if there is one, otherwise keeps 0.5.
		tweenDuration = SWGM.shared.curMenuController != null ? SWGM.shared.curMenuController.tweenDuration : tweenDuration;

		spriteBlob.color = new Color (1.0f, 1.0f, 1.0f, 0.0f);
		// Iterations of -1 with PingPong repeat forever, moving the blob 120 units right and back,
		// which is why OnDestroy kills these tweens.
		Go.to(blob.transform, tweenBlobDuration,
				new GoTweenConfig ()
				.setEaseType (GoEaseType.SineInOut)
				.vector3Prop ("localPosition", new Vector3 (blob.transform.localPosition.x + 120.0F, blob.transform.localPosition.y, blob.transform.localPosition.z), false)
					.setIterations(-1, GoLoopType.PingPong)
		);

		popIn ();
	}

	void OnDestroy ()
	{
		Go.killAllTweensWithTarget (gameObject.transform);
		Go.killAllTweensWithTarget (blob.transform);
		Go.killAllTweensWithTarget (blob.GetComponent<tk2dSprite> ());
	}


	/**
	 * popIn
	 **/
	public void popIn ()
	{
		tk2dSprite spriteBlob = blob.GetComponent<tk2dSprite> ();

		// The fade starts after the slide delay and raises alpha from 0 to 0.63 over 5 seconds.
		Go.to (spriteBlob, 5f,
				new GoTweenConfig ()
					.setDelay (tweenDuration)
					.setEaseType (GoEaseType.SineIn)
					.colorProp ("color", new Color (1.0f, 1.0f, 1.0f, 0.63f), false)
		);
		Go.to (gameObject.transform, tweenDuration,
				new GoTweenConfig ()
					.setDelay (tweenDuration)
					.setEaseType (GoEaseType.QuadOut)
					.vector3Prop ("localPosition", offsetIn, false)
		);
	}
	
	/**
	 * popOut
	 **/
	public void popOut ()
	{

		if (profileIsEditable)
		{
			profile.SaveChanges();
		}
		Go.to (gameObject.transform, tweenDuration,
				new GoTweenConfig ().setEaseType (GoEaseType.QuadIn).vector3Prop ("localPosition", offsetOut, false)
					.onComplete (a => destroySelf())
					);
	}

	private void destroySelf()
	{
		DestroyObject(this.gameObject);
	}
}
