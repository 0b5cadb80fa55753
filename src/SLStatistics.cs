/*
 * Builds a scrollable statistics screen from the game counters on SWGM.shared. Start calls
 * DrawContent, which clones two hidden template entries, one large and one small, once per
 * statistic and stacks the clones downward from the large template's y position, with background
 * stripes alternating from line to line. The static properties turn the raw won and lost counters
 * into totals and percentages, and DrawContent formats those values as text. Once every line is
 * placed, the summed height goes to the tk2d scrollable area and the view is reset to the top.
 * ButtonClose destroys the screen's GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class SLStatistics : MonoBehaviour
{
	public tk2dUIScrollableArea scrollableArea;
	// Default entry
	public DefaultListEntry templateEntry;
	public DefaultListEntry templateSmallEntry;

	// Check Instance
	private static SLStatistics _current = null;
	/// <summary>
	/// Lazy lookup of the scene's SLStatistics: the first read searches the scene and caches the
	/// result, and later reads return the cached component.
	/// </summary>
	public static SLStatistics current
	{
		get
		{
			// Unity's overloaded == also reports a destroyed component as null, so after the
			// screen is destroyed the next read searches the scene again instead of returning a
			// dead reference.
			if(_current == null)
			{
				_current = (SLStatistics)GameObject.FindObjectOfType(typeof(SLStatistics));
			}
			return _current;
		}
	}

	// Use this for initialization
	void Awake () {
		// The templates exist only to be cloned, so they are hidden from the start; DrawContent
		// turns them on briefly while it makes copies.
		templateEntry.gameObject.SetActive(false);
		templateSmallEntry.gameObject.SetActive(false);
	}

	void Start ()  {

		// DrawContent runs only from here, once per component, and only ever adds new lines; it
		// never removes lines that already exist.
		DrawContent();

	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Lays out every line top-down: yPos is the next line's local y and moves downward,
	/// totalHeight adds up the same steps for the scroll area, and showBackground flips after each
	/// line so the rows stripe. Extra steps without a line make the gaps: one full large height
	/// before each section and half a large height after each group of three small lines. Gap steps
	/// don't flip showBackground, so the striping carries on across sections.
	/// </summary>
	private void DrawContent() {


		// Layout starts at the large template's own y, so the first clone sits exactly where the
		// template was placed in the scene.
		float yPos = templateEntry.transform.localPosition.y;
		float totalHeight = 0.0f;
		bool showBackground = true;

		// Instantiate copies the source object's active state, so the templates must be active now
		// or every clone would start hidden.
		templateEntry.gameObject.SetActive(true);
		templateSmallEntry.gameObject.SetActive(true);

		// Only this first return value is kept. Every later large line reuses this height instead
		// of measuring itself, so all large entries are spaced by the first one's size.
		float entryHeight = AddStatisticLine("Best Score:",SWGM.shared.sgBestScore.ToString(),yPos,showBackground);
		yPos -= entryHeight;
		totalHeight += entryHeight;
		showBackground = !showBackground;

		// The average is rounded up for display, so for example 7.2 becomes 8.
		AddStatisticLine("Average Score:",Mathf.Ceil(AverageScore).ToString(),yPos,showBackground);
		yPos -= entryHeight;
		totalHeight += entryHeight;
		showBackground = !showBackground;

		AddStatisticLine("Total games played:",TotalGamesPlayed.ToString(),yPos,showBackground);
		yPos -= entryHeight;
		totalHeight += entryHeight;
		showBackground = !showBackground;

		AddStatisticLine("Total victories:",SWGM.shared.sgGamesWon.ToString(),yPos,showBackground);
		yPos -= entryHeight;
		totalHeight += entryHeight;
		showBackground = !showBackground;


		AddStatisticLine("Win Rate:",SWHelper.WinRateFormat(WinRate),yPos,showBackground);
		yPos -= entryHeight;
		totalHeight += entryHeight;
		showBackground = !showBackground;



		// A blank step of one large-entry height separates the overall block from the AI section;
		// no line is created here.
		yPos -= entryHeight;
		totalHeight += entryHeight;

		// Against AI
		AddStatisticLine("Total games vs AI:",TotalGamesAI.ToString(),yPos,showBackground);
		yPos -= entryHeight;
		totalHeight += entryHeight;
		showBackground = !showBackground;

		// The first small line supplies smallSmallHeight for all later small lines, just as the
		// first large line does for large ones. Small titles are localized here by the caller,
		// because AddSmallStatisticLine uses its title exactly as given.
		float smallEntryHeight = AddSmallStatisticLine(SWHelper.GetLocalizedString("EASY"),TotalGamesAIEasy.ToString(),yPos,showBackground);
		yPos -= smallEntryHeight;
		totalHeight += smallEntryHeight;
		showBackground = !showBackground;

		AddSmallStatisticLine(SWHelper.GetLocalizedString("NORMAL"),TotalGamesAINormal.ToString(),yPos,showBackground);
		yPos -= smallEntryHeight;
		totalHeight += smallEntryHeight;
		showBackground = !showBackground;

		AddSmallStatisticLine(SWHelper.GetLocalizedString("HARD"),TotalGamesAIHard.ToString(),yPos,showBackground);
		yPos -= smallEntryHeight;
		totalHeight += smallEntryHeight;
		showBackground = !showBackground;


		// Half a large-entry height of space closes the small-line group before the next large
		// heading.
		yPos -= entryHeight*0.5f;
		totalHeight += entryHeight*0.5f;

		AddStatisticLine("Victories vs AI:",TotalVictoriesAI.ToString(),yPos,showBackground);
		yPos -= entryHeight;
		totalHeight += entryHeight;
		showBackground = !showBackground;

		AddSmallStatisticLine(SWHelper.GetLocalizedString("EASY"),SWGM.shared.sgGamesAIEasyWon.ToString(),yPos,showBackground);
		yPos -= smallEntryHeight;
		totalHeight += smallEntryHeight;
		showBackground = !showBackground;

		AddSmallStatisticLine(SWHelper.GetLocalizedString("NORMAL"),SWGM.shared.sgGamesAINormalWon.ToString(),yPos,showBackground);
		yPos -= smallEntryHeight;
		totalHeight += smallEntryHeight;
		showBackground = !showBackground;

		AddSmallStatisticLine(SWHelper.GetLocalizedString("HARD"),SWGM.shared.sgGamesAIDifficultWon.ToString(),yPos,showBackground);
		yPos -= smallEntryHeight;
		totalHeight += smallEntryHeight;
		showBackground = !showBackground;

		yPos -= entryHeight*0.5f;
		totalHeight += entryHeight*0.5f;

		AddStatisticLine("Win Rate vs AI:",SWHelper.WinRateFormat(WinRateVsAI),yPos,showBackground);
		yPos -= entryHeight;
		totalHeight += entryHeight;
		showBackground = !showBackground;

		AddSmallStatisticLine(SWHelper.GetLocalizedString("EASY"),SWHelper.WinRateFormat(WinRateVsAIEasy),yPos,showBackground);
		yPos -= smallEntryHeight;
		totalHeight += smallEntryHeight;
		showBackground = !showBackground;

		AddSmallStatisticLine(SWHelper.GetLocalizedString("NORMAL"),SWHelper.WinRateFormat(WinRateVsAINormal),yPos,showBackground);
		yPos -= smallEntryHeight;
		totalHeight += smallEntryHeight;
		showBackground = !showBackground;

		AddSmallStatisticLine(SWHelper.GetLocalizedString("HARD"),SWHelper.WinRateFormat(WinRateVsAIHard),yPos,showBackground);
		yPos -= smallEntryHeight;
		totalHeight += smallEntryHeight;
		showBackground = !showBackground;



		yPos -= entryHeight;
		totalHeight += entryHeight;

		// Online
		AddStatisticLine("Total games online:",TotalGamesOnline.ToString(),yPos,showBackground);
		yPos -= entryHeight;
		totalHeight += entryHeight;
		showBackground = !showBackground;

		// Mode lines pass a sprite name so the small entry shows that mode's icon; the difficulty
		// lines above pass none, so their icon is hidden.
		AddSmallStatisticLine("Fleet Battle",TotalGamesOnlineFleetBattle.ToString(),yPos,showBackground,"iconFleetBattle");
		yPos -= smallEntryHeight;
		totalHeight += smallEntryHeight;
		showBackground = !showBackground;

		AddSmallStatisticLine("Air Battle",TotalGamesOnlineAirBattle.ToString(),yPos,showBackground,"iconAirBattle");
		yPos -= smallEntryHeight;
		totalHeight += smallEntryHeight;
		showBackground = !showBackground;

		AddSmallStatisticLine("Space Battle",TotalGamesOnlineSpaceBattle.ToString(),yPos,showBackground,"iconSpaceBattle");
		yPos -= smallEntryHeight;
		totalHeight += smallEntryHeight;
		showBackground = !showBackground;

		yPos -= entryHeight*0.5f;
		totalHeight += entryHeight*0.5f;

		AddStatisticLine("Victories online:",SWGM.shared.sgGamesOnlineWon.ToString(),yPos,showBackground);
		yPos -= entryHeight;
		totalHeight += entryHeight;
		showBackground = !showBackground;

		AddSmallStatisticLine("Fleet Battle",TotalVictoriesOnlineFleetBattle.ToString(),yPos,showBackground,"iconFleetBattle");
		yPos -= smallEntryHeight;
		totalHeight += smallEntryHeight;
		showBackground = !showBackground;

		AddSmallStatisticLine("Air Battle",TotalVictoriesOnlineAirBattle.ToString(),yPos,showBackground,"iconAirBattle");
		yPos -= smallEntryHeight;
		totalHeight += smallEntryHeight;
		showBackground = !showBackground;

		AddSmallStatisticLine("Space Battle",TotalVictoriesOnlineSpaceBattle.ToString(),yPos,showBackground,"iconSpaceBattle");
		yPos -= smallEntryHeight;
		totalHeight += smallEntryHeight;
		showBackground = !showBackground;

		yPos -= entryHeight*0.5f;
		totalHeight += entryHeight*0.5f;

		AddStatisticLine("Win Rate Online:",SWHelper.WinRateFormat(WinRateOnline),yPos,showBackground);
		yPos -= entryHeight;
		totalHeight += entryHeight;
		showBackground = !showBackground;

		AddSmallStatisticLine("Fleet Battle",SWHelper.WinRateFormat(WinRateOnlineFleetBattle),yPos,showBackground,"iconFleetBattle");
		yPos -= smallEntryHeight;
		totalHeight += smallEntryHeight;
		showBackground = !showBackground;

		AddSmallStatisticLine("Air Battle",SWHelper.WinRateFormat(WinRateOnlineAirBattle),yPos,showBackground,"iconAirBattle");
		yPos -= smallEntryHeight;
		totalHeight += smallEntryHeight;
		showBackground = !showBackground;

		AddSmallStatisticLine("Space Battle",SWHelper.WinRateFormat(WinRateOnlineSpaceBattle),yPos,showBackground,"iconSpaceBattle");
		yPos -= smallEntryHeight;
		totalHeight += smallEntryHeight;
		showBackground = !showBackground;



		yPos -= entryHeight;
		totalHeight += entryHeight;

		// Local
		AddStatisticLine("Total games local:",TotalGamesLocal.ToString(),yPos,showBackground);
		yPos -= entryHeight;
		totalHeight += entryHeight;
		showBackground = !showBackground;

		AddSmallStatisticLine("Fleet Battle",TotalGamesLocalFleetBattle.ToString(),yPos,showBackground,"iconFleetBattle");
		yPos -= smallEntryHeight;
		totalHeight += smallEntryHeight;
		showBackground = !showBackground;

		AddSmallStatisticLine("Air Battle",TotalGamesLocalAirBattle.ToString(),yPos,showBackground,"iconAirBattle");
		yPos -= smallEntryHeight;
		totalHeight += smallEntryHeight;
		showBackground = !showBackground;

		AddSmallStatisticLine("Space Battle",TotalGamesLocalSpaceBattle.ToString(),yPos,showBackground,"iconSpaceBattle");
		yPos -= smallEntryHeight;
		totalHeight += smallEntryHeight;
		showBackground = !showBackground;

		yPos -= entryHeight*0.5f;
		totalHeight += entryHeight*0.5f;

		AddStatisticLine("Victories local:",SWGM.shared.sgGamesLocalWon.ToString(),yPos,showBackground);
		yPos -= entryHeight;
		totalHeight += entryHeight;
		showBackground = !showBackground;

		AddSmallStatisticLine("Fleet Battle",TotalVictoriesLocalFleetBattle.ToString(),yPos,showBackground,"iconFleetBattle");
		yPos -= smallEntryHeight;
		totalHeight += smallEntryHeight;
		showBackground = !showBackground;

		AddSmallStatisticLine("Air Battle",TotalVictoriesLocalAirBattle.ToString(),yPos,showBackground,"iconAirBattle");
		yPos -= smallEntryHeight;
		totalHeight += smallEntryHeight;
		showBackground = !showBackground;

		AddSmallStatisticLine("Space Battle",TotalVictoriesLocalSpaceBattle.ToString(),yPos,showBackground,"iconSpaceBattle");
		yPos -= smallEntryHeight;
		totalHeight += smallEntryHeight;
		showBackground = !showBackground;

		yPos -= entryHeight*0.5f;
		totalHeight += entryHeight*0.5f;


		AddStatisticLine("Win Rate Local:",SWHelper.WinRateFormat(WinRateLocal),yPos,showBackground);
		yPos -= entryHeight;
		totalHeight += entryHeight;
		showBackground = !showBackground;

		AddSmallStatisticLine("Fleet Battle",SWHelper.WinRateFormat(WinRateLocalFleetBattle),yPos,showBackground,"iconFleetBattle");
		yPos -= smallEntryHeight;
		totalHeight += smallEntryHeight;
		showBackground = !showBackground;

		AddSmallStatisticLine("Air Battle",SWHelper.WinRateFormat(WinRateLocalAirBattle),yPos,showBackground,"iconAirBattle");
		yPos -= smallEntryHeight;
		totalHeight += smallEntryHeight;
		showBackground = !showBackground;

		AddSmallStatisticLine("Space Battle",SWHelper.WinRateFormat(WinRateLocalSpaceBattle),yPos,showBackground,"iconSpaceBattle");
		yPos -= smallEntryHeight;
		totalHeight += smallEntryHeight;
		showBackground = !showBackground;

		yPos -= entryHeight*0.5f;
		totalHeight += entryHeight*0.5f;



		// Hides the templates again now that cloning is done; the clones keep the active state
		// they had when they were copied.
		templateEntry.gameObject.SetActive(false);
		templateSmallEntry.gameObject.SetActive(false);

		// The scroll range matches exactly the sum of all steps taken, gaps included, so the last
		// line can be scrolled fully into view.
		scrollableArea.ContentLength = totalHeight;
		// Resets the content to its starting offset while keeping z unchanged, so the list opens
		// at its first line.
		scrollableArea.contentContainer.transform.localPosition = new Vector3(0.0f, 0.0f, scrollableArea.contentContainer.transform.localPosition.z);

		// A scroll bar is optional on the area; when one is present, setting its value to 0 moves
		// it to the top to match the reset content.
		if(scrollableArea.scrollBar != null) {
			scrollableArea.scrollBar.Value = 0.0f;
		}

	}

	/// <summary>
	/// Clones the large template at the given y and fills in its two texts. It returns the clone's
	/// background height plus 5 percent, which is the step DrawContent moves down; a 40-unit
	/// background gives a step of 42.
	/// </summary>
	private float AddStatisticLine(string descriptionStatistic, string valueStatistic, float yPos, bool showBackground = false) {

		DefaultListEntry tempEntry = Instantiate(templateEntry);
		tempEntry.name = "defaultEntry";
		// The clone is placed next to the template under the same parent, and local position,
		// rotation and scale are copied so it lines up exactly with the template.
		tempEntry.transform.parent = templateEntry.transform.parent;
		tempEntry.transform.localPosition = new Vector3(templateEntry.transform.localPosition.x,yPos,templateEntry.transform.localPosition.z);
		tempEntry.transform.localRotation = templateEntry.transform.localRotation;
		tempEntry.transform.localScale = templateEntry.transform.localScale;

		// The background is only hidden, not removed, so its dimensions can still be read for the
		// height returned below.
		if(!showBackground) {
			tempEntry.background.gameObject.SetActive(false);
		}
	
		// Unlike the small variant, this method looks up the localized form of the title itself,
		// so callers pass the raw English label.
		tempEntry.textTitle.text = SWHelper.GetLocalizedString(descriptionStatistic);
		tempEntry.textValue.text = valueStatistic;

		// The height is read from the clone's background, so a template with a differently sized
		// background changes the spacing of every large line.
		return tempEntry.background.dimensions.y * 1.05f;
	}

	/// <summary>
	/// Same cloning as AddStatisticLine but from the small template, with an optional icon. The
	/// title is used verbatim, and a null iconName hides the icon object.
	/// </summary>
	private float AddSmallStatisticLine(string descriptionStatistic, string valueStatistic, float yPos, bool showBackground = false, string iconName = null) {
		
		DefaultListEntry tempEntry = Instantiate(templateSmallEntry);
		tempEntry.name = "defaultSmallEntry";
		// The small clone is parented under the large template's parent, so both kinds of line end
		// up in one container and share one coordinate space for yPos.
		tempEntry.transform.parent = templateEntry.transform.parent;
		tempEntry.transform.localPosition = new Vector3(templateSmallEntry.transform.localPosition.x,yPos,templateSmallEntry.transform.localPosition.z);
		tempEntry.transform.localRotation = templateSmallEntry.transform.localRotation;
		tempEntry.transform.localScale = templateSmallEntry.transform.localScale;
		
		if(!showBackground) {
			tempEntry.background.gameObject.SetActive(false);
		}
		
		tempEntry.textTitle.text = descriptionStatistic;
		tempEntry.textValue.text = valueStatistic;

		// A non-null name is passed to the sprite component as given; null is the only value that
		// hides the icon.
		if(iconName != null) {
			tempEntry.imageIcon.SetSprite(iconName);
		} else {
			tempEntry.imageIcon.gameObject.SetActive(false);
		}
		
		return tempEntry.background.dimensions.y * 1.05f;
	}

	/// <summary>
	/// Gives 0 when no games have been played instead of dividing by zero. TotalGamesPlayed is a
	/// float, so the division is done in floating point, and the fractional part stays until
	/// DrawContent rounds it up.
	/// </summary>
	public static float AverageScore {
		get {
			if (TotalGamesPlayed > 0) {
				return SWGM.shared.sgGamePoints / TotalGamesPlayed;
			} else {
				return 0;
			}
		}
	}

	/// <summary>
	/// Returned as float so the win-rate divisions below are not integer divisions.
	/// </summary>
	public static float TotalGamesPlayed {
		get {
			return SWGM.shared.sgGamesWon + SWGM.shared.sgGamesLost;
		}
	}
	public static float TotalGamesAI {
		get {
			// Sum of won and lost games at all three AI difficulties; the "HARD" line draws on the
			// Difficult counters.
			return SWGM.shared.sgGamesAIEasyWon + SWGM.shared.sgGamesAIEasyLost + 	SWGM.shared.sgGamesAINormalWon + SWGM.shared.sgGamesAINormalLost + SWGM.shared.sgGamesAIDifficultWon + SWGM.shared.sgGamesAIDifficultLost;
		}
	}
	public static float TotalGamesAIEasy {
		get {
			return SWGM.shared.sgGamesAIEasyWon + SWGM.shared.sgGamesAIEasyLost;
		}
	}
	public static float TotalGamesAINormal {
		get {
			return SWGM.shared.sgGamesAINormalWon + SWGM.shared.sgGamesAINormalLost;
		}
	}
	public static float TotalGamesAIHard {
		get {
			return SWGM.shared.sgGamesAIDifficultWon + SWGM.shared.sgGamesAIDifficultLost;
		}
	}
	public static float TotalGamesOnline {
		get {
			return SWGM.shared.sgGamesOnlineWon + SWGM.shared.sgGamesOnlineLost;
		}
	}
	public static float TotalGamesOnlineFleetBattle {
		get {
			// The online counters are treated as covering every mode, and Fleet Battle is what is
			// left after the Air (_AB) and Space (_SB) games are taken away. For example, 10 won
			// and 5 lost online, minus 3+1 air and 2+2 space, gives 7 fleet games.
			return SWGM.shared.sgGamesOnlineWon + SWGM.shared.sgGamesOnlineLost - SWGM.shared.sgGamesOnlineWon_AB - SWGM.shared.sgGamesOnlineLost_AB - SWGM.shared.sgGamesOnlineWon_SB - SWGM.shared.sgGamesOnlineLost_SB;
		}
	}
	public static float TotalGamesOnlineAirBattle {
		get {
			return SWGM.shared.sgGamesOnlineWon_AB + SWGM.shared.sgGamesOnlineLost_AB;
		}
	}
	public static float TotalGamesOnlineSpaceBattle {
		get {
			return SWGM.shared.sgGamesOnlineWon_SB + SWGM.shared.sgGamesOnlineLost_SB;
		}
	}
	public static float TotalGamesLocal {
		get {
			return SWGM.shared.sgGamesLocalWon + SWGM.shared.sgGamesLocalLost;
		}
	}
	public static float TotalGamesLocalFleetBattle {
		get {
			// Same remainder rule as the online fleet count, using the local counters.
			return SWGM.shared.sgGamesLocalWon + SWGM.shared.sgGamesLocalLost - SWGM.shared.sgGamesLocalWon_AB - SWGM.shared.sgGamesLocalLost_AB - SWGM.shared.sgGamesLocalWon_SB - SWGM.shared.sgGamesLocalLost_SB;
		}
	}
	public static float TotalGamesLocalAirBattle {
		get {
			return SWGM.shared.sgGamesLocalWon_AB + SWGM.shared.sgGamesLocalLost_AB;
		}
	}
	public static float TotalGamesLocalSpaceBattle {
		get {
			return SWGM.shared.sgGamesLocalWon_SB + SWGM.shared.sgGamesLocalLost_SB;
		}
	}

	public static float TotalVictoriesAI {
		get {
			return SWGM.shared.sgGamesAIEasyWon + SWGM.shared.sgGamesAINormalWon +SWGM.shared.sgGamesAIDifficultWon;
		}
	}
	public static float TotalVictoriesOnlineFleetBattle {
		get {
			// Fleet victories are also a remainder: 10 online wins minus 3 air and 2 space wins
			// gives 5.
			return SWGM.shared.sgGamesOnlineWon - SWGM.shared.sgGamesOnlineWon_AB - SWGM.shared.sgGamesOnlineWon_SB;
		}
	}
	public static float TotalVictoriesOnlineAirBattle {
		get {
			return SWGM.shared.sgGamesOnlineWon_AB;
		}
	}
	public static float TotalVictoriesOnlineSpaceBattle {
		get {
			return SWGM.shared.sgGamesOnlineWon_SB;
		}
	}
	public static float TotalVictoriesLocalFleetBattle {
		get {
			return SWGM.shared.sgGamesLocalWon - SWGM.shared.sgGamesLocalWon_AB - SWGM.shared.sgGamesLocalWon_SB;
		}
	}
	public static float TotalVictoriesLocalAirBattle {
		get {
			return SWGM.shared.sgGamesLocalWon_AB;
		}
	}
	public static float TotalVictoriesLocalSpaceBattle {
		get {
			return SWGM.shared.sgGamesLocalWon_SB;
		}
	}
	
	/// <summary>
	/// Percentage from 0 to 100, or -1 when no games exist. The -1 marker is passed on unchanged to
	/// SWHelper.WinRateFormat. For example, 3 won and 1 lost gives 3/4*100 = 75.
	/// </summary>
	public static float WinRate {
		get {
			if(TotalGamesPlayed > 0) {
				return (SWGM.shared.sgGamesWon / TotalGamesPlayed) * 100f;
			} else {
				return -1;
			}
		}
	}
	/// <summary>
	/// The numerator and denominator both come from the six AI counters, so the overall AI rate
	/// weights each difficulty by how many games were played at it.
	/// </summary>
	public static float WinRateVsAI {
		get {
			if(TotalGamesAI > 0) {
				return (TotalVictoriesAI / TotalGamesAI) * 100f;
			} else {
				return -1;
			}
		}
	}
	/// <summary>
	/// The difficulty and mode win rates below all follow the same pattern: zero games gives -1,
	/// otherwise wins divided by games, times 100.
	/// </summary>
	public static float WinRateVsAIEasy {
		get {
			if(TotalGamesAIEasy > 0) {
				return (SWGM.shared.sgGamesAIEasyWon / TotalGamesAIEasy) * 100f;
			} else {
				return -1;
			}
		}
	}
	public static float WinRateVsAINormal {
		get {
			if(TotalGamesAINormal > 0) {
				return (SWGM.shared.sgGamesAINormalWon / TotalGamesAINormal) * 100f;
			} else {
				return -1;
			}
		}
	}
	public static float WinRateVsAIHard {
		get {
			if(TotalGamesAIHard > 0) {
				return (SWGM.shared.sgGamesAIDifficultWon / TotalGamesAIHard) * 100f;
			} else {
				return -1;
			}
		}
	}
	public static float WinRateOnline {
		get {
			if(TotalGamesOnline > 0) {
				return (SWGM.shared.sgGamesOnlineWon / TotalGamesOnline) * 100f;
			} else {
				return -1;
			}
		}
	}
	/// <summary>
	/// Both parts are remainders of the online totals, so this rate depends on the air and space
	/// counters being included in the overall online ones.
	/// </summary>
	public static float WinRateOnlineFleetBattle {
		get {
			if(TotalGamesOnlineFleetBattle > 0) {
				return (TotalVictoriesOnlineFleetBattle / TotalGamesOnlineFleetBattle) * 100f;
			} else {
				return -1;
			}
		}
	}
	public static float WinRateOnlineAirBattle {
		get {
			if(TotalGamesOnlineAirBattle > 0) {
				return (TotalVictoriesOnlineAirBattle / TotalGamesOnlineAirBattle) * 100f;
			} else {
				return -1;
			}
		}
	}
	public static float WinRateOnlineSpaceBattle {
		get {
			if(TotalGamesOnlineSpaceBattle > 0) {
				return (TotalVictoriesOnlineSpaceBattle / TotalGamesOnlineSpaceBattle) * 100f;
			} else {
				return -1;
			}
		}
	}
	public static float WinRateLocal {
		get {
			if(TotalGamesLocal > 0) {
				return (SWGM.shared.sgGamesLocalWon / TotalGamesLocal) * 100f;
			} else {
				return -1;
			}
		}
	}
	/// <summary>
	/// Same derivation as the online fleet rate, using the local remainders.
	/// </summary>
	public static float WinRateLocalFleetBattle {
		get {
			if(TotalGamesLocalFleetBattle > 0) {
				return (TotalVictoriesLocalFleetBattle / TotalGamesLocalFleetBattle) * 100f;
			} else {
				return -1;
			}
		}
	}
	public static float WinRateLocalAirBattle {
		get {
			if(TotalGamesLocalAirBattle > 0) {
				return (TotalVictoriesLocalAirBattle / TotalGamesLocalAirBattle) * 100f;
			} else {
				return -1;
			}
		}
	}
	public static float WinRateLocalSpaceBattle {
		get {
			if(TotalGamesLocalSpaceBattle > 0) {
				return (TotalVictoriesLocalSpaceBattle / TotalGamesLocalSpaceBattle) * 100f;
			} else {
				return -1;
			}
		}
	}

	/// <summary>
	/// Closes the screen by destroying this component's whole GameObject. The cached static
	/// reference then compares as null and will search the scene again on its next read.
	/// </summary>
	void ButtonClose() {
		DestroyObject(gameObject);
	}
	
}
