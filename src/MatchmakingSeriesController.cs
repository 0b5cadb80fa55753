/*
 * Drives one entry in the matchmaking panel for a single game series. The entry shows the series
 * icon, name and toggle state, writes toggle changes back to MatchmakingInterfaceController's
 * static flags, and opens a store page for that series. SetSeries has to run before the other
 * methods, because until then series stays FleetBattle.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchmakingSeriesController : MonoBehaviour
{
	public tk2dSprite icon;

	public tk2dUIToggleControl toggle;

	public Text textSeries;

	private PlayerGameSeries series = PlayerGameSeries.FleetBattle;

	private void Awake()
	{
	}

	private void Start()
	{
	}

	public void SetSeries(PlayerGameSeries gameSeries)
	{
		series = gameSeries;
		// A series outside these three cases is stored but leaves the icon, label and toggle
		// unchanged.
		switch (series)
		{
		case PlayerGameSeries.FleetBattle:
			icon.SetSprite("iconFleetBattle");
			textSeries.text = "Fleet Battle";
			toggle.IsOn = MatchmakingInterfaceController.enableFleetBattleMatchmaking;
			break;
		case PlayerGameSeries.AirBattle:
			icon.SetSprite("iconAirBattle");
			textSeries.text = "Air Battle";
			toggle.IsOn = MatchmakingInterfaceController.enableAirBattleMatchmaking;
			break;
		case PlayerGameSeries.SpaceBattle:
			icon.SetSprite("iconSpaceBattle");
			textSeries.text = "Space Battle";
			toggle.IsOn = MatchmakingInterfaceController.enableSpaceBattleMatchmaking;
			break;
		}
	}

	/// <summary>
	/// Copies the toggle state into the matching stored flag; for FleetBattle the write has no
	/// effect because that flag ignores assignments.
	/// </summary>
	private void toggleSeries()
	{
		if (series == PlayerGameSeries.FleetBattle)
		{
			MatchmakingInterfaceController.enableFleetBattleMatchmaking = toggle.IsOn;
		}
		else if (series == PlayerGameSeries.AirBattle)
		{
			MatchmakingInterfaceController.enableAirBattleMatchmaking = toggle.IsOn;
		}
		else if (series == PlayerGameSeries.SpaceBattle)
		{
			MatchmakingInterfaceController.enableSpaceBattleMatchmaking = toggle.IsOn;
		}
	}

	/// <summary>
	/// Picks the store link for the series: the Amazon links when androidVersion is Amazon, Google
	/// Play otherwise. For any other series url stays null and nothing is opened.
	/// </summary>
	private void buttonDownload()
	{
		string url = null;
		if (series == PlayerGameSeries.FleetBattle)
		{
			if (SWProjectSettings.androidVersion == AndroidVersion.Amazon)
			{
				url = SWConstants.StoreLinks.Amazon.urlFleetBattle;
			}
			else
			{
				url = SWConstants.StoreLinks.GooglePlay.urlFleetBattle;
			}
		}
		else if (series == PlayerGameSeries.AirBattle)
		{
			if (SWProjectSettings.androidVersion == AndroidVersion.Amazon)
			{
				url = SWConstants.StoreLinks.Amazon.urlAirBattle;
			}
			else
			{
				url = SWConstants.StoreLinks.GooglePlay.urlAirBattle;
			}
		}
		else if (series == PlayerGameSeries.SpaceBattle)
		{
			if (SWProjectSettings.androidVersion == AndroidVersion.Amazon)
			{
				url = SWConstants.StoreLinks.Amazon.urlSpaceBattle;
			}
			else
			{
				url = SWConstants.StoreLinks.GooglePlay.urlSpaceBattle;
			}
		}
		if (url != null)
		{
			Application.OpenURL(url);
		}
	}
}
