// Stand-in for the Unity engine's value types, shader property IDs and materials; a material only keeps the
// values set on it, as nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>
/// Equality here, == included, compares x and y exactly; Unity's Vector2 == allows a tiny
/// difference, while its Equals is exact.
/// </summary>
public record struct Vector2(float x, float y)
{
	public static Vector2 zero => new(0f, 0f);

	public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);

	public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);

	public static Vector2 Min(Vector2 a, Vector2 b) => new(Math.Min(a.x, b.x), Math.Min(a.y, b.y));

	public static Vector2 Max(Vector2 a, Vector2 b) => new(Math.Max(a.x, b.x), Math.Max(a.y, b.y));

	public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);

	public override readonly string ToString() => $"({x}, {y})";
}

public record struct Vector3(float x, float y, float z);

public record struct Rect(float x, float y, float width, float height)
{
	public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) => new(xmin, ymin, xmax - xmin, ymax - ymin);
}

public static class Shader
{
	private static readonly Dictionary<string, int> s_ids = [];

	public static int PropertyToID(string name)
	{
		s_ids.TryAdd(name, s_ids.Count);
		return s_ids[name];
	}
}

public class Material : Object
{
	private readonly Dictionary<int, float> m_floats = [];

	public void SetFloat(int nameID, float value) => m_floats[nameID] = value;

	public float GetFloat(string name) => m_floats.GetValueOrDefault(Shader.PropertyToID(name));
}
