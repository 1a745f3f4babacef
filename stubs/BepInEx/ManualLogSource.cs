// Stand-in for the BepInEx log source: writes each line to the console with its level and source name.
using System;

namespace BepInEx.Logging;

public class ManualLogSource(string sourceName)
{
	public void LogInfo(object data) => Write("Info", data);

	public void LogWarning(object data) => Write("Warning", data);

	public void LogError(object data) => Write("Error", data);

	private void Write(string level, object data) => Console.WriteLine($"[{level}:{sourceName}] {data}");
}
