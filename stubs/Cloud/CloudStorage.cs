// Stand-in for the cloud save service behind CloudManager: written from the calls in src/CloudManager.cs.
// Keeps one text per player id as a file in a folder on this machine (FLEETBATTLE_CLOUD_PATH, or
// FleetBattleCloud in the local application data folder), shared by every copy of the game here.
using System;
using System.IO;

public static class CloudStorage
{
	static string FileFor(string id)
	{
		string dir = Environment.GetEnvironmentVariable("FLEETBATTLE_CLOUD_PATH");
		if (string.IsNullOrEmpty(dir))
			dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FleetBattleCloud");
		Directory.CreateDirectory(dir);
		foreach (char c in Path.GetInvalidFileNameChars()) id = id.Replace(c, '_');
		return Path.Combine(dir, id + ".json");
	}

	/// <summary>The text last saved for this id, or null when there is none.</summary>
	public static string Load(string id)
	{
		string file = FileFor(id);
		return File.Exists(file) ? File.ReadAllText(file) : null;
	}

	public static void Save(string id, string data)
	{
		File.WriteAllText(FileFor(id), data);
	}
}
