/*
 * Loads the plug-in once in the static constructor, with console output captured, a fresh
 * temporary config folder and German selected, and keeps the config text and a localized word from
 * that moment for the load test. The instance constructor then resets the four settings before
 * each test. Most tests open a stub map through OpenMap, change settings or click checkboxes, and
 * check markers, the shared-map fade, the checkboxes' places and labels, the config file and the
 * log. The selected language and the log are not reset between tests, so a test that depends on a
 * language selects it itself.
 */
using System;
using System.IO;
using System.Linq;
using BepInEx;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Plugin = HideFriendMapPings.HideFriendMapPingsPlugin;

namespace HideFriendMapPings.Tests;

/// <summary>
/// One test a job of the plug-in, loaded once as the loader does it: a second load would patch the game
/// twice. Its state is static, so all tests stay in this one class, which xunit never runs in parallel.
/// </summary>
public class JobTests
{
	/// <summary>
	/// From the static constructor on, every console line lands here, the plug-in's log lines
	/// included; nothing clears it, so the Contains checks see the lines of every test run so far.
	/// </summary>
	private static readonly StringWriter s_log = new();
	private static readonly string s_configFile;
	private static readonly string s_configAtLoad;
	private static readonly string s_wordAtLoad;

	static JobTests()
	{
		Console.SetOut(s_log);
		// A fresh temporary folder means no config from an earlier run is read, so the file
		// written at load holds the defaults.
		Paths.ConfigPath = Directory.CreateTempSubdirectory().FullName;
		// German is selected before the plug-in is created, as the game does, so the load test can
		// show that words were registered for a language already chosen.
		Localization.instance.SetupLanguage("German");
		new GameObject("BepInEx").AddComponent<Plugin>();
		s_configFile = Path.Combine(Paths.ConfigPath, "HideFriendMapPings.ixrizo.cfg");
		// Read right after load, before any test changes a setting and the file is rewritten.
		s_configAtLoad = File.ReadAllText(s_configFile);
		s_wordAtLoad = Localization.instance.Localize("$hfmp_shared_pins");
	}

	public JobTests()
	{
		// Each test starts from the default settings and sets those it relies on.
		Plugin.ShowSharedPins.Value = Plugin.ShowSharedMap.Value = Plugin.ShowOwnPins.Value = true;
		Plugin.TogglesOffset.Value = Vector2.zero;
	}

	[Fact]
	public void Load_WritesTheConfigAndRegistersTheSelectedLanguage()
	{
		Assert.Contains("HideFriendMapPings 1.0.0 loaded.", s_log.ToString());
		foreach (string line in new[] { "ShowSharedPins = true", "ShowSharedMap = true", "ShowOwnPins = true", "TogglesOffset = 0, 0" })
		{
			Assert.Contains(line, s_configAtLoad);
		}

		Assert.Equal("Geteilte Markierungen", s_wordAtLoad);
	}

	[Fact]
	public void SharedPinsOff_RemovesOnlySharedMarkersAndKeepsThePinList()
	{
		// An owner ID of 0 makes an own pin; 7 makes a pin shared by someone else.
		Minimap.PinData own = Pin(0), shared = Pin(7);
		Minimap map = OpenMap(null, own, shared);
		Plugin.ShowSharedPins.Value = false;
		map.Update();
		Assert.Null(shared.m_marker);
		Assert.NotNull(own.m_marker);
		// The pin list keeps both pins in order; only the shared pin's marker is gone.
		Assert.Equal([own, shared], map.m_pins);

		// Turning the setting back on and running one Update brings the marker back.
		Plugin.ShowSharedPins.Value = true;
		map.Update();
		Assert.NotNull(shared.m_marker);
	}

	[Fact]
	public void OwnPinsOff_HidesSavedOwnPinsButNotUnsavedOrBeingNamed()
	{
		Minimap.PinData saved = Pin(0), unsaved = Pin(0, false), naming = Pin(0), shared = Pin(7);
		// Set before the map opens, so the first Update already leaves these pins without markers.
		Plugin.ShowOwnPins.Value = false;
		OpenMap(m => m.m_namePin = naming, saved, unsaved, naming, shared);
		Assert.Null(saved.m_marker);
		Assert.All([unsaved, naming, shared], pin => Assert.NotNull(pin.m_marker));
	}

	[Fact]
	public void SharedMapOff_FadesBothMaterialsOutAtEachUpdate()
	{
		// The game's own switch is turned back on, so the fade alone decides.
		Minimap map = OpenMap(m => m.m_showSharedMapData = false);
		Assert.True(map.m_showSharedMapData);
		// A fade of 1 is what the stub's Update writes while the game's switch is on.
		Assert.Equal(1f, map.m_mapLargeShader.GetFloat("_SharedFade"));

		Plugin.ShowSharedMap.Value = false;
		map.Update();
		Assert.Equal(0f, map.m_mapLargeShader.GetFloat("_SharedFade"));
		Assert.Equal(0f, map.m_mapSmallShader.GetFloat("_SharedFade"));
	}

