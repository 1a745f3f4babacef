using System;
using System.Collections.Generic;
using HarmonyLib;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace HideFriendMapPings;

/// <summary>
/// Large map checkboxes used to show/hide shared pins, shared map areas and own pins.
/// </summary>
[HarmonyPatch(typeof(Minimap), nameof(Minimap.Start))]
internal static class Minimap_Start_Patch
{
	private static void Postfix(Minimap __instance)
	{
		MapToggles.Create(__instance);
	}
}

[HarmonyPatch(typeof(Minimap), nameof(Minimap.Update))]
internal static class Minimap_Update_Patch
{
	private static void Postfix(Minimap __instance)
	{
		MapToggles.ApplySharedMapFade(__instance);
		MapToggles.HideGameSharedToggle(__instance);
	}
}

/// <summary>
/// Removes pins from the list before UpdatePins draws them and restores the full list right after, so the persistent
/// pin data (and the saved world) is never modified. Hiding at the list level covers everything UpdatePins does:
/// creating markers, the name label, proximity checks, the mini map pins and the proximity tooltip.
/// </summary>
[HarmonyPatch(typeof(Minimap), nameof(Minimap.UpdatePins))]
internal static class Minimap_UpdatePins_Patch
{
	/// <summary>
	/// Shared buffer that stands in for m_pins while UpdatePins runs; it is cleared again in the
	/// postfix so it never outlives one call.
	/// </summary>
	private static readonly List<Minimap.PinData> s_visiblePins = new();

	private static void Prefix(Minimap __instance, out List<Minimap.PinData> __state)
	{
		// A null state tells the postfix that m_pins was not swapped and must be left alone.
		__state = null;
		// With both pin kinds shown nothing is hidden, so the list is not copied at all.
		if (HideFriendMapPingsPlugin.ShowSharedPins.Value && HideFriendMapPingsPlugin.ShowOwnPins.Value)
		{
			return;
		}

		s_visiblePins.Clear();
		foreach (Minimap.PinData pin in __instance.m_pins)
		{
			if (IsHidden(__instance, pin))
			{
				// A marker created while the pin was visible would otherwise stay on screen,
				// because UpdatePins only sees the shortened list.
				__instance.DestroyPinMarker(pin);
			}
			else
			{
				s_visiblePins.Add(pin);
			}
		}

		// The real list goes into Harmony's state and is put back in the postfix; UpdatePins must
		// never keep s_visiblePins as m_pins.
		__state = __instance.m_pins;
		__instance.m_pins = s_visiblePins;
	}

	private static void Postfix(Minimap __instance, List<Minimap.PinData> __state)
	{
		if (__state is not null)
		{
			__instance.m_pins = __state;
			s_visiblePins.Clear();
		}
	}

	/// <summary>
	/// Owner ID zero marks a local pin. Local pins that are not saved, and the pin being named
	/// right now, always stay visible.
	/// </summary>
	private static bool IsHidden(Minimap minimap, Minimap.PinData pin) =>
		pin.m_ownerID != 0L
			? !HideFriendMapPingsPlugin.ShowSharedPins.Value
			: pin.m_save && pin != minimap.m_namePin && !HideFriendMapPingsPlugin.ShowOwnPins.Value;
}

internal static class MapToggles
{
	private static readonly int s_sharedFadeId = Shader.PropertyToID("_SharedFade");
	private const float Gap = 4f;

	private static Toggle s_source;
	private static Toggle s_sharedMapToggle;
	private static Toggle s_sharedPinsToggle;
	private static Toggle s_ownPinsToggle;

