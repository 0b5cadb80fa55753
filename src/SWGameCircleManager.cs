using UnityEngine;
using System;

// SWGameCircle Manager handles the setup and tear down of the GameCircle components.
// Additionally, this manager is the main entry point for developer requests to the GameCircle components.
public class SWGameCircleManager : MonoBehaviour
{
    public bool isReady;
    // When the GameCircle service is ready, we request the local player.
    private static System.Action<AGSRequestPlayerResponse> requestPlayerCompletedEvent;

    // Guarantee game object is not destroyed.
    // If there is more than one instance, destroy all but the first instance.
    void Awake() {
		// Only Amazon builds keep this object; on other builds it is destroyed at once, so no
		// GameCircle setup runs.
		if (SWProjectSettings.androidVersion == AndroidVersion.Amazon) {
            // Guarantee game object is not destroyed.
            DontDestroyOnLoad(this);

            // If there is more than one instance, destroy all but the first instance.
            if (FindObjectsOfType (this.GetType ()).Length > 1) {
                // A second copy from a reloaded scene removes itself, so GameCircle is never
                // initialized twice.
                Destroy (gameObject);
            }
        } else {
            DestroyImmediate(gameObject);
        }
    }

    // GameCircle manager initialization.
    // Bind the required callbacks we need for setup and teardown of GC.
    // Initialize the GameCircle components.
    void Start ()
    {
        // The supplied callback will always be invoked after the service is ready.
        AGSPlayerClient.RequestLocalPlayerCompleted += (AGSRequestPlayerResponse response) =>  {
            // A failed request, e.g. sign-in refused, has no player and logs nobody in.
            if(response.IsError()) {
                return;
            }
            SWDebug.Log("Player request completeted:"+response.player.alias + " ID:"+response.player.playerId);

            // A profile name the player already has is kept; the alias only fills an empty one.
            if(String.IsNullOrEmpty(SWGM.shared.sgProfileName)) {
                // Update player name
                SWGM.shared.SetPlayerName(response.player.alias);
            }

            // NOTE: We should not trust this values from the client side e.g. updating scores. Use this for alias, portraits.
            SWGM.PrimarySocialId = "amz_" + response.player.playerId; // for Amazon
            CloudManager.OnSocialPlatformLoggedIn(SWGM.PrimarySocialId);
        };

        // Handlers are attached before Init so a ready event raised during initialization reaches
        // them.
        AGSClient.ServiceReadyEvent += serviceReadyHandler;
        AGSClient.ServiceNotReadyEvent += serviceNotReadyHandler;
        AGSClient.Init(true,true,false);

        SWDebug.Log("Init GameCircle");
    }

    void Update () {

    }

    // GameCircle manager tear down.
    // Shutdown GameCircle when the game is ending.
    void OnApplicationQuit ()
    {
        SWDebug.Log("SWGameCircleManager - OnApplicationQuit");

        AGSClient.Shutdown();
    }

    void serviceNotReadyHandler(string error) {
        SWDebug.Log("SWGameCircleManager - Service is not ready:"+error);
    }

    // This is the first available entry service point into the GameCircle API's.
    void serviceReadyHandler()
    {
        // The ready event can fire more than once; this guard keeps the player request and event
        // subscriptions from repeating, which would add every handler twice.
        if (!isReady) {
            AGSPlayerClient.RequestLocalPlayer(1);

            AGSClient.SetPopUpLocation(GameCirclePopupLocation.TOP_CENTER);

            // Subscribe to leaderboards events.
            AGSLeaderboardsClient.SubmitScoreSucceededEvent += submitScoreSucceeded;
            AGSLeaderboardsClient.SubmitScoreFailedEvent += submitScoreFailed;


            // Subscribe to achievements events.
            AGSAchievementsClient.UpdateAchievementFailedEvent += updateAchievementFailed;
            AGSAchievementsClient.UpdateAchievementSucceededEvent += updateAchievementSucceeded;
        }

        isReady = true;
    }

    private void submitScoreSucceeded(string leaderboardId)
    {
        SWDebug.Log("Score submitted!");
    }

    private void submitScoreFailed(string leaderboardId, string error)
    {
        SWDebug.Log("Score submission failed:"+error);
    }


    private void updateAchievementFailed(string achievementId, string error)
    {
    }

    private void updateAchievementSucceeded(string achievementId)
    {
    }

    ///  GameCircle Public API Methods ///

    public void SubmitScore(int score) {
        // Calls made before the service is ready are dropped, not queued.
        if (isReady) {
            AGSLeaderboardsClient.SubmitScore(SWConstants.AmazonGameCircle.Leaderboards.highscore, score, 0);
        }
    }

    public void ShowLeaderboard() {
        if (isReady) {
            SWDebug.Log("Show Leaderboard");
            AGSLeaderboardsClient.ShowLeaderboardsOverlay();
        }
    }

    public void SubmitAchievement(string achievementId, float percent) {
        if (isReady) {
            AGSAchievementsClient.UpdateAchievementProgress(achievementId, percent, 0);
        }
    }

    public void ShowAchievements() {
        if (isReady) {
            SWDebug.Log("Show Achievements");
            AGSAchievementsClient.ShowAchievementsOverlay();
        }
    }
}
