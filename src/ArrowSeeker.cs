using UnityEngine;

[AddComponentMenu("Projectiles/Arrow Seeker")]
public class ArrowSeeker : Arrow {
	
	
	/// <summary>
	/// Plain seekers run no per-frame effects and never retarget mid-flight.
	/// </summary>
	protected override void RunEffects () {
	}
	
	
	protected override void DeathEffect () {
		effectsController.MakeSparkBlast (x, y, z, 0f, Vector3.up *2, 2f, 4, new Color(1, 0.7f, 0, 1));
		meshRenderer.enabled = false;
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
				// Trail grows at one unit per second until trailTime.
				trail.time 		+= t;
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
					RunMovement();
					FindTargetUnit();
					//Update the flying position
					if (targetUnit != null) {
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
			}
		
		} else {
			//Fade out effect
			fadeTime 			-= t;
			
			//At the end, disable the object
			if (fadeTime <= 0) {
				// Unlike the savage arrow, this one has no life countdown; it disappears only
				// after a collision or fade.
				gameObject.active = false;
			}
		}
		}
	
}
