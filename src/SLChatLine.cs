using UnityEngine;
using UnityEngine.UI;

/*
 * Manages the chat box, which is shown during battle.
 */
public class SLChatLine : MonoBehaviour
{
	// This is the target image which my UI element is taking as the source
	public tk2dSlicedSprite background;

	// GUI elements in the UI Panel (inspector)
	public tk2dUIScrollableArea scrollableArea;
	public GameObject templateButton;
	public GameObject templateEmojiButton;
	public tk2dUIItem buttonSend;
	// ----------

    private SWNetworkManager nm;

	// keeps track of which element is chosen.
	private tk2dUIItem selectedListElement;
    public static bool isShowing = false;

    /* UI Tabs */
    public TabController[] tabs;
    private TabController selectedTab;

    // 0-2: Lines
    // 3: Emojis
    private int curCategory = 0;
    //-----------

    /*
	 * Singelton, use current to refer on current instance.
	 */
	private static SLChatLine _current = null;
	/// <summary>
	/// Lazily finds the panel in the scene. It returns null when none exists, and it looks again
	/// once the cached panel has been destroyed.
	/// </summary>
	public static SLChatLine current {
		get {
			if (_current == null) {
				_current = FindObjectOfType<SLChatLine>();
			}
			return _current;
		}
	}

	void Awake()
	{
		// hide templete button
		templateButton.SetActive(false);
		// Clones copy the active state, so DrawContent turns these templates on while it clones
		// them and hides them again afterwards.
		templateEmojiButton.SetActive(false);

		nm = SWNetworkManager.current;

		buttonSend.gameObject.SetActive(false);

		// used so scrolling area take full width
		if (background != null) {
			tk2dCamera cam = FindObjectOfType<tk2dCamera>();
			// This needs a tk2dCamera in the scene. Without one, cam is null and this line throws.
			background.dimensions = cam.TargetResolution;
		}

		// Set First tab active state.
		this.selectedTab = this.tabs [0];
		this.UpdateTabStates ();
	}

	void UpdateTabStates()
	{
		foreach (TabController tab in this.tabs) {
			tab.SetState (tab == this.selectedTab);
		}
	}

    // Use this for initialization
    void Start()
    {
		// The list starts empty, so no CleanList is needed before the first draw.
		DrawContent(0);
    }// End of Start

     // Update is called once per frame
	void Update()
	{
	}

	void OnDestroy()
	{
		// The static flag outlives the instance, so it is cleared here.
		isShowing = false;
	}

    #region Buttons

	// Tab 1 - Signal
	void Tab1()
	{
		// Clicking the active tab again does nothing, so the list and the selection are kept.
		if (curCategory == 0) {
			return;
		}

		// The selection is cleared before CleanList destroys the entries, so Send never reads a
		// removed item.
		selectedListElement = null;
		buttonSend.gameObject.SetActive(false);

		this.selectedTab = this.tabs [0];
		curCategory = 0;
		this.UpdateTabStates ();

		this.CleanList();
		DrawContent(curCategory);

	}// End of Tab1()

	// Tab 2 - Message
	void Tab2()
	{
		if (curCategory == 1) {
			return;
		}

		selectedListElement = null;
		buttonSend.gameObject.SetActive(false);

		this.selectedTab = this.tabs [1];
		curCategory = 1;
		this.UpdateTabStates ();

		this.CleanList();
		DrawContent(curCategory);

	}// End of Tab2()

    // Tab 3 - Group
	void Tab3()
	{
		if (curCategory == 2) {
			return;
		}

		selectedListElement = null;
		buttonSend.gameObject.SetActive(false);

		this.selectedTab = this.tabs [2];
		curCategory = 2;
		this.UpdateTabStates ();

		this.CleanList();
		DrawContent(curCategory);

	}// End of Tab3()

    // Tab 4 - Emoji
	void Tab4()
	{
		if (curCategory == 3) {
			return;
		}

		selectedListElement = null;
		buttonSend.gameObject.SetActive(false);


		this.selectedTab = this.tabs [3];
		curCategory = 3;
		this.UpdateTabStates ();

		this.CleanList();
		DrawContent(curCategory);

	}// End of Tab4()

	void ButtonClose()
    {
        DestroyObject(this.gameObject);
    }// End of ButtonClose()

    // Called when the Send button is clicked.
    void ButtonSend()
    {
		if (selectedListElement != null) {
			DefaultListEntry listItem = selectedListElement.GetComponent <DefaultListEntry>();
			// Categories 0-2 send the line index stored in obj1. The emoji tab sends the sprite
			// name instead.
			if (curCategory < 3) {
				int messageID = SWHelper.SafeIntCast(listItem.obj1);
                IngameChatController.current.SendMessageToEnemy(curCategory, messageID);
			} else {
				string emoji = SWHelper.SafeStringCast(listItem.obj1);
                IngameChatController.current.SendEmojiToEnemy(emoji);
			}
        }
        // The panel closes even when nothing was selected.
        Destroy(this.gameObject);
    }// End of ButtonSend()

