/*
 * End-of-match results page. Awake removes the leftover chat line and hides the chat and back
 * buttons. Start logs an analytics event for the game type, reads win, promotion and previous
 * score and level from the match result table, loads the profile with the old values, then calls
 * TransitionIn. From there each tween's completion starts the next step: the background effect,
 * the result text, counting up the total, filling the profile bar, then either the promotion layer
 * or the enemy grid button. The count-ups tween int properties by name and Update copies changed
 * values to the UI. Leaving goes through TransitionOut, which clears the result table and destroys
 * the page.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using DarkTonic.MasterAudio;
using PathologicalGames;


using UnityEngine.UI;

public class PromotionPageController : MonoBehaviour {

	public tk2dSlicedSprite background;
	public tk2dSprite bgEffect;
	/// <summary>
	/// Not read by the shown code; the transition uses transitionTime and the audio clip lengths
	/// instead.
	/// </summary>
	public float animationDuration = 1.0f;
	public float transitionTime = 1.0f;
	
	/// <summary>
	/// Start overwrites this with a scale that makes the effect sprite exactly fill the screen
	/// height. effectOutDeltaScale is added on top to get the larger starting scale.
	/// </summary>
	public float effectInScale = 0.5f;
	public float effectOutDeltaScale = 0.5f;
	
	PlayMakerFSM fsmDelegate;
	public bool _touchEnabled;

	public Text textResult;
	public Text textTotal;
	public Text valueTotal;

	public tk2dUIItem buttonPlayAgain;
	public tk2dUIItem buttonContinue;
	public tk2dUIItem buttonEnemyGrid;
	public GameObject goEnemyGridFrame;

	ProfileController profile;
	bool isWinner;
	bool isPromotion;
	bool gridIsZoomedIn;
	int _storedTotalValue;
	[HideInInspector]
	public int __curTotalValue;
	/// <summary>
	/// Go tweens this by its name "_curTotalValue". Update compares it with _storedTotalValue and
	/// rewrites the text only when the value has moved.
	/// </summary>
	public int _curTotalValue { get { return __curTotalValue; } set { __curTotalValue = value;}}
	int _storedProfilePoints;
	[HideInInspector]
	public int __curProfilePoints;
	/// <summary>
	/// Tweened by name from the previous score to the new game points. Update forwards each change
	/// to the profile's progress bar.
	/// </summary>
	public int _curProfilePoints { get { return __curProfilePoints; } set { __curProfilePoints = value;}}

	/// <summary>
	/// Replaced in ShowResultAnimation by the length of the Bump clip.
	/// </summary>
	float durBump = 1.0f;

	/// <summary>
	/// Saved by AddEnemyGrid so that zooming the grid thumbnail back out can restore its size and
	/// place.
	/// </summary>
	Vector3 origGridScale = Vector3.zero;
	Vector3 origGridLocalPosition = Vector3.zero;

	/// <summary>
	/// Setting this adds On_TouchUp to EasyTouch's touch-up event or removes it, then stores the
	/// flag.
	/// </summary>
	public bool touchEnabled
	{
		set
		{
			if(value)
				EasyTouch.On_TouchUp += On_TouchUp;
			else
				EasyTouch.On_TouchUp -= On_TouchUp;

			_touchEnabled = value;
		}

		get { return _touchEnabled; }
	}
	
	void Awake() {
		// we destroy this chat line if it's still around, now that game is over.
		SLChatLine chatLine = FindObjectOfType(typeof(SLChatLine)) as SLChatLine;
		if(chatLine != null)
			Destroy(chatLine.gameObject);

		// immediately hide the back and chat buttons, there is no time to waste
		if(SWGM.shared.msc != null) {
			if(SWGM.shared.msc.chatButton != null)
				SWGM.shared.msc.chatButton.SetActive(false);
			if(SWGM.shared.msc.backButton != null)
				SWGM.shared.msc.backButton.SetActive(false);
		}
	}
	
	void Start () {
		buttonPlayAgain.gameObject.SetActive(false);
		buttonContinue.gameObject.SetActive(false);
		
		// track this interesting event
		if(SWGM.shared.msc.opponentDisconnected) {
			Dictionary<string,string> flurry = new Dictionary<string,string>();
			flurry.Add("type", "online");
			SWFlurryHelper.LogEvent("networkgame", flurry);
			SWFlurryHelper.LogEvent("aiControlledNetworkgame", flurry);
		}
		else if (SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_1) {
			if (SWGM.shared.gameType == GAMETYPE.GAME_WIFI) {
				Dictionary<string,string> flurry = new Dictionary<string,string>();
				flurry.Add("type", "wifi");
				SWFlurryHelper.LogEvent("networkgame", flurry);
			} 
			else if (SWGM.shared.gameType == GAMETYPE.GAME_ONLINE) {
				Dictionary<string,string> flurry = new Dictionary<string,string>();
				flurry.Add("type", "online");
				SWFlurryHelper.LogEvent("networkgame", flurry);
			} 
			else if (SWGM.shared.gameType == GAMETYPE.GAME_ONLINE_WITH_FRIENDS) {
				Dictionary<string,string> flurry = new Dictionary<string,string>();
				flurry.Add("type", "play with friends");
				SWFlurryHelper.LogEvent("networkgame", flurry);
			}
			else { // GAME_BLUETOOTH
				Dictionary<string,string> flurry = new Dictionary<string,string>();
				flurry.Add("type", "bluetooth");
				SWFlurryHelper.LogEvent("networkgame", flurry);
			}
		}
		else {
			if(SWGM.shared.gameType == GAMETYPE.GAME_AI) {
				
				if (SWGM.shared.aiType == AITYPE.Dumb) {
					Dictionary<string,string> flurry = new Dictionary<string,string>();
					flurry.Add("ai", "easy");
					SWFlurryHelper.LogEvent("singleplayer", flurry);
				}
				else if (SWGM.shared.aiType == AITYPE.Normal) {
					Dictionary<string,string> flurry = new Dictionary<string,string>();
					flurry.Add("ai", "normal");
					SWFlurryHelper.LogEvent("singleplayer", flurry);
				}
				else if (SWGM.shared.aiType == AITYPE.Hard) {
					Dictionary<string,string> flurry = new Dictionary<string,string>();
					flurry.Add("ai", "hard");
					SWFlurryHelper.LogEvent("singleplayer", flurry);				
				}
				else if (SWGM.shared.aiType == AITYPE.OnlineOverride) {
					Dictionary<string,string> flurry = new Dictionary<string,string>();
					flurry.Add("ai", "easy - override");
					flurry.Add("type", "ai-override");
					SWFlurryHelper.LogEvent("networkgame",flurry);
				}
				else {
					Dictionary<string,string> flurry = new Dictionary<string,string>();
					flurry.Add("ai", "none");
					SWFlurryHelper.LogEvent("singleplayer", flurry);
				}
			}
		}
		
		
		profile = transform.FindChild("Profile").gameObject.GetComponent<ProfileController>();
		
		// hide subs/value initially so we can animate in
		textTotal.enabled = false;
		valueTotal.enabled = false;
		textResult.enabled = false;
		
		// scale the effect to fit the window		
		tk2dCamera cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<tk2dCamera>();
		// Example: a scaled camera height of 640 and an untrimmed sprite height of 320 give
		// inScale 2, and with the default delta the start scale is 2.5.
		float inScale = cam.ScaledResolution.y / bgEffect.GetComponent<tk2dSprite>().GetUntrimmedBounds().size.y;
		
		effectInScale = inScale;
		float outScale = inScale + effectOutDeltaScale;
		
		
		bgEffect.transform.localScale = new Vector3(outScale,outScale,1.0f);
		
		// fit the background if necessary
		background.dimensions = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<tk2dCamera>().ScaledResolution;
		
		// hide on load
		background.GetComponent<Renderer>().enabled = false;
		bgEffect.GetComponent<Renderer>().enabled = false;
		
		// fix for weird menu position bug
		transform.localPosition = new Vector3(0,0,transform.localPosition.z);
		
		// set delegate fsm.
		SetFSMDelegate("FSM_GameLoop");
		
		// A missing key reads as null from the Hashtable, so it counts as no promotion.
		int nPromotion = SWGM.shared.msc.htResult["promotion"] != null ? (int)SWGM.shared.msc.htResult["promotion"] : 0;
		
		if (nPromotion > 0) 
			isPromotion = true;
		
		// show the match result
		int win = SWGM.shared.msc.htResult["win"] != null ? (int)SWGM.shared.msc.htResult["win"] : 0;
		// On defeat the enemy grid is built now but its button stays hidden until the experience
		// step or the promotion layer shows it.
		if (win == 0) {
			textResult.text = Lang.GetText(SWGM.shared.defaultLocDict, "Defeat!", "Defeat!");
			AddEnemyGrid();
		}
		else {
			textResult.text = Lang.GetText(SWGM.shared.defaultLocDict, "Victory!", "Victory!");
			isWinner = true;
		}
		
		buttonEnemyGrid.gameObject.SetActive(false);
		
		// previousScore and previousLevel are unboxed directly, so the result table must hold both
		// as ints.
		_curProfilePoints = (int)SWGM.shared.msc.htResult["previousScore"];

		// Keeping the stored value equal means Update does nothing until a tween changes the
		// current points.
		_storedProfilePoints = _curProfilePoints;
		// hide profile in the beginning and show it after time has lapsed
		Hashtable profileData = new Hashtable();
		profileData.Add("Country",SWGM.shared.sgCountry);
		profileData.Add("Name",SWGM.shared.sgProfileName);
		profileData.Add("Won",SWGM.shared.sgGamesWon);
		profileData.Add("Lost",SWGM.shared.sgGamesLost);
		profileData.Add("Level",(int)SWGM.shared.msc.htResult["previousLevel"]);
		profileData.Add("Points",(int)SWGM.shared.msc.htResult["previousScore"]);
		profileData.Add("Series",(int)PlayerGameSeries.FleetBattle);
		profile.InsertPlayerData(profileData);
		
		// The profile stays hidden until addExperienceToProfile turns it on.
		profile.gameObject.SetActive(false);
		
		// transition in.. 
		TransitionIn();
	}
	
	void Update() {
		if (_curTotalValue != _storedTotalValue) {
			valueTotal.text = "" + _curTotalValue;
			_storedTotalValue = _curTotalValue;
		}			
		
		if (_curProfilePoints != _storedProfilePoints) {
			profile.SetProgressBarWithPoints(_curProfilePoints);
			_storedProfilePoints = _curProfilePoints;
		}
	}
	
	void OnDisable() {
		if(touchEnabled)
			EasyTouch.On_TouchUp -= On_TouchUp;
	}
	
	void OnDestroy() {
		if(touchEnabled)
			EasyTouch.On_TouchUp -= On_TouchUp;
		
		Go.killAllTweensWithTarget(bgEffect);
		Go.killAllTweensWithTarget(bgEffect.transform);
		Go.killAllTweensWithTarget(textResult.transform);
		Go.killAllTweensWithTarget(this);
		Go.killAllTweensWithTarget(textTotal.transform);
		Go.killAllTweensWithTarget(valueTotal.transform);
	}
	
	/// <summary>
	/// Clearing the flag first means only the first touch-up starts the transition out.
	/// </summary>
	void On_TouchUp(Gesture gesture) {
		if(touchEnabled) {
			touchEnabled = false;
			// animated out
			TransitionOut();
		}
	}
	
	/// <summary>
	/// Takes the current player's grid, forces its ships and grid visible, and moves it under the
	/// enemy grid button as a small thumbnail. With a promotion it is drawn at 0.125 scale and
	/// moved to (84, -48); otherwise it is drawn at 0.25 and keeps its place.
	/// </summary>
	void AddEnemyGrid() {
		// the current player holds the grid shown at game end
		PlayerController enemy = SWGM.shared.msc.curPlayer;
		
		GridController enemyGrid = enemy.gridController;
		
		// ensure the units are rendered
		foreach	(GameObject ship in enemy.listShips) {
			MeshRenderer render = ship.GetComponent<MeshRenderer>();
			if(render != null)
				render.enabled = true;
		}
		
		
		enemyGrid.ShowGridObjects(true);
		enemyGrid.ShowGrid(true);
		enemyGrid.transform.localScale = Vector3.one;
		
		enemyGrid.transform.parent = buttonEnemyGrid.transform;
		enemyGrid.transform.localPosition = new Vector3(0,0,-0.2f);
		
		// fix the grid position to be at 0,0 of the button, and reduce the grid size a bit, and then scale the entire item
		
		if(isPromotion)
			buttonEnemyGrid.transform.localScale = new Vector3(0.125f,0.125f,1.0f);
		else
			buttonEnemyGrid.transform.localScale = new Vector3(0.25f,0.25f,1.0f);
		
		origGridScale = buttonEnemyGrid.transform.localScale;
		
		if(isPromotion) {
			origGridLocalPosition = new Vector3(84.0f,-48.0f,buttonEnemyGrid.transform.localPosition.z);
			buttonEnemyGrid.transform.localPosition = origGridLocalPosition;
		}
		else {
			origGridLocalPosition = buttonEnemyGrid.transform.localPosition;
		}
		
		// The final true makes the target relative, so the frame grows by 0.1 in x and y and back,
		// forever (-1 iterations).
		Go.to(goEnemyGridFrame.transform,0.5f,new GoTweenConfig().setIterations(-1, GoLoopType.PingPong).setEaseType(GoEaseType.SineInOut).vector3Prop("localScale",new Vector3(0.1f,0.1f,0.0f),true));
	}
	
	public void Show() {
		background.GetComponent<Renderer>().enabled = true;
		bgEffect.GetComponent<Renderer>().enabled = true;
	}
	
	public void Hide() {
		touchEnabled = false;
		background.GetComponent<Renderer>().enabled = false;
		bgEffect.GetComponent<Renderer>().enabled = false;
	}
	
	/// <summary>
	/// Moves the page to z -100 and blocks game touches. It then shrinks the effect from the start
	/// scale to effectInScale while fading its color from clear bluish to white at 0.6 alpha. Both
	/// tweens take transitionTime, and the color tween's completion calls TransitionInFinished.
	/// </summary>
	public void TransitionIn() {
		transform.position = new Vector3(transform.position.x,transform.position.y,-100.0f);
		Show();
		SWGM.shared.msc.DisableGameTouches();

		bgEffect.transform.localScale = new Vector3(effectInScale + effectOutDeltaScale,effectInScale + effectOutDeltaScale,bgEffect.transform.localScale.z);
		Go.to(bgEffect.transform,transitionTime,new GoTweenConfig().setEaseType(GoEaseType.SineInOut).vector3Prop("localScale",new Vector3(effectInScale,effectInScale,bgEffect.transform.localScale.z)));
		
		bgEffect.color = new Color(0.5f,0.5f,1.0f,0.0f);
		
		Go.to(bgEffect, transitionTime, new GoTweenConfig().setEaseType(GoEaseType.SineInOut).colorProp("color",new Color(1.0f,1.0f,1.0f,0.6f)).onComplete(obj=> { 
			TransitionInFinished();
		}));
	}

	/// <summary>
	/// Sets the start menu, then leaves through TransitionOut, which destroys this page.
	/// </summary>
	void buttonContinueCallback() {
		buttonContinue.enabled = false;
		SWGM.shared.ShowMenuAtStart = "MenuSelectGameType";
		TransitionOut();
	}
	/// <summary>
	/// Network game types pick their matching start menu. For other types ShowMenuAtStart keeps its
	/// prior value. If that is null, it shows an interstitial, clears msc and loads MainScene
	/// directly.
	/// </summary>
	void buttonPlayAgainCallback() {
		buttonPlayAgain.enabled = false;
		// if we're going to play another the game begins and hides ads
		if(AdManager.Current != null)
			AdManager.Current.HideBanner();

		
		// network games return to their matching menu
		if(SWGM.shared.gameType == GAMETYPE.GAME_WIFI)
			SWGM.shared.ShowMenuAtStart = "MenuNetwork";
		else if(SWGM.shared.gameType == GAMETYPE.GAME_BLUETOOTH)
			SWGM.shared.ShowMenuAtStart = "MenuNetworkBluetooth";
		else if(SWGM.shared.gameType == GAMETYPE.GAME_ONLINE)
			SWGM.shared.ShowMenuAtStart = "MenuOnline";
		else if(SWGM.shared.gameType == GAMETYPE.GAME_ONLINE_WITH_FRIENDS)
			SWGM.shared.ShowMenuAtStart = "MenuPlayWithFriends";
			
		
		if(SWGM.shared.ShowMenuAtStart != null)
			SWGM.shared.msc.GAMEOVER_LoadStartScene();
		else {
			SWGM.shared.msc.ShowInterstitialAd();
			SWGM.shared.msc = null;
			Application.LoadLevel("MainScene");
		}
	}

	/// <summary>
	/// Zooming in shows the grid at full scale, centered at z -18 when there is a promotion, and
	/// replaces the frame pulse with a fixed unit scale. Zooming out restores the saved scale, and
	/// the saved position only in the promotion case.
	/// </summary>
	void buttonToggleScaleEnemyGrid() {
		gridIsZoomedIn = !gridIsZoomedIn;
		
		if(gridIsZoomedIn == true) {
			buttonEnemyGrid.transform.localScale = new Vector3(1,1,1);
			if(isPromotion)
				buttonEnemyGrid.transform.localPosition = new Vector3(0,0,-18);
			
			// stop the flashing tween and replace it with a normal transform
			Go.killAllTweensWithTarget(goEnemyGridFrame.transform);
			goEnemyGridFrame.transform.localScale = Vector3.one;
		}
		else {
			if(isPromotion) {
				buttonEnemyGrid.transform.localScale = origGridScale;
				buttonEnemyGrid.transform.localPosition = origGridLocalPosition;
			}
			else {
				buttonEnemyGrid.transform.localScale = origGridScale;
			}
			
		}
	}
	
	// playMakerCallback
	void TransitionInFinished() {
		// The local play types, GAME_AI, hotseat, wifi, bluetooth and online with friends, get
		// both buttons. Every other type gets only Continue, moved to x = 0 to sit centered.
		if(fsmDelegate)
			fsmDelegate.Fsm.Event("page_transition_in_finished");
		
		tk2dCamera cam = FindObjectOfType(typeof(tk2dCamera)) as tk2dCamera;
		
		if(SWGM.shared.gameType == GAMETYPE.GAME_AI
			|| SWGM.shared.gameType == GAMETYPE.GAME_HOTSEATED || SWGM.shared.gameType == GAMETYPE.GAME_WIFI || SWGM.shared.gameType == GAMETYPE.GAME_BLUETOOTH
			|| SWGM.shared.gameType == GAMETYPE.GAME_ONLINE_WITH_FRIENDS) {
			buttonPlayAgain.gameObject.SetActive(true);
			buttonContinue.gameObject.SetActive(true);
		}
		else {
			buttonContinue.gameObject.SetActive(true);
			buttonContinue.transform.localPosition = new Vector3(0,buttonContinue.transform.localPosition.y,buttonContinue.transform.localPosition.z);
		}
		
		ShowResultAnimation();
	}
	
	/// <summary>
	/// There is no out animation; the finish step runs at once.
	/// </summary>
	public void TransitionOut() {
			TransitionOutFinished();
	}
	
	void TransitionOutFinished() {
		Hide();
		// re-enable touches if necessary
		if(SWGM.shared.networkPlayer == NETWORKPLAYER.NONE
			|| ((SWGM.shared.msc.curPlayer == SWGM.shared.msc.player_1 && SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_1)
			    || (SWGM.shared.msc.curPlayer == SWGM.shared.msc.player_2 && SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_2))) {
			SWGM.shared.msc.EnableGameTouches();
		}
		
		transform.position = new Vector3(transform.position.x,transform.position.y,100.0f);
		
		if(fsmDelegate != null) {
			fsmDelegate.Fsm.Event("page_transition_out_finished");
		}
		
		// this needs to be here or it creates an error for some reason.... geebus.
		SWGM.shared.msc.htResult = null;
		Object.DestroyObject(gameObject);
	}
	
	/// <summary>
	/// Searches the FSMs on msc by name; the last match wins, and with no match the delegate stays
	/// null and the FSM events are skipped.
	/// </summary>
	public void SetFSMDelegate(string fsmName) {
		PlayMakerFSM[] fsms = SWGM.shared.msc.GetComponents<PlayMakerFSM>();
		foreach(PlayMakerFSM fsm in fsms) {
			if(fsm.FsmName == fsmName)
				fsmDelegate = fsm;
		}
	}

	void ShowResultAnimation() {
		tk2dCamera cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<tk2dCamera>();
		textResult.enabled = true;
		durBump = MasterAudio.PlaySound("Bump").ActingVariation.GetComponent<AudioSource>().clip.length;
		// Go.from starts the result text at half the screen height plus 2 above center, off the
		// top, and drops it to its placed position over the Bump clip's length.
		Go.from(textResult.transform,durBump,new GoTweenConfig().setEaseType(GoEaseType.ExpoInOut).vector3Prop("localPosition",new Vector3(textResult.transform.localPosition.x
			, cam.ScaledResolution.y * 0.5f + 2.0f,textResult.transform.localPosition.z)).onComplete(obj=> { 
				showTotalPoints(); 
			}));
	}

	void PlayBumpSound() {
		MasterAudio.PlaySound("Bump");
	}

	/// <summary>
	/// Counts the total from 0 to htResult["total"] over the Counter clip's length, then moves on
	/// to the profile experience.
	/// </summary>
	void showTotalPoints() {
		textTotal.enabled = true;
		valueTotal.enabled = true;
		valueTotal.text = "0";
		float duration = MasterAudio.PlaySound("Counter").ActingVariation.GetComponent<AudioSource>().clip.length;
		int total = (int)SWGM.shared.msc.htResult["total"];
		Go.to(this,duration,new GoTweenConfig().setEaseType(GoEaseType.ExpoInOut).intProp("_curTotalValue",total).onComplete(obj=> { 
			addExperienceToProfile();
		}));
	}

	void addExperienceToProfile() {
		profile.gameObject.SetActiveRecursively(true);
		int newTotal = SWGM.shared.sgGamePoints;
		float duration = MasterAudio.PlaySound("ExperienceUp").ActingVariation.GetComponent<AudioSource>().clip.length;
		// Fills the bar from the previous score to the new game points over the ExperienceUp
		// clip's length.
		Go.to(this,duration,new GoTweenConfig().setEaseType(GoEaseType.ExpoOut).intProp("_curProfilePoints",newTotal).onComplete(obj=> { 
			showExperience();
		}));
		// Delayed by the same duration, so the bar bumps to 1.2 and back just as the fill ends.
		Go.to(profile.pbPoints.transform, .25f, new GoTweenConfig().setDelay(duration).setEaseType(GoEaseType.ElasticInOut).vector3Prop("localScale",new Vector3(1.2f,1.2f,profile.pbPoints.transform.localScale.z)).setIterations(2, GoLoopType.PingPong));
	}
	
	void showExperience() {
		MasterAudio.PlaySound("PromoWobble");
		// A promotion goes on to the promotion sequence, which also shows the enemy grid button on
		// a defeat.
		if(isPromotion) {		
			StartCoroutine("hideItemsForPromotion");
		}
		else {
			if(isWinner == false)
				buttonEnemyGrid.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// After one second it slides the total label left and the value right, each by a full screen
	/// width, over the BumpOut clip's length. The value tween's completion opens the promotion
	/// layer.
	/// </summary>
	IEnumerator hideItemsForPromotion() {
		yield return new WaitForSeconds(1);
		tk2dCamera cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<tk2dCamera>();
		float dur = MasterAudio.PlaySound("BumpOut").ActingVariation.GetComponent<AudioSource>().clip.length;
		Go.to(textTotal.transform,dur,new GoTweenConfig().setEaseType(GoEaseType.ExpoInOut).vector3Prop("localPosition",new Vector3(-cam.ScaledResolution.x,textTotal.transform.localPosition.y,textTotal.transform.localPosition.z)));
		Go.to(valueTotal.transform,dur,new GoTweenConfig().setEaseType(GoEaseType.ExpoInOut).vector3Prop("localPosition",new Vector3(cam.ScaledResolution.x,valueTotal.transform.localPosition.y,valueTotal.transform.localPosition.z)).onComplete(obj=> { 
			showPromotionLayer();
		}));
	}
	
	void showPromotionLayer() {
		// The prefab is loaded from Resources and parented to this page at (0, 40, -10), so it is
		// destroyed along with the page.
		GameObject layerPromotionObj = (GameObject)Instantiate(Resources.Load("Prefabs/layerPromotion"));
		
		layerPromotionObj.transform.parent = gameObject.transform;
		layerPromotionObj.transform.localPosition = new Vector3(0,40,-10);
		 
		if(isWinner == false)
			buttonEnemyGrid.gameObject.SetActive(true);
	}
}
