/*
 * Sets up the plugin once, when Unity calls Awake. It keeps the logger and binds four settings to
 * a separate config file. It then wires each setting's change event to the map checkboxes and
 * applies every Harmony patch in this assembly. Last, it adds the checkbox label words for the
 * currently selected language.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace HideFriendMapPings;

[BepInPlugin(ModGuid, ModName, ModVersion)]
public class HideFriendMapPingsPlugin : BaseUnityPlugin
{
	public const string ModGuid = "ixrizo.HideFriendMapPings";
	public const string ModName = "HideFriendMapPings";
	public const string ModVersion = "1.0.0";

	internal static ManualLogSource Log;

	internal static ConfigEntry<bool> ShowSharedPins;
	internal static ConfigEntry<bool> ShowSharedMap;
	internal static ConfigEntry<bool> ShowOwnPins;
	internal static ConfigEntry<Vector2> TogglesOffset;

	private void Awake()
	{
		Log = Logger;

		// The file sits in the BepInEx config folder. The true argument saves it on creation, so
		// defaults appear on disk at once.
		string configFile = System.IO.Path.Combine(Paths.ConfigPath, ModName + ".ixrizo.cfg");
		ConfigFile cfg = new(configFile, true, Info.Metadata);
		ShowSharedPins = cfg.Bind("Map", "ShowSharedPins", true,
			"true = pins that other players shared with you through the cartography table are shown on the map. " +
			"false = they are hidden. Also changed with the checkbox on the large map.");
		ShowSharedMap = cfg.Bind("Map", "ShowSharedMap", true,
			"true = map areas explored by other players (read from the cartography table) are shown. " +
			"false = only the areas you explored yourself are shown. Also changed with the checkbox on the large map.");
		ShowOwnPins = cfg.Bind("Map", "ShowOwnPins", true,
			"true = your own pins (the ones you placed, your tombstones and discovered bosses) are shown on the map. " +
			"false = they are hidden. Also changed with the checkbox on the large map.");
		TogglesOffset = cfg.Bind("Map", "TogglesOffset", Vector2.zero,
			"Moves the checkboxes of the large map by this many pixels (x = right, y = up).");

		// The three visibility settings resync every checkbox without firing its listener, request
		// a pin redraw and reapply the shared map fade. The offset setting only moves the
		// checkboxes.
		ShowSharedPins.SettingChanged += (_, _) => MapToggles.OnSettingsChanged();
		ShowSharedMap.SettingChanged += (_, _) => MapToggles.OnSettingsChanged();
		ShowOwnPins.SettingChanged += (_, _) => MapToggles.OnSettingsChanged();
		TogglesOffset.SettingChanged += (_, _) => MapToggles.UpdatePositions();

		new Harmony(ModGuid).PatchAll();

		// Registers the words for the language active at load. Later language switches are handled
		// by the SetupLanguage postfix.
		Translations.Register(Localization.instance, Localization.instance.GetSelectedLanguage());

		Log.LogInfo($"{ModName} {ModVersion} loaded.");
	}
}
