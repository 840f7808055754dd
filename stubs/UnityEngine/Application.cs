// Stand-in of the Unity engine: Application. Scenes are engine data that this repo does not hold, so
// a level load adds no objects: at the end of the frame LoadLevel destroys what is not kept with
// DontDestroyOnLoad and sets loadedLevelName; the additive forms destroy nothing. Every load is logged.
// Quit ends the frame loop. The host is a Linux player unless it chooses another (EngineHost.SetPlatform).
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		OSXDashboardPlayer = 4,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public static class Application
	{
		public static int targetFrameRate = -1;

		public static string loadedLevelName { get; private set; }

		public static RuntimePlatform platform { get; internal set; }

		public static bool isEditor { get { return platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.WindowsEditor; } }

		public static bool isPlaying { get { return true; } }

		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

		/// <summary>Where PlayerPrefs keeps its file; GAME_PERSISTENT_DATA_PATH or the host's setting points it elsewhere.</summary>
		internal static string persistentDataPath { get; private set; }

		internal static void Reset(string dataFolder)
		{
			loadedLevelName = "";
			platform = RuntimePlatform.LinuxPlayer;
			persistentDataPath = dataFolder
				?? Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH")
				?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-stand-in");
		}

		static Application() { Reset(null); }

		public static void LoadLevel(string name) { Load(name, false); }

		public static void LoadLevelAdditive(string name) { Load(name, true); }

		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Load(name, true); }

		static AsyncOperation Load(string name, bool additive)
		{
			Debug.Log((additive ? "Loading level additively: " : "Loading level: ") + name);
			AsyncOperation load = new AsyncOperation();
			load.levelName = name;
			load.additive = additive;
			EngineHost.pendingLoads.Add(load);
			return load;
		}

		internal static void FinishLoad(AsyncOperation load)
		{
			if (!load.additive)
			{
				EngineHost.UnloadLevel();
				loadedLevelName = load.levelName;
				Time.LevelLoaded();
			}
			load.isDone = true;
			Debug.Log("Loaded level " + load.levelName + " (a scene adds no objects here)");
		}

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			EngineHost.quitRequested = true;
		}

		public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
	}
}
