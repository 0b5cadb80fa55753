  /*
   * Shows a searchable list of networked players that the local player can add as a friend.
   * OnSearchFriend clears the old rows and selection, stores a lowercase name mask and asks the
   * network manager for the player list, passing DrawPlayerList as the callback. DrawPlayerList
   * filters that array and clones templateButton once per match, at most 50 rows, each placed
   * below the last. ButtonListElement keeps one highlighted row in selectedListElement, which
   * ButtonAddFriend reads before closing the window. Destroying the window broadcasts "close" to
   * PlayMaker FSMs and stops the input-field coroutine.
   */
  using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;
using TNet;

public class SLSearchFriends : MonoBehaviour
{
    public tk2dUIScrollableArea scrollableArea;
    public InputField inputField;
    public GameObject templateButton;
    public Text textInfo;
    public tk2dUIItem buttonAdd;
    /// <summary>
    /// Seconds the input field stays hidden after a search starts, so a new search cannot begin
    /// until it returns.
    /// </summary>
    public float waitNextSearch = 3f;

    private SWNetworkManager nm;
    private tk2dUIItem selectedListElement;
    private string searchMask;

    private static SLSearchFriends _current = null;
    /// <summary>
    /// Looks up the first scene instance with FindObjectOfType while the cache is null; a destroyed
    /// Unity object also compares equal to null, so it is looked up again.
    /// </summary>
    public static SLSearchFriends current
    {
        get
        {
            if (_current == null)
            {
                _current = FindObjectOfType<SLSearchFriends>();
            }
            return _current;
        }
    }

    /// <summary>
    /// Hides the template, the info text and the Add button so nothing shows until a search has
    /// results; the network manager is cached for OnSearchFriend.
    /// </summary>
    void Awake()
    {
        templateButton.SetActive(false);
        textInfo.gameObject.SetActive(false);
        nm = SWNetworkManager.current;
        buttonAdd.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        PlayMakerFSM.BroadcastEvent("close");
        StopAllCoroutines();
    }

    void ButtonClose()
    {
        DestroyObject(gameObject);
    }

    /// <summary>
    /// Unhighlights the previously selected row unless it is the row just pressed, then highlights
    /// the sender; pressing the same row twice leaves it lit.
    /// </summary>
    void ButtonListElement(tk2dUIItem sender)
    {
        if (selectedListElement != null && selectedListElement != sender)
        {
            selectedListElement.GetComponent<ListEntryPlayer>().background.gameObject.SetActive(false);
        }

        sender.GetComponent<ListEntryPlayer>().background.gameObject.SetActive(true);
        selectedListElement = sender;
        buttonAdd.gameObject.SetActive(true);
    }

    /// <summary>
    /// Needs a selected row, which holds because the Add button is only shown after
    /// ButtonListElement sets one; the friends window list is reloaded before this window closes.
    /// </summary>
    void ButtonAddFriend()
    {
        SWGM.FriendList.AddFriend(selectedListElement.GetComponent<ListEntryPlayer>().player, false);
        SLFriendsList.current.LoadPlayerList();
        ButtonClose();
    }

    public void OnSearchFriend(string friendName)
    {
        CleanList();
        // The selected row goes with the list, and so does the Add button.
        selectedListElement = null;
        buttonAdd.gameObject.SetActive(false);

        // The mask is lowercased here and each name in DrawPlayerList, so matching ignores case.
        searchMask = friendName.ToLower();

        textInfo.gameObject.SetActive(true);
        textInfo.text = SWHelper.GetLocalizedString("searching...");
        nm.TNet_GetPlayerList(DrawPlayerList);

        // delay to next search
        inputField.gameObject.SetActive(false);
        // Brings the input field back after waitNextSearch seconds; OnDestroy stops this
        // coroutine.
        StartCoroutine(delayedActivationInputField());
    }

