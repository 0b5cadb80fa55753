/*
 * Reacts to Game Center sign-in through the handler that Start registers. That handler fills in
 * the player name from the Game Center display name only when no profile name exists. It then
 * records the player id as the primary social id and passes it to CloudManager.
 */
using UnityEngine;

public class GameCenterManager : MonoBehaviour
{
    private static GameCenterManager _instance = null;

    public static GameCenterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<GameCenterManager>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        Destroy(this.gameObject);
    }

    // Use this for initialization
    void Start()
    {
        GameCenterEvents.authenticationChangedPlayerDidAthenticateWithPlayerID += OnPlayerAuthenticatedSuccessful;
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void OnPlayerAuthenticatedSuccessful(string playerId)
    {
        if (string.IsNullOrEmpty(SWGM.shared.sgProfileName))
        {
            SWGM.shared.SetPlayerName(GameCenter.GetDisplayName());
        }

        SWGM.PrimarySocialId = playerId;
        CloudManager.OnSocialPlatformLoggedIn(playerId);
    }
}
