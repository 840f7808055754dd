/*
 * Boots the game. Start runs StartGame, which applies the platform settings, loads saved options,
 * sets 60 fps, waits for any required download and then loads the first scene for the current
 * platform. errorMessage is shared with Update and OnGUI: while it is non-empty, the loading text
 * is hidden and the message is drawn full screen. Escape quits at any stage.
 */
using UnityEngine;
using System;
using System.Collections;

public class PlatformStarter : MonoBehaviour
{
	const string openClikID = "YOUR_OPENCLIK_APP_ID";
	const string testflightTeamID = "YOUR_TESTFLIGHT_TEAM_TOKEN";
	
	public PlatformSettings platformSettings;
	public LanguagePrefetch languagePrefetch;
	public GameObject loadingText;
	public GUIStyle errorStyle;
	private string errorMessage = String.Empty;
	
	void Start()
	{
		StartCoroutine( StartGame() );
	}

	void SetAndroidScreenOrientation()
	{
		// XperiaPlay is held in one landscape orientation. Other devices may rotate between both
		// landscape sides but never to portrait.
		if (Platform.currentPlatform == PlatformType.XperiaPlay) {
			Screen.orientation = ScreenOrientation.Landscape;
			Screen.autorotateToLandscapeRight = false;
		} else {
			Screen.orientation = ScreenOrientation.AutoRotation;
			Screen.autorotateToLandscapeRight = true;
		}
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
	}
	
	IEnumerator DownloadExtraData()
	{
		// Off Android the coroutine ends at once and startup continues.
		if (GooglePlayDownloader.RunningOnAndroid ()) {
			GooglePlayDownloader.SetPublicKey( platformSettings.googlePlayPublicKey );
			String expPath = GooglePlayDownloader.GetExpansionFilePath ();
			if (expPath != null) {
				Debug.Log("Expansion file path is " + expPath);
				String mainPath = GooglePlayDownloader.GetMainOBBPath (expPath);
				// When the main file is absent, a fetch starts and its path is polled every half
				// second until it appears.
				if (mainPath == null) {
					errorMessage = languagePrefetch.Get("FETCHING_DATA_FROM_GOOGLE_PLAY");
					GooglePlayDownloader.FetchOBB ();
					do {
						yield return new WaitForSeconds(0.5f);
						mainPath = GooglePlayDownloader.GetMainOBBPath (expPath);
					} while (mainPath == null);
				}
			} else {
				errorMessage = languagePrefetch.Get("EXTERNAL_STORAGE_NOT_AVAILABLE");
				Debug.LogError(errorMessage);
				// Without external storage the coroutine yields forever, so StartGame never
				// continues past the download and only the message stays on screen.
				while (true) {
					yield return null;
				}
			}
		}
	}
	
	void Update()
	{
		loadingText.renderer.enabled = errorMessage == String.Empty;
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Application.Quit();
		}
	}
	
	void OnGUI()
	{
		GUI.Label(new Rect(0,0, Screen.width, Screen.height), errorMessage, errorStyle);
	}
	
	IEnumerator StartGame()
	{
		Platform.SetPlatformSettings( platformSettings );
		
		yield return null;
		
		bool syncronized = P31Prefs.Synchronize();
		Debug.Log("Syncronized Prefs " + syncronized);
		// The saved options are read on every platform; the iOS GameCenter scene reads them again.
		PlayerData.LoadSettings();
		
		if (Platform.isDemo) {
			OpenClikPlugin.Initialize( openClikID );
		}
		
		Application.targetFrameRate = 60;

		if (Platform.requiresExtraDownload) {
			// Waiting on the nested coroutine holds back scene loading until the download check
			// ends.
			yield return StartCoroutine(DownloadExtraData());
		}

		// A platform type not listed here matches no case, so no scene is loaded.
		switch (Platform.currentPlatform)
        {
            case PlatformType.XperiaPlay:
                Platform.PlayMovie(Platform.LogoMovie);
                SetAndroidScreenOrientation();
                Application.LoadLevel( Platform.MainMenuScene );
                break;

            case PlatformType.AndroidPhone:
				Platform.PlayMovie(Platform.LogoMovie);
				SetAndroidScreenOrientation();
				Application.LoadLevel( Platform.MainMenuScene );
				break;

            case PlatformType.iPad:
                // Full iOS builds go to a GameCenter scene instead of playing the logo here.
                if ( Platform.isDemo ) {
                    Platform.PlayMovie(Platform.LogoMovie);
                    Application.LoadLevel( Platform.MainMenuScene );
				} else {
                    Application.LoadLevel( "GameCenter" );
				}
				break;

            case PlatformType.iPhone:
                if ( Platform.isDemo ) {
                    Platform.PlayMovie(Platform.LogoMovie);
                    Application.LoadLevel( Platform.MainMenuScene );
				} else {
                    Application.LoadLevel( "GameCenter_iPhone" );  
				}
				break;
			
			case PlatformType.OUYA:
				Platform.PlayMovie(Platform.LogoMovie);
				Application.LoadLevel( Platform.MainMenuScene );
				break;

        }
	}
}
