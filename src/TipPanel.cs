/*
 * Fades a tip sprite and its text in or out by driving both alphas from counter / time. Appear
 * resets to transparent and counts up, and Disappear counts down. Update advances whichever fade
 * is active and hides the renderer and text once fully faded.
 */
using UnityEngine;

public class TipPanel : MonoBehaviour
{
	public Sprite sprite;
	public SpriteText spriteText;
	
	public bool fading = false;
	public bool appearing = false;
	
	protected float counter = 0;
	protected float time = 0.5f;

	public void SetText(string text)
	{
		spriteText.Text = text;
	}	

	public void Appear()
	{
		appearing = true;
		fading = false;
		
		sprite.renderer.enabled = true;
		spriteText.gameObject.active = true;

		sprite.SetColor(new Color(0.5f, 0.5f, 0.5f, 0));
		spriteText.Alpha = 0;
		
		counter = 0;
		
		gameObject.SetActiveRecursively(true);
	}
	
	public void Disappear()
	{
		appearing = false;
		// Counting down from 1 with time at 0.5 makes the fade-out last a full second, twice as
		// long as the fade-in.
		counter = 1;
		fading = true;
	}
	
	void Awake()
	{
		// Panels flagged to appear start visible; all others start hidden.
		if(appearing)
		{
			sprite.renderer.enabled = true;
			spriteText.gameObject.active = true;
			counter = 0;
		}
		else
		{
			counter = 0;

			sprite.renderer.enabled = false;
			spriteText.gameObject.active = false;
		}
	}
	
	void Update()
	{
		if(appearing)
		{
			counter += Time.deltaTime;

			if(counter >= time)
			{
				counter = time;
				appearing = false;
			}
			
			float alpha = counter / time;
			
			sprite.SetColor(new Color(0.5f, 0.5f, 0.5f, alpha));
			spriteText.Alpha = alpha;
			
		}
		else if(fading)
		{
			counter -= Time.deltaTime;

			if(counter <= 0)
			{
				counter = 0;
				appearing = false;
				sprite.renderer.enabled = false;
				spriteText.gameObject.active = false;
			}
			
			float alpha = counter / time;
			
			sprite.SetColor(new Color(0.5f, 0.5f, 0.5f, alpha));
			spriteText.Alpha = alpha;
		}
	}
}
