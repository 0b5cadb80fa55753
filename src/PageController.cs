/*
 * Drives a full-screen page overlay with a title label, a rotating hint text, an optional "tap to
 * continue" text and, in profile mode, two player profile cards. TransitionIn shows the page and
 * animates it in. When the background effect finishes, TransitionInFinished plays a sound, starts
 * the hint cycle and sends an FSM event. The page then waits for a tap through the touchEnabled
 * subscription, or proceeds on its own after AIWaitTime. TransitionOut animates everything back,
 * and TransitionOutFinished hides the page, restores game touches, notifies the divider or
 * destroys the profiles, may open the series alert, and clears the one-shot flags. Call
 * SetIsProfileView before TransitionIn, because TransitionIn moves the profile objects it creates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PageController : MonoBehaviour
{
    public Text labelText;
    public Text infoText;
    public Text touchText;
	public tk2dSlicedSprite background;
    public tk2dSprite bgEffect;

    /// <summary>
    /// One-shot request shared by every instance: read and cleared at the end of
    /// TransitionOutFinished, which then opens the series alert window instead of enabling game
    /// touches right away.
    /// </summary>
    public static bool isShowSeriesAlertWindowAfterTransitionOut = false;

	/// <summary>
	/// Set by SetFSMDelegate; without it, TransitionInFinished sends no event and never starts the
	/// automatic transition out.
	/// </summary>
	private PlayMakerFSM fsmDelegate;

    public float durationIn = 1.0f;
    public float durationOut = 1.0f;
	public float transitionTime = 0.5f;
    /// <summary>
    /// Seconds aiProceedTransition waits after the in-animation before it calls TransitionOut by
    /// itself.
    /// </summary>
    public float AIWaitTime = 0.5f;

    [HideInInspector]
    public bool _touchEnabled = false;
    /// <summary>
    /// Raised when the automatic transition is scheduled and cleared by TransitionOut, so a tap
    /// that starts the out-animation first stops the waiting coroutine from starting it a second
    /// time.
    /// </summary>
    bool aiWaittimeActiveSet = false;
	/// <summary>
	/// Set by SetIsProfileView; switches the transitions from the hint text to the two profile
	/// cards and touchText, and is reset once the profiles are destroyed.
	/// </summary>
	private bool showProfiles = false;

    private Color _lastFrameTextColor;
    private DividerController divController;

	private GameObject goProfilePlayer1;
	private GameObject goProfilePlayer2;

    /// <summary>
    /// Scale at which bgEffect exactly spans the screen height; Start recomputes it from the
    /// camera.
    /// </summary>
    float effectInScale = 0.5f;
    /// <summary>
    /// Extra scale added for the hidden state, so the effect shrinks from in + 0.5 to in on entry
    /// and grows back on exit.
    /// </summary>
    float effectOutDeltaScale = 0.5f;

	/// <summary>
	/// Seconds each hint stays fully visible before ShowHelp fades it out.
	/// </summary>
	private float delayHelp = 10.0f;

    /// <summary>
    /// The hint keys in shuffled order, built once by InitHelp and walked through by NextHelp with
    /// wrap-around.
    /// </summary>
    private ArrayList _listHelpAndHints;
    private int curHelpIndex = 0;

	/// <summary>
	/// One-shot flag: TransitionOutFinished shows the ship placement interface when it is set, then
	/// clears it.
	/// </summary>
	public bool enablePlacementInterfaceOnPopOut = false;

    public bool isAutoTransition = false;
    /// <summary>
    /// When set, Show, Hide, TransitionIn and TransitionOutFinished leave both this page's tap
    /// handling and the game touches alone; TransitionOutFinished resets it to false.
    /// </summary>
    public bool isOnlyTransition = false;

    public void SetIsOnlyTransition(bool set)
    {
        isOnlyTransition = set;
    }

    /// <summary>
    /// Searches the scene on every access and returns the first PageController found, or null if
    /// there is none.
    /// </summary>
    public static PageController current
    {
        get
        {
            return FindObjectOfType(typeof(PageController)) as PageController;
        }
    }

    public bool touchEnabled
    {
        get
        {
            return _touchEnabled;
        }
        // Subscribes On_TouchUp to EasyTouch when set to true and removes it when set to false, so
        // the page reacts to taps only while this is true.
        set
        {
            if (value == true)
            {
                EasyTouch.On_TouchUp += On_TouchUp;
            }
            else
            {
                EasyTouch.On_TouchUp -= On_TouchUp;
            }
            _touchEnabled = value;
        }
    }

    void Awake()
    {
        if (infoText != null)
        {
            InitHelp();
        }

        if (touchText != null)
        {
            touchText.text = SWHelper.GetLocalizedString("Tap to continue");
        }
    }

    // Use this for initialization
    void Start()
    {
        // Reads labelText, the camera and bgEffect, so these references must be set before the
        // scene starts.
        _lastFrameTextColor = labelText.color;

        divController = GameObject.Find("Divider").GetComponent<DividerController>();

        tk2dCamera tkCam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<tk2dCamera>();
        float screenHeight = tkCam.ScaledResolution.y;
        float effectBaseHeight = bgEffect.GetComponent<tk2dSprite>().GetUntrimmedBounds().size.y;
        // For example, a scaled height of 960 and an untrimmed effect height of 480 give an
        // in-scale of 2 and a hidden scale of 2.5.
        this.effectInScale = screenHeight / effectBaseHeight;
        float effectOutScale = this.effectInScale + this.effectOutDeltaScale;

        bgEffect.transform.localScale = new Vector3(effectOutScale, effectOutScale, 1.0f);
        // The background is twice the screen extents in size, so it covers the view; it stays
        // invisible until Show enables its renderer.
        background.dimensions = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<tk2dCamera>().ScreenExtents.size * 2.0f;
        background.GetComponent<Renderer>().enabled = false;
        labelText.gameObject.SetActive(false);

        transform.localPosition = new Vector3(0, 0, transform.localPosition.z);
        if (infoText != null)
        {
            infoText.transform.localPosition = new Vector3(0, tkCam.ScreenExtents.height * -0.35f, -1.1f);
        }
    }

    /// <summary>
    /// Repeats Start's measuring and placement, but hides the label, info and touch texts by
    /// disabling their renderers and leaves infoText where it is.
    /// </summary>
    void startInit()
    {
		if (labelText != null) {
			_lastFrameTextColor = labelText.color;
		}

		divController = GameObject.Find ("Divider").GetComponent<DividerController> ();

		tk2dCamera tkCam = GameObject.FindGameObjectWithTag ("MainCamera").GetComponent<tk2dCamera> ();
		float screenHeight = tkCam.ScaledResolution.y;
		float effectBaseHeight = bgEffect.GetComponent<tk2dSprite> ().GetUntrimmedBounds ().size.y;
		this.effectInScale = screenHeight / effectBaseHeight;
		float effectOutScale = this.effectInScale + this.effectOutDeltaScale;

		bgEffect.transform.localScale = new Vector3 (effectOutScale, effectOutScale, 1.0f);
		background.dimensions = GameObject.FindGameObjectWithTag ("MainCamera").GetComponent<tk2dCamera> ().ScreenExtents.size * 2.0f;
        background.GetComponent<Renderer>().enabled = false;
		labelText.GetComponent<Renderer>().enabled = false;
		if (infoText != null) {
			infoText.GetComponent<Renderer> ().enabled = false;
		}
        if (touchText != null) {
            touchText.GetComponent<Renderer>().enabled = false;
        }
        transform.localPosition = new Vector3(0, 0, transform.localPosition.z);
    }

    // Update is called once per frame
    void Update()
    {
    }

    #region MonoBehaviour

    void OnEnable()
    {
    }

    /// <summary>
    /// Removes the tap handler when the object is disabled but leaves _touchEnabled as it is.
    /// </summary>
    void OnDisable()
    {
        if (touchEnabled)
        {
            EasyTouch.On_TouchUp -= On_TouchUp;
        }
    }

    void OnDestroy()
    {
        if (touchEnabled)
        {
            EasyTouch.On_TouchUp -= On_TouchUp;
        }

        // Stops every tween configured against this page's texts, effect and profile transforms,
        // including the endless hint cycle and the touchText pulse, so none keeps running on its
        // objects after destroy.
        if (this.infoText != null) {
            Go.killAllTweensWithTarget(this.infoText);
            Go.killAllTweensWithTarget(this.infoText.transform);
        }
        if (this.touchText != null) {
            Go.killAllTweensWithTarget(this.touchText);
            Go.killAllTweensWithTarget(this.touchText.transform);
        }
        Go.killAllTweensWithTarget(this.bgEffect);
        Go.killAllTweensWithTarget(this.bgEffect.transform);
        Go.killAllTweensWithTarget(this.labelText);
        Go.killAllTweensWithTarget(this.labelText.transform);

		if (this.goProfilePlayer1 != null) {
			Go.killAllTweensWithTarget (this.goProfilePlayer1.transform);
		}

		if (this.goProfilePlayer2 != null) {
			Go.killAllTweensWithTarget (this.goProfilePlayer2.transform);
		}
    }

    #endregion

    #region easytouch handling
    void On_TouchUp(Gesture gesture)
    {
        // Taps are ignored while WindowProgScript reports a window showing. Clearing touchEnabled
        // before TransitionOut means later taps during the out-animation do nothing.
        if (touchEnabled == true && !WindowProgScript.isShowing)
        {
            touchEnabled = false;
            TransitionOut();
        }
    }
    #endregion

    public void InstantShow()
    {
        // Brings the page to z = -100 at once without any animation; TransitionOutFinished later
        // puts it back at z = 100.
        transform.position = new Vector3(transform.position.x, transform.position.y, -100.0f);
        Show();
    }

    /// <summary>
    /// Touch handling is turned on here only for normal pages; an isOnlyTransition page leaves it
    /// off.
    /// </summary>
    public void Show()
    {
        if (this.isOnlyTransition == false)
        {
            touchEnabled = true;
        }
        background.GetComponent<Renderer>().enabled = true;
        labelText.gameObject.SetActive(true);
    }

    public void Hide()
    {
        if (this.isOnlyTransition == false)
        {
            touchEnabled = false;
        }
        background.GetComponent<Renderer>().enabled = false;
        labelText.gameObject.SetActive(false);
    }

	/// <summary>
	/// Shows the page and plays its in-animation. Its completion runs through the bgEffect color
	/// tween, so durationIn decides when TransitionInFinished runs.
	/// </summary>
	public void TransitionIn()
	{
		// put view in position
		transform.position = new Vector3(transform.position.x, transform.position.y, -100.0f);

		// show hidden vars
		Show();

        if (this.isOnlyTransition == false)
        {
            // disable all touches on ingame objects
            SWGM.shared.msc.DisableGameTouches();
        }
		// init and start animation
		bgEffect.transform.localScale = new Vector3 (effectInScale + effectOutDeltaScale, effectInScale + effectOutDeltaScale, bgEffect.transform.localScale.z);
		// Before each tween starts, its start value is reset (effect at hidden scale and alpha 0,
		// label at 0.8 scale and alpha 0), so a repeated TransitionIn always plays the same
		// animation.
		Go.to (bgEffect.transform, durationIn, new GoTweenConfig ().setEaseType (GoEaseType.SineOut).vector3Prop ("localScale", new Vector3 (effectInScale, effectInScale, bgEffect.transform.localScale.z)));
        bgEffect.color = new Color(0.5f, 0.5f, 1.0f, 0.0f);
        // Only this color tween carries the completion callback; the label and text tweens have
        // the same duration but report nothing.
        Go.to(bgEffect, durationIn, new GoTweenConfig().setEaseType(GoEaseType.SineOut).colorProp("color", new Color(1.0f, 1.0f, 1.0f, 0.6f))
			.onComplete( (AbstractGoTween obj) => {
				TransitionInFinished();
			}
		));

		labelText.transform.localScale = new Vector3 (0.8f, 0.8f, labelText.transform.localScale.z);
		Go.to (labelText.transform, durationIn, new GoTweenConfig ().setEaseType (GoEaseType.SineOut).vector3Prop ("localScale", new Vector3 (1.0f, 1.0f, labelText.transform.localScale.z)));
		labelText.color = new Color (1.0f, 1.0f, 1.0f, 0.0f);
		Go.to (labelText, durationIn, new GoTweenConfig ().setEaseType (GoEaseType.SineOut).colorProp ("color", new Color (1.0f, 1.0f, 1.0f, 1.0f)));

		if (this.infoText != null && !showProfiles) {
			infoText.gameObject.SetActive (true);
			infoText.color = new Color (infoText.color.r, infoText.color.g, infoText.color.b, 0.0f);
			infoText.transform.localScale = new Vector3 (0.8f, 0.8f, infoText.transform.localScale.z);
			Go.to (infoText.transform, durationIn, new GoTweenConfig ().setEaseType (GoEaseType.SineOut).vector3Prop ("localScale", new Vector3 (1.0f, 1.0f, infoText.transform.localScale.z)));
			Go.to (infoText, durationIn, new GoTweenConfig ().setEaseType (GoEaseType.SineOut).colorProp ("color", new Color (infoText.color.r, infoText.color.g, infoText.color.b, 1.0f)));
		}

		// In profile mode the hint text is hidden and the tap prompt shown instead; infoText and
		// touchText must both be assigned here.
		if (showProfiles == true) {
			infoText.gameObject.SetActive (false);
			touchText.gameObject.SetActive (true);

			tk2dCamera tkCam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<tk2dCamera>();

			// The cards start at ±0.75 of the scaled height, as placed by SetIsProfileView, and
			// slide to ±0.25; with a height of 960 that is from 720 to 240 and from -720 to -240.
			Go.to (this.goProfilePlayer1.transform, durationIn, new GoTweenConfig ().setEaseType (GoEaseType.CubicOut).vector3Prop("localPosition", new Vector3(0, tkCam.ScaledResolution.y * 0.25f, -1.0f)));
			Go.to (this.goProfilePlayer2.transform, durationIn, new GoTweenConfig ().setEaseType (GoEaseType.CubicOut).vector3Prop ("localPosition", new Vector3 (0, tkCam.ScaledResolution.y * -0.25f, -1.0f)));

			touchText.color = new Color (touchText.color.r, touchText.color.g, touchText.color.b, 0.0f);
			touchText.transform.localScale = new Vector3 (0.8f, 0.8f, touchText.transform.localScale.z);
			Go.to (touchText.transform, durationIn, new GoTweenConfig ().setEaseType (GoEaseType.SineOut).vector3Prop ("localScale", new Vector3 (1.0f, 1.0f, touchText.transform.localScale.z)));
			Go.to (touchText, durationIn, new GoTweenConfig ().setEaseType (GoEaseType.SineOut).colorProp ("color", new Color (touchText.color.r, touchText.color.g, touchText.color.b, 1.0f)));
		} else {
			touchText.gameObject.SetActive (false);
		}
	}
	/// <summary>
	/// Runs once the in-animation ends, so the page is fully visible before the hints start or the
	/// FSM hears that the transition is finished.
	/// </summary>
	private void TransitionInFinished() {
        DarkTonic.MasterAudio.MasterAudio.PlaySound("PageTransitionShow");

		// Sets the final alpha outright, so text colors are exact even if their own tweens have
		// not quite finished.
		labelText.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		if (this.infoText != null && !showProfiles) {
			infoText.color = new Color (infoText.color.r, infoText.color.g, infoText.color.b, 1.0f);
			StartHelp ();
		}

		if (this.touchText != null && showProfiles == true) {
			// Pulses the tap prompt between its current scale and 1.1 with endless ping-pong
			// iterations; TransitionOut stops this by killing the tweens on touchText.transform.
			Go.to (touchText.transform, 0.5f, new GoTweenConfig ().setEaseType (GoEaseType.BounceInOut).setIterations(-1, GoLoopType.PingPong).vector3Prop ("localScale", new Vector3 (1.1f, 1.1f, 1.0f)));
		}

		if (fsmDelegate)
		{
			fsmDelegate.Fsm.Event ("page_transition_in_finished");
            // Because && binds tighter than ||, the page proceeds by itself if isAutoTransition is
            // set, or curPlayer.ai is not null, or a network game is in GAMELOOP; isAutoTransition
            // is cleared so it applies to one transition only.
            if (isAutoTransition == true || SWGM.shared.msc.curPlayer.ai != null || SWGM.shared.networkPlayer != NETWORKPLAYER.NONE && SWGM.shared.msc.gameState == GameState.GAMELOOP && SWGM.shared.msc.gameState != GameState.GAMEOVER) {
                isAutoTransition = false;
                aiWaittimeActiveSet = true;
                StartCoroutine("aiProceedTransition");
            }
        }
	}	

    IEnumerator aiProceedTransition()
    {
        yield return new WaitForSeconds(AIWaitTime);
        // Only goes on if nothing cleared the flag during the wait; TransitionOut clears it, so
        // after a tap this does nothing.
        if (aiWaittimeActiveSet == true) {
            // As on a tap, so a tap during the out animation cannot start it again.
            touchEnabled = false;
            TransitionOut();
        }
    }

    public void TransitionOut()
    {
        // Cancels any pending automatic transition out, whether this call came from a tap or from
        // the coroutine.
        aiWaittimeActiveSet = false;
        float effectOutScale = this.effectInScale + this.effectOutDeltaScale;
        Go.to(bgEffect.transform, durationOut, new GoTweenConfig().setEaseType(GoEaseType.SineIn).vector3Prop("localScale", new Vector3(effectOutScale, effectOutScale, bgEffect.transform.localScale.z)));
        // The effect returns to the hidden scale and to the same color and alpha 0 that
        // TransitionIn starts from; this tween's completion runs TransitionOutFinished.
        Go.to(bgEffect, durationOut, new GoTweenConfig().setEaseType(GoEaseType.SineIn).colorProp("color", new Color(0.5f, 0.5f, 1.0f, 0.0f))
            .onComplete((AbstractGoTween obj) => {
                TransitionOutFinished();
            }
        ));

		Go.to (labelText.transform, durationOut, new GoTweenConfig ().setEaseType (GoEaseType.SineOut).vector3Prop ("localScale", new Vector3 (0.8f, 0.8f, labelText.transform.localScale.z)));
		Go.to (labelText, durationOut, new GoTweenConfig ().setEaseType (GoEaseType.SineOut).colorProp ("color", new Color (1.0f, 1.0f, 1.0f, 0.0f)));

		if (this.infoText != null && !showProfiles) {
			// Killing the infoText color tweens stops the ShowHelp/NextHelp loop, which would
			// otherwise fade the hint back in during the out-animation.
			Go.killAllTweensWithTarget (this.infoText);
			Go.to (infoText.transform, durationOut, new GoTweenConfig ().setEaseType (GoEaseType.SineOut).vector3Prop ("localScale", new Vector3 (0.8f, 0.8f, infoText.transform.localScale.z)));
			Go.to (infoText, durationIn, new GoTweenConfig().setEaseType(GoEaseType.SineOut).colorProp("color", new Color (infoText.color.r, infoText.color.g, infoText.color.b, 0.0f)));
		}

		if (showProfiles == true) {
			tk2dCamera tkCam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<tk2dCamera>();

			Go.to (this.goProfilePlayer1.transform, durationOut, new GoTweenConfig ().setEaseType (GoEaseType.CubicIn).vector3Prop("localPosition", new Vector3(0, tkCam.ScaledResolution.y * 0.75f, -1.0f)));
			Go.to (this.goProfilePlayer2.transform, durationOut, new GoTweenConfig ().setEaseType (GoEaseType.CubicIn).vector3Prop ("localPosition", new Vector3 (0, tkCam.ScaledResolution.y * -0.75f, -1.0f)));

			// Stops the endless pulse started in TransitionInFinished before the prompt shrinks
			// back to 0.8.
			Go.killAllTweensWithTarget (touchText.transform);
			Go.to (touchText.transform, durationOut, new GoTweenConfig ().setEaseType (GoEaseType.SineOut).vector3Prop ("localScale", new Vector3 (0.8f, 0.8f, touchText.transform.localScale.z)));
			Go.to (touchText, durationIn, new GoTweenConfig().setEaseType(GoEaseType.SineOut).colorProp ("color", new Color (touchText.color.r, touchText.color.g, touchText.color.b, 0.0f)));
		}
    }

    /// <summary>
    /// Resets the page after the out-animation, and clears the one-shot flags only at its end, so
    /// settings made for this transition apply once.
    /// </summary>
    void TransitionOutFinished()
    {
        Hide();
        // In a local game touches always come back; in a network game only when the current player
        // is the one this device controls.
        if (this.isOnlyTransition == false)
        {
            // enable all touches na ingame objects but not for netzwork games ?      
            if (SWGM.shared.networkPlayer == NETWORKPLAYER.NONE || (SWGM.shared.msc.curPlayer == SWGM.shared.msc.player_1 && SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_1) || (SWGM.shared.msc.curPlayer == SWGM.shared.msc.player_2 && SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_2))
            {
                // While the series alert is pending, touches stay off until BigWindowClosed turns
                // them on after the window closes. With no opponent no window opens.
                if(false == isShowSeriesAlertWindowAfterTransitionOut || SWGM.OpponentNetworkPlayer == null)
                {
                    SWGM.shared.msc.EnableGameTouches();
                }
            }
        }
		// Moves the page to z = 100, the opposite of the -100 used while it is shown.
		transform.position = new Vector3(transform.position.x, transform.position.y, 100.0f);

		if (fsmDelegate) {
			fsmDelegate.Fsm.Event ("page_transition_out_finished");
		}

		// A normal page hands over to the divider's pop-out. A profile page instead destroys both
		// cards and leaves profile mode, so the next transition is a plain one.
		if (showProfiles == false) {
			divController.OnTransitionIn ();
		} else {
			if (this.goProfilePlayer1 != null) {
				DestroyObject (this.goProfilePlayer1);
				this.goProfilePlayer1 = null;
			}
			if (this.goProfilePlayer2 != null) {
				DestroyObject (this.goProfilePlayer2);
				this.goProfilePlayer2 = null;
			}
			showProfiles = false;
		}

		// damit man beim laden von alten spielen eintreten kann
		if (this.enablePlacementInterfaceOnPopOut == true) {
			SWGM.shared.msc.hudButtonsPlaceShip.ShowInterface (true);
		}

        // The alert is shown only when an opponent network player exists; the localized template's
        // "#game#" placeholder gets the opponent's series name in the highlight color.
        if(PageController.isShowSeriesAlertWindowAfterTransitionOut == true) {
            string seriesString = null;
            PlayerController opponent = SWGM.OpponentNetworkPlayer;
            if (opponent != null)
            {
                if (opponent.gameSeries == PlayerGameSeries.FleetBattle)
                {
                    seriesString = SWGM.highlightColor + "Fleet Battle</color>";
                }
                else if (opponent.gameSeries == PlayerGameSeries.AirBattle)
                {
                    seriesString = SWGM.highlightColor + "Air Battle</color>";
                }
                else if (opponent.gameSeries == PlayerGameSeries.SpaceBattle)
                {
                    seriesString = SWGM.highlightColor + "Space Battle</color>";
                }
                string locaKey = "first_play_vsFBABSB";
                string localizedString;
                Hashtable replaceableHashtable = new Hashtable();
                replaceableHashtable.Add("#game#", seriesString);
                localizedString = SWHelper.GetLocalizedPlaceholderExchangedString(locaKey, replaceableHashtable);

                // BigWindowClosed is named as the close callback on this object, and there game
                // touches are enabled again; the dontShow choice is saved only for Air Battle and
                // Space Battle opponents.
                SWGM.shared.ShowBigWindow(localizedString, this.gameObject, "BigWindowClosed", SWHelper.GetLocalizedString("< Close >"), (bool dontShow) => {
                    SWDebug.Log("dont show is :" + dontShow);
                    if (opponent.gameSeries == PlayerGameSeries.AirBattle)
                    {
                        SWGM.shared.optionsDontShowAirBattleAlert = dontShow;
                        SWGM.shared.SaveOptions();
                    }
                    if (opponent.gameSeries == PlayerGameSeries.SpaceBattle)
                    {
                        SWGM.shared.optionsDontShowSpaceBattleAlert = dontShow;
                        SWGM.shared.SaveOptions();
                    }
                }, false, "SeriesAlert");
            }
        }

		// These flags apply to one transition out only and are cleared here, after they have been
		// used above.
		this.enablePlacementInterfaceOnPopOut = false;
        PageController.isShowSeriesAlertWindowAfterTransitionOut = false;

        this.isOnlyTransition = false;
    }


    // Fenster wurde geschlossen. Seiten übergang beenden und touch enablen
    public void BigWindowClosed()
    {
        // Enables game touches that TransitionOutFinished kept off while the series alert was
        // pending.
        SWGM.shared.msc.EnableGameTouches();
    }

    /// <summary>
    /// Looks through the PlayMakerFSM components on SWGM.shared.msc; with several of the same name
    /// the last one wins, and with none the previous delegate is kept.
    /// </summary>
    public void SetFSMDelegate(string fsmName)
    {
        PlayMakerFSM[] fsms = SWGM.shared.msc.GetComponents<PlayMakerFSM>();
        foreach (PlayMakerFSM fsm in fsms)
        {
            if (fsm.FsmName == fsmName)
            {
                fsmDelegate = fsm;
            }
        }
    }

    #region API

    /// <summary>
    /// Resolves the key through GetPageString and passes the resolved label on to the divider, so
    /// both show the same text.
    /// </summary>
    public void SetText(string text)
    {
        labelText.text = SWGM.shared.GetPageString(text);

        DividerController divController = GameObject.Find("Divider").GetComponent<DividerController>();
        divController.SetInfoText(labelText.text);
    }

	/// <summary>
	/// Text auf dem Divider-Text ändern.
	/// </summary>
	/// <param name="text">Text.</param>
	/// <param name="showTransition">Wenn true wird der Pop-Out des Dividers gestartet, wenn false wird der Text sofort angezeigt.</param>
	public void SetDividerText(string text, bool showTransition = false)
	{
		// Changes only the divider's text, never labelText; with showTransition true it also
		// starts the divider pop-out at once.
		DividerController divController = GameObject.Find("Divider").GetComponent<DividerController>();
		divController.SetInfoText(SWGM.shared.GetPageString(text));
		if (showTransition == true) {
			divController.OnTransitionIn ();
		}
	}

    /// <summary>
    /// Stops this page from reacting to taps without starting a transition.
    /// </summary>
    public void LockTouchInput()
    {
        touchEnabled = false;
    }

	public void SetIsProfileView(bool show)
	{
		this.showProfiles = show;

		// The label is set to "VS" even when show is false; passing false only clears profile mode
		// and does not destroy cards made before.
		SetText ("VS");

		if (show == true) {
			tk2dCamera tkCam = GameObject.FindGameObjectWithTag ("MainCamera").GetComponent<tk2dCamera> ();

			// profile player 1
			this.goProfilePlayer1 = (GameObject)Instantiate (Resources.Load ("Prefabs/profile"));
			// Each card is made read-only and filled from its player's htEnemyData when present;
			// without data it keeps the prefab's defaults.
			ProfileController profileController1 = this.goProfilePlayer1.GetComponent<ProfileController> ();
			profileController1.isEditable = false;
			if (SWGM.shared.msc.player_1.htEnemyData != null) {
				profileController1.InsertPlayerData (SWGM.shared.msc.player_1.htEnemyData);
			}
			// Parented first so that the following localPosition is relative to the page; ±0.75 of
			// the scaled height is where TransitionIn slides the cards in from.
			goProfilePlayer1.transform.parent = gameObject.transform;
			this.goProfilePlayer1.transform.localPosition = new Vector3 (0, tkCam.ScaledResolution.y * 0.75f, -1.0f);

			// profile player 2
			this.goProfilePlayer2 = (GameObject)Instantiate (Resources.Load ("Prefabs/profile"));
			ProfileController profileController2 = this.goProfilePlayer2.GetComponent<ProfileController> ();
			profileController2.isEditable = false;
			if (SWGM.shared.msc.player_2.htEnemyData != null) {
				profileController2.InsertPlayerData (SWGM.shared.msc.player_2.htEnemyData);
			}
			goProfilePlayer2.transform.parent = gameObject.transform;
			this.goProfilePlayer2.transform.localPosition = new Vector3 (0, tkCam.ScaledResolution.y * -0.75f, -1.0f);
		} 
	}

    #endregion


    /// <summary>
    /// Shuffles the hint keys from SWGM.helpAndHints by drawing a random remaining entry each
    /// round; it needs at least one key, since it shows the first entry at once.
    /// </summary>
    private void InitHelp()
    {
        ArrayList helpTmp = new ArrayList();
        foreach (string str in SWGM.helpAndHints)
        {
            helpTmp.Add(str);
        }

        _listHelpAndHints = new System.Collections.ArrayList();
        while (helpTmp.Count > 0)
        {
            // Unity's integer Random.Range excludes its upper bound, so the index is always inside
            // the list; with 4 hints left it picks 0 to 3.
            string str = SWHelper.SafeStringCast(helpTmp[UnityEngine.Random.Range(0, helpTmp.Count)]);
            _listHelpAndHints.Add(str);
            // Removes by value, which takes out the first equal entry, so duplicate keys still
            // lower the count by one per round and the loop ends.
            helpTmp.Remove(str);
        }

        infoText.text = SWHelper.GetLocalizedString(SWHelper.SafeStringCast(_listHelpAndHints[curHelpIndex]));
    }

    void StartHelp()
    {
        ShowHelp();
    }

    /// <summary>
    /// Waits delayHelp seconds, then fades the hint out over durationOut and moves on to the next,
    /// giving an endless cycle that only killing infoText's tweens stops.
    /// </summary>
    void ShowHelp()
    {
        Go.to(infoText, durationOut, new GoTweenConfig().setDelay(this.delayHelp).setEaseType(GoEaseType.SineOut).colorProp("color", new Color(infoText.color.r, infoText.color.g, infoText.color.b, 0.0f))
            .onComplete((AbstractGoTween obj) => {
			NextHelp();
			}
		));
    }

    void NextHelp()
    {
        infoText.color = new Color(infoText.color.r, infoText.color.g, infoText.color.b, 0.0f);

        // Wraps to the start after the last hint; with 3 hints the index goes 0, 1, 2 and back to
        // 0.
        curHelpIndex++;
        if (curHelpIndex >= _listHelpAndHints.Count)
        {
            curHelpIndex = 0;
        }

        // The new text is set while the hint is fully transparent, then faded in over durationIn,
        // after which ShowHelp waits again.
        infoText.text = SWHelper.GetLocalizedString(SWHelper.SafeStringCast(_listHelpAndHints[curHelpIndex]));
		Go.to(infoText, durationIn, new GoTweenConfig().setEaseType(GoEaseType.SineIn).colorProp("color", new Color(infoText.color.r, infoText.color.g, infoText.color.b, 1.0f))
			.onComplete((AbstractGoTween obj) => {
			ShowHelp();
			}
		));

    }
}
