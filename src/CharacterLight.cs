/*
 * Fades a Light's intensity from zero up to its starting value over enterTime (0.5 s) after
 * Appear, with an optional delay first, and back down after Dissappear. Both directions share
 * enterCounter, so a fade that is reversed partway continues from the current level.
 */
using UnityEngine;

public class CharacterLight : MonoBehaviour {

	protected Light characterLight;
	protected float enterCounter;
	protected bool entering;
	protected float enterDelay;
	public bool enteredAtStart;
	protected float m;
	protected float startIntensity = 1f;	
	protected float enterTime = 0.5f;
	
	void Start() {
		characterLight = light;
		if (characterLight == null) {
			Debug.LogError("Where am I ? " + gameObject.name);
			// Without a Light the object is deactivated and returns early, so Update never runs
			// against a null light.
			gameObject.active = false;
			return;
		}
		startIntensity = characterLight.intensity;
		if (enteredAtStart) {
			entering = true;
		} else {
			characterLight.intensity = 0f;
			characterLight.enabled = false;
			entering = false;
		}
	}
	
	public void Appear() {
		entering = true;
	}
	
	public void Appear(float d) {
		enterDelay = d;
		entering = true;
	}
	
	public void Dissappear() {
		entering = false;
	}
	
	void Update () {
		float dt = Mathf.Clamp(Time.deltaTime, 0f, 0.04567f);
		if (entering && (enterCounter < enterTime)) {
			dt = Time.deltaTime;
			if (enterDelay <= 0f) {
				characterLight.enabled = true;
				enterCounter += dt;
				if (enterCounter >= enterTime) {
					enterCounter = enterTime;
				}
				// Intensity scales linearly with progress; for example, a counter of 0.25 gives
				// half the starting intensity.
				m = enterCounter/enterTime;
				characterLight.intensity = startIntensity*m;
			} else {
				// The delay is counted down first, and the light is enabled at its current
				// intensity when the delay elapses. The ramp starts on the next frame.
				enterDelay -= dt;
				if (enterDelay <= 0f) {
					characterLight.enabled = true;
				}
			}
		} else if (!entering && (enterCounter > 0f)) {
			dt = Time.deltaTime;
			enterCounter -= dt;
			if (enterCounter < 0) {
				enterCounter = 0;
				characterLight.enabled = false;
			}
			m = enterCounter/enterTime;
			characterLight.intensity = startIntensity*m;
		}
	}
}
