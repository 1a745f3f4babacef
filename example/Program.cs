// The start: plays the loader's and the game's part, and prints what the large map shows.
// Arguments: the game's language, then languages to switch to.
using System;
using System.IO;
using System.Linq;
using BepInEx;
using HideFriendMapPings;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The game selects its language before the loader starts the plug-ins.
Localization.instance.SetupLanguage(args.FirstOrDefault() ?? "English");
new GameObject("BepInEx").AddComponent<HideFriendMapPingsPlugin>();
Console.WriteLine("Config file: " + Path.GetFullPath(Path.Combine(Paths.ConfigPath, HideFriendMapPingsPlugin.ModName + ".ixrizo.cfg")));

// A world is opened: the map with its pins, started and updated once as the game does.
Minimap map = new GameObject("Minimap").AddComponent<Minimap>();
Minimap.PinData naming = new() { m_name = "pin being named", m_save = true };
map.m_pins.AddRange([
	new() { m_name = "own home", m_save = true },
	new() { m_name = "own mine", m_save = true },
	new() { m_name = "own unsaved", m_save = false },
	naming,
	new() { m_name = "shared camp", m_ownerID = 1001, m_save = true },
	new() { m_name = "shared cave", m_ownerID = 1002, m_save = true }
]);
map.m_namePin = naming;
map.Start();
map.Update();
Print();

foreach (Toggle toggle in Checkboxes())
{
	Console.WriteLine($"Click {toggle.gameObject.name}");
	toggle.OnPointerClick(new PointerEventData());
	map.Update();
	Print();
}

foreach (string language in args.Skip(1))
{
	Localization.instance.SetupLanguage(language);
	Console.WriteLine($"{language}: " + string.Join(", ", Checkboxes().Select(t => t.GetComponentInChildren<TMP_Text>(true).text)));
}

Toggle[] Checkboxes() => map.m_publicPosition.transform.parent.GetComponentsInChildren<Toggle>(true)
	.Where(t => t != map.m_publicPosition).ToArray();

void Print()
{
	foreach (Toggle toggle in Checkboxes())
	{
		Console.WriteLine($"  {toggle.gameObject.name} \"{toggle.GetComponentInChildren<TMP_Text>(true).text}\" " +
			$"{(toggle.isOn ? "on" : "off")} at {((RectTransform)toggle.transform).anchoredPosition}");
	}

	Console.WriteLine($"  Public position at {((RectTransform)map.m_publicPosition.transform).anchoredPosition}");
	Console.WriteLine($"  Pins with a marker: {string.Join(", ", map.m_pins.Where(p => p.m_marker != null).Select(p => p.m_name))}" +
		$" ({map.m_pins.Count} pins in m_pins)");
	Console.WriteLine($"  _SharedFade: large {map.m_mapLargeShader.GetFloat("_SharedFade")}, small {map.m_mapSmallShader.GetFloat("_SharedFade")}");
	Console.WriteLine($"  Shared-map hint active: {map.m_sharedMapHint.activeSelf}");
}
