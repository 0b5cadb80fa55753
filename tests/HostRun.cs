using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the start command (the host, frames as fast as they go) on a script of typed commands and
// returns what it printed.
static class HostRun
{
	public static string NewData()
	{
		string dir = Path.Combine(Path.GetTempPath(), "fbtest-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	public static string Run(string data, params string[] commands)
	{
		ProcessStartInfo psi = new ProcessStartInfo("dotnet", "FleetBattleHost.dll --fast --data " + data)
		{
			WorkingDirectory = AppContext.BaseDirectory,
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			UseShellExecute = false,
		};
		using (Process p = Process.Start(psi))
		{
			p.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
			p.StandardInput.Close();
			string output = p.StandardOutput.ReadToEnd();
			Assert.True(p.WaitForExit(120000), "the host did not end");
			return output;
		}
	}

	// The text printed by the last `screen` command.
	public static string LastScreen(string output)
	{
		int i = output.LastIndexOf("> screen");
		return i < 0 ? "" : output.Substring(i);
	}
}
