/*
 * Drives a pulsing, spinning ground aura whose tint alpha and scale both follow one shared
 * oscillation. Restart and ChangeHeroTransform either attach it to a hero transform or leave it
 * stationary. Cancel shrinks and hides it. Each LateUpdate follows the hero at a fixed height,
 * eases the scale toward a target that breathes with the oscillation, and turns faster when that
 * target is smaller. Glow adds a brief brightness boost on top of this, and fading drains the
 * brightness until the aura cancels itself.
 */
using UnityEngine;
using System;

[AddComponentMenu("Effect/Aura")]
public class Aura : MonoBehaviour
{
	private Transform heroTransform;

	private Vector3 heroPosition;

	private float r;

	public bool forceScale;
	private float scaleI;
	private float scaleM = 1f;
	private float scaleTarget;
	private float scale = 1f;

	private float turnSpeed = 130f;
	private float m;
	private float mSpeed;

	private float counter;

	public Color color = new Color(1f, 0.5f, 0f, 0.5f);
	public float auraScale = 0.22f;

	public bool following = true;
	public bool fading;
	public float alpha = 0.25f;

	private float strength;
	private float extraStrength;
	
	private float t = 0.033f;

	/// <summary>
	/// The aura starts hidden and stays that way until Restart activates it.
	/// </summary>
	protected void Awake()
	{
		gameObject.SetActiveRecursively(false);
	}

	public void Restart(Transform heroT, float scaleAmount)
	{
		heroTransform = heroT;

		// A null hero gives a stationary aura that stays wherever it was last placed.
		if (heroT == null)
		{
			following = false;
		}
		else
		{
			following = true;
		}

		// The tint starts fully transparent, and the next LateUpdate raises it to the pulse
		// strength.
		strength = 0;

		renderer.material.SetColor("_TintColor", new Color(color.r, color.g, color.b, strength));
		
		if (following)
		{
			transform.position = heroTransform.position;
		}

		gameObject.SetActiveRecursively(true);

		// With forceScale set, the size multiplier is pinned at 1 and scaleAmount only sets the
		// pulse speed. For example, scaleAmount 1 gives mSpeed 0.7.
		if (!forceScale)
		{
			scaleM = scaleAmount;
			mSpeed = 1.7f-scaleM;
		}
		else
		{
			scaleM = 1;
			mSpeed = 1.7f-scaleAmount;
		}
		// Growth starts from the current transform scale. After Cancel that scale is 0.0005, so
		// the aura grows in from almost nothing.
		scale = transform.localScale.x;
	}

	public void Cancel()
	{
		transform.localScale = Vector3.one*0.0005f;

		gameObject.SetActiveRecursively(false);
	}
	
	public void Glow()
	{
		// The boost is added straight onto the tint alpha and decays at 2 per second, so it is
		// gone after about 0.225 s.
		extraStrength = 0.45f;
	}

	public void ChangeHeroTransform(Transform heroT)
	{
		// Setting a tiny scale makes the aura regrow at the new hero instead of jumping there at
		// full size.
		scale = 0.001f;

		heroTransform = heroT;

		if (heroT == null)
		{
			following = false;
			return;
		}

		following = true;

		transform.position = heroTransform.position;
	
	}

	void LateUpdate()
	{
		// Clamping the step keeps a long frame from making the scale ease jump too far.
		t = Mathf.Clamp(Time.deltaTime, 0f, 0.045f);

		counter += t;
		m = Math.Sin(counter*mSpeed);

		strength = Mathf.Clamp(0.6f+(1-m)*0.2f, 0, 1);
		renderer.material.SetColor("_TintColor", new Color(color.r, color.g, color.b, strength*alpha+extraStrength));
		
		if (extraStrength > 0)
		{
			extraStrength -= t*2f;
			
			if (extraStrength <= 0)
			{
				extraStrength = 0;
			}
		}

		if (following)
		{
			heroPosition = heroTransform.position;
			
			transform.position = new Vector3(heroPosition.x, 0.07f, heroPosition.z);
		}

		scaleTarget = scaleM*(0.82f + 0.103f*m);
		// The scale moves a fixed share of the remaining gap each frame. For example, a gap of 0.8
		// at t = 0.033 moves it by about 0.079.
		scaleI = (scaleTarget-scale)*t*3;

		scale += scaleI;
		scaleI *= 1-t;

		// Rotation uses the raw delta time. At scaleTarget 0.82 it turns 130 × 0.88 ≈ 114 degrees
		// per second.
		r += turnSpeed*(1.7f-scaleTarget)*Time.deltaTime;

		transform.localEulerAngles = new Vector3(0, r, 0);
		transform.localScale = new Vector3(auraScale*scale, auraScale*scale, auraScale*scale);
		
		// While fading, extraStrength goes negative and pulls the alpha down, and the aura cancels
		// once it reaches -strength.
		if (fading)
		{
			extraStrength -= t*2f;
			
			if (extraStrength <= -strength)
			{
				Cancel();
			}
		}
	}
}
