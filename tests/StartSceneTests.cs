/*
 * Each test starts the game as a separate process with HostRun.Run and a script of waits, clicks,
 * key presses, typing and "screen" dumps, then searches the text output. Splitting on "> screen"
 * puts the log before the first dump at index 0, so screens[1] is the first dump. The restart
 * tests run twice on one data folder, so the second run sees what the first one saved.
 */
using System.IO;
using Xunit;

// Jobs 1-5: launch, menus and back, options, profile, statistics, run from the start command.
public class StartSceneTests
{
	[Fact]
	public void LaunchShowsTitleAndMainMenuWithTitleMusic()
	{
		// The title music is checked in the log and the menu in the last screen dump.
		string output = HostRun.Run(HostRun.NewData(), "wait 11", "screen");
		Assert.Contains("[MasterAudio] playlist musicTitle", output);
		string screen = HostRun.LastScreen(output);
		Assert.Contains("FLEET BATTLE", screen);
		Assert.Contains("ButtonStart", screen);
		Assert.DoesNotContain("ButtonBack", screen);
	}

	[Fact]
	public void EscapeClosesTheOpenWindowFirstThenGoesBack()
	{
		string output = HostRun.Run(HostRun.NewData(), "wait 2", "click ButtonStart", "wait 3", "click buttonFlag", "wait 1", "screen",
			"key escape", "wait 1", "screen", "key escape", "wait 3", "screen");
		string[] screens = output.Split("> screen");
		// With the flag window open the country list is visible. The first escape closes only that
		// window and leaves the player menu, and the second escape goes back to the main menu.
		Assert.Contains("afghanistan", screens[1]);
		Assert.Contains("ButtonSingleplayer", screens[2]);
		Assert.DoesNotContain("afghanistan", screens[2]);
		Assert.Contains("ButtonStart", screens[3]);
		Assert.DoesNotContain("ButtonSingleplayer", screens[3]);
	}

	[Fact]
	public void BackFromOptionsLandsOnTheMenuItWasOpenedFrom()
	{
		string output = HostRun.Run(HostRun.NewData(), "wait 2", "click ButtonStart", "wait 2", "click ButtonSingleplayer", "wait 2",
			"click ButtonOptions", "wait 2", "click ButtonBack", "wait 2", "screen",
			"key escape", "wait 2", "key escape", "wait 2", "click ButtonOptions", "wait 2", "key escape", "wait 2", "screen");
		string[] screens = output.Split("> screen");
		// Options opened from the singleplayer menu return there, to the difficulty buttons. After
		// two escapes to the main menu, options opened from there return to the main menu.
		Assert.Contains("ButtonEasy, ButtonNormal, ButtonHard", screens[1]);
		Assert.Contains("ButtonStart", screens[2]);
		Assert.DoesNotContain("checkboxSound", screens[2]);
	}

	[Fact]
	public void OptionsAreKeptAfterARestart()
	{
		string data = HostRun.NewData();
		// The first run turns sound and chat off and presses share and the link button, whose log
		// lines are checked here.
		string first = HostRun.Run(data, "wait 2", "click ButtonOptions", "wait 2", "click checkboxSound", "click checkboxChat",
			"click buttonShare", "click buttonFacebook", "wait 1");
		Assert.Contains("Share: Tell your friends about Fleet Battle!", first);
		Assert.Contains("[OpenURL] https://www.facebook.com/", first);
		string screen = HostRun.LastScreen(HostRun.Run(data, "wait 2", "click ButtonOptions", "wait 2", "screen"));
		// In the second run sound and chat are still off and music, which was never touched, is
		// still on.
		Assert.Contains("checkboxSound[ ], checkboxMusic[x], checkboxChat[ ]", screen);
	}

	[Fact]
	public void ProfileNameAndFlagAreKeptAfterARestart()
	{
		string data = HostRun.NewData();
		HostRun.Run(data, "wait 2", "click ButtonStart", "wait 3", "type ifName Captain Nemo", "wait 1",
			"click buttonFlag", "wait 1", "click france", "wait 1");
		string screen = HostRun.LastScreen(HostRun.Run(data, "wait 2", "click ButtonStart", "wait 3", "screen"));
		// After the restart the name field and the flag button still show the profile saved in the
		// first run.
		Assert.Contains("[ifName] = \"Captain Nemo\"", screen);
		Assert.Contains("(buttonFlag: france)", screen);
	}
}
