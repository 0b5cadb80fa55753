/*
 * Wraps Google Play Games sign-in, leaderboard and achievement calls for every Android build
 * except Amazon. Start signs in once and, whether that succeeds or not, tells BootController that
 * Google Play is ready. LogIn repeats the sign-in later without that notice. A successful sign-in
 * sets the player name only if none exists, stores the user id as SWGM.PrimarySocialId and passes
 * it to CloudManager.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class GooglePlayManager : MonoBehaviour
{
    private static GooglePlayManager _instance = null;

    public static GooglePlayManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<GooglePlayManager>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        if (SWProjectSettings.androidVersion != AndroidVersion.Amazon)
        {
            DontDestroyOnLoad(this);

            // The count includes this object, so more than one means an instance already exists.
            // In that case this newer copy is removed and the existing one stays in _instance.
            if (FindObjectsOfType(GetType()).Length > 1)
            {
                Destroy(gameObject);
            }
            else
            {
                _instance = this;
            }
        }
        else
        {
            // DestroyImmediate removes the object at once, so Start never runs on Amazon builds.
            DestroyImmediate(this.gameObject);
        }
    }

    // Use this for initialization
    void Start()
    {
        PlayGamesPlatform.Instance.Authenticate((success) =>
        {
            if (success)
            {
                if (string.IsNullOrEmpty(SWGM.shared.sgProfileName))
                {
                    SWGM.shared.SetPlayerName(PlayGamesPlatform.Instance.GetUserDisplayName());
                }

                SWGM.PrimarySocialId = PlayGamesPlatform.Instance.GetUserId();
                SWDebug.Log("Authentication successful. " + SWGM.PrimarySocialId);
                CloudManager.OnSocialPlatformLoggedIn(SWGM.PrimarySocialId);
            }
            else
            {
                SWDebug.Log("Authentication failed.");
            }
            // This runs outside the success branch, so boot continues after a failed sign-in too.
            BootController.OnGooglePlayInitialized();
        });
    }

    public static void LogIn()
    {
        if (!PlayGamesPlatform.Instance.IsAuthenticated())
        {
            PlayGamesPlatform.Instance.Authenticate((success) =>
            {
                if (success)
                {
                    if (string.IsNullOrEmpty(SWGM.shared.sgProfileName))
                    {
                        SWGM.shared.SetPlayerName(PlayGamesPlatform.Instance.GetUserDisplayName());
                    }
                    SWGM.PrimarySocialId = PlayGamesPlatform.Instance.GetUserId();
                    SWDebug.Log("Authentication successful. " + SWGM.PrimarySocialId);
                    CloudManager.OnSocialPlatformLoggedIn(SWGM.PrimarySocialId);
                }
                else
                {
                    SWDebug.Log("Authentication failed.");
                }
            });
        }
    }

    /// <summary>
    /// Both submit methods do nothing, not even log, when the player is not signed in.
    /// </summary>
    public static void SubmitHighscore(int score)
    {
        if (PlayGamesPlatform.Instance.IsAuthenticated())
        {
            PlayGamesPlatform.Instance.ReportScore(score, SWConstants.GooglePlayService.Leaderboards.highscore, (success) =>
            {
                SWDebug.Log("Score submitted successful:" + success);
            });
        }
    }

    public static void SubmitAchievement(string achievementId)
    {
        if (PlayGamesPlatform.Instance.IsAuthenticated())
        {
            // A progress of 100 reports the achievement as fully completed.
            PlayGamesPlatform.Instance.ReportProgress(achievementId, 100, success => { SWDebug.Log("Achievement " + achievementId + " submitted successful:" + success); });
        }
    }

    /// <summary>
    /// The UI methods call the platform without checking the sign-in state.
    /// </summary>
    public static void ShowLeaderboards()
    {
        PlayGamesPlatform.Instance.ShowLeaderboardUI();
    }

    public static void ShowAchievements()
    {
        PlayGamesPlatform.Instance.ShowAchievementsUI();
    }
}
