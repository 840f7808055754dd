/*
 * When pressed, the screen fades to black. Update then fades the music after half a second and
 * loads the target map scene once the counter passes one second.
 */
using UnityEngine;

public class ContinueToMapButton : ButtonSimple
{
	public Fader fader;
	protected float fadeCounter;
	protected bool fading;
	public string gotoMap = Platform.MacroMapScene;
	
	public void Awake()
	{
		base.ActivationMethod += Pressed;
		base.Awake();
	}
	
	void Pressed()
	{
		fading = true;
		fadeCounter = 0;
		fader.FadeToBlack();
	}
	
	protected override void Update()
	{
		base.Update();
		if(fading)
		{
			// Each frame adds at most 0.045 s, so a long hitch cannot skip the music fade. For
			// example, a 0.3 s frame still adds only 0.045.
			float t = Mathf.Clamp(Time.deltaTime, 0f, 0.045f);
			if(fadeCounter < 0.5f)
			{
				fadeCounter += t;
				if(fadeCounter >= 0.5f)
				{
					sound.FadeMusic();
				}
			}
			else
			{
				fadeCounter += t;
				if(fadeCounter > 1.0f)
				{
					Application.LoadLevel(gotoMap);
				}
			}
		}
	}
}
