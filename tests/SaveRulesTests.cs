/*
 * Tests write and read the game's saves with the same ES2 settings that SWGM uses, then check
 * which values SWGM fills in when some tags are missing. Each test first points
 * Application.persistentDataPath at a fresh folder from HostRun.NewData, so saves from other tests
 * cannot be read. The statistics test writes counters in this process and then starts a separate
 * run of the game on that folder to read its screen.
 */
using System.Reflection;
using System.Security.Cryptography;
using UnityEngine;
using Xunit;

// The rules that options, profile and statistics rest on: how SWGM reads its encrypted saves.
public class SaveRulesTests
{
	/// <summary>
	/// Reads SWGM's non-public sgSettings from the shared instance, so test saves use the game's
	/// own encryption password. Files written under other settings do not load, as the password
	/// test shows.
	/// </summary>
	static ES2Settings GameSettings()
	{
		return (ES2Settings)typeof(SWGM).GetProperty("sgSettings", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(SWGM.shared);
	}

	[Fact]
	public void OptionsWithoutAMusicTagFollowSound()
	{
		Application.persistentDataPath = HostRun.NewData();
		ES2.Save<bool>(false, "options.txt?tag=sound", GameSettings());
		SWGM.shared.optionsMusic = true;
		// Only the sound tag exists and it is false. Loading still reports success, and music,
		// which was true beforehand, ends up false too.
		Assert.True(SWGM.shared.LoadOptions());
		Assert.False(SWGM.shared.optionsSound);
		Assert.False(SWGM.shared.optionsMusic);
	}

	[Fact]
	public void ASaveWithoutACountryTakesOneFromTheLanguage()
	{
		Application.persistentDataPath = HostRun.NewData();
		ES2.Save<int>(7, "game.txt?tag=gameswon", GameSettings());
		Lang.selectedLanguage = Lang.LanguageCode.FR;
		SWGM.shared.LoadGame();
		Assert.Equal("france", SWGM.shared.sgCountry);
		Assert.Equal(7, SWGM.shared.sgGamesWon);
		// Lang.selectedLanguage is static, so it is set back to English for the tests that follow.
		Lang.selectedLanguage = Lang.LanguageCode.EN;
	}

	[Fact]
	public void AnEncryptedFileDoesNotLoadUnderAnotherPassword()
	{
		Application.persistentDataPath = HostRun.NewData();
		ES2.Save<int>(42, "game.txt?tag=best", GameSettings());
		ES2Settings other = new ES2Settings { encrypt = true, encryptionPassword = "another" };
		Assert.Equal(42, ES2.Load<int>("game.txt?tag=best", GameSettings()));
		// ThrowsAny also accepts subclasses of CryptographicException.
		Assert.ThrowsAny<CryptographicException>(() => ES2.Load<int>("game.txt?tag=best", other));
	}

	[Fact]
	public void StatisticsShowTheCountersOfTheSave()
	{
		string data = HostRun.NewData();
		Application.persistentDataPath = data;
		SWGM.shared.sgGamesAIEasyWon = 3;
		SWGM.shared.sgGamesAIEasyLost = 1;
		SWGM.shared.sgGamesWon = 3;
		SWGM.shared.sgGamesLost = 1;
		SWGM.shared.SaveGame(false);
		string screen = HostRun.LastScreen(HostRun.Run(data, "wait 2", "click ButtonStart", "wait 3", "click ButtonStatistics", "wait 2", "screen"));
		// Three wins and one loss against the easy AI give 3 + 1 = 4 games in total and 3 / 4 = 75
		// percent.
		Assert.Contains("Total games vs AI: 4", screen);
		Assert.Contains("Win Rate: 75", screen);
	}
}
