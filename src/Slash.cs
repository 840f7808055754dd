/*
 * A pooled slash effect whose tint fades from full alpha to zero over a set time, after which it
 * deactivates itself.
 */
using UnityEngine;


[AddComponentMenu("Effect/Slash")]
public class Slash : MonoBehaviour {
	
	private Material material;
	
	private float time = 0.25f;
	private float counter;
	
	Color color = Color.white;
 	
 	void Awake () {
		material = renderer.material;
	}
	
	/// <summary>
	/// Resets the tint to white, but the fade still uses the color and time from the last
	/// two-argument Restart, or white and 0.25 s.
	/// </summary>
	public void Restart() {
		material.SetColor( "_TintColor", Color.white );
		counter = 0f;
        gameObject.active = true;
	}
	
	public void Restart( Color c, float t) {
		color = c;
		time = t;
		material.SetColor( "_TintColor", c );
		counter = 0f;
        gameObject.active = true;
	}

	// Update is called once per frame
	void Update () {
		counter += Time.deltaTime;
		material.SetColor( "_TintColor", new Color( color.r, color.g, color.b, 1f-(counter / time) ) );
		if ( counter >= time ) {
			gameObject.active = false;
		}
	}
}
