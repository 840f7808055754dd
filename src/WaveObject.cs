/*
 * Pooled object that shoots up out of the ground along a direction, holds, then sinks back and
 * disappears. Awake deactivates it and records its average scale and per-axis proportions; Restart
 * sizes it by charge, places it below and behind the given point, aims it, plays a sound and
 * enters raising. Update runs raising, holding and lowering in turn, optionally growing and fading
 * it.
 */
using UnityEngine;
using System;

[AddComponentMenu("Effect/Wave Object")]
public class WaveObject : MonoBehaviour {

	private float counter;
	
	private float x;
	private float y;
	private float z;
	
	private float zScale = 1;
	private float zScaleBase = 1;
	
	private float scaleBase = 1;
	private float angle;
	
	public float startDepth = -2f;
	private float yI;
	private float xI;
	private float zI;
	
	private bool raising = true;
	
	public float groundHeight;
	private float speedM = 1;
	public float holdTime = 1;
	
	public Color color = Color.gray;
	
	private float t = 0.033f;
	
	public UsableSound usableSound;
	public Renderer objectRenderer;
	
	protected Sound sound;
	
	public bool fade = true;
	public float fadeTime = 0.4f;
	
	private float yScale;
	private float xScale;
	
	public bool grow = true;
	private float growAmountM = 1;
	
	private float yScaleBase;
	private float xScaleBase;
	
	//Required for movement
	private bool lowering;
	private bool holding;
	
	private Map map;
	
	
	void Awake () {
		map = SingletonLoader.GetMap();
		gameObject.SetActiveRecursively(false);
		if(objectRenderer == null)
			objectRenderer = renderer;
		sound = SingletonLoader.GetSound();
		// e.g. localScale (1,2,3) gives scaleBase 2 and ratios 0.5, 1, 1.5, so Restart keeps the
		// shape while scaling by charge.
		scaleBase = (transform.localScale.x+transform.localScale.y+transform.localScale.z)*0.333334f;
		xScaleBase = transform.localScale.x/scaleBase;
		yScaleBase = transform.localScale.y/scaleBase;
		zScaleBase = transform.localScale.z/scaleBase;
	}

	public void Restart(float x1, float z1, float radianAngle, float charge){
		counter = 0;
		
		// Each axis gets its own 0.85 to 1.15 jitter, so proportions vary slightly.
		xScale = scaleBase*xScaleBase*charge*(0.85f+(UnityEngine.Random.value*0.3f));
		yScale = scaleBase*yScaleBase*charge*(0.85f+(UnityEngine.Random.value*0.3f));
		zScale = scaleBase*zScaleBase*charge*(0.85f+(UnityEngine.Random.value*0.3f));
		
		transform.localScale = new Vector3(xScale, yScale, zScale);
		
		// Adds full turns until the angle is positive, at most 100 times; the yaw below uses this
		// angle.
		for(int i=0; radianAngle<=0 && i < 100; radianAngle += 2*Mathf.PI, i++);
		
		Vector2 dir = Math.Point2OnCircle(radianAngle, 1);
		
		// e.g. startDepth -2, charge 1: it starts 1 unit back against dir and 2 below.
		x = x1 - dir.x*(-startDepth*0.5f)*charge;
		y = startDepth*charge;
		z = z1 - dir.y*(-startDepth*0.5f)*charge;
		
		speedM = charge*14;
		
		xI = dir.x*1.2f;
		zI = dir.y*1.2f;
		yI = 1.8f;
		
		growAmountM = scaleBase*charge;
		
		transform.eulerAngles = new Vector3(33f+UnityEngine.Random.value*4, (radianAngle/Mathf.PI)*180, 0);
		
		transform.position = new Vector3(x, y, z);
		
		gameObject.SetActiveRecursively(true);
		
		if(usableSound != null){
			// If the coin flip picks useOrSmash but it is null, the variation plays instead.
			if(UnityEngine.Random.value > 0.5f && usableSound.useOrSmash != null){
				sound.PlaySoundEffect(usableSound.useOrSmash, 0.23f);
			}
			else if(usableSound.useOrSmashVariation != null){
				sound.PlaySoundEffect(usableSound.useOrSmashVariation, 0.23f);
			}
		}
		
		raising = true;
		holding = false;
		lowering = false;
	}
	
	void Update () {
	    t = Mathf.Clamp(Time.deltaTime, 0, 0.0667f);
		
		if(raising){
			if(y < groundHeight){
				// The speed multiplier rises each frame, so the rise accelerates.
				speedM += t;
				y += yI*speedM*t;
				z += zI*speedM*t;
				x += xI*speedM*t;
				
				transform.position = new Vector3(x, y, z);
				
				if(y >= groundHeight){
					holding = true;
					raising = false;
					counter = 0;
					// With fade on, the arrival frame sets full alpha and returns, skipping growth
					// for that frame.
					if(fade){
						objectRenderer.material.SetColor("_TintColor", new Color(color.r, color.g, color.b, color.a*1));
						return;
					}
				}
				
				if(grow){
					xScale += t*growAmountM;
					yScale += t*growAmountM;
					zScale += t*growAmountM;
					transform.localScale = new Vector3(xScale, yScale, zScale);
				}
				
				if(fade){
					// m maps startDepth to 0 and groundHeight to 1, e.g. y -1 between -2 and 0
					// gives half alpha.
					float m = (y-startDepth)/(groundHeight-startDepth);
					objectRenderer.material.SetColor("_TintColor", new Color(color.r, color.g, color.b, color.a*m));
				}
				
			}	
		}
		else if(holding){
			counter += t;
			if(counter >= holdTime){
				holding = false;
				lowering = true;
				speedM = 0.5f;
				// counter now counts down the fade instead of up.
				counter = fadeTime;
			}
		}
		else if(lowering){
			// Speed drops 50 per second, so it reverses within about 0.01 s and moves back against
			// dir and down.
			speedM -= t*50;
			y += yI*speedM*t;
			z += zI*speedM*t;
			x += xI*speedM*t;
			
			transform.position = new Vector3(x, y, z);
			if(y < startDepth){
				gameObject.SetActiveRecursively(false);
				return;
			}
			if(fade){
				counter -= t;
				if(counter > 0)
					objectRenderer.material.SetColor("_TintColor", new Color(color.r, color.g, color.b, color.a*counter/fadeTime));
				else
					gameObject.SetActiveRecursively(false);
			}
			
			if(grow){
				// Shrinks twice as fast as it grew.
				xScale -= t*growAmountM*2;
				yScale -= t*growAmountM*2;
				zScale -= t*growAmountM*2;
				transform.localScale = new Vector3(xScale, yScale, zScale);
			}
		}
		else
			gameObject.SetActiveRecursively(false);
    }
}
