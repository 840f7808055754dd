/*
 * Ring puff drawn through its material's _TintColor that fades and eases toward an end scale, then
 * deactivates. The colour-pair overloads all funnel into the start/end-scale one, with the lookAt
 * variant then overriding its orientation; the single-colour one makes a flattened, yawed and
 * leaned ring that stretches upward. Update works like Puff's but with a lower alpha.
 */
using UnityEngine;

public class PuffRing : MonoBehaviour {
	
	private float counter;
	private float time = 0.25f;
	
	private float t;
	private float m;
	
	private Color color1 = Color.white;
	private Color color2 = Color.white;
	private Color color = Color.white;
	
	protected Vector3 startScale = Vector3.one;
	protected Vector3 endScale = Vector3.one;
	
	private float scale = 1;
	private float endYScale = 1;
	private float yScale = 1;
	private Transform myTransform;
	
	private float x;
	private float y;
	private float z;
	
	private float alphaM = 1;
	
	private Material material;
	
	void Awake () {
		material = renderer.material;
		myTransform = transform;
	}
	
	public void Restart(float x, float y, float z, Color c, float lifeTime, float scale, float angle, int leanSide){
		
		// Brightened by 1.25, then blended back to c.
		color1 = c*1.25f;
		color2 = c;
		
		time = lifeTime;
		counter = 0;
		gameObject.active = true;
		this.scale = scale;
		yScale = scale*0.2f;
		endYScale = scale*1.2f;
		startScale = new Vector3(scale, yScale, scale);
		endScale = new Vector3(scale, endYScale, scale);
		myTransform.localScale = startScale;
		
		this.x = x;
		this.y = y;
		this.z = z;
		myTransform.position = new Vector3(x,y,z);
		transform.eulerAngles = new Vector3(0, angle, leanSide*45);
		
		material.SetColor("_TintColor", color1);
	}
	
	public void Restart(float x, float y, float z, Color c1, Color c2, float lifeTime, float scale){
		// Same 0.4 and 3.3 multipliers as Puff's camera-facing variant.
		Restart(x,y,z,c1,c2,lifeTime,scale*0.4f,scale*3.3f);
	}
	
	public void Restart(float x, float y, float z, Color c1, Color c2, Vector3 lookAtPoint, float lifeTime, float scale){
		Restart(x,y,z,c1,c2,lifeTime,scale*0.4f,scale*3.3f);
		// LookAt replaces the whole rotation set by the inner call, random roll included.
		transform.LookAt(lookAtPoint);
	}
	public void Restart(float x, float y, float z, Color c1, Color c2, float lifeTime, float startScale, float endScale){
		
		color1 = c1;
		color2 = c2;

		time = lifeTime;
		counter = 0;
		gameObject.active = true;
		scale = startScale;
		this.startScale = new Vector3(startScale, startScale, startScale);
		this.endScale = new Vector3(endScale, endScale, endScale);
		myTransform.localScale = this.startScale;
		
		// A y of exactly zero means a ground ring, laid flat and lifted 0.06; any other y faces
		// the camera.
		if(y != 0){
			myTransform.position = new Vector3(x,y,z);
			transform.LookAt(Camera.mainCamera.transform);
		}
		else{
			myTransform.position = new Vector3(x,y+0.06f,z);
			transform.eulerAngles = new Vector3(90f, 0, Random.value);
		}
		
		transform.Rotate(0, 0, Random.value*360);
		
		this.x = x;
		this.y = y;
		this.z = z;
		material.SetColor("_TintColor", color1);
	}
	
    void Update () {
		// Steps are capped tighter than in Puff, at 0.0334 s.
		t = Mathf.Clamp(Time.deltaTime, 0, 0.0334f);
		counter += t;
		if(counter < time){
			m = counter/time;
			// Alpha starts at 0.4 and falls linearly to 0.
			alphaM = Mathf.Clamp((1-m)*0.4f, 0, 0.5f);
			
			color = color1*(1-m) + color2*(m);
			color.a = alphaM;
			material.SetColor("_TintColor", color);
			
			myTransform.localScale = Vector3.Lerp(myTransform.localScale, endScale, t*5);
		}
		else{
			gameObject.active = false;
		}
		
    }
}
