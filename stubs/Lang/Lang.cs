// Stand-in for the Lang localisation plug-in, written from the calls in src/. A dictionary is a
// text table in the output folder, Lang/<dictionary>/<CODE>.txt (e.g.
// Lang/FleetBattleLocalization/DE.txt), one "key<TAB>text" per line, "\n" in a text meaning a line
// break. GetText looks the key up in the selected language and gives the caller's default text
// when the table or the key is missing. The OS language is the first two letters of LC_ALL,
// LC_MESSAGES or LANG (e.g. de_DE.UTF-8), else the current culture's.
// The selected language starts as the OS language.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

public static class Lang
{
	public enum LanguageCode { Other, AR, DE, EN, ES, FR, HI, IT, JA, KO, PL, PT, RU, SK, TR, UK, ZH }

	public static LanguageCode selectedLanguage = GetOSLanguageCode();

	static readonly Dictionary<string, Dictionary<string, string>> tables = new Dictionary<string, Dictionary<string, string>>();

	public static LanguageCode GetOSLanguageCode()
	{
		string code = null;
		foreach (string v in new[] { "LC_ALL", "LC_MESSAGES", "LANG" })
			if (code == null && (Environment.GetEnvironmentVariable(v) ?? "").Length >= 2) code = Environment.GetEnvironmentVariable(v).Substring(0, 2);
		code = code ?? CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
		LanguageCode lc;
		return code.Length == 2 && char.IsLetter(code[0]) && char.IsLetter(code[1]) && Enum.TryParse(code, true, out lc) ? lc : LanguageCode.Other;
	}

	public static string GetText(string dictionary, string key, string defaultText)
	{
		string file = Path.Combine(AppContext.BaseDirectory, "Lang", dictionary, selectedLanguage + ".txt");
		Dictionary<string, string> table;
		if (!tables.TryGetValue(file, out table))
		{
			tables[file] = table = new Dictionary<string, string>();
			if (File.Exists(file))
				foreach (string line in File.ReadAllLines(file))
				{
					int t = line.IndexOf('\t');
					if (t > 0) table[line.Substring(0, t)] = line.Substring(t + 1).Replace("\\n", "\n");
				}
		}
		string text;
		return key != null && table.TryGetValue(key, out text) ? text : defaultText;
	}
}
