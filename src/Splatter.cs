/*
 * Shows a short-lived tinted sprite that fades out and then hides itself, so it can be reused
 * instead of recreated. Awake caches the Sprite and hides the object, a Restart overload sets the
 * tint, the lifetime and optionally a random atlas cell and shows it, and Update lowers the alpha
 * each frame until the lifetime ends.
 */
using UnityEngine;

[AddComponentMenu("Effect/Splatter")]
public class Splatter : MonoBehaviour{
	private Sprite sprite;

	private float counter;
	private float time = .55f;
	
	private Color color = Color.white;

	public void Restart() {
		sprite.SetColor(color);
		
		counter = 0;
		
		gameObject.active = true;
	}
	
	public void Restart(Color c, float t) {
		color = c;
		time = t;
		
		sprite.SetColor(color);
		
		counter = 0;
		
		gameObject.active = true;
	}

	public void Restart(Color c, float t, int texturePixelDimensions, int imageDimensions) {
		
		// With a 256-pixel texture and 64-pixel images, doubles is 4, so Random.Range picks a
		// column and row from 0 to 3 (upper bound exclusive).
		int doubles = texturePixelDimensions / imageDimensions;
		
		sprite.SetPixelDimensions(new Vector2(imageDimensions, imageDimensions));
		sprite.SetLowerLeftPixel(new Vector2(Random.Range(0, doubles) * imageDimensions, (Random.Range(0, doubles)+1) * imageDimensions));
		
		color = c;
		time = t;
		
		sprite.SetColor(color);
		
		counter = 0;
		
		gameObject.active = true;
	}
	
	void Awake() {
		sprite = GetComponent(typeof(Sprite)) as Sprite;
		gameObject.active = false;
	}
	
	void Update() {
		counter += Time.deltaTime;
		
		sprite.SetColor(new Color(color.r, color.g, color.b, 1f-counter/time));
		
		if(counter >= time) {
			gameObject.active = false;
		}
	}

	public void DestroySelf() {
		
		//Destroy mesh
		MeshFilter filter = gameObject.GetComponent(typeof(MeshFilter)) as MeshFilter;
		if(filter != null) {
			Destroy(filter.mesh);
			Destroy(filter);
		}
		
		//Destroy material
		if(renderer != null) {
			renderer.material.mainTexture = null;
			Destroy(renderer.material);
			Destroy(renderer);
		}
		
		//Destroy sprite
		if(sprite != null) {
			sprite.DestroySelf();
			Destroy(sprite);
		}
		
		//DestroyObject itself
		Destroy(gameObject);
	}
}
