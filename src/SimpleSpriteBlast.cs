/*
 * A pooled sprite effect that, on each Restart, grows or shrinks linearly from one scale to
 * another while fading out, then deactivates itself.
 */
using UnityEngine;

public class SimpleSpriteBlast : MonoBehaviour {
	
	private Sprite sprite;
	
	private float time = 0.4f;
	private float counter = 0f;
	
	private Color spriteColor = Color.white;
	
	private Vector3 startScale;
	private Vector3 endScale;
	
	private float tempM;
	
	void Awake () {
		sprite = GetComponent<Sprite>();
		spriteColor = sprite.color;
		// Starts inactive until Restart is called.
		gameObject.active = false;
	}
	
	public void Restart( Vector3 position, Vector3 startScale, Vector3 endScale, float time ) {
		counter = 0f;
		sprite.color = spriteColor;
		transform.localScale = startScale;
		transform.position = position;
		this.startScale = startScale;
		this.endScale = endScale;
		this.time = time;
		gameObject.active = true;
	}

	// Update is called once per frame
	void Update () {
		counter += Time.deltaTime;
		if ( counter < time ) {
			tempM = counter / time;
			// Linear blend: at a quarter of time the scale is 75% start and 25% end, and alpha is
			// 0.75.
			transform.localScale = startScale * (1 - tempM) + endScale * tempM;
			spriteColor.a = 1 - tempM;
			sprite.SetColor( spriteColor );
		} else {
			gameObject.active = false;
		}
	}
}
