// Stand-in for the game's map: the large map's panel with its "Public position" checkbox and shared-map hint,
// its two materials, and its pins, each drawn as a marker object. Nothing is rendered.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Minimap : MonoBehaviour
{
	public static Minimap instance;

	private static readonly int s_sharedFadeId = Shader.PropertyToID("_SharedFade");

	public List<PinData> m_pins = [];
	public PinData m_namePin;
	public Toggle m_publicPosition;
	public GameObject m_sharedMapHint;
	public bool m_showSharedMapData = true;
	public float m_sharedMapDataFade;
	public Material m_mapLargeShader = new();
	public Material m_mapSmallShader = new();
	public bool m_pinUpdateRequired;

	private void Awake()
	{
		instance = this;
		Transform panel = Child("LargeMap", transform, Vector2.zero, new(400f, 300f)).transform;
		m_publicPosition = Child("PublicPosition", panel, new(20f, 20f), new(20f, 20f)).AddComponent<Toggle>();
		Transform toggle = m_publicPosition.transform;
		Child("Checkbox", toggle, Vector2.zero, new(20f, 20f)).AddComponent<Graphic>();
		GameObject label = Child("Label", toggle, new(24f, 0f), new(120f, 20f));
		label.AddComponent<TMP_Text>().text = "Public position";
		label.AddComponent<Localize>();
		// The gamepad hint stands beside the box and is taller than it.
		GameObject hint = Child("Hint", toggle, new(-34f, -5f), new(30f, 30f));
		hint.AddComponent<Graphic>();
		m_publicPosition.gameObject.AddComponent<UIGamePad>().m_hint = hint;
		m_sharedMapHint = Child("SharedMapHint", panel, new(20f, 280f), new(200f, 16f));
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Start()
	{
		m_pinUpdateRequired = true;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Update()
	{
		m_sharedMapDataFade = m_showSharedMapData ? 1f : 0f;
		m_mapLargeShader.SetFloat(s_sharedFadeId, m_sharedMapDataFade);
		m_mapSmallShader.SetFloat(s_sharedFadeId, m_sharedMapDataFade);
		m_sharedMapHint.SetActive(true);
		if (m_pinUpdateRequired)
		{
			m_pinUpdateRequired = false;
			UpdatePins();
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void UpdatePins()
	{
		foreach (PinData pin in m_pins)
		{
			if (pin.m_marker == null)
			{
				pin.m_marker = Child(pin.m_name, transform, Vector2.zero, new(16f, 16f));
			}
		}
	}

	public void DestroyPinMarker(PinData pin)
	{
		if (pin.m_marker != null)
		{
			DestroyImmediate(pin.m_marker);
			pin.m_marker = null;
		}
	}

	private static GameObject Child(string name, Transform parent, Vector2 position, Vector2 size)
	{
		GameObject child = new(name);
		child.transform.SetParent(parent, false);
		RectTransform rect = (RectTransform)child.transform;
		rect.anchoredPosition = position;
		rect.sizeDelta = size;
		return child;
	}

	public class PinData
	{
		public string m_name;
		public long m_ownerID;
		public bool m_save;
		// The pin's marker on the map, made by UpdatePins.
		public GameObject m_marker;
	}
}
