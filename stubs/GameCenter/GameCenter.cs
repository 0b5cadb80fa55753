// Stand-in for the Game Center plug-in (GameCenter, GameCenterEvents): written from the calls in
// src/GameCenterManager.cs. src never asks Game Center to authenticate, so the event is never raised;
// the display name is the local player's from FLEETBATTLE_PLAYER_NAME (or FLEETBATTLE_PLAYER_ID).
using System;

public static class GameCenterEvents
{
    public static event Action<string> authenticationChangedPlayerDidAthenticateWithPlayerID;
}

public static class GameCenter
{
    public static string GetDisplayName()
    {
        string name = Environment.GetEnvironmentVariable("FLEETBATTLE_PLAYER_NAME");
        return string.IsNullOrEmpty(name) ? Environment.GetEnvironmentVariable("FLEETBATTLE_PLAYER_ID") : name;
    }
}
