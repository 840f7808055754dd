using UnityEngine;

[AddComponentMenu("Projectiles/Projectile Boulder")]
public class BoulderToss : Projectile {

	
    public Color color;
	public float gravity 	= -14;		//used for throw itens that should be affected by gravity
	
	
	protected bool falling 	= false;
	protected bool fading 	= false;
	
	
	protected float trailTime 	= 1;
	protected float fadeTime	= 1;
	
	
	protected override void Setup () {
		//This are projectile defaults that can be changed by spawners

		radius	= 0.45f;
		// Poison attack; the -3 is passed through unchanged.
		attackObject = new AttackObject(-3, ElementType.Poison);
    }
	
	public override void Restart (ProjectileInfo projectileInfo, DamageObject dObject, Transform castingObject, Vector3 position, float angle, bool releaseImmediately, float chargeAmount) {
		//Setup the arrow damage and position and speed
		if (!releaseImmediately) {
			transform.parent 		= castingObject;
			released				= false;
		} else {
			transform.parent 		= null;
			speedVector 			= Math.Point2OnCircle(angle/180  * Mathf.PI, speed);
			xI						= speedVector.x;
			zI						= speedVector.y;
			released				= true;
			PlaySoundRelease();
		}
		
		damageObject		= dObject;
        info				= projectileInfo;
		x 					= position.x;
		z					= position.z;
		y					= position.y;
		transform.position 	= new Vector3(x, y, z);
		transform.eulerAngles = new Vector3(90, angle + 90, 0);
		gameObject.active 	= true;
		fading				= false;
		// Upward start speed of 5 against gravity -14 gives an arc of about 0.7 s before landing
		// at y 0.
		yI					= 5;		//make sure the boulder goes up first
		falling				= false;
	}
	
	public override void Release (float angle) {
		base.Release (angle);
		transform.eulerAngles = new Vector3(90, angle, 0);
	}
	
	protected override void RunEffects () {
		//Rotate over time
		transform.Rotate(500*t, 0* t, 0* t);
		effectsCounter += t;
		if (effectsCounter > 0.0667f) {
			effectsCounter -= 0.0667f;
		}
	}
	
	protected override void DeathEffect () {
		effectsController.MakeExplosionEffect(x, y + 0.9f, z, 0.5f, flyingAngle, 1.3f, Color.white, EffectType.Explosion);
		fadeTime		 = 0;
		effectsController.MakeSparkBlast (x, 1, z, 2f, Vector3.up *5, 6f, 30, new Color(1, 0.4f, 0, 1));
		effectsController.MakeRockChunks (x, y + 1f, z, 4);
		// Area damage of radius 3 is applied where the boulder lands or hits.
		map.DamageArea(damageObject, attackObject, x, z, 3, true, true);		
		map.Shake(7f, 20f);
	}
	
	protected override bool CheckCollisionsWithEnemies () {
		if (map.CheckProjectileCollisionsWithEnemies (x, y, z, xI, zI, radius, flyingAngle, info, damageObject, attackObject, 1.0f)) {
	   		//Gain energy for the hero if cool stuff happened
				hero.energy	+= energyBonus;
				
		    PlaySoundHitTerrain();		    
    		return true;
		}
		return false;
	}

    protected override bool CheckCollisionsWithWalls () {
		//Check for collisions uniquely on the walls
		if (map.CheckProjectileCollisionsWithWalls (x, z, ref xIT, ref zIT, radiusWalls)) {
			PlaySoundHitTerrain();
			return true;
		}
		return false;
	}
    
    protected bool CheckCollisionsWithHero () {
    	if (map.CheckProjectileCollisionsWithHero (x, y, z, xI, zI, radius, flyingAngle, info, damageObject, attackObject)) {
    		PlaySoundHit();
    		return true;
    	}
    	return false;
    }

	protected override void Update () {
		//We need to limit the time in case the game hangs to avoid projectilies glitching
		t = Mathf.Clamp(Time.deltaTime, 0, 0.05f);
		
		if (!released)
			return;
			
		//Define the speeds, using gravity
		if (!fading) {
	        // At ground height it explodes over ground tiles; elsewhere it keeps falling and fades
	        // out without damage.
	        if (y <= 0 && !falling) {
		        if (map.IsTileGround(x, z)) {
		        	PlaySoundHitTerrain();
		            DeathEffect();
		            fading = true;
		        } else {
		            falling = true;
		        }
	        } else {
	            yI                  += gravity * t;
	            y                   += yI * t;
	        }
			
			//Calculate positions over time, using total distance or x, z
			xIT = xI * t;
			zIT = zI * t;
			
        // && binds tighter than ||, so walls stop the boulder even while falling, but the hero is
        // only hit before it falls.
        if (!falling && CheckCollisionsWithHero() || CheckCollisionsWithWalls()) {
                DeathEffect	();
                fading  = true;
				x += xIT;
				z += zIT;
		}
            else {
				x += xIT;
				z += zIT;
				transform.position 	= new Vector3(x, y, z);
				RunEffects();
			}
		
		// A falling boulder disappears after fadeTime without exploding.
		if (falling) {
		    fadeTime			-= t;
		    
		    //At the end, disable the object
			if (fadeTime <= 0) {
				gameObject.active = false;
			}
		}
        } else {
			fadeTime			-= t;
			
			//At the end, disable the object
			if (fadeTime <= 0) {
				gameObject.active = false;
			}
		}
	}
}
