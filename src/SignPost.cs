/*
 * A clickable sign post. When used with no enemy within 5 units, it plays a sound, sends up yellow
 * particles and wobbles about its X axis before settling. Start puts it on the Ground layer with a
 * 4.6 radius sphere collider and a Clickable, and keeps its position and services. ActivateObject
 * enables the component and kicks the wobble. Update runs a damped spring and disables the
 * component again once it settles. Level-exit posts show the next level's description as their
 * text.
 */
using UnityEngine;

[AddComponentMenu("Level Generation/Sign Post")]
public class SignPost: NotificationObject {
	
public AudioClip useSound;
public bool levelExitsignPost;
	
	protected float xWobble;
	protected float xWobbleI;
	protected float xWobbleDiff;
	
	protected EffectsController effectsController;
	protected Map map;
	protected float angle;
	
	protected bool destroyed;
	
	private float x;
	private float z;
	
	protected Sound sound;
	
	protected override void Start(){
		base.Start();
		angle = transform.eulerAngles.y;
		gameObject.layer = LayerMask.NameToLayer("Ground");
		SphereCollider col = this.gameObject.AddComponent(typeof(SphereCollider)) as SphereCollider;
		col.radius = 4.6f;
		effectsController = SingletonLoader.GetEffectsController();
		map = SingletonLoader.GetMap();
		gameObject.AddComponent(typeof(Clickable));
		if (levelExitsignPost){
			notificationText = GameController.GetFollowingLevelDescription();
		}
		// The position is read once, here; the enemy check in ActivateObject keeps using it even
		// if the post moves.
		x = transform.position.x;
		z = transform.position.z;
		sound = SingletonLoader.GetSound();
	}
	
	
	protected override void ActivateObject(){
		// While an enemy is within 5 units of the post, use is ignored entirely.
		if (!map.IsEnemyWithin(x, z, 5)){
		enabled = true;
		base.ActivateObject();
		// Enabling the component lets Update run, and a speed of -115 starts the swing from rest.
		xWobbleI = -115;
		if (useSound != null && sound != null){
				sound.PlaySoundEffect(useSound, 0.4f);
		}
		
		Color vivid = Color.yellow;
		
		effectsController.MakeHolyParticles(transform.position.x, transform.position.y + 1.3f, transform.position.z, 0.45f, Vector3.up, 20, vivid);
		}
	}
	
	public virtual void UseForced(){
		ActivateObject();
	}
	
	protected override void DeactivateObject(){}
	protected override void RunObject(){}
	
	protected override void Update(){
		base.Update();
		// A damped spring stepped by the base class's t. The angle moves by its speed, a restoring
		// term of -5 times the angle scaled by 24t pulls the speed back, and the speed shrinks by
		// 1-4t. From rest with t 0.02: the angle becomes -2.3, the speed -115 + 5.52 = -109.48,
		// then times 0.92 it is about -100.7.
		xWobble += t * xWobbleI;
		
		xWobbleDiff = -xWobble * 5;
		
		
		xWobbleI += xWobbleDiff*t * 24;
		xWobbleI *= 1-t*4;
		
		// Stops once useDelay has run out and both the angle (below 0.1) and the speed (below 1)
		// are small. It then snaps both to zero and disables the component until the next
		// activation.
		if (useDelay <= 0 && Mathf.Abs(xWobble) < 0.1f && Mathf.Abs(xWobbleI) < 1){
			xWobble = 0;
			xWobbleI = 0;
			enabled = false;
		}
		// The yaw from Start is kept and Z is zeroed; only X carries the wobble, in degrees.
		transform.eulerAngles = new Vector3(xWobble, angle, 0);
	}
	
public void DestroySelf(){
effectsController = null;
	if (!destroyed){
		destroyed = true;
		effectsController = null;
	}
}
}
