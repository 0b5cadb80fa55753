/*
 * Holds the game's process-wide state in one lazily created instance reached through SWGM.shared:
 * options, the local player's profile counters and ranks, the country list, links to scene
 * controllers, and helpers that open windows and build localized status text. The first access to
 * shared runs a fixed start-up sequence. It fills the rank and country tables, loads options and
 * the saved profile from ES2 storage, and creates the Android helpers. Profile counters move along
 * two paths: SaveGame and LoadGame write and read them as separate tags in one encrypted save
 * file, while GetProfileData and SetProfileData turn them into and out of key-value maps for cloud
 * upload and download. The nested FriendList keeps friends as a list of dictionaries serialized to
 * JSON under its own tag, matching players by shared aliases, and Tools converts between strings
 * and 7-bit ASCII bytes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Not a MonoBehaviour: the private constructor and the shared getter make it a single instance
/// created on demand. Members that need scene objects look them up with GameObject.FindObjectOfType
/// or GameObject.Find instead of holding serialized references.
/// </summary>
public class SWGM
{
    public MenuController curMenuController;
    /// <summary>
    /// Defaults to hotseat, the mode in which GetPageString substitutes fixed Player 1 / Player 2
    /// labels instead of profile or opponent names.
    /// </summary>
    public GAMETYPE gameType = GAMETYPE.GAME_HOTSEATED;
    public AITYPE aiType;
    /// <summary>
    /// Filled by createHashtables during the first access to shared. htRank maps levels 1 to 22 to
    /// English rank names, which GetLocalizedRank prefixes and localizes. htWinsForLevel maps
    /// levels 2 to 22 to their point thresholds.
    /// </summary>
    public Hashtable htRank;
    public Hashtable htWinsForLevel;
    /// <summary>
    /// Which seat the local device holds in a network game. OpponentNetworkPlayer and GetPageString
    /// read it to tell the opponent's controller and placeholder apart from the local one.
    /// </summary>
    public NETWORKPLAYER networkPlayer;
    /// <summary>
    /// Built once by createCountryList. sgCountry and SetAutoCountry use the same lower-case
    /// spellings, so a country string only matches an entry when spelled exactly as listed.
    /// </summary>
    public List<string> listCountries;
    public bool hasSelectedLanguage;
    /// <summary>
    /// Name of the localization dictionary passed to every Lang.GetText call in this class.
    /// </summary>
    public string defaultLocDict = "FleetBattleLocalization";
    /// <summary>
    /// The five option flags from here down are written by SaveOptions and read back by
    /// LoadOptions. The two alert flags are also checked by HandleSeriesAlertWindow.
    /// </summary>
    public bool optionsSound = true;
    public bool optionsMusic = true;
    public bool optionsChat = true;
    public bool optionsDontShowAirBattleAlert = false;
    public bool optionsDontShowSpaceBattleAlert = false;

    public bool isSimultaneousShipPlacing = true;

    /// <summary>
    /// The one window ShowProgWindow checks before opening another. ShowProgWindow,
    /// ShowConfirmWindow and ShowBigWindow overwrite it, and DestroyProgWindow clears it.
    /// </summary>
    public WindowProgScript progWindow;

    /// <summary>
    /// The profile fields from here down to sgFairGamesInRow are persisted tag by tag in SaveGame
    /// and LoadGame, and copied into and out of the cloud profile by GetProfileData and
    /// SetProfileData. A new field needs a matching entry in all four, with the same tag or key on
    /// both sides of each pair.
    /// </summary>
    public int sgGamePoints;
    public int sgGamesWon;
    public int sgGamesLost;
    public int sgGamesForcedDisco;
    /// <summary>
    /// Starts at 1, the lowest key in htRank. LoadGame also resets it to 1 when the save file
    /// exists but has no rank tag.
    /// </summary>
    public int sgLevel = 1;
    public string sgProfileName = string.Empty;
    /// <summary>
    /// The initializer applies only when no save file exists. When a save file lacks a country tag,
    /// LoadGame picks a country from the selected language via SetAutoCountry instead.
    /// </summary>
    public string sgCountry = "germany";
    public bool sgHasRated = false;
    public int sgBestScore = 0;
    public int sgGamesAIEasyWon = 0;
    public int sgGamesAIEasyLost = 0;
    public int sgGamesAINormalWon = 0;
    public int sgGamesAINormalLost = 0;
    public int sgGamesAIDifficultWon = 0;
    public int sgGamesAIDifficultLost = 0;
    public int sgGamesOnlineWon = 0;
    public int sgGamesOnlineLost = 0;
    public int sgGamesOnlineWon_AB = 0;
    public int sgGamesOnlineLost_AB = 0;
    public int sgGamesOnlineWon_SB = 0;
    public int sgGamesOnlineLost_SB = 0;
    public int sgGamesLocalWon = 0;
    public int sgGamesLocalLost = 0;
    public int sgGamesLocalWon_AB = 0;
    public int sgGamesLocalLost_AB = 0;
    public int sgGamesLocalWon_SB = 0;
    public int sgGamesLocalLost_SB = 0;
    public int sgTotalGamesHotseated = 0;
    public int sgFairGamesInRow = 0;
    public string ShowMenuAtStart;

    /// <summary>
    /// Each chat array holds ten localization keys, so valid indexes are 0 to 9. GetRawChatLines
    /// picks one array per category and series.
    /// </summary>
    public static string[] chatLinesCat1 = {"greetings_text_1", "greetings_text_2", "greetings_text_3", "greetings_text_4", "greetings_text_5", "greetings_text_6", "greetings_text_7", "greetings_text_8", "greetings_text_9", "greetings_text_10"};
    public static string[] chatLinesCat2 = {"battle_text_1", "battle_text_2", "battle_text_3", "battle_text_4", "battle_text_5", "battle_text_6", "battle_text_7", "battle_text_8", "battle_text_9", "battle_text_10"};
    public static string[] chatLinesCat3 = {"anger_text_1", "anger_text_2", "anger_text_3", "anger_text_4", "anger_text_5", "anger_text_6", "anger_text_7", "anger_text_8", "anger_text_9", "anger_text_10"};
    /// <summary>
    /// The air and space variants repeat the base arrays except at one slot each. Index 2 in the
    /// battle set and index 8 in the anger set carry the series-specific key.
    /// </summary>
    public static string[] chatLinesCat2ab = {"battle_text_1", "battle_text_2", "battle_text_3ab", "battle_text_4", "battle_text_5", "battle_text_6", "battle_text_7", "battle_text_8", "battle_text_9", "battle_text_10"};
    public static string[] chatLinesCat3ab = {"anger_text_1", "anger_text_2", "anger_text_3", "anger_text_4", "anger_text_5", "anger_text_6", "anger_text_7", "anger_text_8", "anger_text_9ab", "anger_text_10"};
    public static string[] chatLinesCat2sb = {"battle_text_1", "battle_text_2", "battle_text_3sb", "battle_text_4", "battle_text_5", "battle_text_6", "battle_text_7", "battle_text_8", "battle_text_9", "battle_text_10"};
    public static string[] chatLinesCat3sb = {"anger_text_1", "anger_text_2", "anger_text_3", "anger_text_4", "anger_text_5", "anger_text_6", "anger_text_7", "anger_text_8", "anger_text_9sb", "anger_text_10"};

    /// <summary>
    /// Resolves the raw key through SWHelper.GetLocalizedString, not through this class's own
    /// GetLocalizedString.
    /// </summary>
    public static string GetChatLine(int category, int index, PlayerGameSeries series = PlayerGameSeries.FleetBattle)
    {
        return SWHelper.GetLocalizedString(GetRawChatLine(category, index, series));
    }
    /// <summary>
    /// Indexes the chosen array directly, so an index outside 0 to 9 throws
    /// IndexOutOfRangeException. A series matching none of the branches in GetRawChatLines leaves
    /// the array null, and the indexing then throws NullReferenceException. Example: category 1,
    /// index 2 with AirBattle yields battle_text_3ab, while FleetBattle yields battle_text_3.
    /// </summary>
    public static string GetRawChatLine(int category, int index, PlayerGameSeries series = PlayerGameSeries.FleetBattle)
    {
        string[] lines = GetRawChatLines(category, series);

        return lines[index];
    }
    /// <summary>
    /// Category 0 always selects the shared greetings set and 1 selects the series' battle set. Any
    /// other value, negatives included, falls through to the anger set. The static arrays
    /// themselves are returned, not copies, so writing into the result changes them for every
    /// caller.
    /// </summary>
    public static string[] GetRawChatLines(int category, PlayerGameSeries series = PlayerGameSeries.FleetBattle)
    {
        string[] lines = null;
        if (series == PlayerGameSeries.FleetBattle)
        {
            lines = (category == 0 ? SWGM.chatLinesCat1 : (category == 1 ? SWGM.chatLinesCat2 : SWGM.chatLinesCat3));
        }
        else if (series == PlayerGameSeries.AirBattle)
        {
            lines = (category == 0 ? SWGM.chatLinesCat1 : (category == 1 ? SWGM.chatLinesCat2ab : SWGM.chatLinesCat3ab));
        }
        else if (series == PlayerGameSeries.SpaceBattle)
        {
            lines = (category == 0 ? SWGM.chatLinesCat1 : (category == 1 ? SWGM.chatLinesCat2sb : SWGM.chatLinesCat3sb));
        }
        return lines;
    }

    public static string[] emojis = {"People_000", "People_001", "People_003", "People_004", "People_005", "People_006", "People_011", "People_012", "People_013", "People_014",
        "People_015", "People_016", "People_018", "People_020", "People_022", "People_023", "People_033", "People_038", "People_043", "People_049", "People_056", 
        "People_057", "People_172", "Nature_038", "Nature_084", "Objects_072", "Objects_138", "Objects_175", "Objects_179", "Objects_181", "Objects_206", 
        "Symbols_064", "Symbols_065", "Symbols_085"};

    public static string[] helpAndHints = {"help_1", "help_2", "help_3", "help_4", "help_5"};

    /// <summary>
    /// colorHighlight is the Color form of the cyan in highlightColor. The three strings are
    /// opening rich-text color tags with RGBA hex values. Code using them appends the text and a
    /// closing &lt;/color&gt; tag, as GetPageString does with enemyColor.
    /// </summary>
    public static Color colorHighlight = new Color(0f, 1f, 1f, 1f);
    public static string highlightColor = "<color=#00ffffff>";
    public static string mainColor = "<color=#ffffffff>";
    public static string enemyColor = "<color=#ff1010ff>";

    /// <summary>
    /// Cached lookup: FindObjectOfType runs only while the cache is null. Unity's equality reports
    /// a destroyed object as null, so a manager destroyed with its scene is searched for again on
    /// the next access. The property returns null when no active manager is found.
    /// </summary>
    private SWNetworkManager _networkManager;
    public SWNetworkManager networkManager
    {
        get
        {
            if (_networkManager == null)
            {
                _networkManager = GameObject.FindObjectOfType<SWNetworkManager>();
            }
            return _networkManager;
        }
    }

    /// <summary>
    /// _msc is static and public, so it can be set directly as well as through the msc property,
    /// and OnApplicationQuit clears it. _SWGM is the single instance handed out by shared.
    /// </summary>
    public static MainSceneController _msc = null;
    private static SWGM _SWGM = null;

    /// <summary>
    /// Private, so instances come only from the shared getter. Only the first construction
    /// registers itself; a later one would leave _SWGM pointing at the first instance.
    /// </summary>
    private SWGM()
    {
        if (_SWGM == null)
        {
            _SWGM = this;
        }
    }

    /// <summary>
    /// On first access it constructs the instance, then runs start-up steps in a fixed order:
    /// frame-rate cap of 30 and no screen sleep, rank and threshold tables, country list, options,
    /// saved profile, the three Android helpers, and attaching the thread to the Java VM. The
    /// constructor stores _SWGM before these steps. Any code they reach that calls shared again
    /// therefore gets this same, partly initialized instance instead of starting a second
    /// initialization. Later accesses return the cached instance without rerunning any step.
    /// </summary>
    public static SWGM shared
    {
        get
        {
            if (_SWGM == null)
            {
                new SWGM();
                
                if (_SWGM == null)
                {
                    SWDebug.LogError("Couldn't create instance of SWGM!");
                }
                Application.targetFrameRate = 30; 
                Screen.sleepTimeout = SleepTimeout.NeverSleep;   
                _SWGM.createHashtables();
                _SWGM.createCountryList();

                // LoadOptions returns false only when the options file does not exist. In that
                // case the option fields keep their initializer values and start-up simply
                // continues.
                if (!_SWGM.LoadOptions())
                {
                    // no save file! might be first start...
                }
                // LoadGame reads Lang.selectedLanguage when it has to choose a country. The
                // country picked here therefore reflects whatever language is selected at this
                // moment.
                _SWGM.LoadGame();

                _SWGM.androidDevice = new DeviceHelper();
                _SWGM.androidDialog = new DialogHelper();
                _SWGM.androidProgress = new ProgressDialogHelper();

                // Runs on the path that creates the instance, on whichever thread first touches
                // shared.
                AndroidJNI.AttachCurrentThread();
            }
            return _SWGM;
        }
    }
    
        
    [HideInInspector]
    public DeviceHelper androidDevice;
    
    [HideInInspector]
    public DialogHelper androidDialog;
    
    [HideInInspector]
    public ProgressDialogHelper androidProgress;

    /// <summary>
    /// Looks the key up in defaultLocDict, passing the same key as the last argument of
    /// Lang.GetText. Going through shared runs the full start-up sequence if it has not run yet.
    /// </summary>
    public static string GetLocalizedString(string sourceString)
    {
        return Lang.GetText(shared.defaultLocDict, sourceString, sourceString);
    }

    /// <summary>
    /// Returns the cached static controller, searching the scene only while the cache is null or
    /// destroyed; the setter replaces or clears it. GetPageString and OpponentNetworkPlayer reach
    /// the scene controller through this property.
    /// </summary>
    public MainSceneController msc
    {
        get
        {
            if (_msc == null)
            {
                _msc = GameObject.FindObjectOfType<MainSceneController>();
            }
            return _msc;
        }
        set
        {
            _msc = value;
        }
    }

    public static float timerRound = 30;
    
    /// <summary>
    /// Maps the local seat to the other side: local PLAYER_1 gives msc.player_2, and local PLAYER_2
    /// gives msc.player_1. Returns null when no MainSceneController is found or networkPlayer holds
    /// any other value. HandleSeriesAlertWindow treats null as no alert.
    /// </summary>
    public static PlayerController OpponentNetworkPlayer
    {
        get
        {
            if (shared.msc != null)
            {
                if (shared.networkPlayer == NETWORKPLAYER.PLAYER_1)
                {
                    return shared.msc.player_2;
                }
                else if (shared.networkPlayer == NETWORKPLAYER.PLAYER_2)
                {
                    return shared.msc.player_1;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// When invoked, clears both static references. The next access to shared or msc then builds a
    /// new instance or searches the scene again instead of reusing stale objects.
    /// </summary>
    void OnApplicationQuit ()
    {
        _msc = null;
        _SWGM = null;
    }

    // Save special data

    private string saveFile = "game.txt";
    /// <summary>
    /// saveFile holds the profile, achievements, friend list and flags, while optionsFile holds
    /// only the options. Every value lives under its own ?tag= suffix, so the tag string is the
    /// key: reading must use exactly the spelling that writing used.
    /// </summary>
    private string optionsFile = "options.txt";
    private ES2Settings _sgSettings;
    /// <summary>
    /// Created on first use and reused by every save and load in this class and in FriendList. It
    /// turns on ES2 encryption with the password set here, and values written through it are read
    /// back through the same settings object.
    /// </summary>
    private ES2Settings sgSettings
    {
        get
        {
            if (_sgSettings == null)
            {
                _sgSettings = new ES2Settings();
                _sgSettings.encrypt = true;
                _sgSettings.encryptionPassword = "ENCRYPTION_PASSWORD";
            }

            return _sgSettings;
        }
    }

    /// <summary>
    /// Writes the five option flags to separate tags in the options file. It does not touch the
    /// profile save file.
    /// </summary>
    public void SaveOptions()
    {
        ES2.Save<bool>(this.optionsSound, optionsFile + "?tag=sound", sgSettings);
        ES2.Save<bool>(this.optionsMusic, optionsFile + "?tag=music", sgSettings);
        ES2.Save<bool>(this.optionsChat, optionsFile + "?tag=chat", sgSettings);
        ES2.Save<bool>(this.optionsDontShowAirBattleAlert, optionsFile + "?tag=abAlert", sgSettings);
        ES2.Save<bool>(this.optionsDontShowSpaceBattleAlert, optionsFile + "?tag=sbAlert", sgSettings);
    }

    /// <summary>
    /// Each tag is read only if present. An options file written before a tag existed leaves that
    /// field at its current value.
    /// </summary>
    public bool LoadOptions()
    {
        if (!ES2.Exists(optionsFile))
        {
            return false;
        }
        
        if (ES2.Exists(optionsFile + "?tag=sound", sgSettings))
        {
            this.optionsSound = ES2.Load<bool>(optionsFile + "?tag=sound", sgSettings);
        }

        if (ES2.Exists(optionsFile + "?tag=music", sgSettings))
        {
            this.optionsMusic = ES2.Load<bool>(optionsFile + "?tag=music", sgSettings);
        }
        else
        {
            // A missing music tag copies the sound setting rather than keeping the initializer.
            // For example, a file holding only sound=false starts with music off too.
            this.optionsMusic = this.optionsSound;
        }

        if (ES2.Exists(optionsFile + "?tag=chat", sgSettings))
        {
            this.optionsChat = ES2.Load<bool>(optionsFile + "?tag=chat", sgSettings);
        }

        if (ES2.Exists(optionsFile + "?tag=abAlert", sgSettings))
        {
            this.optionsDontShowAirBattleAlert = ES2.Load<bool>(optionsFile + "?tag=abAlert", sgSettings);
        }

        if (ES2.Exists(optionsFile + "?tag=sbAlert", sgSettings))
        {
            this.optionsDontShowSpaceBattleAlert = ES2.Load<bool>(optionsFile + "?tag=sbAlert", sgSettings);
        }

        // True means only that the options file exists, not that any tag was found in it.
        return true;
    }

    /// <summary>
    /// Writes only the profile-name tag. The other profile fields stay unsaved, and nothing is
    /// uploaded until SaveGame runs.
    /// </summary>
    public void SetPlayerName(string nickname)
    {
        sgProfileName = nickname;
        ES2.Save<string>(sgProfileName, saveFile + "?tag=profilename", sgSettings);
    }

    /// <summary>
    /// Writes every profile field to its own tag; the name and country are skipped only when null,
    /// so an empty string is still written. With uploadToCloud left true, it then calls
    /// CloudManager.UploadProfile. SetProfileData passes false, so applying downloaded data writes
    /// locally without a further upload call.
    /// </summary>
    public void SaveGame(bool uploadToCloud = true)
    {
        ES2.Save<int>(sgGamePoints, saveFile + "?tag=gamepoints", sgSettings);
        ES2.Save<int>(sgGamesWon, saveFile + "?tag=gameswon", sgSettings);
        ES2.Save<int>(sgGamesLost, saveFile + "?tag=gameslost", sgSettings);
        ES2.Save<int>(sgGamesForcedDisco, saveFile + "?tag=gamesforceddisco", sgSettings);
        ES2.Save<int>(sgLevel, saveFile + "?tag=ranklevel", sgSettings);
        if (sgProfileName != null)
        {
            ES2.Save<string>(sgProfileName, saveFile + "?tag=profilename", sgSettings);
        }
        if (sgCountry != null)
        {
            // The country tag is spelled coutryName here and in LoadGame. Both places must keep
            // this exact spelling for a saved country to be found again.
            ES2.Save<string>(sgCountry, saveFile + "?tag=coutryName", sgSettings);
        }
        ES2.Save<bool>(sgHasRated, saveFile + "?tag=hr", sgSettings);
        ES2.Save<int>(sgBestScore, saveFile + "?tag=best", sgSettings);
        ES2.Save<int>(sgGamesAIEasyWon, saveFile + "?tag=gwai1", sgSettings);
        ES2.Save<int>(sgGamesAIEasyLost, saveFile + "?tag=glai1", sgSettings);
        ES2.Save<int>(sgGamesAINormalWon, saveFile + "?tag=gwai2", sgSettings);
        ES2.Save<int>(sgGamesAINormalLost, saveFile + "?tag=glai2", sgSettings);
        ES2.Save<int>(sgGamesAIDifficultWon, saveFile + "?tag=gwai3", sgSettings);
        ES2.Save<int>(sgGamesAIDifficultLost, saveFile + "?tag=glai3", sgSettings);
        ES2.Save<int>(sgGamesOnlineWon, saveFile + "?tag=gwonl", sgSettings);
        ES2.Save<int>(sgGamesOnlineLost, saveFile + "?tag=glonl", sgSettings);
        ES2.Save<int>(sgGamesOnlineWon_AB, saveFile + "?tag=gwonlAB", sgSettings);
        ES2.Save<int>(sgGamesOnlineLost_AB, saveFile + "?tag=glonlAB", sgSettings);
        ES2.Save<int>(sgGamesOnlineWon_SB, saveFile + "?tag=gwonlSB", sgSettings);
        ES2.Save<int>(sgGamesOnlineLost_SB, saveFile + "?tag=glonlSB", sgSettings);
        ES2.Save<int>(sgGamesLocalWon, saveFile + "?tag=gwloc", sgSettings);
        ES2.Save<int>(sgGamesLocalLost, saveFile + "?tag=glloc", sgSettings);
        ES2.Save<int>(sgGamesLocalWon_AB, saveFile + "?tag=gwlocAB", sgSettings);
        ES2.Save<int>(sgGamesLocalLost_AB, saveFile + "?tag=gllocAB", sgSettings);
        ES2.Save<int>(sgGamesLocalWon_SB, saveFile + "?tag=gwlocSB", sgSettings);
        ES2.Save<int>(sgGamesLocalLost_SB, saveFile + "?tag=gllocSB", sgSettings);
        ES2.Save<int>(sgTotalGamesHotseated, saveFile + "?tag=tghots", sgSettings);
        ES2.Save<int>(sgFairGamesInRow, saveFile + "?tag=fgir", sgSettings);
        if (uploadToCloud)
        {
            CloudManager.UploadProfile();
        }
    }

    /// <summary>
    /// Does nothing when the save file is missing, so every field keeps its current value. When the
    /// file exists, missing tags are handled three ways. Points, wins, losses, forced disconnects
    /// and the rated flag fall back to 0 or false, and the level to 1. The country falls back to
    /// SetAutoCountry. The name, best score and the per-mode counters keep whatever value they
    /// already hold.
    /// </summary>
    public void LoadGame()
    {
        if (ES2.Exists(saveFile))
        {
            if (ES2.Exists(saveFile + "?tag=gamepoints", sgSettings))
            {
                sgGamePoints = ES2.Load<int>(saveFile + "?tag=gamepoints", sgSettings);
            }
            else
            {
                sgGamePoints = 0;
            }
            
            if (ES2.Exists(saveFile + "?tag=gameswon", sgSettings))
            {
                sgGamesWon = ES2.Load<int>(saveFile + "?tag=gameswon", sgSettings);
            }
            else
            {
                sgGamesWon = 0;
            }
            
            if (ES2.Exists(saveFile + "?tag=gameslost", sgSettings))
            {
                sgGamesLost = ES2.Load<int>(saveFile + "?tag=gameslost", sgSettings);
            }
            else
            {
                sgGamesLost = 0;
            }
            
            if (ES2.Exists(saveFile + "?tag=gamesforceddisco", sgSettings))
            {
                sgGamesForcedDisco = ES2.Load<int>(saveFile + "?tag=gamesforceddisco", sgSettings);
            }
            else
            {
                sgGamesForcedDisco = 0;
            }
            
            if (ES2.Exists(saveFile + "?tag=ranklevel", sgSettings))
            {
                sgLevel = ES2.Load<int>(saveFile + "?tag=ranklevel", sgSettings);
            }
            else
            {
                sgLevel = 1;
            }
            
            if (ES2.Exists(saveFile + "?tag=profilename"))
            {
                sgProfileName = ES2.Load<string>(saveFile + "?tag=profilename", sgSettings);
            }
            
            if (ES2.Exists(saveFile + "?tag=coutryName"))
            {
                sgCountry = ES2.Load<string>(saveFile + "?tag=coutryName", sgSettings);
            }
            else
            {
                // This is the only place the country is derived from the language. With no save
                // file at all, sgCountry stays at its initializer.
                SetAutoCountry();
            }
            
            if (ES2.Exists(saveFile + "?tag=hr"))
            {
                sgHasRated = ES2.Load<bool>(saveFile + "?tag=hr", sgSettings);
            }
            else
            {
                sgHasRated = false;
            }
            
            if (ES2.Exists(saveFile + "?tag=best"))
            {
                sgBestScore = ES2.Load<int>(saveFile + "?tag=best", sgSettings);
            }
            if (ES2.Exists(saveFile + "?tag=gwai1"))
            {
                sgGamesAIEasyWon = ES2.Load<int>(saveFile + "?tag=gwai1", sgSettings);
            }
            if (ES2.Exists(saveFile + "?tag=glai1"))
            {
                sgGamesAIEasyLost = ES2.Load<int>(saveFile + "?tag=glai1", sgSettings);
            }
            if (ES2.Exists(saveFile + "?tag=gwai2"))
            {
                sgGamesAINormalWon = ES2.Load<int>(saveFile + "?tag=gwai2", sgSettings);
            }
            if (ES2.Exists(saveFile + "?tag=glai2"))
            {
                sgGamesAINormalLost = ES2.Load<int>(saveFile + "?tag=glai2", sgSettings);
            }
            if (ES2.Exists(saveFile + "?tag=gwai3"))
            {
                sgGamesAIDifficultWon = ES2.Load<int>(saveFile + "?tag=gwai3", sgSettings);
            }
            if (ES2.Exists(saveFile + "?tag=glai3"))
            {
                sgGamesAIDifficultLost = ES2.Load<int>(saveFile + "?tag=glai3", sgSettings);
            }
            if (ES2.Exists(saveFile + "?tag=gwonl"))
            {
                sgGamesOnlineWon = ES2.Load<int>(saveFile + "?tag=gwonl", sgSettings);
            }
            if (ES2.Exists(saveFile + "?tag=glonl"))
            {
                sgGamesOnlineLost = ES2.Load<int>(saveFile + "?tag=glonl", sgSettings);
            }
            if (ES2.Exists(saveFile + "?tag=gwonlAB"))
            {
                sgGamesOnlineWon_AB = ES2.Load<int>(saveFile + "?tag=gwonlAB", sgSettings);
            }
            if (ES2.Exists(saveFile + "?tag=glonlAB"))
            {
                sgGamesOnlineLost_AB = ES2.Load<int>(saveFile + "?tag=glonlAB", sgSettings);
            }
            if (ES2.Exists(saveFile + "?tag=gwonlSB"))
            {
                sgGamesOnlineWon_SB = ES2.Load<int>(saveFile + "?tag=gwonlSB", sgSettings);
            }
            if (ES2.Exists(saveFile + "?tag=glonlSB"))
            {
                sgGamesOnlineLost_SB = ES2.Load<int>(saveFile + "?tag=glonlSB", sgSettings);
            }
            if (ES2.Exists(saveFile + "?tag=gwloc"))
            {
                sgGamesLocalWon = ES2.Load<int>(saveFile + "?tag=gwloc", sgSettings);
            }
            if (ES2.Exists(saveFile + "?tag=glloc"))
            {
                sgGamesLocalLost = ES2.Load<int>(saveFile + "?tag=glloc", sgSettings);
            }
            if (ES2.Exists(saveFile + "?tag=gwlocAB"))
            {
                sgGamesLocalWon_AB = ES2.Load<int>(saveFile + "?tag=gwlocAB", sgSettings);
            }
            if (ES2.Exists(saveFile + "?tag=gllocAB"))
            {
                sgGamesLocalLost_AB = ES2.Load<int>(saveFile + "?tag=gllocAB", sgSettings);
            }
            if (ES2.Exists(saveFile + "?tag=gwlocSB"))
            {
                sgGamesLocalWon_SB = ES2.Load<int>(saveFile + "?tag=gwlocSB", sgSettings);
            }
            if (ES2.Exists(saveFile + "?tag=gllocSB"))
            {
                sgGamesLocalLost_SB = ES2.Load<int>(saveFile + "?tag=gllocSB", sgSettings);
            }
            if (ES2.Exists(saveFile + "?tag=tghots"))
            {
                sgTotalGamesHotseated = ES2.Load<int>(saveFile + "?tag=tghots", sgSettings);
            }
            if (ES2.Exists(saveFile + "?tag=fgir"))
            {
                sgFairGamesInRow = ES2.Load<int>(saveFile + "?tag=fgir", sgSettings);
            }
        }
    }

    /// <summary>
    /// Backing store for Achievements, loaded lazily from the achievements tag. Each key is an
    /// achievement id; AddAchievement always stores true as its value.
    /// </summary>
    private Dictionary<string, bool> _Achievements;

    /// <summary>
    /// Reading Achievements may load the dictionary from disk on the first call.
    /// </summary>
    public bool AlreadyHasAchievement(string achievementId)
    {
        return this.Achievements.ContainsKey(achievementId);
    }

    /// <summary>
    /// Duplicate ids are ignored. A new id rewrites the whole dictionary to its tag at once, so
    /// each unlock is persisted immediately and the written data grows with the number of
    /// achievements.
    /// </summary>
    public void AddAchievement(string achievementId)
    {
        if (!this.Achievements.ContainsKey(achievementId))
        {
            this.Achievements.Add(achievementId, true);

            ES2.Save<string, bool>(_Achievements, saveFile + "?tag=achievements", sgSettings);
        }
    }

    /// <summary>
    /// Reads storage on every access rather than caching. Any non-empty stored string counts as
    /// true. The setter writes a marker only when given true; passing false leaves a stored marker
    /// in place, and nothing in this class removes it. GetProfileData uploads this value, and
    /// SetProfileData applies the downloaded one through the setter.
    /// </summary>
    public bool HasAddsRemoved
    {
        get
        {
            if (ES2.Exists(saveFile + "?tag=brimbontor", sgSettings))
            {
                string val = ES2.Load<string>(saveFile + "?tag=brimbontor", sgSettings);
                return (val.Length > 0);
            }
            return false;
        }
        set
        {
            if (value)
            {
                ES2.Save<string>("noadsenabled", saveFile + "?tag=brimbontor", sgSettings);
            }
        }
    }

    /// <summary>
    /// Stored as a bool tag and read from disk on every access. With no tag yet it reports true,
    /// and it stays true until a caller writes false.
    /// </summary>
    public bool IsFirstStart
    {
        get
        {
            if (ES2.Exists(saveFile + "?tag=fStart", sgSettings))
            {
                return ES2.Load<bool>(saveFile + "?tag=fStart", sgSettings);
            }
            return true;
        }
        set
        {
            ES2.Save<bool>(value, saveFile + "?tag=fStart", sgSettings);
        }
    }

    /// <summary>
    /// Same pattern as IsFirstStart: with no stored value it reports true.
    /// </summary>
    public bool FriendsListShowOnlyOnlineFriends
    {
        get
        {
            if (ES2.Exists(saveFile + "?tag=flofo", sgSettings))
            {
                return ES2.Load<bool>(saveFile + "?tag=flofo", sgSettings);
            }
            return true;
        }
        set
        {
            ES2.Save<bool>(value, saveFile + "?tag=flofo", sgSettings);
        }
    }

    /// <summary>
    /// A long tick count, read and written on every access, and 0 when never stored. This class
    /// does not say which clock produced the ticks.
    /// </summary>
    public long TicksLastCloudUpdate
    {
        get
        {
            if (ES2.Exists(saveFile + "?tag=lcUpd", sgSettings))
            {
                return ES2.Load<long>(saveFile + "?tag=lcUpd", sgSettings);
            }
            return 0;
        }
        set
        {
            ES2.Save<long>(value, saveFile + "?tag=lcUpd", sgSettings);
        }
    }

    /// <summary>
    /// Loads once while the backing field is null. It reads the achievements tag, or starts an
    /// empty dictionary when the tag is absent. If loading yields null, the error is logged and the
    /// field stays null, so the next access tries to load again.
    /// </summary>
    private Dictionary<string, bool> Achievements
    {
        get
        {
            if (_Achievements == null)
            {
                if (ES2.Exists(saveFile + "?tag=achievements", sgSettings))
                {
                    _Achievements = ES2.LoadDictionary<string, bool>(saveFile + "?tag=achievements", sgSettings);
                    if (_Achievements == null)
                    {
                        Debug.LogError("_Achievments == null!");
                    }
                }
                else
                {
                    _Achievements = new Dictionary<string, bool>();  
                }
            }
            return _Achievements;
        }
    }
    
    /// <summary>
    /// Keys are boxed ints, and a Hashtable returns null for a missing key. A level outside 1 to 22
    /// in htRank, or outside 2 to 22 in htWinsForLevel, therefore gives null rather than an
    /// exception. Calling this again replaces both tables.
    /// </summary>
    private void createHashtables()
    {
        // Levels run from 1 to 22 without gaps. The English names become localization keys once
        // GetLocalizedRank adds a series prefix.
        htRank = new Hashtable();
        htRank.Add(1, "Seaman Recruit");
        htRank.Add(2, "Seaman Apprentice");
        htRank.Add(3, "Seaman");
        htRank.Add(4, "Petty Officer Third Class");
        htRank.Add(5, "Petty Officer Second Class");
        htRank.Add(6, "Petty Officer First Class");
        htRank.Add(7, "Chief Petty Officer");
        htRank.Add(8, "Senior Chief Petty Officer");
        htRank.Add(9, "Master Chief Petty Officer");
        htRank.Add(10, "Command Master Chief Petty Officer");
        htRank.Add(11, "Fleet Master Chief Petty Officer");
        htRank.Add(12, "Master Chief Petty Officer of the Navy");
        htRank.Add(13, "Ensign");
        htRank.Add(14, "Lieutenant Junior Grade");
        htRank.Add(15, "Lieutenant");
        htRank.Add(16, "Lieutenant Commander");
        htRank.Add(17, "Commander");
        htRank.Add(18, "Captain");
        htRank.Add(19, "Rear Admiral");
        htRank.Add(20, "Vice Admiral");
        htRank.Add(21, "Admiral");
        htRank.Add(22, "Fleet Admiral");
        
        // Each threshold is basePoints times a multiplier. The step between multipliers grows by 2 up
        // to level 12 (1, 3, 7, 13 … 111) and by 5 after that (136, 166, 201 … 586). So level 2 is
        // 180, level 3 is 540, and level 22 is 586 * 180 = 105480. Level 1 has no entry.
        int basePoints = 180; 
        htWinsForLevel = new Hashtable();
        htWinsForLevel.Add(2, 1*basePoints);
        htWinsForLevel.Add(3, 3*basePoints);
        htWinsForLevel.Add(4, 7*basePoints);
        htWinsForLevel.Add(5, 13*basePoints);
        htWinsForLevel.Add(6, 21*basePoints);
        htWinsForLevel.Add(7, 31*basePoints);
        htWinsForLevel.Add(8, 43*basePoints);
        htWinsForLevel.Add(9, 57*basePoints);
        htWinsForLevel.Add(10, 73*basePoints);
        htWinsForLevel.Add(11, 91*basePoints);
        htWinsForLevel.Add(12, 111*basePoints);
        htWinsForLevel.Add(13, 136*basePoints);
        htWinsForLevel.Add(14, 166*basePoints);
        htWinsForLevel.Add(15, 201*basePoints);
        htWinsForLevel.Add(16, 241*basePoints);
        htWinsForLevel.Add(17, 286*basePoints);
        htWinsForLevel.Add(18, 336*basePoints);
        htWinsForLevel.Add(19, 391*basePoints);
        htWinsForLevel.Add(20, 451*basePoints);
        htWinsForLevel.Add(21, 516*basePoints);
        htWinsForLevel.Add(22, 586*basePoints);
    }

    // Do not change the sequence of the following strings!!!
    // If you either add or delete a name from the lists, all player will lose their flags in the data of their profiles.
    // If you want to rename a country, please to it at the very end! The sequence of country names should nvere be changed.

    private void createCountryList()
    {
        // Rebuilt from scratch on each call. Entries are lower-case, and their positions follow
        // the add order, which the comment above requires to stay fixed. SetAutoCountry and the
        // sgCountry initializer use spellings taken from this list, such as germany and united
        // states of america.
        this.listCountries = new List<string>();
        this.listCountries.Add("afghanistan");
        this.listCountries.Add("albania");
        this.listCountries.Add("algeria");
        this.listCountries.Add("andorra");
        this.listCountries.Add("angola");
        this.listCountries.Add("antigua & barbuda");
        this.listCountries.Add("argentina");
        this.listCountries.Add("armenia");
        this.listCountries.Add("aruba");
        this.listCountries.Add("australia");
        this.listCountries.Add("austria");
        this.listCountries.Add("azerbaidjan");
        this.listCountries.Add("bahamas");
        this.listCountries.Add("bahrain");
        this.listCountries.Add("bangladesh");
        this.listCountries.Add("barbados");
        this.listCountries.Add("belarus");
        this.listCountries.Add("belgium");
        this.listCountries.Add("belize");
        this.listCountries.Add("benin");
        this.listCountries.Add("bermuda");
        this.listCountries.Add("bhutan");
        this.listCountries.Add("bolivia");
        this.listCountries.Add("bosnia-herzegovina");
        this.listCountries.Add("botswana");
        this.listCountries.Add("brazil");
        this.listCountries.Add("brunei");
        this.listCountries.Add("bulgaria");
        this.listCountries.Add("burkina faso");
        this.listCountries.Add("burundi");
        this.listCountries.Add("cambodia");
        this.listCountries.Add("cameroon");
        this.listCountries.Add("canada");
        this.listCountries.Add("cape verde");
        this.listCountries.Add("central african republic");
        this.listCountries.Add("chad");
        this.listCountries.Add("chile");
        this.listCountries.Add("china");
        this.listCountries.Add("colombia");
        this.listCountries.Add("comoros");
        this.listCountries.Add("congo-brazaville");
        this.listCountries.Add("costa rica");
        this.listCountries.Add("cote d'ivoire");
        this.listCountries.Add("croatia");
        this.listCountries.Add("cuba");
        this.listCountries.Add("cyprus");
        this.listCountries.Add("czech republic");
        this.listCountries.Add("democratic republic of congo");
        this.listCountries.Add("denmark");
        this.listCountries.Add("djibouti");
        this.listCountries.Add("dominica");
        this.listCountries.Add("dominican republic");
        this.listCountries.Add("east timor");
        this.listCountries.Add("ecuador");
        this.listCountries.Add("ecuatorial guinea");
        this.listCountries.Add("egypt");
        this.listCountries.Add("england");
        this.listCountries.Add("eritrea");
        this.listCountries.Add("estonia");
        this.listCountries.Add("ethiopia");
        this.listCountries.Add("european union");
        this.listCountries.Add("faroe island");
        this.listCountries.Add("fiji");
        this.listCountries.Add("finland");
        this.listCountries.Add("france");
        this.listCountries.Add("gabon");
        this.listCountries.Add("gambia");
        this.listCountries.Add("georgia");
        this.listCountries.Add("germany");
        this.listCountries.Add("ghana");
        this.listCountries.Add("greece");
        this.listCountries.Add("greenland");
        this.listCountries.Add("grenada");
        this.listCountries.Add("guam");
        this.listCountries.Add("guatemala");
        this.listCountries.Add("guine-bissau");
        this.listCountries.Add("guinea");
        this.listCountries.Add("guyana");
        this.listCountries.Add("haiti");
        this.listCountries.Add("honduras");
        this.listCountries.Add("hong kong");
        this.listCountries.Add("hungary");
        this.listCountries.Add("iceland");
        this.listCountries.Add("india");
        this.listCountries.Add("indonesia");
        this.listCountries.Add("iran");
        this.listCountries.Add("iraq");
        this.listCountries.Add("ireland");
        this.listCountries.Add("israel");
        this.listCountries.Add("italy");
        this.listCountries.Add("jamaica");
        this.listCountries.Add("japan");
        this.listCountries.Add("jordan");
        this.listCountries.Add("kazakhstan");
        this.listCountries.Add("kenya");
        this.listCountries.Add("kiribati");
        this.listCountries.Add("kuwait");
        this.listCountries.Add("kyrgyzstan");
        this.listCountries.Add("laos");
        this.listCountries.Add("lesotho");
        this.listCountries.Add("letonia");
        this.listCountries.Add("liban");
        this.listCountries.Add("liberia");
        this.listCountries.Add("libya");
        this.listCountries.Add("liechtenstein");
        this.listCountries.Add("lithuania");
        this.listCountries.Add("luxembourg");
        this.listCountries.Add("macao");
        this.listCountries.Add("macedonia");
        this.listCountries.Add("madagascar");
        this.listCountries.Add("malawi");
        this.listCountries.Add("malaysia");
        this.listCountries.Add("maldives");
        this.listCountries.Add("mali");
        this.listCountries.Add("malta");
        this.listCountries.Add("maroc");
        this.listCountries.Add("marshall");
        this.listCountries.Add("mauritania");
        this.listCountries.Add("mauritius");
        this.listCountries.Add("mexico");
        this.listCountries.Add("micronesia");
        this.listCountries.Add("moldavia");
        this.listCountries.Add("monaco");
        this.listCountries.Add("mongolia");
        this.listCountries.Add("montenegro");
        this.listCountries.Add("mozambique");
        this.listCountries.Add("myanmar");
        this.listCountries.Add("namibia");
        this.listCountries.Add("nauru");
        this.listCountries.Add("nederland");
        this.listCountries.Add("nepal");
        this.listCountries.Add("new zealand");
        this.listCountries.Add("nicaragua");
        this.listCountries.Add("niger");
        this.listCountries.Add("nigeria");
        this.listCountries.Add("north korea");
        this.listCountries.Add("northern ireland");
        this.listCountries.Add("norway");
        this.listCountries.Add("oman");
        this.listCountries.Add("pakistan");
        this.listCountries.Add("palau");
        this.listCountries.Add("palestine");
        this.listCountries.Add("panama");
        this.listCountries.Add("papua-new guinea");
        this.listCountries.Add("paraguay");
        this.listCountries.Add("peru");
        this.listCountries.Add("phillipines");
        this.listCountries.Add("poland");
        this.listCountries.Add("portugal");
        this.listCountries.Add("puerto rico");
        this.listCountries.Add("quatar");
        this.listCountries.Add("romania");
        this.listCountries.Add("russia");
        this.listCountries.Add("rwanda");
        this.listCountries.Add("saint kitts & nevis");
        this.listCountries.Add("saint lucia");
        this.listCountries.Add("saint vincent & the grenadines");
        this.listCountries.Add("salvador");
        this.listCountries.Add("samoa");
        this.listCountries.Add("san marino");
        this.listCountries.Add("sao tome & principe");
        this.listCountries.Add("saudi arabia");
        this.listCountries.Add("scotland");
        this.listCountries.Add("senegal");
        this.listCountries.Add("serbia");
        this.listCountries.Add("seychelles");
        this.listCountries.Add("sierra leone");
        this.listCountries.Add("singapore");
        this.listCountries.Add("slovakia");
        this.listCountries.Add("slovenia");
        this.listCountries.Add("solomon island");
        this.listCountries.Add("somalia");
        this.listCountries.Add("south africa");
        this.listCountries.Add("south korea");
        this.listCountries.Add("south sudan");
        this.listCountries.Add("spain");
        this.listCountries.Add("sri lanka");
        this.listCountries.Add("sudan");
        this.listCountries.Add("suriname");
        this.listCountries.Add("swaizland");
        this.listCountries.Add("sweden");
        this.listCountries.Add("switzerland");
        this.listCountries.Add("syria");
        this.listCountries.Add("taiwan");
        this.listCountries.Add("tajikistan");
        this.listCountries.Add("tanzania");
        this.listCountries.Add("thailand");
        this.listCountries.Add("togo");
        this.listCountries.Add("tonga");
        this.listCountries.Add("trinidad-tobago");
        this.listCountries.Add("tunisia");
        this.listCountries.Add("turkey");
        this.listCountries.Add("turkmenistan");
        this.listCountries.Add("tuvalu");
        this.listCountries.Add("uganda");
        this.listCountries.Add("ukraine");
        this.listCountries.Add("united arabian emirates");
        this.listCountries.Add("united kingdom");
        this.listCountries.Add("united states of america");
        this.listCountries.Add("uruguay");
        this.listCountries.Add("uzbekistan");
        this.listCountries.Add("vanuatu");
        this.listCountries.Add("vatican");
        this.listCountries.Add("venezuela");
        this.listCountries.Add("vietnam");
        this.listCountries.Add("walles"); // this should always stay before the yemen entry because it looks similar but does not have the motive
        this.listCountries.Add("yemen");
        this.listCountries.Add("zair (congo-kinshasa)");
        this.listCountries.Add("zambia");
        this.listCountries.Add("zimbabwe");
    }

    /// <summary>
    /// Switches on the language currently selected in Lang. Each named language maps to one country
    /// spelled as in listCountries; for example KO gives south korea and UK gives ukraine. Every
    /// language not listed falls through to united states of america.
    /// </summary>
    private void SetAutoCountry()
    {
        switch (Lang.selectedLanguage) {
        case Lang.LanguageCode.ZH:
            sgCountry = "china"; break;
        case Lang.LanguageCode.FR:
            sgCountry = "france"; break;
        case Lang.LanguageCode.DE:
            sgCountry = "germany"; break;
        case Lang.LanguageCode.HI:
            sgCountry = "india"; break;
        case Lang.LanguageCode.IT:
            sgCountry = "italy"; break;
        case Lang.LanguageCode.JA:
            sgCountry = "japan"; break;
        case Lang.LanguageCode.PL:
            sgCountry = "poland"; break;
        case Lang.LanguageCode.RU:
            sgCountry = "russia"; break;
        case Lang.LanguageCode.KO:
            sgCountry = "south korea"; break;
        case Lang.LanguageCode.ES:
            sgCountry = "spain"; break;
        case Lang.LanguageCode.TR:
            sgCountry = "turkey"; break;
        case Lang.LanguageCode.UK:
            sgCountry = "ukraine"; break;
        case Lang.LanguageCode.SK:
            sgCountry = "slovakia"; break;
        default:
            sgCountry = "united states of america"; break;
        }
    }

    /// <summary>
    /// Turns a message key, possibly holding a #Player_1# or #Player_2# placeholder, into localized
    /// display text. In network games, the opponent seat's placeholder becomes the name from that
    /// player's htEnemyData, or a localized Guest when empty. The local seat's placeholder becomes
    /// sgProfileName or Guest. In hotseat games the placeholders become fixed labels, and a final
    /// pass can override the result for #Player_2# keys. msc.opponentDisconnected is read on every
    /// call, so a MainSceneController has to be present.
    /// </summary>
    public string GetPageString(string source)
    {
        string pageString = source;

            if (gameType != GAMETYPE.GAME_HOTSEATED)
            {
                // Ship-placement messages are handled before the general placeholder checks, and
                // the name is colored with enemyColor whichever seat it refers to. When the key
                // holds no #Player_1#, the code assumes #Player_2# and fills it from player_2's
                // data.
                if (source.EndsWith("has placed ships"))
                {
                    pageString = Lang.GetText(defaultLocDict, source, source);
                    string strOpponent = null;
                    if (source.Contains("#Player_1#"))
                    {
                        strOpponent = (string)msc.player_1.htEnemyData["Name"];
                        string strOpponentColored = SWGM.enemyColor + strOpponent + @"</color>";
                        if (string.IsNullOrEmpty(strOpponent))
                        {
                            pageString = pageString.Replace("#Player_1#", SWGM.enemyColor + SWHelper.GetLocalizedString("Guest") + @"</color>");
                        }
                        else
                        {
                            pageString = pageString.Replace("#Player_1#", strOpponentColored);
                        }
                    }
                    else
                    {
                        strOpponent = (string)msc.player_2.htEnemyData["Name"];
                        string strOpponentColored = SWGM.enemyColor + strOpponent + @"</color>";
                        if (string.IsNullOrEmpty(strOpponent))
                        {
                            pageString = pageString.Replace("#Player_2#", SWGM.enemyColor + SWHelper.GetLocalizedString("Guest") + @"</color>");
                        }
                        else
                        {
                            pageString = pageString.Replace("#Player_2#", strOpponentColored);
                        }
                    }
                }
                else if (source.Contains("#Player_1#"))
                {
                    if (networkPlayer == NETWORKPLAYER.PLAYER_2)
                    {
                        // For the opponent's turn key, the text is swapped to a third-person key
                        // before localizing. Example: '#Player_1#: It's your turn!' seen on the
                        // PLAYER_2 device becomes 'It's #Player_1#'s turn!', with the opponent's
                        // name wrapped in enemyColor.
                        if (source == "#Player_1#: It's your turn!")
                        {
                            pageString = Lang.GetText(defaultLocDict, "It's #Player_1#'s turn!", "It's #Player_1#'s turn!");
                            string strOpponentColored = SWGM.enemyColor + (string)msc.player_1.htEnemyData["Name"] + @"</color>";
                            if (string.IsNullOrEmpty((string)msc.player_1.htEnemyData["Name"]))
                            {
                                pageString = pageString.Replace("#Player_1#", SWGM.enemyColor + SWHelper.GetLocalizedString("Guest") + @"</color>");
                            }
                            else
                            {
                                pageString = pageString.Replace("#Player_1#", strOpponentColored);
                            }
                        }
                        else
                        {
                            // Other keys naming the opponent get the name inserted without color.
                            pageString = Lang.GetText(defaultLocDict, source, source);
                            string strOpponent = (string)msc.player_1.htEnemyData["Name"];
                            if (string.IsNullOrEmpty(strOpponent))
                            {
                                pageString = pageString.Replace("#Player_1#", SWHelper.GetLocalizedString("Guest"));
                            }
                            else
                            {
                                pageString = pageString.Replace("#Player_1#", strOpponent);
                            }
                        }
                    }
                    else
                    {
                        // Reached when networkPlayer is not PLAYER_2, so #Player_1# is treated as
                        // the local seat and gets the local profile name.
                        pageString = Lang.GetText(defaultLocDict, source, source);
                        if (string.IsNullOrEmpty(sgProfileName))
                        {
                            pageString = pageString.Replace("#Player_1#", SWHelper.GetLocalizedString("Guest"));
                        }
                        else
                        {
                            pageString = pageString.Replace("#Player_1#", sgProfileName);
                        }
                    }
                }
                else if (source.Contains("#Player_2#"))
                {
                    if (networkPlayer == NETWORKPLAYER.PLAYER_1)
                    {
                        // Mirror of the #Player_1# turn case, for the device holding PLAYER_1.
                        if (source == "#Player_2#: It's your turn!")
                        {
                            pageString = Lang.GetText(defaultLocDict, "It's #Player_2#'s turn!", "It's #Player_2#'s turn!");
                            string strOpponentColored = SWGM.enemyColor + (string)msc.player_2.htEnemyData["Name"] + @"</color>";
                            if (string.IsNullOrEmpty((string)msc.player_2.htEnemyData["Name"]))
                            {
                                pageString = pageString.Replace("#Player_2#", SWGM.enemyColor + SWHelper.GetLocalizedString("Guest") + @"</color>");
                            }
                            else
                            {
                                pageString = pageString.Replace("#Player_2#", strOpponentColored);
                            }
                        }
                        else
                        {
                            pageString = Lang.GetText(defaultLocDict, source, source);
                            string strOpponent = (string)msc.player_2.htEnemyData["Name"];
                            if (string.IsNullOrEmpty(strOpponent))
                            {
                                pageString = pageString.Replace("#Player_2#", SWHelper.GetLocalizedString("Guest"));
                            }
                            else
                            {
                                pageString = pageString.Replace("#Player_2#", strOpponent);
                            }
                        }
                    }
                    else
                    {
                        if (gameType != GAMETYPE.GAME_HOTSEATED || msc.opponentDisconnected)
                        {
                            pageString = Lang.GetText(defaultLocDict, source, source);
                            if (string.IsNullOrEmpty(sgProfileName))
                            {
                                pageString = pageString.Replace("#Player_2#", SWHelper.GetLocalizedString("Guest"));
                            }
                            else
                            {
                                pageString = pageString.Replace("#Player_2#", sgProfileName);
                            }
                        }
                    }
                }
                else
                {
                    // Keys without placeholders are only localized.
                    pageString = Lang.GetText(defaultLocDict, source, source);
                }
            }
            else
            {
                // Hotseat replacement uses literal English labels that are not passed through
                // localization.
                pageString = Lang.GetText(defaultLocDict, source, source);
                pageString = pageString.Replace("#Player_1#", "Player 1");
                pageString = pageString.Replace("#Player_2#", "Player 2");
            }

            // Post-pass for hotseat games whose opponent has not disconnected. For any key
            // containing #Player_2#, pageString is rebuilt from source, discarding the earlier
            // Player 2 substitution, and only the exact turn phrase is rewritten. Example:
            // '#Player_2#: It's your turn!' becomes 'It's the enemy's turn!', is localized, and is
            // wrapped as enemyColor + text + </color>.
            if (!msc.opponentDisconnected)
            {
                if (gameType == GAMETYPE.GAME_HOTSEATED)
                {
                    if (source.Contains("#Player_2#"))
                    {
                        pageString = source.Replace("#Player_2#: It's your turn!", "It's the enemy's turn!");
                        pageString = Lang.GetText(defaultLocDict, pageString, pageString);
                        pageString = SWGM.enemyColor + pageString + @"</color>";
                    }
                }
            }
        
        return pageString;
    }

    /// <summary>
    /// Builds the key as a series prefix, a space and the English rank name. For example, level 3
    /// in AirBattle gives AB Seaman and level 22 in FleetBattle gives FB Fleet Admiral. Any series
    /// other than AirBattle or SpaceBattle takes the FB prefix. A level without a rank entry leaves
    /// only the prefix and a space as the key.
    /// </summary>
    public string GetLocalizedRank(int level, PlayerGameSeries series)
    {
        if (series == PlayerGameSeries.AirBattle)
        {
            return SWHelper.GetLocalizedString("AB " + (string)htRank[level]);
        }
        else if (series == PlayerGameSeries.SpaceBattle)
        {
            return SWHelper.GetLocalizedString("SB " + (string)htRank[level]);
        }
        else
        {
            return SWHelper.GetLocalizedString("FB " + (string)htRank[level]);
        }
    }

    public string GetDownloadLink()
    {
        return SWProjectSettings.storeURL;
    }

    /// <summary>
    /// Tracks at most one window. If progWindow still refers to a live window not named
    /// SeriesAlert, the call returns and the new text is never shown. A SeriesAlert window, which
    /// ShowBigWindow can create, is destroyed and replaced. Unity's null check treats a destroyed
    /// window as null, so a window closed elsewhere does not block this call.
    /// </summary>
    public void ShowProgWindow(string text, GameObject callbackReceiver = null, string callbackMethod = null)
    {
        if (progWindow != null)
        {
            if (!progWindow.name.Equals("SeriesAlert"))
            {
                return;
            }
        }

        if (progWindow != null)
        {
            GameObject.Destroy(progWindow.gameObject);
        }
        // Instantiated at the origin, then parented to the scene object named AnchorCenter at a
        // local z of -130. GameObject.Find returns null when no such active object exists, so
        // AnchorCenter must be present for the parenting step.
        GameObject progress = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/WindowProg"), Vector3.zero, Quaternion.identity);
        GameObject windowAnchor = GameObject.Find("AnchorCenter");
        
        progress.transform.parent = windowAnchor.transform;
        progress.transform.localPosition = new Vector3(0, 0, -130);

        WindowProgScript progScript = progress.GetComponent<WindowProgScript>();
        progScript.textWindow.text = text;
        progScript.SetCallback(callbackReceiver, callbackMethod);
        
        // Storing the script here is what lets the next ShowProgWindow call detect this window.
        progWindow = progScript;
    }

    /// <summary>
    /// Destroys the first WindowProgScript found in the scene, which need not be the one progWindow
    /// refers to, and clears the reference either way. Unity destroys the object at the end of the
    /// frame, so it can still be found until then.
    /// </summary>
    public void DestroyProgWindow()
    {
        WindowProgScript wps = GameObject.FindObjectOfType(typeof(WindowProgScript)) as WindowProgScript;
        if (wps != null)
        {
            GameObject.Destroy(wps.gameObject);
        }
        progWindow = null;
    }

    /// <summary>
    /// Uses the same prefab and placement as the progress window but skips the check for an
    /// existing window. It always opens, and it overwrites progWindow without destroying the
    /// previous window. The cancel method goes through SetCallback and the confirm method through
    /// SetConfirmCallback, both on the same receiver. backKeyIsConfirm can only set the flag to
    /// true.
    /// </summary>
    public void ShowConfirmWindow(string text, GameObject callbackReceiver, string callbackMethodCancel, string callbackMethodConfirm, string buttonTitleCancel, string buttonTitleConfirm, bool backKeyIsConfirm = false)
    {
        GameObject confirmWindow = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/WindowProg"), Vector3.zero, Quaternion.identity);
        GameObject windowAnchor = GameObject.Find("AnchorCenter");

        confirmWindow.transform.parent = windowAnchor.transform;
        confirmWindow.transform.localPosition = new Vector3(0, 0, -130);

        WindowProgScript cwScript = confirmWindow.GetComponent<WindowProgScript>();
        cwScript.textWindow.text = text;
        cwScript.isConfirmWindow = true;
        
        if (backKeyIsConfirm)
        {
            cwScript.backkeyIsConfirm = true;
        }

        cwScript.SetCallback(callbackReceiver, callbackMethodCancel);
        cwScript.SetConfirmCallback(callbackReceiver, callbackMethodConfirm);
        cwScript.SetButtonTitles(buttonTitleCancel, buttonTitleConfirm);
        
        progWindow = cwScript;
    }

    /// <summary>
    /// Opens the WindowBig prefab with a single cancel button; the confirm title is null. Like
    /// ShowConfirmWindow, it replaces progWindow without checking it. An optional callbackDontShow
    /// is handed to the window, and windowName renames the instance. Naming it SeriesAlert is what
    /// lets ShowProgWindow replace it later.
    /// </summary>
    public void ShowBigWindow(string text, GameObject callbackReceiver, string callbackMethodCancel, string buttonTitleCancel, System.Action<bool> callbackDontShow = null, bool backKeyIsConfirm = false, string windowName = null)
    {
        GameObject bigWindow = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/WindowBig"), Vector3.zero, Quaternion.identity);
        GameObject windowAnchor = GameObject.Find("AnchorCenter");
        
        bigWindow.transform.parent = windowAnchor.transform;
        bigWindow.transform.localPosition = new Vector3(0, 0, -130);
        
        WindowProgScript cwScript = bigWindow.GetComponent<WindowProgScript>();
        cwScript.textWindow.text = text;

        if (backKeyIsConfirm)
        {
            cwScript.backkeyIsConfirm = true;
        }

        cwScript.SetCallback(callbackReceiver, callbackMethodCancel);
        cwScript.SetButtonTitles(buttonTitleCancel, null);

        if (callbackDontShow != null) {
            cwScript.SetDontShowCallback(callbackDontShow);
        }

        if (windowName != null) {
            bigWindow.name = windowName;
        }

        progWindow = cwScript;
    }

    /// <summary>
    /// Placed at z -100 rather than -130 and not stored in progWindow, so ShowProgWindow does not
    /// see it.
    /// </summary>
    public void ShowSaveSetupWindow()
    {
        GameObject saveSetup = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/WindowSaveSetup"), Vector3.zero, Quaternion.identity);
        GameObject windowAnchor = GameObject.Find("AnchorCenter");
        
        saveSetup.transform.parent = windowAnchor.transform;
        saveSetup.transform.localPosition = new Vector3(0, 0, -100);
    }

    /// <summary>
    /// Sets PageController.isShowSeriesAlertWindowAfterTransitionOut when the opponent plays
    /// AirBattle or SpaceBattle and the local player has not turned off that series' alert. A
    /// FleetBattle opponent, no opponent, or an opted-out series leave the flag untouched. This
    /// method only sets the flag and never clears it.
    /// </summary>
    public void HandleSeriesAlertWindow()
    {
        PlayerController opponentPlayer = OpponentNetworkPlayer;
        if (opponentPlayer != null && opponentPlayer.gameSeries != PlayerGameSeries.FleetBattle)
        {
            if ((opponentPlayer.gameSeries == PlayerGameSeries.AirBattle && !shared.optionsDontShowAirBattleAlert) ||
                (opponentPlayer.gameSeries == PlayerGameSeries.SpaceBattle && !shared.optionsDontShowSpaceBattleAlert))
            {
                PageController.isShowSeriesAlertWindowAfterTransitionOut = true;
            }
        }
    }

    /// <summary>
    /// returns a hashtable containing own profile data to be uploaded to server
    /// </summary>
    public Hashtable GetProfileData()
    {
        // Keys match the field names except noads and fList, and SetProfileData reads back the
        // same keys. Hashtable.Add throws on a duplicate key, so each key may appear only once.
        Hashtable profile = new Hashtable();
        
        profile.Add("sgGamePoints", this.sgGamePoints);
        profile.Add("sgGamesWon", this.sgGamesWon);
        profile.Add("sgGamesLost", this.sgGamesLost);
        profile.Add("sgGamesForcedDisco", this.sgGamesForcedDisco);
        profile.Add("sgLevel", this.sgLevel);

        // A null name or country is left out of the map rather than sent as null.
        if (this.sgProfileName != null)
        {
            profile.Add("sgProfileName", this.sgProfileName);
        }
        
        if (this.sgCountry != null)
        {
            profile.Add("sgCountry", this.sgCountry);
        }

        profile.Add("sgHasRated", this.sgHasRated);
        profile.Add("noads", this.HasAddsRemoved);
        // Clean runs before the list is added, so temporary friends are dropped from the in-memory
        // list itself, not just from the upload. The list object itself goes into the map.
        if (SWGM.FriendList.MyFriendList != null)
        {
            SWGM.FriendList.Clean();
            profile.Add("fList", SWGM.FriendList.MyFriendList);
        }

        profile.Add("sgBestScore", this.sgBestScore);
        profile.Add("sgGamesAIEasyWon", this.sgGamesAIEasyWon);
        profile.Add("sgGamesAIEasyLost", this.sgGamesAIEasyLost);
        profile.Add("sgGamesAINormalWon", this.sgGamesAINormalWon);
        profile.Add("sgGamesAINormalLost", this.sgGamesAINormalLost);
        profile.Add("sgGamesAIDifficultWon", this.sgGamesAIDifficultWon);
        profile.Add("sgGamesAIDifficultLost", this.sgGamesAIDifficultLost);
        profile.Add("sgGamesOnlineWon", this.sgGamesOnlineWon);
        profile.Add("sgGamesOnlineLost", this.sgGamesOnlineLost);
        profile.Add("sgGamesOnlineWon_AB", this.sgGamesOnlineWon_AB);
        profile.Add("sgGamesOnlineLost_AB", this.sgGamesOnlineLost_AB);
        profile.Add("sgGamesOnlineWon_SB", this.sgGamesOnlineWon_SB);
        profile.Add("sgGamesOnlineLost_SB", this.sgGamesOnlineLost_SB);
        profile.Add("sgGamesLocalWon", this.sgGamesLocalWon);
        profile.Add("sgGamesLocalLost", this.sgGamesLocalLost);
        profile.Add("sgGamesLocalWon_AB", this.sgGamesLocalWon_AB);
        profile.Add("sgGamesLocalLost_AB", this.sgGamesLocalLost_AB);
        profile.Add("sgGamesLocalWon_SB", this.sgGamesLocalWon_SB);
        profile.Add("sgGamesLocalLost_SB", this.sgGamesLocalLost_SB);
        profile.Add("sgTotalGamesHotseated", this.sgTotalGamesHotseated);
        profile.Add("sgFairGamesInRow", this.sgFairGamesInRow);
        
        return profile;
    }
    
    /// <summary>
    /// Sets the profile data.
    /// </summary>
    /// <param name="dict">Dictionary with new profile data from server</param>
    public void SetProfileData(Dictionary<string, object> dict)
    {
        // Every key is optional, and an absent key keeps the local value. Values pass through
        // SWHelper's Safe*Cast helpers, while fList is cast directly to List<object>.
        // HasAddsRemoved and MyFriendList are assigned through their setters, which can write to
        // storage before SaveGame runs.
        if (dict.ContainsKey("sgGamePoints"))
        {
            this.sgGamePoints = SWHelper.SafeIntCast(dict["sgGamePoints"]);
        }
        if (dict.ContainsKey("sgGamesWon"))
        {
            this.sgGamesWon = SWHelper.SafeIntCast(dict["sgGamesWon"]);
        }
        if (dict.ContainsKey("sgGamesLost"))
        {
            this.sgGamesLost = SWHelper.SafeIntCast(dict["sgGamesLost"]);
        }
        if (dict.ContainsKey("sgGamesForcedDisco"))
        {
            this.sgGamesForcedDisco = SWHelper.SafeIntCast(dict["sgGamesForcedDisco"]);
        }
        if (dict.ContainsKey("sgLevel"))
        {
            this.sgLevel = SWHelper.SafeIntCast(dict["sgLevel"]);
        }
        if (dict.ContainsKey("sgProfileName"))
        {
            this.sgProfileName = SWHelper.SafeStringCast(dict["sgProfileName"]);
        }
        if (dict.ContainsKey("sgCountry"))
        {
            this.sgCountry = SWHelper.SafeStringCast(dict["sgCountry"]);
        }
        if (dict.ContainsKey("sgHasRated"))
        {
            this.sgHasRated = SWHelper.SafeBoolCast(dict["sgHasRated"]);
        }
        if (dict.ContainsKey("noads"))
        {
            this.HasAddsRemoved = SWHelper.SafeBoolCast(dict["noads"]);
        }
        if (dict.ContainsKey("fList"))
        {
            // The MyFriendList setter saves the new list at once, leaving temporary entries out of
            // the saved copy.
            FriendList.MyFriendList = (List<object>)dict["fList"];
        }

        if (dict.ContainsKey("sgBestScore"))
        {
            this.sgBestScore = SWHelper.SafeIntCast(dict["sgBestScore"]);
        }
        if (dict.ContainsKey("sgGamesAIEasyWon"))
        {
            this.sgGamesAIEasyWon = SWHelper.SafeIntCast(dict["sgGamesAIEasyWon"]);
        }
        if (dict.ContainsKey("sgGamesAIEasyLost"))
        {
            this.sgGamesAIEasyLost = SWHelper.SafeIntCast(dict["sgGamesAIEasyLost"]);
        }
        if (dict.ContainsKey("sgGamesAINormalWon"))
        {
            this.sgGamesAINormalWon = SWHelper.SafeIntCast(dict["sgGamesAINormalWon"]);
        }
        if (dict.ContainsKey("sgGamesAINormalLost"))
        {
            this.sgGamesAINormalLost = SWHelper.SafeIntCast(dict["sgGamesAINormalLost"]);
        }
        if (dict.ContainsKey("sgGamesAIDifficultWon"))
        {
            this.sgGamesAIDifficultWon = SWHelper.SafeIntCast(dict["sgGamesAIDifficultWon"]);
        }
        if (dict.ContainsKey("sgGamesAIDifficultLost"))
        {
            this.sgGamesAIDifficultLost = SWHelper.SafeIntCast(dict["sgGamesAIDifficultLost"]);
        }
        if (dict.ContainsKey("sgGamesOnlineWon"))
        {
            this.sgGamesOnlineWon = SWHelper.SafeIntCast(dict["sgGamesOnlineWon"]);
        }
        if (dict.ContainsKey("sgGamesOnlineLost"))
        {
            this.sgGamesOnlineLost = SWHelper.SafeIntCast(dict["sgGamesOnlineLost"]);
        }
        if (dict.ContainsKey("sgGamesOnlineWon_AB"))
        {
            this.sgGamesOnlineWon_AB = SWHelper.SafeIntCast(dict["sgGamesOnlineWon_AB"]);
        }
        if (dict.ContainsKey("sgGamesOnlineLost_AB"))
        {
            this.sgGamesOnlineLost_AB = SWHelper.SafeIntCast(dict["sgGamesOnlineLost_AB"]);
        }
        if (dict.ContainsKey("sgGamesOnlineWon_SB"))
        {
            this.sgGamesOnlineWon_SB = SWHelper.SafeIntCast(dict["sgGamesOnlineWon_SB"]);
        }
        if (dict.ContainsKey("sgGamesOnlineLost_SB"))
        {
            this.sgGamesOnlineLost_SB = SWHelper.SafeIntCast(dict["sgGamesOnlineLost_SB"]);
        }
        if (dict.ContainsKey("sgGamesLocalWon"))
        {
            this.sgGamesLocalWon = SWHelper.SafeIntCast(dict["sgGamesLocalWon"]);
        }
        if (dict.ContainsKey("sgGamesLocalLost"))
        {
            this.sgGamesLocalLost = SWHelper.SafeIntCast(dict["sgGamesLocalLost"]);
        }
        if (dict.ContainsKey("sgGamesLocalWon_AB"))
        {
            this.sgGamesLocalWon_AB = SWHelper.SafeIntCast(dict["sgGamesLocalWon_AB"]);
        }
        if (dict.ContainsKey("sgGamesLocalLost_AB"))
        {
            this.sgGamesLocalLost_AB = SWHelper.SafeIntCast(dict["sgGamesLocalLost_AB"]);
        }
        if (dict.ContainsKey("sgGamesLocalWon_SB"))
        {
            this.sgGamesLocalWon_SB = SWHelper.SafeIntCast(dict["sgGamesLocalWon_SB"]);
        }
        if (dict.ContainsKey("sgGamesLocalLost_SB"))
        {
            this.sgGamesLocalLost_SB = SWHelper.SafeIntCast(dict["sgGamesLocalLost_SB"]);
        }
        if (dict.ContainsKey("sgTotalGamesHotseated"))
        {
            this.sgTotalGamesHotseated = SWHelper.SafeIntCast(dict["sgTotalGamesHotseated"]);
        }
        if (dict.ContainsKey("sgFairGamesInRow"))
        {
            this.sgFairGamesInRow = SWHelper.SafeIntCast(dict["sgFairGamesInRow"]);
        }
        
        // Persists the merged values locally; passing false skips CloudManager.UploadProfile.
        this.SaveGame(false);
    }

    /// <summary>
    /// Held only in memory in a static field, and nothing here saves or loads it. It is null after
    /// each start until set.
    /// </summary>
    private static string _socialId = null;
    public static string PrimarySocialId
    {
        get
        {
            return SWGM._socialId;
        }
        set
        {
            SWGM._socialId = value;
        }
    }
    
    /// <summary>
    /// Friend list extensions of SWGM
    /// </summary>
    public class FriendList
    {
        /// <summary>
        /// Backing list, filled lazily by MyFriendList. Each element is a Dictionary&lt;string,
        /// object&gt; with a name, an optional dnCountry, an optional aliases list and optional
        /// won/lost/fdisco counts. Temporary friends also carry a temporaryFriend key.
        /// </summary>
        private static List<object> _myFriendList = null;
        
        /// <summary>
        /// Adds a player to own friends list.
        /// An existing entry for the same player is removed first and replaced by a new one.
        /// </summary>
        /// <param name="player">The player to add.</param>
        /// <param name="isTemporaryFriend">If set to <c>false</c> it will be added to save game immediately</param>
        public static void AddFriend(TNet.Player player, bool isTemporaryFriend = false)
        {
            // There may already be an entry for this player, so the old entry has to be deleted
            var oldEntry = FriendList.GetFriendData(player);
            // The lookup goes by aliases. A player without aliases never finds an old entry, so
            // each call for such a player appends a fresh one.
            if (oldEntry != null)
            {
                FriendList.MyFriendList.Remove(oldEntry);
            }
            
            // The new entry starts without won, lost or fdisco counts, so replacing an existing
            // friend resets those counts.
            Dictionary<string, object> newFriend = new Dictionary<string, object>()
            { 
                { "name", player.name }
            };

            // The country is read from the player's data node and stored only when present.
            string dnCountry = player.dataNode.GetChild<string>("country", null);
            if (dnCountry != null)
            {
                newFriend.Add("dnCountry", dnCountry);
            }

            // Aliases are copied into a List<object> so that GetFriendData can cast the entry's
            // aliases to List<object>.
            if (player.aliases != null)
            {
                List<object> aliases = new List<object>();
                foreach (string alias in player.aliases)
                {
                    aliases.Add(alias);
                }
                newFriend.Add("aliases", aliases);
            }

            // A temporary friend lives only in memory: it is marked here and not saved, and Save
            // and Clean drop marked entries.
            if (isTemporaryFriend)
            {
                newFriend.Add("temporaryFriend", true);
            }

            FriendList.MyFriendList.Add(newFriend);
            if (!isTemporaryFriend)
            {
                Save();
            }
        }
        
        /// <summary>
        /// Deletes a friend.
        /// Will be removed from My FriendList.
        /// Save is automatically called.
        /// </summary>
        /// <param name="player">The player to delete.</param>
        public static void DeleteFriend(TNet.Player player)
        {
            // Saves only when an entry was removed; an unknown player is only logged.
            var oldEntry = FriendList.GetFriendData(player);
            if (oldEntry != null)
            {
                FriendList.MyFriendList.Remove(oldEntry);
                FriendList.Save();
            }
            else
            {
                Debug.Log("Friend " + player.name + " wasn't found in Friendslist");
            }
        }
        
        /// <summary>
        /// All Friends of the player are saved in List of Dictionaries
        /// Will be loaded at game start.
        /// </summary>
        /// <value>My friend list.</value>
        public static List<object> MyFriendList
        {
            // On first use, reads the JSON string from the flist tag and deserializes it; a
            // missing tag or a null result gives an empty list. Later accesses return the same
            // list object, so callers' Add and Remove calls change it directly.
            get
            {
                if (_myFriendList == null)
                {
                    if (ES2.Exists(SWGM.shared.saveFile + "?tag=flist", SWGM.shared.sgSettings))
                    {
                        string restoredData = ES2.Load<string>(SWGM.shared.saveFile + "?tag=flist", SWGM.shared.sgSettings);
                        SWDebug.Log(restoredData);
                        
                        _myFriendList = (List<object>)PrinoroMiniJSON.Json.Deserialize(restoredData);
                    }

                    if (_myFriendList == null)
                    {
                        _myFriendList = new List<object>();
                    }
                }
                return _myFriendList;
            }
            set
            {
                // Replaces the list and saves it immediately.
                _myFriendList = value;
                Save();
            }
        }
        
        /// <summary>
        /// Saves the friend list.
        /// Temporary friends will be skipped
        /// </summary>
        public static void Save()
        {
            // Serializes a filtered copy and overwrites the flist tag, while the in-memory list
            // keeps its temporary entries. The foreach casts each element to Dictionary<string,
            // object>.
            List<object> strippedList = new List<object>();
            foreach (Dictionary<string, object> entry in MyFriendList)
            {
                if (!entry.ContainsKey("temporaryFriend"))
                {
                    strippedList.Add(entry);
                }
            }
            string jsonString = PrinoroMiniJSON.Json.Serialize(strippedList);
            ES2.Save<string>(jsonString, SWGM.shared.saveFile + "?tag=flist", SWGM.shared.sgSettings);
        }
        
        public static void Clean()
        {
            // Unlike Save, replaces the in-memory list with the filtered copy and writes nothing
            // to disk.
            List<object> strippedList = new List<object>();
            foreach (Dictionary<string, object> entry in MyFriendList)
            {
                if (!entry.ContainsKey("temporaryFriend"))
                {
                    strippedList.Add(entry);
                }
            }
            _myFriendList = strippedList;
        }
        
        public static Dictionary<string, object> GetFriendData(TNet.Player player)
        {
            // Tries the player's aliases in order and returns the first stored entry sharing any
            // of them. Entries without an aliases key are never matched. The stored dictionary
            // itself is returned, so changes made by callers such as UpdateFriendData apply to the
            // list. A player whose aliases are null is only logged and gets null.
            if (player.aliases != null)
            {
                foreach (string alias in player.aliases)
                {
                    foreach (Dictionary<string, object> singleFriend in MyFriendList)
                    {
                        if (singleFriend.ContainsKey("aliases"))
                        {
                            List<object> friendAliases = (List<object>)singleFriend["aliases"];
                            foreach (string singleFriendAlias in friendAliases)
                            {
                                if (singleFriendAlias.Equals(alias))
                                {
                                    return singleFriend;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                SWDebug.Log("No aliases for " + player.name);
            }
            return null;
        }

        public static bool HasFriend(TNet.Player player)
        {
            bool found = (FriendList.GetFriendData(player) != null);
            
            return found;
        }

        public static bool IsTemporaryFriend(TNet.Player player)
        {
            // A player not in the list counts as temporary, so true means either marked temporary
            // or not found.
            var friendData = FriendList.GetFriendData(player);
            if (friendData != null)
            {
                return friendData.ContainsKey("temporaryFriend");
            }
            return true;
        }

        public static bool IsSamePlayer(TNet.Player player1, TNet.Player player2)
        {
            // True as soon as any alias is shared; for example, [a, b] and [c, b] match on b. If
            // either side has null aliases, it logs an error naming the first such player and
            // returns false. Two empty alias lists also give false.
            if (player1.aliases != null && player2.aliases != null)
            {
                foreach (string aliasFromPlayer1 in player1.aliases)
                {
                    foreach (string aliasFromPlayer2 in player2.aliases)
                    {
                        if (aliasFromPlayer1.Equals(aliasFromPlayer2))
                        {
                            return true;
                        }
                    }
                }
            }
            else if (player1.aliases == null)
            {
                SWDebug.LogError(player1.name + " has no aliases!");
            }
            else
            {
                SWDebug.LogError(player2.name + " has no aliases!");
            }

            return false;
        }

        public static void UpdateFriendData(TNet.Player player, bool iWon = false, bool friendWon = false, bool friendDisconnected = false)
        {
            // Works only on an existing entry found by alias. Each flag adds one to its counter,
            // creating it at 1 when absent; for example, iWon on an entry with won=4 stores 5. The
            // name is always refreshed, and the country only when the data node has one. Save then
            // writes the list, skipping a temporary friend, whose updates stay in memory only.
            var existingFriend = GetFriendData(player);
            if (existingFriend != null)
            {
                if (iWon)
                {
                    if (existingFriend.ContainsKey("won"))
                    {
                        // Counts read back from JSON need not be boxed ints, so the value goes
                        // through SafeIntCast before incrementing.
                        int val = SWHelper.SafeIntCast(existingFriend["won"]);
                        val++;
                        existingFriend["won"] = val;
                    }
                    else
                    {
                        existingFriend.Add("won", 1);
                    }
                }
                if (friendWon)
                {
                    if (existingFriend.ContainsKey("lost"))
                    {
                        int val = SWHelper.SafeIntCast(existingFriend["lost"]);
                        val++;
                        existingFriend["lost"] = val;
                    }
                    else
                    {
                        existingFriend.Add("lost", 1);
                    }
                }
                if (friendDisconnected)
                {
                    if (existingFriend.ContainsKey("fdisco"))
                    {
                        int val = SWHelper.SafeIntCast(existingFriend["fdisco"]);
                        val++;
                        existingFriend["fdisco"] = val;
                    }
                    else
                    {
                        existingFriend.Add("fdisco", 1);
                    }
                }
                if (existingFriend.ContainsKey("name"))
                {
                    existingFriend["name"] = player.name;
                }
                else
                {
                    existingFriend.Add("name", player.name);
                }
                string dnCountry = player.dataNode.GetChild<string>("country", null);
                if (dnCountry != null)
                {
                    if (existingFriend.ContainsKey("dnCountry"))
                    {
                        existingFriend["dnCountry"] = dnCountry;
                    }
                    else
                    {
                        existingFriend.Add("dnCountry", dnCountry);
                    }
                }
                Save();
            }
            else
            {
                SWDebug.Log("Friend " + player.name + " doesn't exist in friend list");
            }
        }
    }

    /// <summary>
    /// Conversion between strings and 7-bit ASCII, one byte per char in each direction, with '?'
    /// standing in for anything above 127.
    /// </summary>
    public class Tools
    {
        /// <summary>
        /// Bytes 0 to 127 map to the same char, and any byte above 127 becomes '?'; for example,
        /// {72, 200} gives H?. The output length always equals the input length, and a null array
        /// throws.
        /// </summary>
        public static string ASCIIEncodingGetString(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder(bytes.Length);
            foreach (byte b in bytes)
            {
                sb.Append((b <= 127) ? (char)b : '?');
            }

            return sb.ToString();
        }

        /// <summary>
        /// Each UTF-16 code unit becomes one byte: values 0 to 127 keep their value, and anything
        /// higher becomes 63, the code of '?'. A character outside the basic plane, stored as two
        /// code units, therefore yields two '?' bytes. Round-tripping through
        /// ASCIIEncodingGetString keeps only ASCII text intact.
        /// </summary>
        public static byte[] ASCIIGetBytes(string bytesString)
        {
            byte[] bytes = new byte[bytesString.Length];
            for (int i = 0; i < bytesString.Length; i++)
            {
                char ch = bytesString[i];
                if (ch <= 127)
                {
                    bytes[i] = (byte)ch;
                }
                else
                {
                    bytes[i] = (byte)'?';
                }
            }
            return bytes;
        }
    }
}
