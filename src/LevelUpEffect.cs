/*
 * Level-up light that follows a hero: a spinning aura and a cone that drops from six units up,
 * plus trails when epic. Restart binds the hero, colour and duration and activates it at zero
 * alpha. Update keeps it on the hero, drives brightness through a ramp-hold-fade envelope,
 * flickers the aura, emits particles, and deactivates it once counter reaches time; after
 * DestroySelf clears heroTransform, Update skips all of that.
 */
using UnityEngine;
using System;

[AddComponentMenu("Effect/Level Up Light")]
public class LevelUpEffect : MonoBehaviour {
	
	private Transform heroTransform;
	public Transform cone;
	public Transform aura;
	public Renderer coneRenderer;
	public Renderer auraRenderer;
	
	/// <summary>
	/// Starts equal to time, so an instance updated before any Restart deactivates on its first
	/// frame.
	/// </summary>
	private float counter = 2;
	public float time = 2.0f;
	private float mCurrent;
	
	private float frameRate = 0.03334f;
	private float pCounter;
	
	private float t = 0.033f;
	private float m = 1;
	
	public float startScale = 1.0f;
	public float endScale = 2.0f;
	private float dropSpeed = 6;
	
	public Color color = new Color(1, 0.95f, 0.2f, 0.5f);
	
	public TrailRenderer trail1;
	public TrailRenderer trail2;
	private bool isEpic;
	
	private Map map;
	private EffectsController effectsController;
	
	void Awake () {
	}
	
	public void Restart(Transform heroT, Color color1, float duration, bool epic){
		if(map == null)
			map = SingletonLoader.GetMap();
		if(effectsController == null)
			effectsController = SingletonLoader.GetEffectsController();
		heroTransform = heroT;
		transform.position = heroT.position;
		counter = 0;
		color = color1;
		time = duration;
		coneRenderer.material.SetColor("_TintColor", new Color(color.r, color.g, color.b, 0));
		auraRenderer.material.SetColor("_TintColor", new Color(color.r, color.g, color.b, 0));
		cone.transform.localPosition = Vector3.up * 6;
		gameObject.SetActiveRecursively(true);
		// Spreads the six-unit cone drop over the duration, e.g. duration 2 gives 3 units per
		// second.
		dropSpeed = 6 / duration;
		
		if(epic){
			trail1.transform.localPosition = new Vector3(-1.7f, 1.1f, 0);
			trail2.transform.localPosition = new Vector3(1.7f, 1.1f, 0);
			trail1.enabled = true;
			trail2.enabled = true;
			trail1.startWidth = 0.8f;
			trail1.endWidth = 0.4f;
			trail2.startWidth = 0.8f;
			trail2.endWidth = 0.4f;
			trail1.time = 3.0f;
			trail2.time = 3.0f;
		}
		else{
			trail1.enabled = false;
			trail2.enabled = false;
		}
		isEpic = epic;
	}
	
	void Update () {
		
		t = Mathf.Clamp(Time.deltaTime, 0, 0.0667f);
		
		if(heroTransform != null){
			transform.position = heroTransform.position;
			transform.eulerAngles += Vector3.up * 235 * t;			
			cone.localEulerAngles += Vector3.up * 165 * t;
			cone.localPosition -= t*dropSpeed*Vector3.up;
			counter += t;
			m = counter / time;
			// Envelope: over m 0 to 0.2 mCurrent ramps from 0 to 0.5, holds 0.5 until 0.8, then
			// falls to 0 at m 1; e.g. m 0.9 gives 0.25.
			if(m < 0.2f)
				mCurrent = m * 2.5f;
			else if(m < 0.8f)
				mCurrent = 0.5f;
			else{
				// During the fade counter advances at half speed, stretching the fade out.
				counter -= t*0.5f;
				mCurrent = 0.5f - (m-0.8f)*2.5f;
			}
			aura.localScale = (0.5f+mCurrent)*Vector3.one*3;
			
			coneRenderer.material.SetColor("_TintColor", new Color(color.r, color.g, color.b, color.a*mCurrent*1.2f));
			// Flicker is added after the cone colour is set, so only the aura flickers.
			mCurrent += (float)Math.Sin(counter*27)*0.1f;
			auraRenderer.material.SetColor("_TintColor", new Color(color.r, color.g, color.b, color.a*mCurrent));
			
			pCounter += t;
			// Emits one burst each time 0.03334 s accumulates, at most one per frame, keeping the
			// remainder; epic passes 2 instead of 1.
			if(pCounter > frameRate){
				pCounter -= frameRate;
				if(isEpic){
					effectsController.MakeHolyParticles(transform.position.x, 0.5f, transform.position.z, 0.5f, Vector3.up, 2, color);
				}
                else{
					effectsController.MakeHolyParticles(transform.position.x, 0.5f, transform.position.z, 0.5f, Vector3.up, 1, color);
				}
			}
            if(isEpic){
				// Trail length falls from 3 with the remaining time and is only ever shortened;
				// e.g. time 2, counter 1 gives 1.5 and trail1 startWidth 0.4.
				float trailTime = (time - counter)/time *3;
				if(trail1.time > trailTime){
					trail1.time = trailTime;
					trail2.time = trailTime;
					trail1.startWidth = 0.1f+0.2f*trailTime;
					trail1.endWidth = 0.05f+0.1f*trailTime;
					trail2.startWidth = 0.2f+0.2f*trailTime;
					trail2.endWidth = 0.05f+0.1f*trailTime;
					trail1.transform.localPosition = new Vector3(-trailTime*0.4f - 0.5f, 1.1f, 0);
					trail2.transform.localPosition = new Vector3(trailTime*0.4f + 0.5f, 1.1f, 0);
				}
			}
            
		}
		
		if(counter >= time){
			trail1.transform.localPosition = Vector3.up*100;
			trail2.transform.localPosition = Vector3.up*100;
			trail1.time = 0;
			trail2.time = 0;
			gameObject.SetActiveRecursively(false);
		}
    }
	
	public void DestroySelf(){
		effectsController = null;
		map = null;
		heroTransform = null;
	}
}
