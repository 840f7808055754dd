// The start: does the engine's part for the game's first scene and no more. It builds the scene's
// object with PlatformStarter and the fields that the scene sets in the inspector, then runs the
// engine stand-in's frame loop until Application.Quit or the frame count given on the command line.
// Everything else (platform settings, prefs, the platform switch, the logo movie, the orientation and
// the load of the main-menu scene) is the game's own code.
using System;
using UnityEngine;

public static class FirstScene
{
	/// <summary>Enough frames to reach the end of PlatformStarter.StartGame.</summary>
	public const int DefaultFrames = 10;

	/// <summary>Makes the scene's object as the engine loads it: fields are set before it wakes.</summary>
	public static PlatformStarter Load()
	{
		GameObject scene = new GameObject("PlatformStarter");
		scene.active = false;
		PlatformStarter starter = (PlatformStarter)scene.AddComponent(typeof(PlatformStarter));
		starter.platformSettings = ScriptableObject.CreateInstance<PlatformSettings>();
		starter.languagePrefetch = ScriptableObject.CreateInstance<LanguagePrefetch>();
		starter.loadingText = new GameObject("LoadingText", typeof(MeshRenderer));
		starter.loadingText.transform.parent = scene.transform;
		starter.errorStyle = new GUIStyle();
		scene.active = true;
		return starter;
	}

	public static int Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : DefaultFrames;
		EngineHost.Reset(null);
		Load();
		int ran = EngineHost.Run(frames);
		Console.WriteLine("Ran " + ran + " frames; loaded level: " + Application.loadedLevelName);
		return 0;
	}
}
