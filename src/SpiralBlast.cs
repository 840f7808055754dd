/*
 * Spinning blast that widens and flattens as it fades, then deactivates. Restart places it with a
 * random yaw and zero alpha; Update blends the colours, eases scale from half toward twice the
 * given size, and decays the spin.
 */
using UnityEngine;

public class SpiralBlast : MonoBehaviour {
	
	private float counter;
	private float time = 0.25f;
	
	private float t;
	private float m;
	
	private Color startColor = Color.white;
	private Color endColor = Color.white;
	private Color color = Color.white;
	
	private float scale = 1;
	private float endScale = 1;
	
	private Transform myTransform;
	
	private float alpha = 1;
	private float scaleY = 1;
	private float alphaM = 1;
	
	private Material material;
	
	private float yEulerI = 400;
	
	void Awake () {
		myTransform = transform;
		material = renderer.material;
	}
	
	public void Restart(float x, float y, float z, Color startColor, Color endColor, float lifeTime, float scale, float scaleY, float rotateSpeed){
		myTransform.position = new Vector3(x,y,z);
		this.startColor = startColor;
		this.endColor = endColor;
		color = startColor;
		time = lifeTime;
		this.scaleY = scaleY;
		counter = 0;
		gameObject.active = true;
		this.scale = scale*0.5f;
		alpha = startColor.a;
		endScale = scale*2;
		yEulerI = rotateSpeed;
		transform.eulerAngles = new Vector3 (0, Random.value*360,0);
		m = counter/time;
		color.a = 0;
		material.SetColor("_TintColor", color);
	}
	
    void Update () {
		t = Mathf.Clamp(Time.deltaTime, 0, 0.0334f);
		counter += t;
		if(counter < time){
			m = counter/time;
			// Full strength until halfway through life, then falls to 0; it also squashes y.
			alphaM = Mathf.Clamp((1-m)*2, 0, 1);
			
			color = startColor*(1-m) + endColor*(m);
			
			color.a = alpha*alphaM;
				
			material.SetColor("_TintColor", color);
			
			// Each frame closes 2t of the gap to endScale.
			scale = Mathf.Lerp(scale, endScale, t*2);
			myTransform.Rotate(0, yEulerI*t, 0);
			// Spin decays per frame, e.g. 400 deg/s with t 0.0334 drops to about 386.
			yEulerI *= 1-t;
			myTransform.localScale = new Vector3(scale, scaleY*alphaM, scale);
		}
		else{
			gameObject.active = false;
		}
    }
}
