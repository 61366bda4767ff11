/*
 * Stand-in for the localisation helper (not its code): Get gives the current language's text for
 * a key from the key=value text resource Languages/<language> (English by default), or the key
 * itself where the language has none.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Language {
	static string loaded;
	static Dictionary<string, string> texts = new Dictionary<string, string>();

	public static string current = "English";

	public static string Get(string key) {
		if (loaded != current) {
			loaded = current;
			texts.Clear();
			TextAsset asset = Resources.Load("Languages/" + current) as TextAsset;
			if (asset != null)
				foreach (string line in asset.text.Split('\n')) {
					int eq = line.IndexOf('=');
					if (eq > 0) texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
				}
		}
		string text;
		return texts.TryGetValue(key, out text) ? text : key;
	}
}
