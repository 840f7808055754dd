/*
 * Pooled vapour puff with three trails that rises on an arc and fades out. Restart places and
 * activates it and loads arc speed, gravity, spin, scale change and lifetime. Update counts life
 * down, moves y, spins, rescales and trims the trails until life runs out, then disables the
 * trails and deactivates it.
 */
using UnityEngine;
using System;

public class GhostVapour : MonoBehaviour {
	public TrailRenderer trail1;
	public TrailRenderer trail2;
	public TrailRenderer trail3;
	
	private float maxTrailTime = 1f;
	
	private float lifeTime = 2;
	private float life = 2;

	private float x;
	private float y;
	private float z;
	
	protected float yI;
	
	private float arcYI;
	private float gravity = -7;
	
	private float t;
	
	private float worldXI;
	private float worldZI;
	
	private float yEuler;
	private float yEulerI;
	private float yEulerII;
	
	private float scale = 0.1f;
	private float scaleI = 0.1f;
	
	void Awake () {
		trail1.time = 0;
		trail1.enabled = false;
		trail2.time = 0;
		trail2.enabled = false;
		trail3.time = 0;
		trail3.enabled = false;
		gameObject.SetActiveRecursively(false);
	}
	
	public void Restart(float x, float y, float z, float yI, float gravity, float xI, float zI, float life, float rotateI, float scaleI){
		this.x = x;
		this.y = y;
		this.z = z;
		transform.position = new Vector3(x,y,z);
		trail1.enabled = true;
		trail2.enabled = true;
		trail3.enabled = true;
		trail1.time = 0;
		trail2.time = 0;
		trail3.time = 0;
		arcYI = yI;
		worldXI = xI;
		worldZI = zI;
		
		yEulerI = rotateI;
		// Spin speed starts at rotateI and gains a tenth of it each second, e.g. 100 deg/s becomes
		// 110 after one second.
		yEulerII = yEulerI*0.1f;
		yEuler = UnityEngine.Random.value*180;

		if(scaleI > 0){
			scale = 0.1f;
			this.scaleI = scaleI;
		}
		else if(scaleI < 0){
			scale = 2;
			this.scaleI = scaleI;
		}
		else
			scale = 1;
		
		this.gravity = gravity;
		
		lifeTime = this.life = life;
		
		gameObject.SetActiveRecursively(true);
	}
	
    void Update () {
		// Capping the step stops one slow frame from throwing the arc far ahead.
		t = Mathf.Clamp(Time.deltaTime, 0, 0.0667f);
		life -= t;
		
		if(life > 0){
			// Trail length follows the remaining life, capped at one second, so trails shrink to
			// nothing during the last second.
			trail1.time = Mathf.Clamp(life, 0, maxTrailTime);
			trail2.time = Mathf.Clamp(life, 0, maxTrailTime);
			trail3.time = Mathf.Clamp(life, 0, maxTrailTime);

			// e.g. arcYI 3 and gravity -7: it rises for about 0.43 s, then falls.
			y += (yI+arcYI)*t;
			arcYI += gravity*t;
			
			yEulerI += yEulerII*t;
			transform.Rotate(0, yEulerI*t, 0);
			
			transform.localScale = new Vector3(scale, scale, scale);
			scale += scaleI*t;
			
			transform.position = new Vector3(x, y, z);
			
		}
		else{
			trail1.time = 0;
			trail1.enabled = false;
			trail2.time = 0;
			trail2.enabled = false;
			trail3.time = 0;
			trail3.enabled = false;
			gameObject.SetActiveRecursively(false);
		}
    }
}
