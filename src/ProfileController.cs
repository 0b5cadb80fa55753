/*
 * Fills a player profile panel either from a hashtable handed over by InsertPlayerData or, when
 * none is given, from the shared SWGM player state. InsertPlayerData has to run before Start,
 * because Start reads htData once to set the rank icon, series badge, flag, name, win and loss
 * counts and the progress bar. When isEditable is set, an input field and flag button replace the
 * static name and flag. Update then pushes name edits into SWGM, and SetButtonFlag stores a picked
 * country and saves.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ProfileController : MonoBehaviour
{
    public tk2dSprite spriteRankIcon;
    public tk2dSprite spriteFlagIcon;
    public tk2dUIProgressBar pbPoints;

    public InputField ifName;
    public tk2dUIItem buttonFlag;
    public Text textNameStatic;
    public Text textRank;
    public Text textValueWon;
    public Text textValueLost;
    public Text textValuePoints;

    public tk2dSprite spriteSeries;
    public Text textSeries;

    public bool isEditable = false;

    private string currentCountryName;
    private Hashtable htData;
    private bool textSet = false;

    private void Awake()
    {
    }

	private void Start()
	{
        // Every value from htData is unboxed with a direct cast, so each key read here must hold
        // the matching boxed type.
        int level = (htData != null) ? (int)htData["Level"] : SWGM.shared.sgLevel;
        SWDebug.Log("Level:" + level);
        // Without data, or with a negative series, the panel falls back to FleetBattle.
        int series = (htData != null) ? (int)htData["Series"] : -1;
        if (series < 0)
            series = (int)PlayerGameSeries.FleetBattle;

        // Air battle series use a prefixed sprite name, so level 5 shows "absb_5" there and "5"
        // elsewhere.
        if (series == (int)PlayerGameSeries.AirBattle || series == (int)PlayerGameSeries.AirBattleNoLimit)
            spriteRankIcon.SetSprite("absb_" + level.ToString());
        else
            spriteRankIcon.SetSprite(level.ToString());

        if (spriteSeries != null && textSeries != null)
        {
            // Only these three series change the badge; any other value leaves it as set up in the
            // scene.
            switch ((PlayerGameSeries)series)
            {
                case PlayerGameSeries.AirBattle:
                    spriteSeries.SetSprite("iconAirBattle");
                    textSeries.text = "AB";
                    break;
                case PlayerGameSeries.SpaceBattle:
                    spriteSeries.SetSprite("iconSpaceBattle");
                    textSeries.text = "SB";
                    break;
                case PlayerGameSeries.FleetBattle:
                    spriteSeries.gameObject.SetActive(false);
                    break;
            }
        }

        currentCountryName = (htData != null) ? (string)htData["Country"] : SWGM.shared.sgCountry;
        // A missing country, or one absent from listCountries, is replaced by the saved country
        // before it is used as a sprite name.
        if (currentCountryName == null || !SWGM.shared.listCountries.Contains(currentCountryName))
            currentCountryName = SWGM.shared.sgCountry;
        spriteFlagIcon.SetSprite(currentCountryName);

        // The flag button's child sprite starts on the same country, so editing begins from the
        // shown flag.
        tk2dSprite currentFlag = buttonFlag.GetComponentInChildren<tk2dSprite>();
        currentFlag.SetSprite(currentCountryName);

        textNameStatic.text = (htData != null) ? (string)htData["Name"] : SWGM.shared.sgProfileName;

        if (string.IsNullOrEmpty(textNameStatic.text))
        {
            textNameStatic.text = SWHelper.GetLocalizedString("Guest");
        }

        textRank.text = "( " + SWGM.shared.GetLocalizedRank(level, (PlayerGameSeries)series) + " )";
        textValueWon.text = string.Empty + ((htData != null) ? (int)htData["Won"] : SWGM.shared.sgGamesWon);
        textValueLost.text = string.Empty + ((htData != null) ? (int)htData["Lost"] : SWGM.shared.sgGamesLost);

        int points = (htData != null) ? (int)htData["Points"] : SWGM.shared.sgGamePoints;

        textValuePoints.text = string.Empty + points;

        // Progress sits between this level's threshold and the next; for example, thresholds of 10
        // and 25 with 16 points give (16 - 10) / (25 - 10) = 0.4. Otherwise the bar is hidden.
        if (level < SWGM.shared.htRank.Count)
        {
            int nextWinPoints = (int)SWGM.shared.htWinsForLevel[level + 1];
            int currentWinPoints = (level > 1) ? (int)SWGM.shared.htWinsForLevel[level] : 0; // level 1 is 0
            float progress = (float)(points - currentWinPoints) / (float)(nextWinPoints - currentWinPoints);
            pbPoints.Value = progress;
        }
        else
        {
            pbPoints.gameObject.SetActive(false);
        }

        if (isEditable)
        {
            textNameStatic.gameObject.SetActive(false);
            spriteFlagIcon.gameObject.SetActive(false);

            // The name is read again from its source, because textNameStatic may now hold the
            // localized "Guest".
            string nameValue = (htData != null) ? (string)htData["Name"] : SWGM.shared.sgProfileName;

            if (nameValue != string.Empty)
            {
                ifName.text = nameValue;
            }
            else
            {   
                ifName.placeholder.gameObject.SetActive(true);
                // The pulse loops forever (-1 iterations, ping-pong). SaveChanges kills it once a
                // name is typed, and OnDestroy kills it otherwise.
                Go.to(ifName.placeholder.transform, 0.5f, new GoTweenConfig().setEaseType(GoEaseType.BounceInOut).setIterations(-1, GoLoopType.PingPong).vector3Prop("localScale", new Vector3(1.1f, 1.1f, 1f)));
            }

            // Only editable panels set this flag, so Update never writes names from read-only
            // panels.
            textSet = true;
        }
        else
        {
            ifName.gameObject.SetActive(false);
            buttonFlag.gameObject.SetActive(false);
        }
	}

    private void Update()
    {
        // Each frame the field is compared with the stored name, and SetPlayerName is called
        // whenever they differ; an emptied field brings the placeholder back.
        if (textSet && ifName != null && ifName.text != SWGM.shared.sgProfileName)
        {
            SWGM.shared.SetPlayerName(ifName.text);

            if (ifName.text == string.Empty)
            {
                ifName.placeholder.gameObject.SetActive(true);
            }
        }
    }

    private void OnDestroy()
    {
        if (ifName.placeholder != null)
        {
            Go.killAllTweensWithTarget(ifName.placeholder.transform);
        }
        Go.killAllTweensWithTarget(this.transform);
    }

    private void buttonFlagPressed()
    {
        // Disabling the button stops repeated presses from spawning more selectors.
        buttonFlag.enabled = false;

        GameObject countrySelect = (GameObject)Instantiate(Resources.Load("Prefabs/SLSelectCountry"), Vector3.zero, Quaternion.identity);
        GameObject anchorTop = GameObject.Find("AnchorTop");
        // The selector is parented to a scene object named "AnchorTop", which must exist or this
        // line fails.
        countrySelect.transform.parent = anchorTop.transform;
        countrySelect.transform.localPosition = new Vector3(-95, -60, -30);
    }

    public void SetButtonFlag(string countryName)
    {
        currentCountryName = countryName;
        tk2dSprite currentFlag = buttonFlag.GetComponentInChildren<tk2dSprite>();
        currentFlag.SetSprite(countryName);
        // A picked country is saved at once rather than waiting for another save.
        SaveChanges();
    }

    private void buttonStatisticsPressed()
    {
        MenuController.ShowStatisticsDetails();
    }

    public void SaveChanges()
    {
        if (ifName != null && ifName.text != string.Empty)
        {
            Go.killAllTweensWithTarget(ifName.placeholder.transform);
        }

        // Only the country is written here; the name reaches SWGM through SetPlayerName in Update.
        SWGM.shared.sgCountry = currentCountryName;

        SWGM.shared.SaveGame(false);
    }

    public void InsertPlayerData(Hashtable data)
    {
        htData = data;
    }

    public void SetProgressBarWithPoints(int points)
    {
        int currentSuperiority = 0;
        int nextSuperiority = 1; // not to divide with 0
        
        // Scans thresholds from level 2 upward, assuming they ascend. With 10, 25 and 45 and 30
        // points, current is 25 and next is 45, so the bar reads 0.25. Below 10 points, current
        // stays 0 and next becomes 10.
        for (int level = 2; level < SWGM.shared.htWinsForLevel.Count + 2; level++)
        {
            int superiority = (int)SWGM.shared.htWinsForLevel[level];
            if (superiority <= points)
            {
                currentSuperiority = superiority;
            }
            else
            {
                nextSuperiority = superiority;
                break;
            }
        }

        // At or above the highest threshold no next level exists, so the bar stays full.
        float winningProgress = nextSuperiority > currentSuperiority ? (float)(points - currentSuperiority) / (float)(nextSuperiority - currentSuperiority) : 1f;
        pbPoints.Value = winningProgress;
        textValuePoints.text = string.Empty + points;
    }
}
