using UnityEngine;

[AddComponentMenu("Projectiles/Beam")]
public class Beam : Projectile {
	public Transform beamInner;
	public Transform beamOuter;
	public Transform ballInner;
	public Transform ballOuter;
	public float ballScale		= 2.5f;
	public float beamScale		= 2.0f;
	public float maxDistance 	= 50.0f;
	
	
	
	protected float xDist;
	protected float zDist;
	protected float yScale = 1;
	protected float zScale = 1;
	protected float xScale = 1;
	
	protected Vector2 beamInnerLowerLeft 	= Vector2.zero;
	protected Vector2 beamOuterLowerLeft 	= Vector2.zero;
	
	/// <summary>
	/// Beam is restarted from a pool: unreleased beams charge while parented to the caster,
	/// released beams measure their length at once.
	/// </summary>
	public override void Restart (ProjectileInfo projectileInfo, DamageObject dObject, Transform castingObject, Vector3 position, float angle, bool releaseImmediately, float chargeAmount) {
		//Set the variables from the method
		damageObject	= dObject;
		x = position.x;
		z = position.z;
		y = position.y;
		
		//Move the arrow there
		transform.position 		= new Vector3(x, y, z);
		
		//Search for near enemy
		AdjustProjectileInfo();
		
		//Figure out the initial data
		SetProjectileAngle(angle);
		// Life is set here, then rescaled by charge in Release.
		life = lifeTime;
		
		
		
		//Attach to the hero as a child until it gets released
		if (!releaseImmediately)
		{
			//Initialize the beam
			transform.parent = castingObject;
			released = false;	
			PlaySoundCharge();	
			SetCharge(chargeAmount);
			//Nulify the beam since it should be charging
			beamInner.gameObject.active = false;
			beamOuter.gameObject.active = false;
		} else {
			//This beam should be released immediately
			transform.parent = null;
			released = true;
			SetCharge(chargeAmount);
			//Continue with the release
			Release(angle);
		}
		
		//Store as a lastSpawnObject
		info						= projectileInfo;
		
		//Show the beam
		ballInner.gameObject.active = true;
		ballOuter.gameObject.active = true;
		gameObject.active 	= true;
	}
	
	public override void SetCharge (float chargeAmount) {
		charge = chargeAmount;
			
		//Make the ball effect bigger with charge
		ballInner.localScale = Vector3.one * (charge * ballScale + 0.1f);
		ballOuter.localScale = Vector3.one * (charge * ballScale * 1.15f + 0.2f);
	}
	
