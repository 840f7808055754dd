/*
 * Runs one pooled debris piece that falls under gravity, spins, bounces off the ground plane at y
 * = 0 and shrinks while it falls. Awake hides the object and records its starting scale. Restart
 * sets the position, velocity and a random spin, then reactivates it. Update moves it each frame
 * until it is too slow or too small to bounce again, and then hides it. DestroySelf releases the
 * mesh, material, renderer and object.
 */
using UnityEngine;

public class Chunk : MonoBehaviour {
	protected float xI;
	protected float yI;
	protected float zI;
	
	protected float x;
	protected float y;
	protected float z;
	
	protected float t;
	
	/// <summary>
	/// Spin rate in degrees per second on each axis, scaled by the frame time in Update.
	/// </summary>
	protected Vector3 rotationEuler;
	
	/// <summary>
	/// Captured once in Awake, so every Restart resets the piece to the size it had when first
	/// created.
	/// </summary>
	protected float scale = 1f;
	
	void Awake () {
		gameObject.active = false;
		scale = transform.localScale.y;
	}
	
	/// <summary>
	/// The parameters come in x, z, y order rather than x, y, z.
	/// </summary>
	public void Restart (float x1, float z1, float y1,
								float xI1, float zI1, float yI1) 
	{
		gameObject.active = true;
		
		x = x1;
		z = z1;
		y = y1;
		
		zI = zI1;
		xI = xI1;
		yI = yI1;
		
		// Each axis gets a spin rate between -150 and 150 degrees per second.
		rotationEuler = new Vector3(Random.value*300-150, Random.value*300-150, Random.value*300-150);
		
		transform.localScale = new Vector3(scale, scale, scale);
		
		transform.position = new Vector3(x,y,z);
	}
	
	// Update is called once per frame
	void Update () {
		// Frame time is capped at 0.045 s so a long frame cannot throw the piece far. Gravity
		// takes 15 units per second from yI. While falling, the scale is multiplied by 1-2t each
		// frame, and twice below height 0.5: at t = 0.045 that is 0.91, or 0.8281. At or below y =
		// 0, a piece falling faster than 1 unit per second with x scale above 0.2 bounces back at
		// 60% speed. Any other piece is hidden there.
		t = Mathf.Clamp (Time.deltaTime, 0f, 0.045f);
		
		yI -= 15f*t;
		
		if (yI < 0) {
			if (y <= 0) {
				if (yI < -1 && transform.localScale.x > 0.2f) {
					yI *= -0.6f;
				}
				else {
					gameObject.active = false;
					return;
				}
			}
			else if (y < 0.5f) {
				transform.localScale *= 1-(t*2);
			}
			transform.localScale *= 1-(t*2);
		}
		
		y += yI * t; 
		x += xI * t;
		z += zI * t;
		
		transform.eulerAngles = transform.eulerAngles+rotationEuler*t;
		
		transform.position = new Vector3(x,y,z); 
	}
	
	public void DestroySelf () {
		MeshFilter meshF = (MeshFilter) gameObject.GetComponent (typeof (MeshFilter));
		if (meshF != null) {
			Destroy (meshF.mesh);
			Destroy(meshF);
		}
		
		if (renderer != null) {
			renderer.material.mainTexture = null;
			Destroy(renderer.material);
			Destroy(renderer);
		}
		
		Destroy(gameObject);
	}
}
