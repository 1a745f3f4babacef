/*
 * Supplies checkbox label words in several languages. Each language name maps to an array matched
 * by index to the shared key list. Register adds one word per key, falling back to English for
 * unlisted languages. A postfix repeats this after every language setup and relabels the map
 * checkboxes.
 */
using System.Collections.Generic;
using HarmonyLib;

namespace HideFriendMapPings;

internal static class Translations
{
	private const string DefaultLanguage = "English";

	/// <summary>
	/// The order must match the order inside every language array. Each array needs at least this
	/// many entries or Register throws.
	/// </summary>
	private static readonly string[] s_keys =
	[
		"hfmp_shared_pins",
		"hfmp_shared_map",
		"hfmp_own_pins"
	];

	private static readonly Dictionary<string, string[]> s_languages = new()
	{
		["English"] = ["Shared pins", "Shared map", "My pins"],
		["Spanish"] = ["Marcadores compartidos", "Mapa compartido", "Mis marcadores"],
		["German"] = ["Geteilte Markierungen", "Geteilte Karte", "Eigene Markierungen"],
		["French"] = ["Marqueurs partagés", "Carte partagée", "Mes marqueurs"],
		["Italian"] = ["Segnalini condivisi", "Mappa condivisa", "I miei segnalini"],
		["Portuguese_Brazilian"] = ["Marcadores compartilhados", "Mapa compartilhado", "Meus marcadores"],
		["Portuguese_European"] = ["Marcadores partilhados", "Mapa partilhado", "Os meus marcadores"],
		["Russian"] = ["Общие метки", "Общая карта", "Мои метки"],
		["Ukrainian"] = ["Спільні мітки", "Спільна мапа", "Мої мітки"],
		["Polish"] = ["Udostępnione znaczniki", "Udostępniona mapa", "Moje znaczniki"],
		["Chinese"] = ["共享标记", "共享地图", "我的标记"],
		["Chinese_Trad"] = ["共享標記", "共享地圖", "我的標記"],
		["Japanese"] = ["共有ピン", "共有マップ", "自分のピン"],
		["Korean"] = ["공유된 핀", "공유된 지도", "내 핀"]
	};

	internal static void Register(Localization localization, string language)
	{
		// For example "Swedish" is not listed, so the three English words are added.
		if (!s_languages.TryGetValue(language, out string[] translations))
		{
			translations = s_languages[DefaultLanguage];
		}

		for (int i = 0; i < s_keys.Length; i++)
		{
			localization.AddWord(s_keys[i], translations[i]);
		}
	}
}

[HarmonyPatch(typeof(Localization), nameof(Localization.SetupLanguage))]
internal static class Localization_SetupLanguage_Patch
{
	private static void Postfix(Localization __instance, string language)
	{
		// Words are added before relabelling so RefreshTexts resolves the new language's words.
		Translations.Register(__instance, language);
		MapToggles.RefreshTexts();
	}
}
