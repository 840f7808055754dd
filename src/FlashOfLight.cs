/*
 * A fading point light. Flash places it, colors it and restarts the fade. Update then dims the
 * color and shrinks the range each frame until the counter runs out and the object is deactivated.
 */
using UnityEngine;

public class FlashOfLight : MonoBehaviour {
	public Color lightColor;
	
	private Color tempColor;
	private float radius;
	public float fadeCounter = 1f;
	
	private float t = 0.0334f;
	
	private void awake() {
		gameObject.active = false;
	}
	
	void Update() {
		if(fadeCounter > 0) {
			// The step is capped at 0.066 s, so a long frame cannot skip the fade. The counter
			// starts at 1 and loses 4 per second, so a fade lasts at least 0.25 s.
			t = Mathf.Clamp(Time.deltaTime, 0f, 0.066f);
			fadeCounter -= t*4;
			if(fadeCounter <= 0) {
				gameObject.active = false;
			}
			else {
				tempColor = lightColor * fadeCounter;
				light.color = tempColor;
				radius *= (1-t*2);
				light.range = radius;
			}
		}
	}
	
	public void Flash(float x, float z, Color color, float radius) {
		gameObject.active = true;
		transform.position = new Vector3(x, 3f, z);
		lightColor = color;
		fadeCounter = 1f;
		this.radius = radius;
	}	
}
