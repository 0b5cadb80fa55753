// Stand-in for Google Play Games (GooglePlayGames plug-in): written from the calls in src/GooglePlayManager.cs.
// Signs in the local player named by the environment variables FLEETBATTLE_PLAYER_ID and
// FLEETBATTLE_PLAYER_NAME (either one stands in for the other); with both unset sign-in fails.
// Scores and achievements are recorded in memory (PlayGamesPlatform.Reports) and logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static readonly PlayGamesPlatform instance = new PlayGamesPlatform();
        public static PlayGamesPlatform Instance { get { return instance; } }

        /// <summary>Reports in order, e.g. "ann score GPGS_LEADERBOARD_ID_HIGHSCORE 120", "ann achievement ID 100".</summary>
        public static readonly List<string> Reports = new List<string>();

        string userId, userName;

        public void Authenticate(Action<bool> callback)
        {
            string id = Env("FLEETBATTLE_PLAYER_ID"), name = Env("FLEETBATTLE_PLAYER_NAME");
            userId = id ?? name;
            userName = name ?? id;
            Debug.Log(userId != null ? "Google Play Games: signed in as " + userName + " (" + userId + ")"
                                     : "Google Play Games: sign-in failed, FLEETBATTLE_PLAYER_ID / FLEETBATTLE_PLAYER_NAME not set");
            callback(userId != null);
        }

        public bool IsAuthenticated() { return userId != null; }
        public string GetUserId() { return userId; }
        public string GetUserDisplayName() { return userName; }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            callback(Report("score " + board + " " + score));
        }

        public void ReportProgress(string achievementId, double progress, Action<bool> callback)
        {
            callback(Report("achievement " + achievementId + " " + progress));
        }

        public void ShowLeaderboardUI() { Debug.Log("Google Play Games: leaderboard UI asked for"); }
        public void ShowAchievementsUI() { Debug.Log("Google Play Games: achievements UI asked for"); }

        bool Report(string what)
        {
            if (userId == null) return false;
            Reports.Add(userId + " " + what);
            Debug.Log("Google Play Games: " + userId + " " + what);
            return true;
        }

        static string Env(string name)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? null : v;
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    // src only names this namespace in a using line; this internal type makes the namespace exist.
    internal static class NamespaceAnchor { }
}
