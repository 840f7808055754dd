/*
 * Short-lived sprite puff that shifts colour, fades and eases toward a target scale, then
 * deactivates. The first Restart makes a flat puff that stretches upward, yawed and leaned by
 * leanSide times 45 degrees; the second makes a camera-facing puff with random roll that swells
 * from 0.4 toward 3.3 times scale. Update blends color1 into color2 over lifeTime.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class Puff : MonoBehaviour {
	
	private Sprite sprite;
	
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
	void Awake () {
		sprite = GetComponent<Sprite>();
		myTransform = transform;
	}
	
	public void Restart(float x, float y, float z, Color c, float lifeTime, float scale, float yScaleM, float angle, float leanSide){
		
		// Starts at 1.25 times the colour and blends back to it.
		color1 = c*1.25f;
		color2 = c;
		
		time = lifeTime;
		sprite.SetColor(color1);
		counter = 0;
		gameObject.active = true;
		this.scale = scale;
		yScale = scale*0.2f;
		endYScale = scale*1.2f;
		// e.g. scale 2, yScaleM 1: height grows from 0.4 toward 2.4 while width stays 2.
		startScale = new Vector3(scale, yScale*yScaleM, scale);
		endScale = new Vector3(scale, endYScale*yScaleM, scale);
		myTransform.localScale = startScale;
		
		this.x = x;
		this.y = y;
		this.z = z;
		myTransform.position = new Vector3(x,y,z);
		transform.eulerAngles = new Vector3(0, angle, leanSide*45f);
	}
	
	public void Restart(float x, float y, float z, Color c1, Color c2, float lifeTime, float scale){
		
		color1 = c1;
		color2 = c2;

		time = lifeTime;
		sprite.SetColor(color1);
		counter = 0;
		gameObject.active = true;
		this.scale = scale;
		startScale = new Vector3(scale*0.4f, scale*0.4f, scale*0.4f);
		endScale = new Vector3(scale*3.3f, scale*3.3f, scale*3.3f);
		myTransform.localScale = startScale;
		
		myTransform.position = new Vector3(x,y,z);
		transform.LookAt(Camera.mainCamera.transform);
		transform.Rotate(0, 0, Random.value*360);
		
		this.x = x;
		this.y = y;
		this.z = z;
	}
	
    void Update () {
		t = Mathf.Clamp(Time.deltaTime, 0, 0.045f);
		counter += t;
		if(counter < time){
			m = counter/time;
			// Alpha stays 1 until m reaches about 0.17, then falls to 0 at the end.
			alphaM = Mathf.Clamp((1-m)*1.2f, 0, 1);
			
			color = color1*(1-m) + color2*(m);
			
			color.a = alphaM;
			sprite.SetColor(color);
			
			// Closes 5t of the remaining gap each frame, so the end scale is approached rather
			// than reached on a schedule.
			myTransform.localScale = Vector3.Lerp(myTransform.localScale, endScale, t*5);
		}
		else{
			gameObject.active = false;
		}
		
    }
}
