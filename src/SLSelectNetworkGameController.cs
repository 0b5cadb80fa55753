/**
 * Game list window. Stores a list of games and show the buttons.
 */

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.Net.Sockets;
using System.Net.NetworkInformation;

using TNet;

using UnityEngine.UI;

/// <summary>
/// Start registers this window as the network manager's slDelegate and marks a search as pending;
/// the list is drawn when OnTNetServerListChanged fires during that search or after a 5 second
/// timeout, whichever comes first.
/// </summary>
public class SLSelectNetworkGameController : MonoBehaviour
{
    public tk2dUIScrollableArea scrollableArea;
    public GameObject templateButton;
    public Text textInfo;

    private SWNetworkManager nm;
    /// <summary>
    /// Row clones created by both drawing methods; refreshButtonPressed destroys them.
    /// </summary>
    private System.Collections.Generic.List<GameObject> listGames;
    private bool isRetrievingHostList;
    /// <summary>
    /// Snapshot of TNLobbyClient.knownServers taken by DrawServerList; row names are indices into
    /// it.
    /// </summary>
    private TNet.List<TNet.ServerList.Entry> serverList;

    static SLSelectNetworkGameController _current = null;
    public static SLSelectNetworkGameController current
    {
        get
        {
            if (_current == null)
            {
                _current = FindObjectOfType<SLSelectNetworkGameController>();
            }
            return _current;
        }
    }

    /// <summary>
    /// Change notifications only redraw while a search is pending, and DrawServerList clears that
    /// flag.
    /// </summary>
    public static void OnTNetServerListChanged()
    {
        var sl = current;
        if (sl != null && sl.isRetrievingHostList)
        {
            sl.DrawServerList();
        }
    }

    void OnDestroy()
    {
        // Clearing the cache lets the next lookup find a newly opened window.
        _current = null;
        nm.TNet_StopUDPLobbyClient();
    }

    void Awake()
    {
        templateButton.SetActive(false);

        listGames = new System.Collections.Generic.List<GameObject>();
    }

    void Start()
    {
        nm = FindObjectOfType<SWNetworkManager>();
        nm.slDelegate = this;

        // While this flag is set, refreshButtonPressed does nothing and server-list changes
        // trigger a draw.
        isRetrievingHostList = true;

        StartCoroutine(StartTimeOut());
    }

    IEnumerator StartTimeOut()
    {
        // If no list-changed notification arrives within 5 seconds, whatever servers are known so
        // far are drawn.
        yield return new WaitForSeconds(5f);
        DrawServerList();
    }

    void Update()
    {

    }

    void buttonClose()
    {
        DestroyObject(gameObject);
    }

    /// <summary>
    /// Fires "Connect Game" on the FSM named FSM_StartMenu of SceneController, opens the connect
    /// dialog, then connects to the server whose index is the pressed row's name.
    /// </summary>
    void listButtonPressed(tk2dUIItem sender)
    {
        StartSceneController controller = GameObject.Find("SceneController").GetComponent<StartSceneController>();
        PlayMakerFSM[] fsms = controller.GetComponents<PlayMakerFSM>();

        PlayMakerFSM startMenuFsm = null;

        foreach (var m in fsms)
        {
            if (m.FsmName == "FSM_StartMenu")
            {
                startMenuFsm = m;
            }
        }


        // Change Scene
        startMenuFsm.Fsm.Event("Connect Game");

        // Rows are named with their index in serverList, not their position on screen; skipped
        // servers leave gaps, so a row named "3" connects to serverList[3].
        int connectIndex = int.Parse(sender.name);

        nm.isLocalNetworkConnectChannel = true;
        nm.ShowConnectToServerDialog(string.Empty);

        if (serverList != null && serverList.Count > 0)
        {
            var host = serverList[connectIndex];
            if (host == null)
            {
                SWDebug.Log("Entry is null");
            }
            SWDebug.Log("Internal:"+host.internalAddress.ToString()+" External:"+host.externalAddress.ToString());
            // The connection uses the server's internal address, after which lobby discovery is
            // stopped.
            TNManager.Connect(host.internalAddress.ToString());
            nm.TNet_StopUDPLobbyClient();
        }
    }

    void refreshButtonPressed()
    {

        if (isRetrievingHostList)
        {
            return;
        }

        foreach (GameObject o in listGames)
        {
            DestroyObject(o);
        }
        listGames.Clear();
        textInfo.gameObject.SetActive(true);
        textInfo.text = Lang.GetText(SWGM.shared.defaultLocDict, "searching...", "searching...");

        isRetrievingHostList = true;
        
        StartCoroutine(StartTimeOut());
    }

