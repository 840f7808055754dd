using UnityEngine;

[AddComponentMenu("Projectiles/Arrow Seeker")]
public class ArrowSavage : Arrow {
	public Transform glowObject;
	/// <summary>
	/// Starting speed; AdjustProjectileInfo copies the current speed into seekSpeed and then resets
	/// speed to this value.
	/// </summary>
	protected float baseSpeed = 4.5f;
	
	protected override void Setup () {
		base.Setup();
		
		//Default values for this class
		speed = baseSpeed = 4.5f;
		lifeTime = 4.0f;
		sparkColor = new Color (0, 0.8f, 0, 0.7f);
	}
	
	/// <summary>
	/// Each launch re-arms seeking, clears splits and restarts the trail and glow, so a reused
	/// arrow keeps no state from its last flight.
	/// </summary>
	protected override void AdjustProjectileInfo () {
		//Reset the speed and seeking for the 'default' arrows
		seeking = true;
		seekSpeed = speed;
		seekAmount = 45; 
		speed = baseSpeed;
		
		//Search for near enemy
		FindTargetUnit();

		//Seeker arrows do not split into 3
		splits	= 0;
		
		//Disable the trail for now
		trail.enabled 	= false;
		trail.time 		= 0;
		trailTime	 	= 1;
		
		//Add a savage glow
		glowObject.localScale = Vector3.one;
		glowObject.gameObject.active = true;
		
		// Life counts down in Update; once below zero the arrow starts fading instead of being
		// disabled at once.
		life = lifeTime;
	}
	
	
	protected override void RunEffects () {
		if (targetUnit == null) {
			// Retries the target search only after 0.3 s without a target; the counter is not
			// reset here, so later frames keep retrying every frame.
			effectsCounter 	+= t;
			if (effectsCounter > 0.3f) {
				seeking = true;
				FindTargetUnit();
			}			
		}
	}
	
	protected override void DeathEffect () {
		effectsController.MakeSparkRing (x, y, z, sparkColor, sparkColor, 0.18f, 0.5f);
		effectsController.MakeSparkBlast (x, y, z, 0f, Vector3.up * 2, 5f, 8, new Color(0, 1, 0, 1));
		meshRenderer.enabled = false;
	}
	
	/// <summary>
	/// Searches 60 units first, then 365; enemiesStruck is passed so a chain never picks an enemy
	/// it already hit.
	/// </summary>
	protected override void FindTargetUnit () {
		//First try to find close targets
		targetUnit = map.FindEnemy(x, z, flyingAngle, 60f, enemiesStruck);

		//If we didn't find anything, then increase the range
		if (targetUnit == null) {
			targetUnit = map.FindEnemy(x, z, flyingAngle, 365f, enemiesStruck);
			//If even then we didn't find anything, then turn off the seeking
			if (targetUnit == null) {
				// With no target in either range the arrow flies straight until RunEffects finds
				// one.
				seeking = false;
			}
		}
	}
	
	protected override void Update () {
		//We need to limit the time in case the game hangs to avoid enemies jumping trough walls
		//due to high velocity
		t = Mathf.Clamp(Time.deltaTime, 0, 0.05f);
		
		if (!released)
			return;

		//Fading effect
		if (!fading) {
			//Make the trail bigger over time
			if (trail.time < trailTime) {
				trail.enabled 	= true;
				// Grows at twice the rate of the plain seeker, so the trail reaches trailTime 1 in
				// about 0.5 s.
				trail.time 		+= t * 2f;
			}
			
			//Calculate positions over time
			xIT = xI * t;
			zIT = zI * t;			
			
			//If we have collisions, we will die
			if (CheckCollisionsWithEnemies() || CheckCollisionsWithWalls() || CheckCollisionsWithUsableObjects()) {
				//Now check if our arrow can chain damage to more enemies
				if (chains > Random.value &&  (xHit != 0 || zHit != 0)) {
					//We can chain the damage
					xHit = 0;
					zHit = 0;
					//Reset the damage to lessen after each chain
					damageObject = new DamageObject(damageObject, 1.0f - (1.0f / (chains + 1)));
					//Reduce the chain counter
					chains--;
					// Moves past the struck enemy before retargeting so the next check does not
					// hit the same spot.
					RunMovement();
					FindTargetUnit();
					//Update the flying position
					if (targetUnit != null) {
						// Converts the radian angle to degrees and subtracts 90 so it matches the
						// heading used by Point2OnCircle and eulerAngles.
						float angle = Math.GetAngle(x - targetUnit.x , (targetUnit.z - z)) * 180/Mathf.PI - 90;		
				 		flyingAngle 		= angle;
					 	Vector2 speedVector = Math.Point2OnCircle(flyingAngle * Mathf.PI/180,speed);
						xI = speedVector.x;
						zI = speedVector.y;
						transform.eulerAngles = new Vector3 (0, flyingAngle, 0);
					}
				} else {
					//Cant chain anymore = death
					DeathEffect	();
					Death( );
				}
			}
			else {
				//No collisions
				RunMovement();
				RunEffects();
				RunSeeking();
				
				//Update the rotation if we are seeking (it won't rotate otherwise)
				if (seeking) {
					transform.eulerAngles = new Vector3 (0, flyingAngle, 0);
				}
				
				CheckVisible();
				life 	-= t;
				if (life < 0) {
					fading 				= true;
					meshRenderer.enabled = false;
					//Add another ring
					effectsController.MakeSparkRing (x, y, z, sparkColor, sparkColor, 0.18f, 0.3f);
				}
				
				//Increase the speed over time
				speed 			+= t * 3;
				seekAmount	 	+= t * 25;
			}
		
		} else {
			//Fade out effect
			fadeTime 			-= t;
			// Glow shrinks with the remaining fade time, from full size at 1 down to zero.
			glowObject.localScale = fadeTime * Vector3.one;
			trail.time = fadeTime - t;
			
			//At the end, disable the object
			if (fadeTime <= 0) {
				// Deactivated rather than destroyed so the object can be restarted later.
				gameObject.SetActiveRecursively(false);
			}
		}
		}
}
