/*
 * Shows short quick-chat lines and emoji from the local player and the opponent in two on-screen
 * slots that fade out. It also relays the local player's choices to the other players over TNet.
 * Send methods pick a free slot and display the line through SetMessage. They then transmit a raw
 * line or emoji name with an RFC, log an analytics event and hide the chat button until a
 * coroutine restores it. Receive methods use the same slot choice and display path but send
 * nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class IngameChatController : MonoBehaviour
{
	public Text textSecond;
	public Text textFirst;
	public tk2dSprite emojiFirst;
	public tk2dSprite emojiSecond;

	public float timeNextMessage = 3;
	public float timeWaitNextSend = 1;
	public float ipadPositionY = 60;

	#region Handling current instance.

	GameObject buttonChat;

	static IngameChatController _current;

	/// <summary>
	/// Returns the instance Awake registered, searching the scene only when none is cached; it can
	/// still return null.
	/// </summary>
	public static IngameChatController current
	{
		get
		{
			if (_current == null)
			{
				// Search for the chat controller in the scene. 
				_current = Component.FindObjectOfType<IngameChatController>(); // - costly!
			}

			return _current; // if it's not there, this will return null!
		}
	}
	
	#endregion

	//Set instance to this object on awake and deactivate text
	void Awake()
	{
		_current = this;

		// Starting with every slot hidden makes the first message land in textFirst.
		textFirst.gameObject.SetActive(false);
		textSecond.gameObject.SetActive(false);
		emojiFirst.gameObject.SetActive(false);
		emojiSecond.gameObject.SetActive(false);

		// Cached once here; the send methods hide it and delayedEnableChatButton shows it again.
		buttonChat = SWGM.shared.msc.chatButton;
	}

	void Start()
	{
	}

	void Update ()
	{
	}

	public void OnStartGameLoop()
	{
		if (SWHelper.IsLowerOrEqualIpadDisplayRatio)
		{
			transform.localPosition = new Vector3(transform.localPosition.x, ipadPositionY, transform.localPosition.z);
		}
	}

	void OnDestroy()
	{
		StopAllCoroutines();
	}

	/// <summary>
	/// The text stays opaque for 2 seconds, then fades to transparent over 1 second and is hidden.
	/// Killing earlier tweens first stops an older fade from hiding the new message early.
	/// </summary>
	void SetMessage(Text chatText, string message, tk2dSprite emojiSprite=null, string emojiName=null)
	{
		chatText.gameObject.SetActive(true);
		chatText.color = Color.white;
		chatText.text = message;

		Go.killAllTweensWithTarget(chatText);
		Go.to(chatText, 1f,
		      new GoTweenConfig()
		      .setDelay(2)
		      .colorProp("color", new Color(1f,1f,1f,0f))
		      .setEaseType(GoEaseType.Linear)
		      .onComplete(obj => { chatText.gameObject.SetActive(false); }));

		if (emojiSprite != null)
		{
			emojiSprite.gameObject.SetActive(true);
			// As for the text: an older fade on this slot cannot hide the new emoji early.
			Go.killAllTweensWithTarget(emojiSprite);
			emojiSprite.color = Color.white;
			// Measured after the text is assigned, so the emoji is placed 8 units past the end of
			// this message.
			var preferredWidth = LayoutUtility.GetPreferredWidth(chatText.rectTransform);
			SWDebug.Log(("Width:"+preferredWidth)+" origRect:"+chatText.rectTransform.rect.size.x+" textPos:"+chatText.rectTransform.anchoredPosition3D.x);
			emojiSprite.transform.localPosition = new Vector3(preferredWidth+8,emojiSprite.transform.localPosition.y,emojiSprite.transform.localPosition.z);
			// If the sprite name is not found, the emoji is hidden at once instead of fading.
			if (emojiSprite.SetSprite(emojiName))
			{
				Go.to(emojiSprite, 1f,
				      new GoTweenConfig()
				      .setDelay(2)
				      .colorProp("color", new Color(1f,1f,1f,0f))
				      .setEaseType(GoEaseType.Linear)
				      .onComplete(obj => { emojiSprite.gameObject.SetActive(false); }));
			}
			else
				emojiSprite.gameObject.SetActive(false);
		}
	}

	public void SendMessageToEnemy(int category, int indexMessage)
	{
		// If both slots are hidden, this picks textFirst. If only textFirst is showing, it picks
		// textSecond. If textSecond is showing, it picks textFirst and replaces any line still in
		// it.
		Text chatText = textSecond.gameObject.activeSelf ? textFirst : textFirst.gameObject.activeSelf ? textSecond : textFirst;
		MasterAudio.PlaySound("Notification");

		PlayerGameSeries gameSeries = SWGM.OpponentNetworkPlayer.gameSeries;
		string message = SWGM.highlightColor + SWGM.shared.sgProfileName + ":</color> " + SWGM.GetChatLine(category, indexMessage, gameSeries);

		SetMessage(chatText, message);

		buttonChat.SetActive(false);

		// The receiver passes this raw line through localization in OnEnemyMessageReceived, while
		// the local display uses the formatted line built above.
		string rawMessage = SWGM.GetRawChatLine(category, indexMessage, gameSeries);
		SWNetworkManager.current.tno.Send("RFC_quickChatMessage", TNet.Target.Others, rawMessage);
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("message", rawMessage);
		SWFlurryHelper.LogEvent("quickchat", parameters);

		StartCoroutine(delayedEnableChatButton());
	}

	public void OnEnemyMessageReceived(string message)
	{
		Text chatText = textSecond.gameObject.activeSelf ? textFirst : textFirst.gameObject.activeSelf ? textSecond : textFirst;
		MasterAudio.PlaySound("Notification");

		string msg = SWGM.enemyColor + SWNetworkManager.current.opponentPlayer.name + ":</color> " + SWHelper.GetLocalizedString(message);

		SetMessage(chatText, msg);
	}

	public void SendEmojiToEnemy(string emojiName)
	{
		Text chatText = textSecond.gameObject.activeSelf ? textFirst : textFirst.gameObject.activeSelf ? textSecond : textFirst;
		// Uses the same test as the text slot, so the emoji sits beside the line it belongs to.
		tk2dSprite emojiSprite = textSecond.gameObject.activeSelf ? emojiFirst : textFirst.gameObject.activeSelf ? emojiSecond : emojiFirst;
		MasterAudio.PlaySound("Notification");

		string message = SWGM.highlightColor + SWGM.shared.sgProfileName + ":</color> ";

		SetMessage(chatText, message, emojiSprite, emojiName);

		buttonChat.SetActive(false);

		SWNetworkManager.current.tno.Send("RFC_quickChatEmoji", TNet.Target.Others, emojiName);
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("message", ("emoji_" + emojiName));
		SWFlurryHelper.LogEvent("quickchat", parameters);

		StartCoroutine(delayedEnableChatButton());
	}
	
	public void OnEnemyEmojiReceived(string emojiName)
	{
		Text chatText = textSecond.gameObject.activeSelf ? textFirst : textFirst.gameObject.activeSelf ? textSecond : textFirst;
		tk2dSprite emojiSprite = textSecond.gameObject.activeSelf ? emojiFirst : textFirst.gameObject.activeSelf ? emojiSecond : emojiFirst;
		MasterAudio.PlaySound("Notification");
		
		string message = SWGM.enemyColor + SWNetworkManager.current.opponentPlayer.name + ":</color> ";
		
		SetMessage(chatText, message, emojiSprite, emojiName);
	}

	/// <summary>
	/// Restores the chat button after timeWaitNextSend seconds, which limits how quickly the player
	/// can send again; OnDestroy stops it if the object goes away first.
	/// </summary>
	IEnumerator delayedEnableChatButton()
	{
		yield return new WaitForSeconds(timeWaitNextSend);
		
		buttonChat.SetActive(true);
	}
}