	internal static void Create(Minimap minimap)
	{
		// Keeps the game's own shared map switch on, so the shared map only depends on the fade
		// set in ApplySharedMapFade.
		minimap.m_showSharedMapData = true;
		// The game's shared map hint is replaced by these checkboxes; Update hides it again each
		// frame in case the game shows it.
		HideGameSharedToggle(minimap);
		// The public position checkbox is cloned as a template so the new checkboxes look like the
		// game's.
		s_source = minimap.m_publicPosition;
		if (s_source == null)
		{
			HideFriendMapPingsPlugin.Log.LogWarning("Public position toggle not found, map checkboxes not created.");
			return;
		}

		// A failure here logs and leaves the game's map working; toggles already created stay, and
		// the setters below skip the null ones.
		try
		{
			s_sharedMapToggle = CloneToggle(s_source, "HFMP_SharedMap", HideFriendMapPingsPlugin.ShowSharedMap.Value,
				isOn => HideFriendMapPingsPlugin.ShowSharedMap.Value = isOn);
			s_sharedPinsToggle = CloneToggle(s_source, "HFMP_SharedPins", HideFriendMapPingsPlugin.ShowSharedPins.Value,
				isOn => HideFriendMapPingsPlugin.ShowSharedPins.Value = isOn);
			s_ownPinsToggle = CloneToggle(s_source, "HFMP_OwnPins", HideFriendMapPingsPlugin.ShowOwnPins.Value,
				isOn => HideFriendMapPingsPlugin.ShowOwnPins.Value = isOn);
			UpdatePositions();
			RefreshTexts();
		}
		catch (Exception e)
		{
			HideFriendMapPingsPlugin.Log.LogError("Could not create the map checkboxes: " + e);
		}
	}

	internal static void HideGameSharedToggle(Minimap minimap)
	{
		if (minimap.m_sharedMapHint != null && minimap.m_sharedMapHint.activeSelf)
		{
			minimap.m_sharedMapHint.SetActive(false);
		}
	}

	internal static void UpdatePositions()
	{
		if (s_source == null)
		{
			return;
		}

		RectTransform source = (RectTransform)s_source.transform;
		// Height includes label and images, so the gap stays the same whatever the label size.
		Rect bounds = VisualBounds(source, (RectTransform)source.parent);
		// Checkboxes stacked vertically next to the "Public position" checkbox.
		float step = bounds.height + Gap;
		Vector2 origin = source.anchoredPosition + HideFriendMapPingsPlugin.TogglesOffset.Value;
		SetPosition(s_sharedMapToggle, origin + new Vector2(0f, step));
		SetPosition(s_sharedPinsToggle, origin + new Vector2(0f, step * 2f));
		SetPosition(s_ownPinsToggle, origin + new Vector2(0f, step * 3f));
	}

	internal static void RefreshTexts()
	{
		SetText(s_sharedMapToggle, "$hfmp_shared_map");
		SetText(s_sharedPinsToggle, "$hfmp_shared_pins");
		SetText(s_ownPinsToggle, "$hfmp_own_pins");
	}

	/// <summary>
	/// Sets the checkboxes without firing their listeners, so changes made in the config file do
	/// not write back to it.
	/// </summary>
	internal static void OnSettingsChanged()
	{
		SetIsOn(s_sharedMapToggle, HideFriendMapPingsPlugin.ShowSharedMap.Value);
		SetIsOn(s_sharedPinsToggle, HideFriendMapPingsPlugin.ShowSharedPins.Value);
		SetIsOn(s_ownPinsToggle, HideFriendMapPingsPlugin.ShowOwnPins.Value);
		if (Minimap.instance != null)
		{
			// Makes the game rebuild the pins on the next update so the prefix filter applies at
			// once.
			Minimap.instance.m_pinUpdateRequired = true;
			ApplySharedMapFade(Minimap.instance);
		}
	}

	/// <summary>
	/// Valheim fades the shared map data back in whenever the minimap gets updated (a door transition goes through
	/// ExploreMinimap, which reapplies m_sharedMapDataFade to the material). Therefore the fade is enforced here, on
	/// the main minimap material as well as on the large map one.
	/// </summary>
	internal static void ApplySharedMapFade(Minimap minimap)
	{
		// Zero fades the shared layer out; otherwise the game's own current fade is kept, so its
		// fade animation still works.
		float fade = HideFriendMapPingsPlugin.ShowSharedMap.Value ? minimap.m_sharedMapDataFade : 0f;
		if (minimap.m_mapLargeShader != null)
		{
			minimap.m_mapLargeShader.SetFloat(s_sharedFadeId, fade);
		}

		if (minimap.m_mapSmallShader != null)
		{
			minimap.m_mapSmallShader.SetFloat(s_sharedFadeId, fade);
		}
	}

