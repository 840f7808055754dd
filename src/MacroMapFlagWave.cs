/*
 * Animates a map flag. One sine wave rocks the wave transform and tilts the whole object, and a
 * second one squashes and stretches the wave transform. Appear, Bounce, Unbounce and Grow set a
 * target multiplier scaleM and a starting holder scale, and Update eases the object's scale toward
 * the baseline times scaleM. A pending startDelay freezes all animation until it runs out.
 */
using UnityEngine;

public class MacroMapFlagWave : MonoBehaviour
{
	public float grassSpeed = 3F;
	
	float counter;
	
	public float swayScale = 0.05F;
	public float swayAngle = 6F;
	
	public float zEuler;
	public float zEulerWave = 0F;
	
	public bool scaling;
	
	float holderXScale;
	float holderYScale;
	float holderZScale = 1F;

	float holderYScaleOriginal;
	float holderXScaleOriginal;
	float holderZScaleOriginal = 1F;
	
	float yScale;
	float xScale;
	float zScale = 1f;
	
	public bool startDeactivated;
	public float startDelay;
	protected bool delaying;
	
	public float scaleM = 1F;
	
	protected float xEuler;
	protected float yEuler;
	
	public Transform waveTransform;
	
	protected bool setupScales;
	
	/// <summary>
	/// Multiplies the current scale by m and makes the result the baseline for all later scaling;
	/// setupScales stops Awake from replacing it with the unscaled values if Awake has not run yet.
	/// </summary>
	public void IncreaseScale(float m)
	{
		if(waveTransform == null)
			waveTransform = transform;
		
		holderYScaleOriginal = holderYScale = transform.localScale.y * m;
		holderXScaleOriginal = holderXScale = transform.localScale.x * m;
		holderZScaleOriginal = holderZScale = transform.localScale.z * m;
		
		transform.localScale = new Vector3(holderXScale, holderYScale, holderZScale);
		
		yScale = waveTransform.localScale.y;
		xScale = waveTransform.localScale.x;
		zScale = waveTransform.localScale.z;

		transform.localScale = new Vector3(holderXScale, holderYScale, holderZScale);
		
		waveTransform.localScale = new Vector3(xScale, yScale, zScale);
		
		setupScales = true;
		
		scaleM = 1f;
		delaying = false;
	}
	
	void Awake ()
	{
		Math.SetupLookupTables();
	
		// A random phase keeps neighbouring objects from swaying in step; counter then grows at
		// grassSpeed per second.
		counter = Random.value * 8 / grassSpeed;
		
		if(waveTransform == null)
			waveTransform = transform;
		
		if(!setupScales)
		{
			holderYScaleOriginal = holderYScale = transform.localScale.y;
			holderXScaleOriginal = holderXScale = transform.localScale.x;
			holderZScaleOriginal = holderZScale = transform.localScale.z;
			
			yScale = waveTransform.localScale.y;
			xScale = waveTransform.localScale.x;
			zScale = waveTransform.localScale.z;
			scaleM = 1f;
			
			waveTransform.localScale = new Vector3(xScale, yScale, zScale);
		}
		
		xEuler = transform.eulerAngles.x;
		yEuler = transform.eulerAngles.y;
		
		if(startDeactivated)
		{
			gameObject.SetActiveRecursively(false);
			// The delay is between 2 and 13 seconds and only counts down once the object is active
			// again and Update runs.
			startDelay = 2f + Random.value * 11f;
			delaying = true;
		}
	}
	
	void Start ()
	{
	}
	
	public void Appear()
	{
		gameObject.SetActiveRecursively(true);
		scaling = true;
		
		// Starts at 10% of the baseline; Update eases it up to full size, and the direct Update
		// call applies the first step at once.
		holderXScale = holderXScaleOriginal * 0.1F;
		holderYScale = holderYScaleOriginal * 0.1F;
		holderZScale = holderZScaleOriginal * 0.1F;
		scaleM = 1f;
		
		delaying = false;
		
		Update();
	}
	
