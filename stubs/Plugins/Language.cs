// Stand-in of the localisation library (Language, LanguageCode): keeps the current language and
// looks keys up in a plain data file per language that ships with the game, one `KEY=text` a line,
// named after the code (EN.txt, KO.txt, JA.txt). The files are in the folder named by the
// environment variable GAME_LOCALIZATION_DIR, or else in the Localization folder beside the running
// program. A key with no text answers itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

// NONE is 0: callers treat language 0 as not yet chosen.
public enum LanguageCode
{
	NONE,
	EN,
	KO,
	JA
}

public static class Language
{
	private static LanguageCode currentLanguage = LanguageCode.NONE;
	// The texts of currentLanguage; null until loaded.
	private static Dictionary<string, string> texts;

	public static LanguageCode CurrentLanguage()
	{
		return currentLanguage;
	}

	public static void SwitchLanguage(LanguageCode code)
	{
		currentLanguage = code;
		texts = Load(code);
	}

	public static string Get(string key)
	{
		if (texts == null) {
			texts = Load(currentLanguage);
		}
		string text;
		if (key != null && texts.TryGetValue(key, out text)) {
			return text;
		}
		return key;
	}

	private static Dictionary<string, string> Load(LanguageCode code)
	{
		Dictionary<string, string> loaded = new Dictionary<string, string>();
		if (code == LanguageCode.NONE) {
			return loaded;
		}
		string folder = Environment.GetEnvironmentVariable("GAME_LOCALIZATION_DIR");
		if (string.IsNullOrEmpty(folder)) {
			folder = Path.Combine(AppContext.BaseDirectory, "Localization");
		}
		string path = Path.Combine(folder, code + ".txt");
		if (!File.Exists(path)) {
			Debug.LogWarning("No language file " + path);
			return loaded;
		}
		foreach (string line in File.ReadAllLines(path, Encoding.UTF8)) {
			int separator = line.IndexOf('=');
			if (separator > 0) {
				loaded[line.Substring(0, separator)] = line.Substring(separator + 1);
			}
		}
		return loaded;
	}
}
