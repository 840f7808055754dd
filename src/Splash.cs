/*
 * Animates a pooled liquid splash mesh whose height rises and then collapses while its width keeps
 * spreading. Each Restart sets the position, color and growth rates and activates the object tree.
 * Update runs until the height factor yScale drops to zero or below, and then deactivates the
 * object tree. The _TintColor alpha follows yScale, so the splash fades as it collapses.
 */
using UnityEngine;

[AddComponentMenu("Effect/Splash")]
public class Splash : MonoBehaviour {
	protected float counter;
	protected float yScaleI;
	protected float scaleI;
	
	protected float yI;
	protected float y;
	
	protected float x;
	protected float z;
	
	protected Material material;
	
	protected float t = 0.0334f;
	
	protected float scale = 1;
	protected float yScale = 1;
	
	protected Color color = Color.white;
	
	public void Awake () {
		material = renderer.material;
	}
	
	/// <summary>
	/// The upright variant starts at half height, grows at 9.5 per second and slows by 19 per
	/// second squared. It peaks after 0.5 s at 0.5 + 4.75 - 2.375 = 2.875 before collapsing.
	/// </summary>
	public void Restart (float x, float y, float z, float scale, Color color) {
		material = renderer.material;
		
		counter = 0;
		yScale = 0.5f;
		
		this.scale = scale;
		this.color = color;
		
		// The tracked y is one unit below the given y. The first Update moves the mesh there, plus
		// the upward step.
		this.y = y-1;
		this.x = x;
		this.z = z;
		
		this.yI = 1.2f;
		
		transform.position = new Vector3(x, y, z);
		transform.localEulerAngles = new Vector3(0, Random.value*360, 0);
		transform.localScale = new Vector3(scale, yScale*scale, scale);
		
		yScaleI = 9.5f;
		scaleI = 0;
		
		material.SetColor("_TintColor", new Color(color.r, color.g, color.b, Mathf.Clamp(yScale*0.065f,0,0.33f)));
		
		gameObject.SetActiveRecursively (true);
	}
	
	/// <summary>
	/// The flat variant lies at -90 pitch with the given yaw. It starts at full height, grows more
	/// slowly and has no vertical drift.
	/// </summary>
	public void Restart (float x, float y, float z, float scale, Color color, float angle) {
		counter = 0;
		yScale = 1;
		
		this.scale = scale;
		this.color = color;
		
		this.y = y-1;
		this.x = x;
		this.z = z;
		
		this.yI = 0f;
		
		transform.position = new Vector3(x, y, z);
		transform.localEulerAngles = new Vector3(-90, angle, 0);
		transform.localScale = new Vector3(scale, yScale*scale, scale);
		
		yScaleI = 4.5f;
		scaleI = 0;
		
		material.SetColor("_TintColor", new Color(color.r, color.g, color.b, Mathf.Clamp(yScale*0.065f,0,0.33f)));
		
		gameObject.SetActiveRecursively (true);
	}
	
	protected void Update () {
		
		float deltaTime = Mathf.Clamp (Time.deltaTime, 0f, 0.334f);
		
		counter += deltaTime;
		
		yScale += yScaleI*deltaTime;

		if (yScale > 0) {
			// The height rate falls by 19 per second but never below -8, which limits how fast the
			// splash collapses.
			yScaleI = Mathf.Clamp(yScaleI-19*deltaTime, -8, 100);
			
			scaleI += deltaTime*1.5f;
		
			scale += scaleI*deltaTime*2f;
		
			// Alpha is 0.15 times yScale squared, capped at 0.33, so it stays at the cap until
			// yScale falls below about 1.48.
			material.SetColor("_TintColor", new Color(color.r, color.g, color.b, Mathf.Clamp(yScale*yScale*0.15f,0,0.33f)));
			
			transform.localScale = new Vector3(scale,yScale*scale,scale);
		
			yI -= 1*deltaTime;
		
			y += yI*deltaTime;
		
			transform.position = new Vector3(x,y,z); 
		}
		else {
			gameObject.SetActiveRecursively(false);
		}
	}
}
