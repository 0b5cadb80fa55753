/*
 * Runs a friends-list panel for starting matches with friends over TNet. The panel slides on and
 * off screen and builds scrollable rows from the server's player list merged with the stored
 * friend list. The last player array is cached in curPlayers, so toggles and deletes can redraw
 * without a new query, and incoming invitation messages patch single rows through
 * UpdatePlayerEntry. An invitation marks the local player as inviting, opens a channel, sends the
 * invitation once the channel exists, and then polls the receiver. The delete, invite, accept and
 * cancel handlers all read selectedListElement, so a row must still be selected when they run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DarkTonic.MasterAudio;
using TNet;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using HutongGames.PlayMaker;

public class SLFriendsList : MonoBehaviour {
	public tk2dUIScrollableArea scrollableArea;
	public GameObject templateButton;
	public Text textInfo;
	public Text textLoggedIn;
	public tk2dUIItem buttonRefresh;
	public tk2dUIItem buttonDelete;
	public tk2dUIItem buttonInvite;
	public tk2dUIToggleControl toggleOnline;
	/// <summary>
	/// Seconds after each search before the refresh button returns and LoadPlayerList accepts
	/// another call.
	/// </summary>
	public float waitNextSearch = 3.0f;
	/// <summary>
	/// Seconds delayedPlayerCheck waits before each new lookup of the invited player.
	/// </summary>
	public float waitNextPlayerCheckOnInvitation=3.0f;

	private SWNetworkManager nm;
	private tk2dUIItem selectedListElement;
	/// <summary>
	/// Set in Awake: onscreenPosition is the layout position, offscreenPosition is one screen
	/// height above it, and the third lies a further two screen widths to the right, where the
	/// hidden panel is parked.
	/// </summary>
	private Vector3 offscreenPosition, finalDontYouEverGetInMyWayAgainPosition,onscreenPosition;
	/// <summary>
	/// Set by LoadPlayerList and cleared by delayedActivationRefreshButton or
	/// OnMatchInvitationFailed; while it is set, new list loads are ignored.
	/// </summary>
	private bool refreshLock = false;
	/// <summary>
	/// False while a slide tween runs; popIn jumps to the offscreen start only when no slide is
	/// running, so an interrupted popOut reverses from its current spot.
	/// </summary>
	private bool popTweenCompleted = true;
	private float tweenDuration = 0.5f;
	public bool isConnectedToServer = false;
	/// <summary>
	/// Last array given to DrawPlayerList; redraws reuse it and UpdateCurrentPlayerList replaces
	/// entries in it.
	/// </summary>
	private TNet.Player[] curPlayers;


	private static SLFriendsList _current = null;
	/// <summary>
	/// Falls back to a scene search when no instance has registered itself in Awake; OnDestroy
	/// clears the field, so the next access searches again.
	/// </summary>
	public static SLFriendsList current {
		get{
			if(_current==null){
				_current = GameObject.FindObjectOfType<SLFriendsList>();
			}
			return _current;
		}
	}

	private bool isOnlyShowOnlineFriends{
		get{
			return toggleOnline.IsOn;
		}
	}


	void Awake(){
		// A height-to-width ratio at or below 1.34 means a wider screen, e.g. 1024 by 768 gives
		// 1.333, and then the panel is recentred at x and y zero, keeping its depth.
		if((float)Screen.height/(float)Screen.width<=1.34f){
			SWDebug.Log("is iPad Ratio");
			transform.localPosition= new Vector3(0.0f,0.0f,transform.localPosition.z);
		}
	
		_current = this;
		// The template row stays hidden and is switched on only while it is being cloned.
		templateButton.SetActive (false);
		textInfo.gameObject.SetActive (false);
		nm = SWNetworkManager.current;
		buttonRefresh.gameObject.SetActive (false);
		buttonDelete.gameObject.SetActive (false);
		buttonInvite.gameObject.SetActive (false);

		// The saved preference is restored here, but the toggle stays hidden until
		// OnConnectedToServer.
		toggleOnline.IsOn = SWGM.shared.FriendsListShowOnlyOnlineFriends;
		toggleOnline.gameObject.SetActive (false);

		// Must be captured after the ratio adjustment above and before the panel is moved away
		// below.
		onscreenPosition = transform.localPosition;
		tk2dCamera cam = GameObject.FindGameObjectWithTag ("MainCamera").GetComponent<tk2dCamera>();
		offscreenPosition = transform.localPosition + cam.ScreenExtents.height * Vector3.up;
		finalDontYouEverGetInMyWayAgainPosition=offscreenPosition + cam.ScreenExtents.width * Vector3.right * 2.0f;
		transform.localPosition = finalDontYouEverGetInMyWayAgainPosition;
	}


	void OnDestroy(){
		SWDebug.Log("Destroy Friendslist");
		_current = null;
	}


	void OnApplicationPause(bool pauseStatus){
	}

	void OnApplicationFocus(bool focusStatus){

	}

	/// <summary>
	/// With no slide running, the panel first jumps to offscreenPosition. It then waits one
	/// tweenDuration before easing down, so with 0.5 s it arrives 1 s after the call.
	/// </summary>
	public void popIn(bool reset=true){
		if (popTweenCompleted) {
			transform.localPosition = offscreenPosition;
		}

		popTweenCompleted = false;
		// Stops any running popOut or popIn on the same transform so two tweens don't drive the
		// position at once.
		Go.killAllTweensWithTarget (transform);
		Go.to (transform, tweenDuration, new GoTweenConfig ()
			.setDelay(tweenDuration)
			.setEaseType (GoEaseType.QuadOut)
			.vector3Prop ("localPosition", onscreenPosition)
			.onComplete (a => {
				popTweenCompleted = true;
			}
		));

	}

	/// <summary>
	/// Eases up to offscreenPosition and, once there, jumps to the parked position so the hidden
	/// panel stays out of view.
	/// </summary>
	public void popOut(){
		popTweenCompleted = false;
		Go.killAllTweensWithTarget (transform);
		Go.to (transform, tweenDuration, new GoTweenConfig ()
			.setEaseType (GoEaseType.QuadIn)
			.vector3Prop ("localPosition", offscreenPosition)
			.onComplete (a => {
				popTweenCompleted = true;
				transform.localPosition=finalDontYouEverGetInMyWayAgainPosition;
			}
		));

	}

	/// <summary>
	/// Hides the controls and resets the tweened invite button. It also destroys the rows and drops
	/// the selection and curPlayers, so the next draw starts from the stored friends alone.
	/// </summary>
	public void Reset(){
		textInfo.gameObject.SetActive (false);
		buttonRefresh.gameObject.SetActive (false);
		buttonDelete.gameObject.SetActive (false);
		BSUITweenButton button=buttonInvite.GetComponentInChildren<BSUITweenButton>();
			if (button != null) {
			button.ResetButton ();
			}
		buttonInvite.gameObject.SetActive (false);
		CleanList ();
		selectedListElement = null;
		curPlayers = null;
	}

	void ButtonHelp(){
		Application.OpenURL(SWProjectSettings.FAQ_playWithFriends_url);
	}

	/// <summary>
	/// Only asks for confirmation; the confirm window gets this object and the method name
	/// ProceedDelete for the confirm choice.
	/// </summary>
	void ButtonDelete(){
		SWDebug.Log ("Delete!");
		if (selectedListElement != null) {
			string playername = SWGM.highlightColor+selectedListElement.GetComponent<ListEntryPlayer> ().player.name+"</color>"; 
			SWGM.shared.ShowConfirmWindow (SWHelper.GetLocalizedPlaceholderExchangedString ("Remove #name# from friendslist?",new Hashtable{{"#name#",playername}}), gameObject, "ProceedDelete", null,SWHelper.GetLocalizedString("Delete"),SWHelper.GetLocalizedString("Cancel"),true);
		}
	}

	/// <summary>
	/// Reads the row that is still selected, so the selection must survive until the confirmation;
	/// the redraw uses the cached curPlayers, not a new query.
	/// </summary>
	public void ProceedDelete(){
		SWGM.FriendList.DeleteFriend (selectedListElement.GetComponent<ListEntryPlayer> ().player);
		CleanList ();
		textInfo.gameObject.SetActive (true);
		DrawPlayerList (curPlayers);
		selectedListElement = null;
		buttonDelete.gameObject.SetActive (false);
		buttonInvite.gameObject.SetActive (false);
	}

	void ButtonRefresh(){
		selectedListElement = null;
		buttonDelete.gameObject.SetActive (false);
		buttonInvite.gameObject.SetActive (false);
		LoadPlayerList ();
	}

	/// <summary>
	/// Writes the inviting state and the target's id into the synced player data, so the target's
	/// list can show an invitation aimed at it. It then opens a channel named "pwf_" plus the own
	/// social id; the invitation itself is sent in OnChannelCreated.
	/// </summary>
	void ButtonSendInvitation(){
		TNet.Player invitedPlayer = selectedListElement.GetComponent<ListEntryPlayer> ().player;
		TNManager.playerDataNode.SetChild ("ostate",(int)PlayerOnlineState.inviting);
		TNManager.playerDataNode.SetChild ("inviteId", invitedPlayer.id);
		TNManager.SyncPlayerData ();
	
		if (TNManager.player == null) {
			Debug.LogError ("I'm null!");
		}

		StartSceneController.Instance.FSM_sendEvent("Send Match Invitation");

		nm.opponentPlayer = invitedPlayer;
		nm.TNet_PWF_OpenChannel("pwf_"+SWGM.PrimarySocialId);
		SWDebug.Log ("Channel_Id:" + TNManager.channelID);

		string playername = SWGM.highlightColor+invitedPlayer.name+"</color>"; 
		// The progress window gets OnCancelInvitationSend as the method name to call on cancel.
		SWGM.shared.ShowProgWindow(SWHelper.GetLocalizedPlaceholderExchangedString ("invitation sent to #name#",new Hashtable{{"#name#",playername}}), gameObject, "OnCancelInvitationSend");
	}

	/// <summary>
	/// Saves the preference and redraws from the cached curPlayers without asking the server.
	/// </summary>
	public void ToggleOnlineFriends(){
		SWDebug.Log ("Online:" + toggleOnline.IsOn);
		SWGM.shared.FriendsListShowOnlyOnlineFriends = toggleOnline.IsOn;
		CleanList ();
		DrawPlayerList (curPlayers);
	}

	/// <summary>
	/// Looks the invited player up again by first alias, since the row's data may be stale. If that
	/// player is in a game or gone, it shows a failure window that calls OnMatchInvitationFailed.
	/// Otherwise it publishes the channel id and password, sends the invitation with our serialized
	/// data, and starts polling.
	/// </summary>
	public void OnChannelCreated(int channelId){
		Player invitedPlayer=selectedListElement.GetComponent<ListEntryPlayer> ().player;

		nm.TNet_GetPlayerByAlias (invitedPlayer.aliases [0], (player) => {
			if (player != null) {
				PlayerOnlineState oState = (PlayerOnlineState)player.dataNode.GetChild<int>("ostate",0);
				if (oState == PlayerOnlineState.inGame) {
					SWGM.shared.DestroyProgWindow();
					string playername = SWGM.highlightColor + invitedPlayer.name + "</color>"; 
					SWGM.shared.ShowProgWindow(SWHelper.GetLocalizedPlaceholderExchangedString ("#name# is already playing a game",new Hashtable{{"#name#",playername}}), gameObject, "OnMatchInvitationFailed");
				} else {
					// The same "pwf_" plus social id string used when the channel was opened in
					// ButtonSendInvitation.
					string serverChannelPw="pwf_"+SWGM.PrimarySocialId;
					TNManager.playerDataNode.SetChild ("chId", channelId);
					TNManager.playerDataNode.SetChild ("chPw", serverChannelPw);
					TNManager.SyncPlayerData ();
				

					nm.tno.Send("RFC_MatchInvitation", player, new object[]{ PrinoroMiniJSON.Json.Serialize(SWNetworkManager.ConvertPlayerData(TNManager.player)),channelId,serverChannelPw});
						StartCoroutine("delayedPlayerCheck",player);
				}
			} else {
				SWGM.shared.DestroyProgWindow();
				string playername = SWGM.highlightColor + invitedPlayer.name + "</color>"; 
				SWGM.shared.ShowProgWindow(SWHelper.GetLocalizedPlaceholderExchangedString ("#name# is no longer on server",new Hashtable{{"#name#",playername}}), gameObject, "OnMatchInvitationFailed");
			}
		});
	}

	/// <summary>
	/// After each wait, it fetches the receiver again. It ends with a failure window if the
	/// receiver is gone, or is in a game with an inviteId other than our id. Otherwise it restarts
	/// itself with the fresh player, so it loops until that, or until StopCoroutine stops it by
	/// name.
	/// </summary>
	IEnumerator delayedPlayerCheck(Player receiver){
		yield return new WaitForSeconds (waitNextPlayerCheckOnInvitation);
		SWDebug.Log ("Check for player:" + receiver.name);
		nm.TNet_GetPlayerByAlias (receiver.aliases [0], (player) => {
			if (player != null) {
				PlayerOnlineState oState = (PlayerOnlineState)player.dataNode.GetChild<int>("ostate",0);
				int invitedPlayerId = player.dataNode.GetChild<int>("inviteId",-1);

				if (oState==PlayerOnlineState.inGame &&invitedPlayerId!=TNManager.player.id) {
					SWGM.shared.DestroyProgWindow();
					string playername = SWGM.highlightColor + receiver.name + "</color>"; 
					SWGM.shared.ShowProgWindow(SWHelper.GetLocalizedPlaceholderExchangedString ("#name# is already playing a game",new Hashtable{{"#name#",playername}}), gameObject, "OnMatchInvitationFailed");
				} else {
					StartCoroutine("delayedPlayerCheck",player);
				}
			} else {
				SWGM.shared.DestroyProgWindow();
				string playername = SWGM.highlightColor + receiver.name + "</color>"; 
				SWGM.shared.ShowProgWindow(SWHelper.GetLocalizedPlaceholderExchangedString ("#name# is no longer on server",new Hashtable{{"#name#",playername}}), gameObject, "OnMatchInvitationFailed");
			}
		});
	}

	/// <summary>
	/// Undoes a sent invitation: closes the channel, clears the selection, stops polling and sets
	/// the state back to onOverviewScreen. It also clears refreshLock so the reload below runs even
	/// during the refresh cooldown.
	/// </summary>
	public void OnMatchInvitationFailed(){
		nm.TNet_PWF_CancelOpenedChannel ();
		selectedListElement = null;
		buttonDelete.gameObject.SetActive (false);
		buttonInvite.gameObject.SetActive (false);
		StopCoroutine("delayedPlayerCheck");
		nm.opponentPlayer = null;
		TNManager.playerDataNode.SetChild ("ostate",(int)PlayerOnlineState.onOverviewScreen);
		TNManager.SyncPlayerData ();
		StartSceneController.Instance.FSM_sendEvent("aborted");
		refreshLock=false;
		LoadPlayerList ();

	}

	/// <summary>
	/// Shows the login label and the online toggle, then loads the list; TNManager.player must
	/// already be set for the name.
	/// </summary>
	public void OnConnectedToServer(){
		isConnectedToServer = true;
		textLoggedIn.gameObject.SetActive (true);
		toggleOnline.gameObject.SetActive (true);
		string playername = SWGM.highlightColor+TNManager.player.name+"</color>"; 
		textLoggedIn.text = SWHelper.GetLocalizedPlaceholderExchangedString ("logged in as #name#",new Hashtable{{"#name#",playername}});
		LoadPlayerList ();
	}

	/// <summary>
	/// A forced disconnect only hides the label. Any other disconnect closes a pending progress
	/// window and the search-friends screen, then shows a window that calls OnLostConnection.
	/// </summary>
	public void OnDisconnectedFromTNetServer(bool isForcedDisconnect){
		SWDebug.Log ("On Disconnected from server!");
		textLoggedIn.gameObject.SetActive (false);
		if (!isForcedDisconnect) {
			if(SWGM.shared.progWindow!=null){
				StartSceneController.Instance.FSM_sendEvent("aborted");
				SWGM.shared.DestroyProgWindow();
			}

			if (SLSearchFriends.current != null) {
				DestroyObject (SLSearchFriends.current.gameObject);
				PlayMakerFSM.BroadcastEvent ("close");
			}

			SWGM.shared.ShowProgWindow (SWHelper.GetLocalizedString ("Lost connection!"), gameObject, "OnLostConnection");

		}
	}

	public void OnAcceptedMatchInvitation(){
		StopCoroutine ("delayedPlayerCheck");
	}

	/// <summary>
	/// Stops polling and goes back through the current menu controller, if there is one.
	/// </summary>
	public void OnLostConnection(){
		StopCoroutine ("delayedPlayerCheck");
		if (SWGM.shared.curMenuController != null) {
			SWGM.shared.curMenuController.buttonGoBack ();
		} else {
			Debug.LogError ("There's no current menu controller!");
		}

	}

	/// <summary>
	/// Needs the selected row to find whom to tell. It resets our state to onOverviewScreen, sends
	/// RFC_CancelMatchInvitation to that player, then closes the channel.
	/// </summary>
	public void OnCancelInvitationSend(){
		StopCoroutine ("delayedPlayerCheck");
		SWDebug.Log ("Abort");
		nm.opponentPlayer = null;
		TNet.Player invitedPlayer=selectedListElement.GetComponent<ListEntryPlayer> ().player;
		TNManager.playerDataNode.SetChild ("ostate",(int)PlayerOnlineState.onOverviewScreen);
		TNManager.SyncPlayerData ();
		StartSceneController.Instance.FSM_sendEvent("aborted");
		if (TNManager.player == null) {
			Debug.LogError ("I'm null!");
		}

		nm.tno.Send("RFC_CancelMatchInvitation", invitedPlayer , new object[]{ PrinoroMiniJSON.Json.Serialize(SWNetworkManager.ConvertPlayerData(TNManager.player))});

		nm.TNet_PWF_CancelOpenedChannel ();
	}

	/// <summary>
	/// Reads the channel id and password from the inviter's synced data, which default to -1 and
	/// null. If either is missing it logs an error and does nothing. A temporary friend is added
	/// again with flag false, unlike AddPlayerToActiveList, which passes true, before the channel
	/// is joined.
	/// </summary>
	void ButtonAcceptInvitation(){
		TNet.Player invitingPlayer=selectedListElement.GetComponent<ListEntryPlayer> ().player;

		int channel_id=invitingPlayer.dataNode.GetChild<int>("chId",-1);
		string channel_pw=invitingPlayer.dataNode.GetChild<string>("chPw",null);

		SWDebug.Log ("DN:" + invitingPlayer.dataNode.ToString ());
		if (channel_id < 0 || channel_pw == null) {
			Debug.LogError ("Invitation credentials are missing!");
		} else {
			if (SWGM.FriendList.IsTemporaryFriend(invitingPlayer)) {
				SWGM.FriendList.AddFriend (invitingPlayer,false);
			}
			
			StartSceneController.Instance.FSM_sendEvent("Accept Match Invitation");
			nm.TNet_PWF_JoinChannel (channel_id, channel_pw, invitingPlayer);
		}
	}

	/// <summary>
	/// Rate-limits searches: with waitNextSearch at 3, a second call within 3 s of the first
	/// returns at once and the refresh button stays hidden.
	/// </summary>
	public void LoadPlayerList(){
		if(refreshLock){
			return ;
		}
		refreshLock = true;
		buttonRefresh.gameObject.SetActive (false);


		RefreshPlayerList ();
		StartCoroutine (delayedActivationRefreshButton());

	}

	/// <summary>
	/// Moves the highlight from the previous row to this one and shows both buttons;
	/// SetInviteButton then relabels the invite button or hides it.
	/// </summary>
	void ButtonListElement(tk2dUIItem sender){
		SWDebug.Log ("Button Pressed:" + sender.name);
		if (selectedListElement != null && selectedListElement != sender) {
			selectedListElement.GetComponent<ListEntryPlayer> ().background.gameObject.SetActive (false);
		}
		sender.GetComponent<ListEntryPlayer> ().background.gameObject.SetActive (true);
		selectedListElement = sender;
		buttonDelete.gameObject.SetActive (true);
		buttonInvite.gameObject.SetActive (true);
		SetInviteButton ();

	}

	/// <summary>
	/// Unlike LoadPlayerList it has no lock; DrawPlayerList runs as the callback once the server
	/// list arrives.
	/// </summary>
	public void RefreshPlayerList(){
		CleanList ();
		textInfo.gameObject.SetActive (true);
		textInfo.text = SWHelper.GetLocalizedString ("searching...");
		nm.TNet_GetPlayerList (DrawPlayerList);
	}

	IEnumerator delayedActivationRefreshButton(){
		yield return new WaitForSeconds (waitNextSearch);
		buttonRefresh.gameObject.SetActive (true);
		refreshLock = false;
	}

	/// <summary>
	/// Destroys every UI item under the content container except the template itself.
	/// </summary>
	void CleanList(){
		tk2dUIItem[] items = scrollableArea.contentContainer.GetComponentsInChildren<tk2dUIItem> ();
		foreach (tk2dUIItem item in items) {
			if (item.gameObject != templateButton) {
				Destroy (item.gameObject);
			}
		}
	}


	/// <summary>
	/// Vertical step between rows in local units; rows go downward from the template's y.
	/// </summary>
	float heightElement { get { return 38.4f; } }

	/// <summary>
	/// Keeps the live players that are friends. Unless only online friends are shown, it then
	/// appends each stored friend not among them, marked offline. E.g. online A and B with stored
	/// friends B and C: online-only shows B, otherwise B, then C as offline.
	/// </summary>
	public void DrawPlayerList(Player[] players){
		curPlayers = players;
		ArrayList validPlayers = new ArrayList();

		// players is null before the first list arrives and after Reset: only stored friends are drawn.
		for (int j=0; players!=null && j<players.Length; j++) {
			if (SWGM.FriendList.HasFriend (players[j])) {
				validPlayers.Add (players [j]);
			}
		}

		if (!isOnlyShowOnlineFriends) {
			ArrayList offlineFriends=new ArrayList();

			foreach(Dictionary<string,object> item in SWGM.FriendList.MyFriendList){
				Player pl=SWNetworkManager.ConvertPlayerData(item);

				if(!SWNetworkManager.PlayerExistsInList(pl,validPlayers)){
					pl.dataNode.SetChild ("ostate", (int)PlayerOnlineState.offline);
					offlineFriends.Add (pl);
				}
			}
			validPlayers.AddRange(offlineFriends);
		
		}

		// Tells an empty stored list apart from one where no friend is online, and scrolls the
		// empty area back to its start.
		if(validPlayers==null||validPlayers.Count==0){
			textInfo.gameObject.SetActive (true);
			if (SWGM.FriendList.MyFriendList.Count == 0) {
				textInfo.text = SWHelper.GetLocalizedString ("Your friendlist is empty!");
			} else {
				textInfo.text = SWHelper.GetLocalizedString ("No friends online!");
			}
			buttonInvite.gameObject.SetActive (false);
			buttonDelete.gameObject.SetActive (false);
			scrollableArea.ContentLength=0.0f;
			scrollableArea.contentContainer.transform.localPosition = new Vector3 (0.0f, 0.0f, scrollableArea.contentContainer.transform.localPosition.z);
			 if (scrollableArea.scrollBar != null) {
				scrollableArea.scrollBar.Value = 0;
			}
			return;
		}

		textInfo.gameObject.SetActive (false);
		templateButton.SetActive (true);

		// The first row takes the template's y and each drawn row moves the next one down 38.4,
		// e.g. 0, -38.4, -76.8.
		float curHeightElement = templateButton.transform.localPosition.y;
		int i = 0;

		foreach(TNet.Player pl in validPlayers){
			Dictionary<string,object> friendData=SWGM.FriendList.GetFriendData(pl);
				// i counts every entry of validPlayers, drawn or skipped, and the row names and
				// ContentLength use that count.
				if(friendData!=null){
					GameObject item = Instantiate (templateButton);
						item.name = "entry_" + i;

						item.transform.parent = templateButton.transform.parent;
						item.transform.localPosition = new Vector3 (templateButton.transform.localPosition.x, curHeightElement, templateButton.transform.localPosition.z);
						item.transform.localRotation = templateButton.transform.localRotation;
						item.transform.localScale = templateButton.transform.localScale;

						ListEntryPlayer entryPlayer = item.GetComponent<ListEntryPlayer> ();
						SetPlayerEntry (friendData, pl, entryPlayer);

						//for Even and odd numbers in list
						if (i % 2 == 0) {
							entryPlayer.background2.gameObject.SetActive (false);
						}
						entryPlayer.background.gameObject.SetActive (false);

						curHeightElement -= heightElement;
				} else {
					SWDebug.Log ("no frienddata for "+pl.name);
				}
		i++;
			}

		// The content length is 38.4 per counted entry, and the view is scrolled back to the top.
		scrollableArea.ContentLength=heightElement*i;
		scrollableArea.contentContainer.transform.localPosition = new Vector3 (0.0f, 0.0f, scrollableArea.contentContainer.transform.localPosition.z);
		if (scrollableArea.scrollBar != null) {
			scrollableArea.scrollBar.Value = 0;
		}
		templateButton.SetActive (false);
	}


	/// <summary>
	/// Finds the lowest existing row by y and places the new row one heightElement below it, or at
	/// the template's y if there are no rows. A player with no stored data is first added as a
	/// temporary friend, so the row has data to show.
	/// </summary>
	private void AddPlayerToActiveList (TNet.Player player){
			ListEntryPlayer lastLE=null;
			ListEntryPlayer[] items = scrollableArea.contentContainer.GetComponentsInChildren<ListEntryPlayer> ();
			foreach (ListEntryPlayer item in items) {
				if(lastLE==null){
					lastLE=item;
					continue;
				} else {
					if(item.transform.localPosition.y<lastLE.transform.localPosition.y){
						lastLE=item;
					}
				}
			}
			templateButton.SetActive (true);

			GameObject newLE = Instantiate (templateButton);
			newLE.name = "temporary entry";

			newLE.transform.parent = templateButton.transform.parent;
			float nextYPosition=(lastLE!=null?(lastLE.transform.localPosition.y-heightElement):templateButton.transform.localPosition.y);
			newLE.transform.localPosition = new Vector3 (templateButton.transform.localPosition.x, nextYPosition, templateButton.transform.localPosition.z);
			newLE.transform.localRotation = templateButton.transform.localRotation;
			newLE.transform.localScale = templateButton.transform.localScale;

			ListEntryPlayer entryPlayer = newLE.GetComponent<ListEntryPlayer> ();

		Dictionary<string,object> friendData=SWGM.FriendList.GetFriendData(player);
		if(friendData==null){
			SWDebug.Log ("Add temporary friend to friendslist");
			SWGM.FriendList.AddFriend (player,true);
			friendData=SWGM.FriendList.GetFriendData(player);
			if(friendData==null){
				Debug.LogError("Frienddata is nulL!");
			}
		}

			SetPlayerEntry (friendData, player, entryPlayer);

			entryPlayer.background.gameObject.SetActive (false);

			templateButton.SetActive (false);
			textInfo.gameObject.SetActive(false);
	}


	/// <summary>
	/// Fills one row from stored friend data and live player data. The flag, won/lost and series
	/// parts are switched on or off on every call, so a row updated in place shows what its new
	/// data has.
	/// </summary>
	private void SetPlayerEntry(Dictionary<string,object> friendData, Player pl, ListEntryPlayer entryPlayer){

		string friendName=SWHelper.SafeStringCast(friendData["name"]);
		bool isTemporaryPlayer=friendData.ContainsKey("temporaryFriend");
		entryPlayer.player=pl;

		// When the live name differs from the stored one, both are shown, joined by " AKA:".
		entryPlayer.textName.text=(pl.name.Equals(friendName)?pl.name:(pl.name+" AKA:"+friendName));

		// A temporary friend, marked by the key temporaryFriend, shows the no-friend text instead
		// of won and lost counts; missing counts show as 0.
		if (!isTemporaryPlayer) {
			int won=0;
			if (friendData.ContainsKey ("won")) {
				won = SWHelper.SafeIntCast (friendData ["won"]);
			}

			int lost=0;
			if (friendData.ContainsKey ("lost")) {
				lost = SWHelper.SafeIntCast (friendData ["lost"]);
			}
			entryPlayer.textWon.text = SWHelper.GetLocalizedPlaceholderExchangedString ("you won: #value#",new Hashtable{{"#value#",""+won}});
			entryPlayer.textLost.text = SWHelper.GetLocalizedPlaceholderExchangedString ("you lost: #value#",new Hashtable{{"#value#",""+lost}}); ;
			entryPlayer.textWon.gameObject.SetActive (true);
			entryPlayer.textLost.gameObject.SetActive (true);
			entryPlayer.textNoFriendInfo.gameObject.SetActive (false);
		} else {
			entryPlayer.textWon.gameObject.SetActive (false);
			entryPlayer.textLost.gameObject.SetActive (false);
			entryPlayer.textNoFriendInfo.gameObject.SetActive (true);
		}

		// The country code names the flag sprite; with no country the flag is hidden.
		string country = pl.dataNode.GetChild<string> ("country");
		if(country!=null){
			entryPlayer.countryFlag.gameObject.SetActive (true);
			entryPlayer.countryFlag.SetSprite (country);
		} else {
			entryPlayer.countryFlag.gameObject.SetActive (false);
		}

		bool gotOnlineInfo=false;
		bool isOnline = false;
		bool isRequestingInvitation = false;
		entryPlayer.textStatus.gameObject.SetActive(true);
		// In a game shows red and offline shows yellow. Inviting us shows green, while inviting
		// someone else or any other state counts as Online.
		PlayerOnlineState oState=(PlayerOnlineState)pl.dataNode.GetChild<int>("ostate");
		if(oState==PlayerOnlineState.inGame){
			entryPlayer.textStatus.text=SWHelper.GetLocalizedString("status_in_game");
			entryPlayer.textStatus.color=Color.red;
		} else if(oState==PlayerOnlineState.inviting){
			int invitedId=pl.dataNode.GetChild<int>("inviteId");
			if(invitedId==TNManager.player.id){
				entryPlayer.textStatus.text=SWHelper.GetLocalizedString("status_inviting_you");
				entryPlayer.textStatus.color=Color.green;
				isRequestingInvitation = true;
			} else {
				isOnline = true;
			}
		} else if(oState==PlayerOnlineState.offline){
			entryPlayer.textStatus.text=SWHelper.GetLocalizedString("status_offline");
			entryPlayer.textStatus.color=Color.yellow;
		} else {
			isOnline = true;
		}

		if(isOnline||isRequestingInvitation){
			if (isOnline) {
				entryPlayer.textStatus.text=SWHelper.GetLocalizedString("Online");
				entryPlayer.textStatus.color=SWGM.colorHighlight;
			}
			// Missing series reads as -1. FleetBattle and a missing series hide the series icon.
			// AirBattle and SpaceBattle set a label and icon and lift the status text to y 4.
			int gameSeries=pl.dataNode.GetChild<int>("series",-1);
			if(gameSeries>=0){
				if(gameSeries==(int)PlayerGameSeries.FleetBattle){
					gotOnlineInfo=true; //location stuff was removed.
				} else {
					if(gameSeries==(int)PlayerGameSeries.AirBattle){
						entryPlayer.textSeries.text="AB";
						entryPlayer.spriteSeries.SetSprite("iconAirBattle");
					} else if(gameSeries==(int)PlayerGameSeries.SpaceBattle){
						entryPlayer.textSeries.text="SB";
						entryPlayer.spriteSeries.SetSprite("iconSpaceBattle");
					}
					entryPlayer.textStatus.transform.localPosition=new Vector3(entryPlayer.textStatus.transform.localPosition.x,4.0f,entryPlayer.textStatus.transform.localPosition.z);
				}
			} else {
				gotOnlineInfo=true; //old player version!
			}
		} else {
			gotOnlineInfo=true; //was offline inGame or not online
		}

		// The icon shows only for an online or inviting player whose series is neither FleetBattle
		// nor missing.
		entryPlayer.spriteSeries.gameObject.SetActive(!gotOnlineInfo);
	}


	/// <summary>
	/// One button serves two actions by changing its label and its click method name. It becomes
	/// accept when the selected player is inviting us, send when that player is neither offline nor
	/// in a game, and is hidden otherwise.
	/// </summary>
	private void SetInviteButton(){
		if (selectedListElement != null) {
			Player pl=selectedListElement.GetComponent<ListEntryPlayer>().player;
			PlayerOnlineState oState=(PlayerOnlineState)pl.dataNode.GetChild<int>("ostate");
			buttonInvite.gameObject.SetActive(true);
			if(oState==PlayerOnlineState.inviting&&pl.dataNode.GetChild<int>("inviteId")==TNManager.player.id){
				SWDebug.Log("Set Accept");
				buttonInvite.GetComponentInChildren<Text>().text=SWHelper.GetLocalizedString("ACCEPT INVITATION");
				buttonInvite.SendMessageOnClickMethodName="ButtonAcceptInvitation";
			}else if(oState!=PlayerOnlineState.offline&&oState!=PlayerOnlineState.inGame){
				SWDebug.Log("Set Send");
				buttonInvite.GetComponentInChildren<Text>().text=SWHelper.GetLocalizedString("SEND INVITATION");
				buttonInvite.SendMessageOnClickMethodName="ButtonSendInvitation";
			}else {
				buttonInvite.gameObject.SetActive(false);
			}
		} else {
			buttonInvite.gameObject.SetActive(false);
		}
	}


	/// <summary>
	/// Updates the cached array and the matching row. If no row matches or there is no friend data,
	/// it appends a new row instead. The invite button is rechecked when the selected row has the
	/// same player id.
	/// </summary>
	private void UpdatePlayerEntry(TNet.Player player){
		UpdateCurrentPlayerList (player);

		ListEntryPlayer foundEntry = null;
		ListEntryPlayer[] items = scrollableArea.contentContainer.GetComponentsInChildren<ListEntryPlayer> ();
		foreach (ListEntryPlayer item in items) {
			if (SWGM.FriendList.IsSamePlayer (item.player, player)) {
				SWDebug.Log ("Player found in list:Node:" + player.dataNode.ToString ());
				item.player = player;
				foundEntry = item;
				break;
			}
		}
		Dictionary<string,object> friendData=SWGM.FriendList.GetFriendData(player);
		if(friendData==null){
			Debug.LogError ("Playe Data is null!");
		}
		if (foundEntry != null&&friendData!=null) {
			SetPlayerEntry (friendData, player, foundEntry);
		} else {
			AddPlayerToActiveList (player);
		}

		if (selectedListElement != null && selectedListElement.GetComponent<ListEntryPlayer>().player.id == player.id) {
			SetInviteButton ();
		}
	}


	/// <summary>
	/// Replaces the first entry IsSamePlayer matches; a player not in the array is not added.
	/// </summary>
	private void UpdateCurrentPlayerList(TNet.Player thisPlayer){
		for (int i=0; curPlayers!=null && i<curPlayers.Length; i++) {
			if (SWGM.FriendList.IsSamePlayer (thisPlayer, curPlayers [i])) {
				curPlayers [i] = thisPlayer;
				break;
			}
		}
	}


	/// <summary>
	/// Sets inviteId to our id on the received data so SetPlayerEntry and SetInviteButton treat the
	/// invitation as aimed at us.
	/// </summary>
	public void On_RFC_SendMatchInvitation(TNet.Player invitingPlayer){
		SWDebug.Log ("On Match Invitation:" + invitingPlayer.name);
		invitingPlayer.dataNode.SetChild ("inviteId", TNManager.player.id);
		MasterAudio.PlaySound ("Notification");
		UpdatePlayerEntry (invitingPlayer);
	}

	/// <summary>
	/// The row is redrawn from whatever ostate the received data carries.
	/// </summary>
	public void On_RFC_CancelMatchInvitation(TNet.Player invitingPlayer){
		invitingPlayer.dataNode.SetChild ("inviteId", TNManager.player.id);
		SWDebug.Log ("On Match Invitation cancel:" + invitingPlayer.name);
		UpdatePlayerEntry (invitingPlayer);
	}
}
