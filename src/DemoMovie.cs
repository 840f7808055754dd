/*
 * Plays the platform's trailer full screen. Input can cancel it only if the PlayedDemoMovie key
 * existed before PlayerPrefs.DeleteAll ran. The key is then written again through P31Prefs.
 */
using UnityEngine;
 
public class DemoMovie : MonoBehaviour 
{
	void Awake()
    {
		FullScreenMovieControlMode control = FullScreenMovieControlMode.Hidden;

		if (PlayerPrefs.HasKey("PlayedDemoMovie"))
		{
			control = FullScreenMovieControlMode.CancelOnInput;
		}
		PlayerPrefs.DeleteAll();

		if (Platform.currentPlatform == PlatformType.iPad)
		{
       		Handheld.PlayFullScreenMovie("PRPG_Trailer_iPad.mp4", Color.black, control, FullScreenMovieScalingMode.Fill);
		}
		else
		{
			Handheld.PlayFullScreenMovie("PRPG_Trailer_iPhone.mp4", Color.black, control, FullScreenMovieScalingMode.Fill);
		}

		P31Prefs.SetInt("PlayedDemoMovie", 1);

    }

	
}
