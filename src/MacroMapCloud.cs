/*
 * Drifts a cloud sprite rightward across the map after a random start delay, fading it in as it
 * goes. Once it passes x 600, it respawns near the left edge with a new height and a fresh fade.
 */
using UnityEngine;

public class MacroMapCloud : MonoBehaviour
{
	Sprite sprite;
	
	public float speed = 12F;
	float counter;
	
	float delay;
	
	// Use this for initialization
	void Start ()
	{
		// The start delay is between 1 and 5 seconds, and the cloud starts fully transparent.
		delay = 1f + Random.value * 4f;
		transform.position = new Vector3(-450f + Random.value * 1200f, -5f + Random.value * 340f, -200f);
		sprite = GetComponent<Sprite>();
		
		sprite.SetColor(new Color(1F,1F,1F,0F));
	}
	
	// Update is called once per frame
	void Update ()
	{
		float t = Time.deltaTime;
		
		if(delay > 0f)
			delay -= t;
		else
		{
			counter += t * 0.2F;
			
			transform.Translate(Vector3.right * (speed * t));
			
			if(transform.position.x > 600F)
			{
				transform.position = new Vector3(-550f + Random.value * 100f, -5f + Random.value * 340f, -200f);
				// The counter grows at 0.2 per second, so restarting it between -1 and -0.5 keeps
				// the clamped alpha at 0 for 2.5 to 5 seconds before the fade-in begins.
				counter = -1F + Random.value * 0.5F;
			}
			
			sprite.SetColor(new Color(1F,1F,1F,Mathf.Clamp(counter, 0f, 0.967f)));
		}
	}
}
