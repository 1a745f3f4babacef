// Stand-in for the BepInEx config file: [sections] of `key = value` lines, each under its description as a
// comment. Converts only the two types that the plug-in binds, bool and Vector2.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace BepInEx.Configuration;

public class ConfigFile
{
	private readonly string m_path;
	private readonly bool m_saveOnEveryChange;
	private readonly BepInPlugin m_owner;
	// Values read from the file, by "section.key", until a setting is bound to them.
	private readonly Dictionary<string, string> m_saved = [];
	private readonly List<(string Section, string Description, Func<string> Line)> m_entries = [];

	/// <summary>
	/// The second argument here makes every change to a bound value rewrite the file; in BepInEx it
	/// is saveOnInit, and saving on each change is governed by the SaveOnConfigSet property.
	/// </summary>
	public ConfigFile(string path, bool saveOnEveryChange, BepInPlugin owner)
	{
		m_path = path;
		m_saveOnEveryChange = saveOnEveryChange;
		m_owner = owner;
		if (!File.Exists(path))
		{
			return;
		}

		string section = "";
		foreach (string line in File.ReadAllLines(path).Select(l => l.Trim()))
		{
			if (line.StartsWith('[') && line.EndsWith(']'))
			{
				section = line[1..^1];
			}
			else if (!line.StartsWith('#') && line.IndexOf('=') is int equals and > 0)
			{
				m_saved[section + "." + line[..equals].Trim()] = line[(equals + 1)..].Trim();
			}
		}
	}

	public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
	{
		ConfigEntry<T> entry = new(m_saved.TryGetValue(section + "." + key, out string text)
			? Parse(text, defaultValue)
			: defaultValue);
		entry.SettingChanged += (_, _) =>
		{
			if (m_saveOnEveryChange)
			{
				Save();
			}
		};
		m_entries.Add((section, description, () => key + " = " + Format(entry.Value)));
		Save();
		return entry;
	}

	private void Save()
	{
		List<string> lines = [$"## Settings of {m_owner.Name} {m_owner.Version} ({m_owner.GUID})"];
		foreach (string section in m_entries.Select(e => e.Section).Distinct())
		{
			lines.AddRange(["", $"[{section}]"]);
			foreach (var entry in m_entries.Where(e => e.Section == section))
			{
				lines.AddRange(["", "# " + entry.Description, entry.Line()]);
			}
		}

		Directory.CreateDirectory(Path.GetDirectoryName(m_path));
		File.WriteAllLines(m_path, lines);
	}

	/// <summary>
	/// A Vector2 is written here as "x, y", whereas BepInEx writes it as JSON.
	/// </summary>
	private static string Format(object value) => value is Vector2 vector
		? FormattableString.Invariant($"{vector.x}, {vector.y}")
		: value.ToString().ToLowerInvariant();

	// Text that does not parse leaves the default, as a missing line does.
	private static T Parse<T>(string text, T defaultValue)
	{
		string[] parts = text.Split(',');
		object value = typeof(T) == typeof(Vector2)
			? parts.Length == 2 && float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
				&& float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y) ? new Vector2(x, y) : null
			: bool.TryParse(text, out bool flag) ? flag : null;
		return value is T parsed ? parsed : defaultValue;
	}
}

public class ConfigEntry<T>
{
	private T m_value;

	internal ConfigEntry(T value)
	{
		m_value = value;
	}

	public event EventHandler SettingChanged;

	public T Value
	{
		get => m_value;
		set
		{
			if (EqualityComparer<T>.Default.Equals(m_value, value))
			{
				return;
			}

			m_value = value;
			SettingChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
