/*
 * Shows a directional marker that fades in while SetAttackAngle keeps being called and fades out
 * once the calls stop.
 */
using UnityEngine;


public class Pointer : MonoBehaviour {
	
	public Color color = Color.white;
	protected float attackAngle;
	protected bool glowing = false;
	protected float alpha = 0f;
	
	protected Material pointerMaterial;

	// Use this for initialization
	void Start () {
		pointerMaterial = renderer.material;
	}
	
	public void SetAttackAngle( float angle ) {
		attackAngle = angle;
		glowing = true;
		renderer.enabled = true;
	}
	
	void LateUpdate () {
		if ( glowing ) {
			// Fades in at 1 per second and is capped at 0.5, reaching full strength after 0.5 s;
			// fading out runs at twice that rate.
			alpha = Mathf.Clamp( alpha + Time.deltaTime, 0f, 0.5f );
			if ( alpha != color.a ) {
				color.a = alpha;
				pointerMaterial.SetColor( "_TintColor", color );
			}
		} else {
			alpha = Mathf.Clamp( alpha - Time.deltaTime * 2f, 0f, 0.5f );
			if ( alpha <= 0f ) {
				renderer.enabled = false;
				alpha = 0f;
			} else {
				color.a = alpha;
				pointerMaterial.SetColor( "_TintColor", color );
			}
		}
		// glowing is cleared once alpha is above zero, so it stays lit only if SetAttackAngle is
		// called again each frame.
		if ( alpha > 0f ) {
			transform.eulerAngles = new Vector3( 0f, attackAngle, 0f );
			glowing = false;
		}
	}
}