	[Fact]
	public void Checkboxes_AreBarePublicPositionCopiesStackedAboveItAndClicksSaveTheirSetting()
	{
		Localization.instance.SetupLanguage("English");
		int publicPositionCalls = 0;
		// The source toggle's listener counts calls, so the final check shows that clicking a copy
		// does not reach it.
		Minimap map = OpenMap(m => m.m_publicPosition.onValueChanged.AddListener(_ => publicPositionCalls++));
		Toggle source = map.m_publicPosition;
		string[] labels = ["Shared map", "Shared pins", "My pins"];
		string[] names = ["HFMP_SharedMap", "HFMP_SharedPins", "HFMP_OwnPins"];
		for (int i = 0; i < 3; i++)
		{
			// Each copy shares the source's panel and sits 24 higher per step above the source's y
			// of 20: 44, 68 and 92 for the three boxes.
			Toggle toggle = Checkbox(map, names[i]);
			Assert.Same(source.transform.parent, toggle.transform.parent);
			// The box is 20 high; the taller gamepad hint beside it does not count.
			Assert.Equal(new Vector2(20f, 20f + 24f * (i + 1)), ((RectTransform)toggle.transform).anchoredPosition);
			Assert.Equal(labels[i], Label(toggle));
			Assert.True(toggle.isOn);
			// The copies carry no Localize and no UIGamePad, and their two graphics are the
			// checkbox and the label's TMP_Text, so the hint's graphic did not come along either.
			Assert.Empty(toggle.GetComponentsInChildren<Localize>(true));
			Assert.Empty(toggle.GetComponentsInChildren<UIGamePad>(true));
			Assert.Equal(2, toggle.GetComponentsInChildren<Graphic>(true).Length);
		}

		// The source keeps its own hint as a child, so copying did not take it away.
		Assert.Same(source.transform, source.GetComponentInChildren<UIGamePad>(true).m_hint.transform.parent);

		Checkbox(map, "HFMP_SharedPins").OnPointerClick(new PointerEventData());
		Assert.False(Plugin.ShowSharedPins.Value);
		// The click alone rewrites the config file, with no separate save step.
		Assert.Contains("ShowSharedPins = false", File.ReadAllText(s_configFile));
		Assert.Equal(0, publicPositionCalls);
	}

	[Fact]
	public void SettingChangedElsewhere_SetsItsCheckboxSilentlyAndUpdatesTheMap()
	{
		Minimap map = OpenMap();
		Toggle ownPins = Checkbox(map, "HFMP_OwnPins");
		int calls = 0;
		ownPins.onValueChanged.AddListener(_ => calls++);
		// A change made in code rather than by a click turns the box off without calling its
		// listeners, and asks the map for a pin update.
		Plugin.ShowOwnPins.Value = false;
		Assert.False(ownPins.isOn);
		Assert.Equal(0, calls);
		Assert.True(map.m_pinUpdateRequired);

		Plugin.ShowSharedMap.Value = false;
		Assert.Equal(0f, map.m_mapSmallShader.GetFloat("_SharedFade"));

		Plugin.TogglesOffset.Value = new Vector2(5f, -3f);
		// The third box's default place (20, 92) plus the offset (5, -3) gives (25, 89).
		Assert.Equal(new Vector2(25f, 89f), ((RectTransform)ownPins.transform).anchoredPosition);
	}

	[Fact]
	public void GameSharedMapHint_IsHiddenAtStartAndAfterEachUpdate()
	{
		// Built without OpenMap, so the hint is checked once after Start alone and again after the
		// first Update.
		Minimap map = new GameObject("Minimap").AddComponent<Minimap>();
		map.Start();
		Assert.False(map.m_sharedMapHint.activeSelf);
		map.Update();
		Assert.False(map.m_sharedMapHint.activeSelf);
	}

	[Fact]
	public void LanguageSwitch_RelabelsTheCheckboxesWithEnglishAsFallback()
	{
		Minimap map = OpenMap();
		Localization.instance.SetupLanguage("Korean");
		// Korean has its own word; Swedish has none, so the English label is used.
		Assert.Equal("내 핀", Label(Checkbox(map, "HFMP_OwnPins")));
		Localization.instance.SetupLanguage("Swedish");
		Assert.Equal("My pins", Label(Checkbox(map, "HFMP_OwnPins")));
	}

	[Fact]
	public void WithoutPublicPosition_WarnsAddsNoCheckboxAndStillHidesPins()
	{
		Minimap.PinData shared = Pin(7);
		Plugin.ShowSharedPins.Value = false;
		Transform panel = null;
		// The panel is kept before the reference is cleared, so the test can still count its
		// toggles, of which only the original one may remain.
		OpenMap(m => (panel, m.m_publicPosition) = (m.m_publicPosition.transform.parent, null), shared);
		Assert.Contains("[Warning:HideFriendMapPings] Public position toggle not found", s_log.ToString());
		Assert.DoesNotContain("[Error:", s_log.ToString());
		Assert.Single(panel.GetComponentsInChildren<Toggle>(true));
		Assert.Null(shared.m_marker);
	}

	/// <summary>
	/// Opens a map as the game does: Awake, the world's pins, Start and a first Update.
	/// </summary>
	private static Minimap OpenMap(Action<Minimap> beforeStart = null, params Minimap.PinData[] pins)
	{
		Minimap map = new GameObject("Minimap").AddComponent<Minimap>();
		map.m_pins.AddRange(pins);
		// beforeStart runs after Awake has built the panel but before Start and the first Update,
		// so what it changes (a pin being named, a cleared toggle, the game's switch) is in place
		// when those run.
		beforeStart?.Invoke(map);
		map.Start();
		map.Update();
		return map;
	}

	/// <summary>
	/// Pins are saved unless told otherwise, as the player's own map pins are.
	/// </summary>
	private static Minimap.PinData Pin(long ownerID, bool save = true) => new() { m_ownerID = ownerID, m_save = save };

	/// <summary>
	/// Single throws when no toggle or several toggles have the name, so every lookup also checks
	/// that the checkbox was added exactly once.
	/// </summary>
	private static Toggle Checkbox(Minimap map, string name) => map.m_publicPosition.transform.parent
		.GetComponentsInChildren<Toggle>(true).Single(toggle => toggle.gameObject.name == name);

	private static string Label(Toggle toggle) => toggle.GetComponentInChildren<TMP_Text>(true).text;
}