	/// <summary>
	/// Bounding box of the toggle in space-parent coordinates, including everything which is visible: the button
	/// images and the label, but not the gamepad hint that is shown next to it.
	/// </summary>
	private static Rect VisualBounds(RectTransform target, RectTransform space)
	{
		// The clones lose their gamepad hint, so the hint must not set the spacing between them.
		HashSet<Transform> hidden = new();
		foreach (UIGamePad gamePad in target.GetComponentsInChildren<UIGamePad>(true))
		{
			if (gamePad.m_hint != null)
			{
				hidden.Add(gamePad.m_hint.transform);
			}
		}

		// Starts inverted so the first corner sets both min and max.
		Vector2 min = new(float.MaxValue, float.MaxValue);
		Vector2 max = new(float.MinValue, float.MinValue);
		Vector3[] corners = new Vector3[4];

		void Accumulate(RectTransform rect)
		{
			rect.GetWorldCorners(corners);
			foreach (Vector3 corner in corners)
			{
				Vector2 point = space.InverseTransformPoint(corner);
				min = Vector2.Min(min, point);
				max = Vector2.Max(max, point);
			}
		}

		Accumulate(target);
		foreach (Graphic graphic in target.GetComponentsInChildren<Graphic>(true))
		{
			if (IsUnderAny(graphic.transform, hidden, target))
			{
				continue;
			}

			Accumulate(graphic.rectTransform);
		}

		return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
	}

	private static bool IsUnderAny(Transform transform, HashSet<Transform> ancestors, Transform root)
	{
		// The walk stops above root, so ancestors outside the toggle never count.
		for (Transform t = transform; t != null && t != root.parent; t = t.parent)
		{
			if (ancestors.Contains(t))
			{
				return true;
			}
		}

		return false;
	}

	private static Toggle CloneToggle(Toggle source, string name, bool isOn, Action<bool> onChanged)
	{
		GameObject clone = UnityEngine.Object.Instantiate(source.gameObject, source.transform.parent, false);
		clone.name = name;

		// Own texts, without the game localization and without the gamepad hint. The hint is a button next to the checkbox.
		foreach (Localize localize in clone.GetComponentsInChildren<Localize>(true))
		{
			// Localize would overwrite the label text with the game's token, so it is removed
			// before SetText runs.
			UnityEngine.Object.DestroyImmediate(localize);
		}

		foreach (UIGamePad gamePad in clone.GetComponentsInChildren<UIGamePad>(true))
		{
			if (gamePad.m_hint != null)
			{
				// DestroyImmediate here removes the hint game object, so GetComponentsInChildren
				// finds no stale hint afterwards.
				UnityEngine.Object.DestroyImmediate(gamePad.m_hint);
			}

			UnityEngine.Object.DestroyImmediate(gamePad);
		}

		Toggle toggle = clone.GetComponent<Toggle>();
		// A new event drops the listeners copied from the public position checkbox, which would
		// otherwise change that setting.
		toggle.onValueChanged = new Toggle.ToggleEvent();
		// Sets the state before the listener is added, so creating the checkbox never writes to
		// the config.
		toggle.SetIsOnWithoutNotify(isOn);
		toggle.onValueChanged.AddListener(value => onChanged(value));
		return toggle;
	}

	private static void SetIsOn(Toggle toggle, bool isOn)
	{
		if (toggle != null)
		{
			toggle.SetIsOnWithoutNotify(isOn);
		}
	}

	private static void SetPosition(Toggle toggle, Vector2 position)
	{
		if (toggle != null)
		{
			((RectTransform)toggle.transform).anchoredPosition = position;
		}
	}

	private static void SetText(Toggle toggle, string token)
	{
		if (toggle == null)
		{
			return;
		}

		TMP_Text label = toggle.GetComponentInChildren<TMP_Text>(true);
		if (label != null)
		{
			// Tokens start with "$" so Localize looks them up among the words Translations
			// registered.
			label.text = Localization.instance.Localize(token);
			// Keeps longer translations on one line so the stack spacing from UpdatePositions
			// stays valid.
			label.textWrappingMode = TextWrappingModes.NoWrap;
		}
	}
}
