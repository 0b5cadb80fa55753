/*
 * Shows a full-screen share prompt whose close button appears only after a countdown. Start sizes
 * the background to the camera's screen extents and places the text and button relative to the
 * screen height. Show activates the prompt, pulses the share text and starts the countdown
 * coroutine. Share, close and back all deactivate the object. OnDisable then stops the animations
 * and notifies SWMoreGamesController.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SWSharePopUpController : MonoBehaviour {

	public tk2dSlicedSprite 			background;
	public Text 						textTop;
	public Text 						textShare;
	public Text	 						textCount;
	public GameObject 					goCloseButton;
	public string 						shareURL;
	private int							delayButton = 5;
	
	// Use this for initialization
	void Start () {
		tk2dCamera camFrontEnd = GameObject.FindObjectOfType<tk2dCamera>();
		background.dimensions = camFrontEnd.ScreenExtents.size;
		transform.localPosition = new Vector3 (0, 0, -100f);


		// Positions scale with screen height: at a height of 640, the close button sits at y =
		// -256 and the top text at y = 224.
		goCloseButton.transform.localPosition = new Vector3 (0f, -0.4f * camFrontEnd.ScreenExtents.height, -1f);
		if (textCount != null) {
			textCount.transform.localPosition = goCloseButton.transform.localPosition;
			textCount.text = string.Empty + delayButton;
		}
		textTop.transform.localPosition = new Vector3 (0f, 0.35f * camFrontEnd.ScreenExtents.height, -0.1f);
	}
	
	// Update is called once per frame
	void Update () {
		// close on back
		if (goCloseButton.gameObject.activeSelf == true && Input.GetKeyDown (KeyCode.Escape)) {
			// Back only closes the prompt once the countdown has revealed the close button.
			ButtonCloseCallback();
		}
	}

	void OnDisable()
	{
		// Every way of closing runs through this method, so it cleans up the endless tween and the
		// countdown.
		StopAllCoroutines ();
		Go.killAllTweensWithTarget (textShare.transform);
		SWMoreGamesController.Instance.OnSharePopUpDisappears ();
	}

	public void Show()
	{
		SWFlurryHelper.LogEvent ("swMoreGames.share.shown");
		goCloseButton.gameObject.SetActive (false);
		gameObject.SetActive (true);
		if (textCount != null) {
			textCount.gameObject.SetActive(true);
			textCount.text = string.Empty + delayButton;
		}
		// Iterations of -1 loop the ping-pong scale between 1 and 1.1 until OnDisable kills it.
		Go.to (textShare.transform, 0.5f, new GoTweenConfig ().setEaseType (GoEaseType.BounceInOut).setIterations (-1, GoLoopType.PingPong).vector3Prop ("localScale", new Vector3 (1.1f, 1.1f, 1f)));
		StartCoroutine (delayedShowCloseButton ());
	}
	
	IEnumerator delayedShowCloseButton()
	{
		// With delayButton at 5, the label shows 4, 3, 2, 1, 0 at one-second steps, and then the
		// close button appears.
		int count = delayButton;
		while (count > 0) {
			yield return new WaitForSeconds(1f);
			count--;
			if(textCount != null) {
				textCount.text = string.Empty + count;
			}
		}
		if (textCount != null) {
			textCount.gameObject.SetActive(false);
		}
		goCloseButton.gameObject.SetActive (true);
	}

	void ButtonShareCallback()
	{
		SWFlurryHelper.LogEvent ("swMoreGames.share.clicked");
		// The localized body, or its fallback, is followed by shareURL on a new line.
		string textShareMessage = Lang.GetText (SWGM.shared.defaultLocDict, "share_body", "Play Fleet Battle!") + "\n" + shareURL;
		
		ShareHelper sh = new ShareHelper ();
		sh.ShareText (textShareMessage,
		              Lang.GetText (SWGM.shared.defaultLocDict, "share_subject", "Fleet Battle is great!"),
		              Lang.GetText (SWGM.shared.defaultLocDict, "share_window_title", "Tell your friends about Fleet Battle!"));
		gameObject.SetActive (false);
	}
	
	void ButtonCloseCallback()
	{
		gameObject.SetActive (false);
	}


}
