// Stand-in for the game's localization: the selected language's words, looked up by their `$key` tokens, and
// the UI components that the game's UI carries (a label's localizer, a gamepad hint).
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityEngine;

public class Localization
{
	private readonly Dictionary<string, string> m_words = [];
	private string m_language = "English";

	public static Localization instance { get; } = new();

	public string GetSelectedLanguage() => m_language;

	// Not inlined, so that Harmony's postfix on it always runs.
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SetupLanguage(string language)
	{
		m_language = language;
		// The game's words live in its own files; here a new language starts with none.
		m_words.Clear();
	}

	public void AddWord(string key, string text) => m_words[key] = text;

	// Tokens without a word are left as they are.
	public string Localize(string text) =>
		Regex.Replace(text, @"\$(\w+)", m => m_words.GetValueOrDefault(m.Groups[1].Value, m.Value));
}

public class Localize : MonoBehaviour
{
}

public class UIGamePad : MonoBehaviour
{
	public GameObject m_hint;
}
