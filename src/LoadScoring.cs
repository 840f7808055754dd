/*
 * Syncs preferences on wake, then frees unused assets and garbage on the third frame and loads
 * loadLevel's scene on the sixth.
 */
using System;
using UnityEngine;

public class LoadScoring : MonoBehaviour
{
	public static string loadLevel = Platform.ScoringScene;
	private int frame;

	private void Awake()
	{
		P31Prefs.Synchronize();
	}

	private void Update()
	{
		frame++;
		if (frame == 3)
		{
			Resources.UnloadUnusedAssets();
			GC.Collect();
		}
		if (frame == 6)
		{
			Debug.Log("Load level " + loadLevel);
			Application.LoadLevel(loadLevel);
		}
	}
}
