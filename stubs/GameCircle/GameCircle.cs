// Stand-in for Amazon GameCircle (AGS* clients): written from the calls in src/SWGameCircleManager.cs and
// src/StartSceneController.cs. The local player comes from FLEETBATTLE_PLAYER_ID / FLEETBATTLE_PLAYER_NAME
// (either one stands in for the other); with both unset the service is not ready. Score and achievement
// submissions are recorded in memory (AGSClient.Reports) and logged.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GameCirclePopupLocation { TOP_CENTER }

/// <summary>The plug-in's scene object; src only finds and destroys duplicates of it.</summary>
public class GameCircleManager : MonoBehaviour { }

public class AGSPlayer
{
    public readonly string alias, playerId;
    internal AGSPlayer(string alias, string playerId) { this.alias = alias; this.playerId = playerId; }
}

public class AGSRequestPlayerResponse
{
    public readonly AGSPlayer player;
    readonly string error;
    internal AGSRequestPlayerResponse(AGSPlayer player, string error = null) { this.player = player; this.error = error; }
    public bool IsError() { return error != null; }
}

public static class AGSClient
{
    public static event Action ServiceReadyEvent;
    public static event Action<string> ServiceNotReadyEvent;

    /// <summary>Submissions in order, e.g. "ann score fleetbattle_lb_highscore 120".</summary>
    public static readonly List<string> Reports = new List<string>();

    internal static AGSPlayer localPlayer;

    /// <summary>
    /// The three feature flags are ignored in this stub; the GameCircle plug-in uses them to choose
    /// which of its services to start.
    /// </summary>
    public static void Init(bool usesLeaderboards, bool usesAchievements, bool usesWhispersync)
    {
        string id = Env("FLEETBATTLE_PLAYER_ID"), name = Env("FLEETBATTLE_PLAYER_NAME");
        localPlayer = (id ?? name) != null ? new AGSPlayer(name ?? id, id ?? name) : null;
        if (localPlayer != null)
        {
            Debug.Log("GameCircle: ready, player " + localPlayer.alias + " (" + localPlayer.playerId + ")");
            if (ServiceReadyEvent != null) ServiceReadyEvent();
        }
        else if (ServiceNotReadyEvent != null) ServiceNotReadyEvent("no local player (FLEETBATTLE_PLAYER_ID / FLEETBATTLE_PLAYER_NAME not set)");
    }

    public static void Shutdown() { localPlayer = null; Debug.Log("GameCircle: shut down"); }

    /// <summary>
    /// The body is empty here, so the location is dropped, while the plug-in uses it to place its
    /// pop-up notifications.
    /// </summary>
    public static void SetPopUpLocation(GameCirclePopupLocation location) { }

    internal static bool Report(string what)
    {
        if (localPlayer == null) return false;
        Reports.Add(localPlayer.playerId + " " + what);
        Debug.Log("GameCircle: " + localPlayer.playerId + " " + what);
        return true;
    }

    static string Env(string name)
    {
        string v = Environment.GetEnvironmentVariable(name);
        return string.IsNullOrEmpty(v) ? null : v;
    }
}

public static class AGSPlayerClient
{
    public static event Action<AGSRequestPlayerResponse> RequestLocalPlayerCompleted;

    public static void RequestLocalPlayer(int userData)
    {
        if (RequestLocalPlayerCompleted != null)
            RequestLocalPlayerCompleted(AGSClient.localPlayer != null ? new AGSRequestPlayerResponse(AGSClient.localPlayer) : new AGSRequestPlayerResponse(null, "no local player signed in"));
    }
}

public static class AGSLeaderboardsClient
{
    public static event Action<string> SubmitScoreSucceededEvent;
    public static event Action<string, string> SubmitScoreFailedEvent;

    public static void SubmitScore(string leaderboardId, long score, int userData)
    {
        if (AGSClient.Report("score " + leaderboardId + " " + score)) { if (SubmitScoreSucceededEvent != null) SubmitScoreSucceededEvent(leaderboardId); }
        else if (SubmitScoreFailedEvent != null) SubmitScoreFailedEvent(leaderboardId, "not signed in");
    }

    /// <summary>
    /// This only logs in this stub; the plug-in opens its leaderboards overlay.
    /// </summary>
    public static void ShowLeaderboardsOverlay() { Debug.Log("GameCircle: leaderboards overlay asked for"); }
}

public static class AGSAchievementsClient
{
    public static event Action<string> UpdateAchievementSucceededEvent;
    public static event Action<string, string> UpdateAchievementFailedEvent;

    public static void UpdateAchievementProgress(string achievementId, float progress, int userData)
    {
        if (AGSClient.Report("achievement " + achievementId + " " + progress)) { if (UpdateAchievementSucceededEvent != null) UpdateAchievementSucceededEvent(achievementId); }
        else if (UpdateAchievementFailedEvent != null) UpdateAchievementFailedEvent(achievementId, "not signed in");
    }

    /// <summary>
    /// This only logs in this stub; the plug-in opens its achievements overlay.
    /// </summary>
    public static void ShowAchievementsOverlay() { Debug.Log("GameCircle: achievements overlay asked for"); }
}