	public override void Release (float angle) {
		StopSoundCharge();
		//First detach from the hero, so it doesn't stay with him
		transform.parent	= null;
		SetProjectileAngle(angle);
		// Beam duration scales with charge: lifeTime 2 at charge 0.5 lasts 1 s.
		life				= (lifeTime * charge);
		released			= true;
		PlaySoundRelease();		
		
		//Setup the movement
		x				= transform.position.x;
		z				= transform.position.z;
		y				= transform.position.y;
		flyingAngle		= angle;
		speedVector 	= Math.Point2OnCircle(flyingAngle * Mathf.PI/180,speed);
		xI				= speedVector.x;
		zI				= speedVector.y;
		
		//Figure out the distance to the wall start point			
		bool wallStartPointFound 	= false;
		float distance				= 0;
		xHit					= x;
		zHit					= z;
		// Steps forward 0.05 of the velocity per step until a wall is met or maxDistance is
		// reached, so the beam ends at the wall.
		while (!wallStartPointFound && distance < maxDistance) {
			xHit += xI * 0.05f;
			zHit += zI * 0.05f;
			distance += 0.1f;
			if (map.ConstrainPointToWalls(ref xHit, ref zHit, 0.3f)) {
				wallStartPointFound = true;
			}
		}
		//Calculate the distance
		xDist = xHit - x;
		zDist = zHit - z;
		
		//Make it bigger
		float maxDist			= Mathf.Sqrt(xDist * xDist + zDist * zDist);
		// Beam length goes into the y scale, so the beam mesh must be modelled along its local y
		// axis.
		yScale					= maxDist;
		xScale					= 0.4f;
		zScale					= 0.4f;
		//Determine the beam size
		beamInner.localScale 	= new Vector3(xScale * 0.7f,maxDist, zScale * 0.7f);
		beamOuter.localScale 	= new Vector3(xScale, maxDist, zScale); 
		
		
		//Make it visible
		gameObject.SetActiveRecursively (true);
	}
		
		
	protected override void RunEffects () {
		if (!released) {
			//Make the beam roll forward
			float t2 = charge * t;
			
			//Rotate the inner and outer ball
			ballInner.Rotate(12 * t2, 25 * t2, 45 * t2);
			ballOuter.Rotate(9 * t2, 14 * t2, 23 * t2);			
			
			effectsCounter	+= t;
			if (effectsCounter >= effectsRate) {
				effectsCounter 	-= effectsRate;

				x					= transform.position.x;
				y					= transform.position.y;
				z					= transform.position.z;
				
				effectsController.MakeSparkFireParticles(x, y, z, 0f, 0f, 0f, 4.5f * charge, -6.0f, 0.3f + 0.4f * charge, 0.4f, 8);
			}
		} else {
			// Beam thickness shrinks from full width to zero as life runs out.
			float lifeFactor				= Mathf.Clamp(life / lifeTime, 0, 1);
			beamInner.localScale 			= new Vector3(beamScale * lifeFactor * 0.7f, yScale, beamScale  * lifeFactor * 0.7f);
			beamOuter.localScale 			= new Vector3(beamScale * lifeFactor, yScale, beamScale * lifeFactor); 
			
			// The inner texture scrolls faster than the outer one, giving a layered flow.
			beamInnerLowerLeft 				-= Vector2.up * t * 4.6f;
			beamOuterLowerLeft 				-= Vector2.up * t * 3.0f;
			
			beamInner.renderer.material.SetTextureOffset ("_MainTex", beamInnerLowerLeft);
			beamOuter.renderer.material.SetTextureOffset ("_MainTex", beamOuterLowerLeft);
				
			effectsCounter	+= t;
			if (effectsCounter >= effectsRate) {
				effectsCounter 	-= effectsRate;
				
				effectsController.MakeSparkFireParticles(x, y, z, 0f, 0f, 0f, 4.5f * charge, -6.0f, 0.2f + 0.4f * charge, 0.15f + 0.45f * charge, 2);
				effectsController.MakeSparkFireParticles(x, y, z, xI, 0f, zI, 1.5f * charge, 1f, 0.2f, 0.3f + charge * 0.4f, xDist, zDist, 3);
				effectsController.MakeFireEffect(xHit + Random.value * 0.5f - 0.25f, y + Random.value * 0.5f - 0.25f, zHit + Random.value * 0.5f - 0.25f, 0.4f, Random.value*360, 0.6f + 0.5f * charge, Color.white, EffectType.Fire);
				
				//Make sure we are damaging enemies all the time
				DealDamage();
			}
		}	
	}
	
	public override void DealDamage () {
		//Make sure we are damaging enemies all the time - for all beam brothers the same
		map.DamageLine(damageObject, attackObject, x, z, flyingAngle, xI, zI, xDist, zDist, 2 * charge, true, true, null);		
	}
	
	protected override void Update () {
		//We need to limit the time in case the game hangs to avoid projectilies glitching
		t = Mathf.Clamp(Time.deltaTime, 0, 0.0667f);
		
		if (!released) {
			//Update effects			
			RunEffects();
		} else {		
			//Update effects
			RunEffects();
			//Gradually decrease the charge
			float lifeFactor = Mathf.Clamp(life / lifeTime, 0, 1);
			// Charge follows the remaining life, so the ball shrinks while the beam fires.
			SetCharge(lifeFactor);
			
			//Gradually decrease the life
			life 					-= t;
			
			//Destroy self if optional lifetime is completed
			if (life <= 0) {
				// Deactivated for reuse rather than destroyed.
				gameObject.SetActiveRecursively (false);
			}
	
		}
	}
}
