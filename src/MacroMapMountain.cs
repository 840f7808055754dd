/*
 * Pops a mountain sprite onto the map. It stays invisible for a delay that grows with its x
 * position, then appears flattened and springs back to its original scale. After two more seconds
 * of settling, it snaps to that scale and disables itself.
 */
using UnityEngine;

public class MacroMapMountain : MonoBehaviour
{
	float delayTime;
	
	float xScale;
	float yScale;
	float zScale = 1f;
	
	float xScaleI;
	float yScaleI;
	float zScaleI = 1f;
	
	Sprite sprite;
	
	void Start ()
	{
		yScale = transform.localScale.y;
		xScale = transform.localScale.x;
		zScale = transform.localScale.z;
		
		// The delay is 2 to 2.4 seconds plus 0.005 per unit of x; for example, x = 200 adds 1
		// second.
		delayTime = 2f + Random.value * 0.4f + transform.position.x * 0.005f;
		
		sprite = GetComponent<Sprite>();
		
		sprite.SetColor(new Color(1f,1f,1f,0f));
	}
	
	void Update ()
	{
		// Frame time is capped at 1/30 s so one long frame cannot throw the spring far off.
		float t = Mathf.Clamp(Time.deltaTime, 0F, 0.03334F);
		
		if(delayTime > 0f)
		{
			delayTime -= t;
			
			if(delayTime <= 0f)
			{
				transform.localScale = new Vector3(xScale * 0.6f, 0.04f, zScale);
				sprite.SetColor(new Color(1f,1f,1f,1f));
			}
		}
		else
		{
			// A damped spring: the velocities accelerate toward the stored scale, with y and z
			// twice as stiff as x, and then decay by 7 * t per frame.
			xScaleI += (xScale - transform.localScale.x) * t * 90f;
			yScaleI += (yScale - transform.localScale.y) * t * 180f;
			zScaleI += (zScale - transform.localScale.z) * t * 180f;
			
			transform.localScale = new Vector3(transform.localScale.x + xScaleI * t, transform.localScale.y + yScaleI * t, transform.localScale.z + zScaleI * t);
			
			xScaleI *= 1-t*7F;
			zScaleI *= 1-t*7F;
			yScaleI *= 1-t*7F;
			
			delayTime -= t;
			
			// delayTime keeps falling below zero to time the settle, and at -2 the exact scale is
			// restored.
			if(delayTime < -2F)
			{
				transform.localScale = new Vector3(xScale, yScale, zScale);
				enabled = false;
			}
		}
	}
}
