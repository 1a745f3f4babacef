// Stand-in for the BepInEx loader: the attribute that names a plug-in, the plug-in's base class and the
// loader's folders, with only what the plug-in calls.
using System;
using System.IO;
using System.Reflection;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx;

[AttributeUsage(AttributeTargets.Class)]
public class BepInPlugin(string guid, string name, string version) : Attribute
{
	public string GUID { get; } = guid;
	public string Name { get; } = name;
	public string Version { get; } = version;
}

public class PluginInfo
{
	public BepInPlugin Metadata { get; internal set; }
}

public abstract class BaseUnityPlugin : MonoBehaviour
{
	protected BaseUnityPlugin()
	{
		// The loader fills these from the plug-in's attribute before Awake runs.
		Info = new PluginInfo { Metadata = GetType().GetCustomAttribute<BepInPlugin>() };
		Logger = new ManualLogSource(Info.Metadata.Name);
	}

	public PluginInfo Info { get; }

	protected ManualLogSource Logger { get; }
}

public static class Paths
{
	public static string ConfigPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config");
}
