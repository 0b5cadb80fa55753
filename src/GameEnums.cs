// The game's own enums, written from their uses in src/. The first value of each is the default
// of an unset field (SWGM.aiType, SWGM.networkPlayer, MainSceneController.gameState, a new GridTile).

/// <summary>Kind of game the menu started (SWGM.gameType).</summary>
public enum GAMETYPE { GAME_AI, GAME_HOTSEATED, GAME_WIFI, GAME_BLUETOOTH, GAME_ONLINE, GAME_ONLINE_WITH_FRIENDS }

/// <summary>Computer opponent strength; OnlineOverride is the computer taking over a network game.</summary>
public enum AITYPE { None, Dumb, Normal, Hard, OnlineOverride }

/// <summary>Which side this device plays in a network game; NONE offline.</summary>
public enum NETWORKPLAYER { NONE, PLAYER_1, PLAYER_2 }

public enum GameState { INACTIVE, GAMESETUP, GAMELOOP, GAMEOVER }

/// <summary>
/// The sister games. The numbers travel on the wire and in saves (MatchmakingInterfaceController
/// sends 1 for this game and masks valid games as fleet 1, air 2, space 4).
/// </summary>
public enum PlayerGameSeries { None = 0, FleetBattle = 1, AirBattle = 2, SpaceBattle = 4, AirBattleNoLimit = 8 }

/// <summary>Store build (SWProjectSettings.androidVersion, serialized in the settings asset).</summary>
public enum AndroidVersion { GooglePlay, Amazon, Xperia, External }

/// <summary>Kind of a menu screen, set per menu in the scene; no code reads a value.</summary>
public enum MenuType { }

/// <summary>UNet connection progress (UNetManager.networkState).</summary>
public enum SWNetworkState { none, startingServer, searchingServer, connectingToServer, connectionRunning }

/// <summary>
/// The "ostate" int in a TNet player's data: 0 free, 1 playing.
/// </summary>
public enum PlayerOnlineState { onOverviewScreen = 0, inGame = 1, inviting = 2, offline = 3 }

/// <summary>Shot state of a grid tile; NONE is not shot yet.</summary>
public enum tileState { NONE, HIT, MISS }
