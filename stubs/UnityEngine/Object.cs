// Stand-in for the Unity engine's scene objects: objects, their components and a tree of transforms. There is no
// rendering; a transform is a plain 2D offset from its parent, with no rotation or scale.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
	public string name { get; set; }

	public static GameObject Instantiate(GameObject original, Transform parent, bool worldPositionStays)
	{
		// Every object of the hierarchy is copied first, so that references between them (a UIGamePad's hint,
		// say) can then be pointed at the copies, as the engine does.
		Dictionary<Object, Object> copies = [];
		foreach (Component component in original.GetComponentsInChildren<Component>(true))
		{
			copies.TryAdd(component.gameObject, (Object)component.gameObject.MemberwiseClone());
			copies[component] = (Object)component.MemberwiseClone();
		}

		foreach (Object copy in copies.Values)
		{
			for (Type type = copy.GetType(); type != null; type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public |
					BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					field.SetValue(copy, Remap(field.GetValue(copy), copies));
				}
			}
		}

		GameObject root = (GameObject)copies[original];
		root.transform.SetParent(parent, worldPositionStays);
		return root;
	}

	public static void DestroyImmediate(Object obj)
	{
		// A component comes off its object; an object leaves its parent, and its children with it.
		if (obj is Component component)
		{
			component.gameObject.m_components.Remove(component);
		}
		else if (obj is GameObject gameObject)
		{
			gameObject.transform.SetParent(null, false);
		}
	}

	private static object Remap(object value, Dictionary<Object, Object> copies)
	{
		if (value is Object reference)
		{
			return copies.GetValueOrDefault(reference, reference);
		}

		if (value is not IList list || value is Array)
		{
			return value;
		}

		// Lists of components and children get a list of their own, holding the copies.
		IList copy = (IList)Activator.CreateInstance(list.GetType());
		foreach (object item in list)
		{
			copy.Add(Remap(item, copies));
		}

		return copy;
	}
}

public class GameObject : Object
{
	internal List<Component> m_components = [];

	public GameObject(string name)
	{
		this.name = name;
		// Every object here belongs to the UI, so each carries a RectTransform.
		transform = AddComponent<RectTransform>();
	}

	public Transform transform { get; }

	public bool activeSelf { get; private set; } = true;

	public void SetActive(bool value) => activeSelf = value;

	public T AddComponent<T>() where T : Component, new()
	{
		T component = new() { gameObject = this };
		m_components.Add(component);
		// The engine runs Awake as soon as a component is added.
		component.GetType().GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
			?.Invoke(component, null);
		return component;
	}

	public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();

	public T[] GetComponentsInChildren<T>(bool includeInactive) => includeInactive || activeSelf
		? [.. m_components.OfType<T>(), .. transform.m_children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))]
		: [];
}

public class Component : Object
{
	public GameObject gameObject { get; internal set; }

	public Transform transform => gameObject.transform;

	public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

	public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
}

public class MonoBehaviour : Component
{
}

public class Transform : Component
{
	internal List<Transform> m_children = [];
	private Transform m_parent;

	public Transform parent => m_parent;

	// With no rotation or scale, a point's place is the sum of the anchored positions above it.
	internal Vector2 Origin => (m_parent?.Origin ?? Vector2.zero) + ((this as RectTransform)?.anchoredPosition ?? Vector2.zero);

	public void SetParent(Transform parent, bool worldPositionStays)
	{
		Vector2 origin = Origin;
		m_parent?.m_children.Remove(this);
		m_parent = parent;
		parent?.m_children.Add(this);
		if (worldPositionStays && this is RectTransform rect)
		{
			rect.anchoredPosition += origin - Origin;
		}
	}

	public Vector3 InverseTransformPoint(Vector3 position)
	{
		Vector2 local = (Vector2)position - Origin;
		return new Vector3(local.x, local.y, position.z);
	}
}

public class RectTransform : Transform
{
	// The pivot is the bottom-left corner here.
	public Vector2 anchoredPosition { get; set; }

	public Vector2 sizeDelta { get; set; }

	/// <summary>
	/// Fills the corners in the engine's order: bottom left, top left, top right, bottom right.
	/// </summary>
	public void GetWorldCorners(Vector3[] fourCornersArray)
	{
		Vector2 min = Origin;
		Vector2 max = min + sizeDelta;
		fourCornersArray[0] = new Vector3(min.x, min.y, 0f);
		fourCornersArray[1] = new Vector3(min.x, max.y, 0f);
		fourCornersArray[2] = new Vector3(max.x, max.y, 0f);
		fourCornersArray[3] = new Vector3(max.x, min.y, 0f);
	}
}