    public void DrawServerList()
    {
        // Cancels a pending StartTimeOut so the list is not drawn a second time for the same
        // search.
        StopAllCoroutines();
        
        serverList = new TNet.List<TNet.ServerList.Entry>();
        foreach (var server in TNLobbyClient.knownServers.list)
        {
            serverList.Add(server);
        }

        isRetrievingHostList = false;

        if (serverList == null || serverList.Count == 0)
        {
            textInfo.text = "No games found!";
            return;
        }

        textInfo.gameObject.SetActive(false);
        templateButton.SetActive(true);

        var offsetHeight = templateButton.transform.localPosition.y;
        int numberOfGame = 0;
        int numberOfGamesRecognized = 0;

        for (; numberOfGame < serverList.Count; numberOfGame++)
        {

            var server = serverList[numberOfGame];

            // Only servers with fewer than 2 players whose internal address differs from this
            // device's local address get a row; a full server or this device's own host is
            // skipped.
            if (server.playerCount < 2 && !server.internalAddress.Address.Equals(Tools.localAddress))
            {
                var button = Instantiate(templateButton);
                button.name = "" + numberOfGame;
                button.transform.parent = templateButton.transform.parent;
                button.transform.localPosition = new Vector3(templateButton.transform.localPosition.x,
                                                             offsetHeight,
                                                             templateButton.transform.localPosition.z);
                button.transform.localRotation = templateButton.transform.localRotation;
                button.transform.localScale = templateButton.transform.localScale;

                var buttonText = button.transform.FindChild("Text").gameObject.GetComponent<Text>();
                buttonText.text = server.name;
                numberOfGamesRecognized++;
                listGames.Add(button);
                offsetHeight -= (button.transform.GetComponent<Collider>().bounds.size.y*1.2f);
            }
        }

        templateButton.SetActive(false);
        
        // When every server was skipped, the template is already hidden and only the message
        // shows.
        if (numberOfGamesRecognized == 0)
        {
            textInfo.gameObject.SetActive(true);
            textInfo.text = "No games found!";
            return;
        }
    }

    /// <summary>
    /// Builds the same rows from a legacy Unity networking HostData array, listing games with fewer
    /// than 2 connected players and logging full ones.
    /// </summary>
    public void RetrievedGameList(HostData[] hData)
    {
        SWDebug.Log("Retrieved game list!");
        
        isRetrievingHostList = false;

        if (hData == null || hData.Length == 0)
        {
            textInfo.text = "No games found!";
            return;
        }

        textInfo.gameObject.SetActive(false);
        templateButton.SetActive(true);

        var offsetHeight = templateButton.transform.localPosition.y;
        int numberOfGame = 0;
        int numberOfGamesRecognized = 0;

        for (; numberOfGame < hData.Length; numberOfGame++)
        {
            if (hData[numberOfGame].connectedPlayers < 2)
            {
                Debug.Log("GameType:" + hData[numberOfGame].gameType);
                var button = Instantiate(templateButton);
                button.name = "" + numberOfGame;
                button.transform.parent = templateButton.transform.parent;
                button.transform.localPosition = new Vector3(templateButton.transform.localPosition.x,
                                                             offsetHeight,
                                                             templateButton.transform.localPosition.z);
                button.transform.localRotation = templateButton.transform.localRotation;
                button.transform.localScale = templateButton.transform.localScale;

                var buttonText = button.transform.FindChild("Text").gameObject.GetComponent<Text>();
                buttonText.text = hData[numberOfGame].gameName;
                numberOfGamesRecognized++;
                listGames.Add(button);
                offsetHeight -= (button.transform.GetComponent<Collider>().bounds.size.y*1.2f);
            }else
            {
                // Logs only the first IP of the full game.
                Debug.Log("Full Game Found:" + hData[numberOfGame].gameName + " Comment:" + hData[numberOfGame].comment + "IP:" + hData[numberOfGame].ip[0]);
            }
        }

        templateButton.SetActive(false);

        if (numberOfGamesRecognized == 0)
        {
            textInfo.gameObject.SetActive(true);
            textInfo.text = "No games found!";
            return;
        }
    }

    /**
     * Results of the game check by the network manager.
     * 
     * A valid game is connected to; in both cases the game window is removed.
     */

    public void OnGameCheckIsValid(HostData hData)
    {
        SWDebug.Log("Connect to game");
        // After connecting, slDelegate is cleared so the network manager no longer references this
        // window before it is destroyed.
        Network.Connect(hData);
        nm.slDelegate = null;
        DestroyObject(gameObject);
    }

    /// <summary>
    /// An invalid game closes the window in the same way, without connecting.
    /// </summary>
    public void OnGameCheckIsInvalid()
    {
        nm.slDelegate = null;
        DestroyObject(gameObject);
    }
}