    IEnumerator delayedActivationInputField()
    {
        yield return new WaitForSeconds(waitNextSearch);
        inputField.gameObject.SetActive(true);
    }

    void CleanList()
    {
        var listEntriesToDestroy = scrollableArea.contentContainer.GetComponentsInChildren<tk2dUIItem>();
        foreach (var entry in listEntriesToDestroy)
        {
            // The template lives in the same container and is kept, since every search clones from
            // it.
            if (entry.gameObject != templateButton)
            {
                Destroy(entry.gameObject);
            }
        }
    }

    /// <summary>
    /// Skips existing friends, the local player, players with no aliases, players carrying the
    /// local PrimarySocialId alias and, when a mask is set, names not containing it.
    /// </summary>
    public void DrawPlayerList(Player[] players)
    {
        var playerList = new ArrayList();

        // filter list
        foreach (var p in players)
        {
            // Filter friend list
            if (SWGM.FriendList.HasFriend(p))
                continue;

            // Skip the local player
            if (p.id == TNManager.player.id)
                continue;

            // Skip players with no social id
            if (p.aliases == null || p.aliases.Count == 0)
                continue;

            if (p.HasAlias(SWGM.PrimarySocialId))
                continue;

            // Search by Mask
            if (!string.IsNullOrEmpty(searchMask))
            {
                if (!p.name.ToLower().Contains(searchMask))
                    continue;
            }

            playerList.Add(p);
        }

        // With no matches the "searching..." text is replaced by "No players found!" and no rows
        // are drawn.
        if (playerList == null || playerList.Count == 0)
        {
            textInfo.text = SWHelper.GetLocalizedString("No players found!");
            return;
        }

        textInfo.gameObject.SetActive(false);
        // The template is activated while cloning so clones start active, and hidden again at the
        // end.
        templateButton.SetActive(true);

        float offsetHeight = templateButton.transform.localPosition.y;
        int playerCount = 0;

        // Caps the list at 50 rows; with 70 matches, only the first 50 in array order are shown.
        for (; playerCount < playerList.Count && playerCount < 50; playerCount++)
        {
            Player aPlayer = (Player)playerList[playerCount];

            var button = Instantiate(templateButton);
            button.name = "entry_" + playerCount;
            button.transform.parent = templateButton.transform.parent;
            button.transform.localPosition = new Vector3(templateButton.transform.localPosition.x,
                                                         offsetHeight,
                                                         templateButton.transform.localPosition.z);
            button.transform.localRotation = templateButton.transform.localRotation;
            button.transform.localScale = templateButton.transform.localScale;

            var listEntry = button.GetComponent<ListEntryPlayer>();
            listEntry.player = aPlayer;
            listEntry.textName.text = aPlayer.name;

            var country = aPlayer.dataNode.GetChild<string>("country");
            if (country != null)
            {
                listEntry.countryFlag.SetSprite(country);
            }
            else
            {
                listEntry.countryFlag.gameObject.SetActive(false);
            }

            listEntry.background.gameObject.SetActive(false);

            // Each row goes 1.2 collider heights below the previous one: template at y=0 with
            // height 10 puts rows at 0, -12, -24.
            offsetHeight -= (button.transform.GetComponent<Collider>().bounds.size.y * 1.2f);
        }

        // Content length is rows × 1.2 × template height, e.g. 3 rows of height 10 give 36; the
        // template is still active here, so its collider bounds are read while enabled.
        scrollableArea.ContentLength = ((templateButton.transform.GetComponent<Collider>().bounds.size.y * 1.2f) * (playerCount));

        // Scrolls back to the top so a new result list starts at its first row.
        scrollableArea.contentContainer.transform.localPosition = new Vector3(0f, 0f, scrollableArea.contentContainer.transform.localPosition.z);
        if (scrollableArea.scrollBar != null)
        {
            scrollableArea.scrollBar.Value = 0f;
        }

        templateButton.SetActive(false);
    }
}
