using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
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

// A copy with frames as fast as they go, driven a batch of commands at a time: Do returns what
// the batch printed (a marker line ends it).
sealed class HostBatch : IDisposable
{
	readonly Process p;
	int n;

	// args: more options of the start command; env: environment variables (e.g. the sign-in's player).
	public HostBatch(string data, string args, params (string name, string value)[] env)
	{
		ProcessStartInfo psi = new ProcessStartInfo("dotnet", "FleetBattleHost.dll --fast --data " + data + " " + args)
			{ WorkingDirectory = AppContext.BaseDirectory, RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
		foreach (var (name, value) in env) psi.Environment[name] = value;
		p = Process.Start(psi);
	}

	public string Do(params string[] commands)
	{
		string mark = "END" + ++n;
		p.StandardInput.Write(string.Join("\n", commands) + "\n" + mark + "\n");
		p.StandardInput.Flush();
		StringBuilder sb = new StringBuilder();
		for (string l; (l = p.StandardOutput.ReadLine()) != null && l != "unknown command: " + mark;) sb.AppendLine(l);
		return sb.ToString();
	}

	public void Dispose()
	{
		try { p.StandardInput.Write("quit\n"); p.StandardInput.Close(); if (!p.WaitForExit(10000)) p.Kill(); } catch (Exception) { }
		p.Dispose();
	}
}

// A copy of the game run in real time (network play needs it), fed commands while it runs, so
// that several copies play together.
sealed class HostCopy : IDisposable
{
	readonly Process p;
	readonly StringBuilder output = new StringBuilder();
	public readonly string Data;

	// args: more options of the start command; env: environment variables (e.g. the sign-in's player).
	public HostCopy(string data = null, string args = "", params (string name, string value)[] env)
	{
		Data = data ?? HostRun.NewData();
		ProcessStartInfo psi = new ProcessStartInfo("dotnet", "FleetBattleHost.dll --data " + Data + " " + args)
		{
			WorkingDirectory = AppContext.BaseDirectory,
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			UseShellExecute = false,
		};
		foreach (var (name, value) in env) psi.Environment[name] = value;
		p = Process.Start(psi);
		p.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
		p.BeginOutputReadLine();
	}

	public string Output { get { lock (output) return output.ToString(); } }

	public void Send(params string[] commands)
	{
		foreach (string c in commands) p.StandardInput.WriteLine(c);
		p.StandardInput.Flush();
	}

	// What `screen` prints now.
	public string Screen()
	{
		int from = Output.Length;
		Send("screen", "wait 0");
		Match m = Match.Empty;
		for (int i = 0; i < 100 && !(m = Regex.Match(Output.Substring(from), "> screen.*?(?=> wait 0)", RegexOptions.Singleline)).Success; i++) Thread.Sleep(100);
		return m.Value;
	}

	// Asks for the screen until it matches, for at most the given seconds.
	public string WaitFor(string pattern, int seconds = 30)
	{
		string s = "";
		for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(500))
			if (Regex.IsMatch(s = Screen(), pattern)) return s;
		throw new Xunit.Sdk.XunitException("no screen matched " + pattern + " in " + seconds + " s; last:\n" + s);
	}

	// The board of a player as `screen` shows it: rows of tile marks, the tile size and the tap on a tile.
	public sealed class Board { public string[] Rows; public int Step; public Func<int, int, string> Tap; }

	public static Board BoardOf(string screen, string player)
	{
		Match m = Regex.Match(screen, player + @"'s board[^:]*: tile \(0,0\) at (-?\d+),(-?\d+), next column \+(\d+) x, next row -(\d+) y");
		Assert.True(m.Success, "no board of " + player + " on\n" + screen);
		int[] v = new int[4];
		for (int i = 0; i < 4; i++) v[i] = int.Parse(m.Groups[i + 1].Value);
		string[] lines = screen.Substring(m.Index).Split('\n');
		return new Board
		{
			Rows = Enumerable.Range(2, 10).Select(i => lines[i].Trim().Substring(2).Replace(" ", "")).ToArray(),
			Step = v[2],
			Tap = (x, y) => "tap " + (v[0] + v[2] * x) + " " + (v[1] - v[3] * y),
		};
	}

	// A kill as the phone does it: the app is sent to the background, then ended.
	public void Kill()
	{
		Process.Start("kill", "-TERM " + p.Id).WaitForExit();
		Assert.True(p.WaitForExit(20000), "the killed copy did not end");
	}

	public void Dispose()
	{
		try { if (!p.HasExited) { Send("quit"); if (!p.WaitForExit(10000)) p.Kill(); } }
		catch (Exception) { }
		p.Dispose();
		File.WriteAllText(Path.Combine(Data, "host.out"), Output);   // what it printed, for a look after a failure
	}
}
