// Stand-in for Unity's UI: a graphic is a rectangle, and a toggle flips when it is clicked and tells its
// listeners.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI;

public class Graphic : MonoBehaviour
{
	public RectTransform rectTransform => (RectTransform)transform;
}

public class Toggle : MonoBehaviour, IPointerClickHandler
{
	public ToggleEvent onValueChanged = new();
	private bool m_isOn;

	public bool isOn
	{
		get => m_isOn;
		set
		{
			if (m_isOn != value)
			{
				m_isOn = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public void SetIsOnWithoutNotify(bool value) => m_isOn = value;

	public void OnPointerClick(PointerEventData eventData) => isOn = !isOn;

	public class ToggleEvent
	{
		private readonly List<Action<bool>> m_listeners = [];

		public void AddListener(Action<bool> call) => m_listeners.Add(call);

		public void Invoke(bool value) => m_listeners.ForEach(listener => listener(value));
	}
}
