/*
 * Relays incoming ship-battle network calls to the MainSceneController that Start caches from
 * SWGM.shared.msc. If opponent profile data arrives before that controller is cached, it is handed
 * to SWNetworkManager.current instead. Set-ship calls that arrive without a controller are only
 * logged, and the remaining handlers call the controller directly.
 */
using UnityEngine;

[System.Obsolete("We're using UNet now!")]
public class ForgeRPCHandler : MonoBehaviour
{
    private MainSceneController mainSceneController;

    private static ForgeRPCHandler _instance = null;

    /// <summary>
    /// Finds an instance in the scene on first access and caches it. If none exists, it returns
    /// null and searches again on the next access.
    /// </summary>
    public static ForgeRPCHandler instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<ForgeRPCHandler>();
            }
            return _instance;
        }
    }

    public static void ForgeRPC(string methodName, params object[] arguments)
    {
    }

    // Use this for initialization
    void Start()
    {
        // Until this runs, mainSceneController is null, which is the case the opponent-data and
        // ship-position handlers check for.
        mainSceneController = SWGM.shared.msc;
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// This handler and the shot and finished-game handlers have no null check, so Start must have
    /// run before they are called.
    /// </summary>
    public void BRPC_Player1PlacedShips()
    {
        mainSceneController.RPC_Player1PlacedShips();
    }

    public void BRPC_Player2PlacedShips()
    {
        mainSceneController.RPC_Player2PlacedShips();
    }

    public void BRPC_receivedOpponentsData(string country, string profileName, int gamesWon, int gamesLost, int level, int gamePoints)
    {
        if (mainSceneController != null)
        {
            mainSceneController.RPC_receivedOpponentsData(country, profileName, gamesWon, gamesLost, level, gamePoints, -1);
        }
        else
        {
            //that means, we went too fast. Store it until msc is Available!
            SWNetworkManager.current.OnUpdate_MainSceneControllerIsNotNull_RFC_receivedOpponentsData(country, profileName, gamesWon, gamesLost, level, gamePoints, -1);
        }
    }

    /// <summary>
    /// This has the same body as BRPC_receivedOpponentsData, including the trailing -1 argument.
    /// </summary>
    public void BRPC_receivedOpponentsData_V2(string country, string profileName, int gamesWon, int gamesLost, int level, int gamePoints)
    {
        if (mainSceneController != null)
        {
            //call the original function from mainSceneController. Otherwise we would cause an infinite loop =)
            mainSceneController.RPC_receivedOpponentsData(country, profileName, gamesWon, gamesLost, level, gamePoints, -1);
        }
        else
        {
            //that means, we went too fast. Store it until msc is Available!
            SWNetworkManager.current.OnUpdate_MainSceneControllerIsNotNull_RFC_receivedOpponentsData(country, profileName, gamesWon, gamesLost, level, gamePoints, -1);
        }
    }

    public void BRPC_SetShipPosition(Vector3 shipPosition, Quaternion shipRotation, int shipId)
    {
        SWDebug.Log("Received RFC: Set Ship");
        if (mainSceneController != null)
        {
            mainSceneController.RPC_SetShipPosition(shipPosition, shipRotation, shipId);
        }
        else
        {
            // The ship position is dropped here, not queued for later.
            SWDebug.Log("msc is null! - but doesn't matter!");
        }
    }

    public void BRPC_networkPlayerShotAtTile(int xPos, int yPos, int index)
    {
        mainSceneController.RPC_networkPlayerShotAtTile(xPos, yPos, index);
    }

    public void BRPC_OpponentFinishedGame()
    {
        mainSceneController.RPC_OpponentFinishedGame();
    }
}
