using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The base of every test: a fresh engine (no objects, time zero, no input) and a prefs folder of the
/// test's own, removed afterwards.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string prefsFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		EngineHost.Reset(prefsFolder);
		// As in a new run: the platform and the gamepad's button layout are detected again, and no
		// cutscene (a boss's death starts one) is running.
		Platform._currentPlatform = PlatformType.Unknown;
		typeof(XperiaPlay).GetField("_buttonMapping", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		SceneController.inCutscene = false;
	}

	public void Dispose()
	{
		EngineHost.Reset(prefsFolder);
		if (Directory.Exists(prefsFolder))
			Directory.Delete(prefsFolder, true);
	}

	/// <summary>Reads what was saved to the prefs file, as a later run of the program would.</summary>
	protected static void ReloadPrefs(string folder) { EngineHost.Reset(folder); }
}
