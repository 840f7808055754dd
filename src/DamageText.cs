/*
 * Shows a short-lived floating text that starts hidden, is placed and shown by one of the Restart
 * overloads, and then drifts upward, fades and hides itself in Update. Each Restart sets the text,
 * colour and full alpha, resets the countdown and activates the object. The int overloads and
 * ContinueVampiric add onto a running total in number while the text is still visible, so quick
 * repeated hits show one combined value. Update clears that total when the countdown runs out.
 */
using UnityEngine;

[AddComponentMenu("Effect/Damage Text")]
public class DamageText : MonoBehaviour{
	private float counter;
	private float t;
	private SpriteText sprite;
	/// <summary>
	/// Running total shown by the accumulating overloads; Update sets it back to 0 when the text
	/// expires.
	/// </summary>
	private int number;
	
	/// <summary>
	/// Default lifetime in seconds; only the lifeTime overload of Restart uses a different value.
	/// </summary>
	private float time = 0.9f;
	protected float xScale;
	protected float yScale;
	protected float zScale = 1;
		 	
	/// <summary>
	/// Caches the prefab's scale so the overloads without scale arguments can restore it, and hides
	/// the object until a Restart shows it.
	/// </summary>
	private void  Awake (){
		sprite = GetComponent(typeof(SpriteText)) as SpriteText;
		gameObject.active = false;
		
		xScale = transform.localScale.x;
		yScale = transform.localScale.y;
		zScale = transform.localScale.z;
	}

	public void Restart (string text, float x, float y, float z, Color color){
		transform.position = new Vector3(x, y, z);
		counter = time;
		transform.localScale = new Vector3(xScale, yScale, zScale);
		
		sprite.Text = text;
		sprite.Alpha = 1.0f;
		sprite.Color = color;
		
		number = 0;
		gameObject.active = true;
	}
	
	public void Restart (string text, float x, float y, float z, Color color, float lifeTime){
		transform.position = new Vector3(x, y, z);
		counter = lifeTime;
		transform.localScale = new Vector3(xScale, yScale, zScale);
		
		sprite.Text = text;
		sprite.Alpha = 1.0f;
		sprite.Color = color;
		
		number = 0;
		gameObject.active = true;
	}
	
	/// <summary>
	/// The scale arguments arrive in y, x, z order but are applied as (xS, yS, zS).
	/// </summary>
	public void Restart (string text, float x, float y, float z, Color color, float yS, float xS, float zS){
		transform.position = new Vector3(x, y, z);
		counter = time;
		transform.localScale = new Vector3(xS, yS, zS);
		
		sprite.Text = text;
		sprite.Alpha = 1.0f;
		sprite.Color = color;
		
		number = 0;
		gameObject.active = true;
	}
	
	public void RestartVampiric (int extraHealth, float x, float y, float z, Color color, float yS, float xS, float zS){
		transform.position = new Vector3(x, y, z);
		counter = time;
		transform.localScale = new Vector3(xS, yS, zS);
		
		sprite.Text = "+"+extraHealth;
		sprite.Alpha = 1.0f;
		sprite.Color = color;
		
		number = extraHealth;
		gameObject.active = true;
	}
	
	/// <summary>
	/// While the text is still visible, the new amount is added and the running countdown is kept,
	/// so +5 then +3 shows "+8". If the text has expired, it starts fresh at +extraHealth with a
	/// full lifetime. The colour is not changed here.
	/// </summary>
	public void ContinueVampiric (int extraHealth, float x, float y, float z, float yS, float xS, float zS){
		transform.position = new Vector3(x, y, z);
		
		transform.localScale = new Vector3(xS, yS, zS);
		if(gameObject.active){
			number += extraHealth;
		}else{
			number = extraHealth;
			counter = time;
		}
		
		sprite.Text = "+"+number;
		sprite.Alpha = 1.0f;
		gameObject.active = true;
	}	
	
	/// <summary>
	/// Keeps the current position and scale. The sum carries on only while active, but the
	/// countdown restarts on every hit.
	/// </summary>
	public void Restart (int damage, Color color){
		counter = time;
		
		if(gameObject.active){
			number += damage;
		}else{
			number = damage;
		}
		
		sprite.Text = number.ToString();
		sprite.Alpha = 1.0f;
		sprite.Color = color;
		
		gameObject.active = true;
	}
	public void Restart (string text, Color color){
		counter = time;
		
		sprite.Text = text;
		sprite.Alpha = 1.0f;
		sprite.Color = color;
		
		gameObject.active = true;
	}
	/// <summary>
	/// Always adds to number, even when inactive; it still starts from 0 after an expiry, because
	/// Update clears it.
	/// </summary>
	public void Restart (int damage, float x, float y, float z, Color color){
		transform.position = new Vector3(x, y, z);
		
		counter = time;
		transform.localScale = new Vector3(xScale, yScale, zScale);
		
		number += damage;
		sprite.Text = number.ToString();
		sprite.Alpha = 1.0f;
		sprite.Color = color;
		
		gameObject.active = true;
	}
	/// <summary>
	/// Text and colour are left as they were; only placement, scale, countdown and alpha are reset.
	/// </summary>
	public void Restart (float x, float y, float z, float yS, float xS, float zS){
		transform.position = new Vector3(x, y, z);
		counter = time;
		transform.localScale = new Vector3(xS, yS, zS);
			
		number = 0;
		sprite.Alpha = 1.0f;
		
		gameObject.active = true;
	}
	
	public void SetupTextSheet (){
		sprite.Reset();
	}
	
	private void  Update (){
		// The step is capped at 0.0667 s so one long frame cannot eat much of the 0.9 s lifetime.
		t = Mathf.Clamp(Time.deltaTime, 0, 0.0667f);
		counter -= t;
		
		// In the last 0.2 s, alpha = counter*5 falls from 1 to 0; at counter 0.1 it is 0.5.
		if(counter < 0.2f){
			if(counter <= 0){
				number = 0;
				gameObject.active = false;
			}else{
				sprite.Alpha = counter*5;
			}
		}
		
		// Moves t units along the object's own up axis, so the text rises about one unit per
		// second.
		transform.Translate(0, t, 0);
	}
}