	public void Grow()
	{
		gameObject.SetActiveRecursively(true);
		// Waits 3 to 8 seconds plus (y - 40) * 0.12, clamped to -1..15; for example, a local y of
		// 90 adds 6 seconds, so higher objects wait longer.
		startDelay = 3f + Random.value * 5f + Mathf.Clamp((waveTransform.localPosition.y - 40F) * 0.12F, -1F, 15F);
		delaying = true;
		scaling = true;
		
		waveTransform.localScale = new Vector3(xScale * scaleM, yScale * scaleM, zScale);
		
	}
	
	public void Bounce()
	{
		gameObject.SetActiveRecursively(true);
		scaling = true;
		
		// Jumps to 1.66 times the baseline while the target is 1.33, so Update eases down from an
		// overshoot.
		holderXScale = holderXScaleOriginal * 1.66F;
		holderYScale = holderYScaleOriginal * 1.66F;
		holderZScale = holderZScaleOriginal * 1.66F;
		scaleM = 1.33f;
		
		Update();
	}
	
	public void Unbounce()
	{
		gameObject.SetActiveRecursively(true);
		scaling = true;
		
		// Starts at 1.2 times the baseline and eases back to 1.
		holderXScale = holderXScaleOriginal * 1.2F;
		holderYScale = holderYScaleOriginal * 1.2F;
		holderZScale = holderZScaleOriginal * 1.2F;
		scaleM = 1f;
	}
	
	float t;
	
	// Update is called once per frame
	void Update ()
	{
		t = Time.deltaTime;
		
		if(delaying)
		{
			startDelay -= t;
			
			if(startDelay <= 0F)
				delaying = false;
			
			// While delaying, neither the sway nor the scaling advances.
			return;
		}
		
		counter += t * grassSpeed;
		
		float m = Math.Sin(counter);
		float m2 = Math.Sin(counter - 7);
		
		// With m between -1 and 1, the wave rotation spans zEulerWave + 0 to 2 * swayAngle; for
		// example, swayAngle 6 gives 0 to 12 degrees. The whole object tilts by 0.6 of that range,
		// using counter - 7 as its phase.
		waveTransform.eulerAngles = new Vector3(0, 0, zEulerWave + -m * swayAngle + swayAngle);
		transform.eulerAngles = new Vector3(xEuler, yEuler, zEuler + ((m2 * swayAngle) * 0.6F) + (swayAngle * 0.6F));
		
		if(scaling)
		{
			// Each frame closes about 4 * deltaTime of the remaining gap (roughly 6.7% at 60 fps).
			// Once every axis is within 0.01, the scale snaps to the target and scaling stops.
			holderXScale = Mathf.Lerp(holderXScale, holderXScaleOriginal * scaleM, t * 4F);
			holderYScale = Mathf.Lerp(holderYScale, holderYScaleOriginal * scaleM, t * 4F);
			holderZScale = Mathf.Lerp(holderZScale, holderZScaleOriginal * scaleM, t * 4F);
			
			if(Mathf.Abs(holderXScaleOriginal * scaleM - holderXScale) < 0.01F && Mathf.Abs(holderYScaleOriginal * scaleM - holderYScale) <  0.01F && Mathf.Abs(holderZScaleOriginal * scaleM - holderZScale) <  0.01F)
			{
				scaling = false;
				holderXScale = holderXScaleOriginal * scaleM;
				holderYScale = holderYScaleOriginal * scaleM;
				holderZScale = holderZScaleOriginal * scaleM;
			}

			transform.localScale = new Vector3(holderXScale, holderYScale, holderZScale);
		}
		
		// X shrinks by exactly as much as Y grows, and both are proportional to xScale; for
		// example, swayScale 0.05 moves each by up to 5% of the x scale.
		waveTransform.localScale = new Vector3(xScale - m2 * xScale * swayScale, yScale + m2 * xScale * swayScale, zScale);
	}
}