    // Called when one item of the chat list is selected.
    void ButtonListElement(tk2dUIItem sender)
    {
		// Highlight selected item
		if (selectedListElement != null) {
            // Reselecting the same item only reapplies its highlight.
            if (selectedListElement != sender)
            {
                DefaultListEntry curChatLine = selectedListElement.GetComponent <DefaultListEntry>();
                curChatLine.background.gameObject.SetActive(false);
                curChatLine.imageIcon.SetSprite("hitpoint_circle");
            }
        }

		DefaultListEntry listItem = sender .GetComponent <DefaultListEntry>();
		listItem.background.gameObject.SetActive(true);
        listItem.imageIcon.SetSprite("hitpoint_glow");
        selectedListElement = sender;

		// Show send button.
		buttonSend.gameObject.SetActive (true);

	}// End of ButtonListElement()

	#endregion



	/*
	 * Removes all entries of the list except the template.
	 */
    void CleanList () {

		foreach (tk2dUIItem entry in scrollableArea.contentContainer.GetComponentsInChildren<tk2dUIItem>()) {
			if (entry.gameObject != templateButton) {
				Destroy (entry.gameObject);
			}
		}
	}// End of CleanList()


	/*
	 * Creates new entries in the list.
	 */
	public void DrawContent (int category) {

		int i = 0;

		if (category < 3) {
			string[] lines = SWGM.GetRawChatLines (category, SWGM.OpponentNetworkPlayer.gameSeries);
			Debug.Log ("Series:" + SWGM.shared.msc.opponent.gameSeries);

			// Show template temporay and create entries.
			templateButton.SetActive (true);
			// Rows stack downward from the template, one step at a time. Each step is 1.2 × the
			// collider height, so a height of 40 puts rows at y, y-48, y-96.
			float yPos = templateButton.transform.localPosition.y;
			while (i<lines.Length) {
				GameObject entry = Instantiate (templateButton);
				entry.name = "entry_" + i;
				entry.transform.parent = templateButton.transform.parent;
				entry.transform.localPosition = new Vector3 (templateButton.transform.localPosition.x, yPos, templateButton.transform.localPosition.z);
				entry.transform.localRotation = templateButton.transform.localRotation;
				entry.transform.localScale = templateButton.transform.localScale;

				DefaultListEntry chatLine = entry.GetComponent<DefaultListEntry>();
				chatLine.textTitle.text = SWHelper.GetLocalizedString(lines[i]);
				chatLine.background.gameObject.SetActive(false);
				// ButtonSend reads this index back as the message ID.
				chatLine.obj1 = i;

				yPos -= entry.transform.GetComponent<Collider> ().bounds.size.y*1.2f;
				i++;
			}

			// Set content length so drag and scroll can be executed.
			scrollableArea.ContentLength = templateButton.transform.GetComponent<Collider> ().bounds.size.y*1.2f*i;

		} else {
			templateEmojiButton.SetActive (true);
			string[] emojiList = SWGM.emojis;
			float yPos = templateEmojiButton.transform.localPosition.y;
			float xPos = templateEmojiButton.transform.localPosition.x;
			while (i<emojiList.Length) {
				// Instantiate Item.
				GameObject entry = Instantiate (templateEmojiButton);
				entry.name = "entry_" + i;
				entry.transform.parent = templateEmojiButton.transform.parent;
				entry.transform.localPosition = new Vector3 (xPos, yPos, templateButton.transform.localPosition.z);
				entry.transform.localRotation = templateEmojiButton.transform.localRotation;
				entry.transform.localScale = templateEmojiButton.transform.localScale;
				DefaultListEntry chatLine = entry.GetComponent<DefaultListEntry> ();
				chatLine.imageIcon2.SetSprite (emojiList [i]);
				chatLine.background.gameObject.SetActive (false);
				chatLine.obj1 = emojiList [i];

				i++;
				// The grid has four columns. After every fourth emoji, x resets and y drops 1.07 ×
				// the height. Otherwise x moves 1.07 × the width, so a width of 50 gives x,
				// x+53.5, x+107, x+160.5.
				if (i % 4 == 0) {
					yPos -= entry.transform.GetComponent<Collider> ().bounds.size.y*1.07f;
					xPos = templateEmojiButton.transform.localPosition.x;
				} else {
					xPos += entry.transform.GetComponent<Collider> ().bounds.size.x*1.07f;
				}
			}

			// The row count is ceil(i/4). For 7 emojis that is 2 rows, for 8 it is 2, and for 0
			// it is 0.
			scrollableArea.ContentLength = 
				templateEmojiButton.transform.GetComponent<Collider> ().bounds.size.y*1.07f * Mathf.CeilToInt(i/4f);
		}

		// Reset scroll mode.
		scrollableArea.contentContainer.transform.localPosition = new Vector3 (0, 0, scrollableArea.contentContainer.transform.localPosition.z);
		// The scroll resets to the top, so a new tab starts at its first entry.
		scrollableArea.scrollBar.Value = 0;

		// Hide Template
		templateButton.SetActive(false);
		// Both templates are hidden whichever branch ran.
		templateEmojiButton.SetActive(false);
	}
}
