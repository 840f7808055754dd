using UnityEngine;

[AddComponentMenu("Projectiles/Blade Wave")]
public class BladeWave : Projectile {
	private float time;
	
	private float xDiff;
	private float zDiff;
	
	private float newXI;
	private float newZI;
	private float dist;
	
	/// <summary>
	/// Default spin; SetRotationVector replaces it.
	/// </summary>
	private Vector3 rotationVector 	= new Vector3(150, 111, 896);
	
	public float waveSeekAmount 	= 0.5f;
	
	protected int variation			= 1;		//This is used by waves to make the second wave rotate differently
	
	protected float maxCharge	= 1.0f;
	
	protected override void Awake () {
		base.Awake();
	}
	
	
	protected override void Setup () {
		seeking					= true;
		effectsRate				= 0.057f;
		radius					= 0.6f;
	}
	
	public override void Restart (ProjectileInfo projectileInfo, DamageObject dObject, Transform castingObject, Vector3 position, float angle, bool releaseImmediately, float chargeAmount) {
		// Blade waves are always released immediately, whatever the caller asked.
		if (!releaseImmediately)
			releaseImmediately	= true;
		
		//On regular restarts do the shared activities
		base.Restart (projectileInfo, dObject, castingObject, position, angle, releaseImmediately, chargeAmount);
		if (map == null)
			map								= SingletonLoader.GetMap();
		
		//Setup the wave launcher ourselves
		targetUnit		= null;
		// Random sign, -1 or 1, so successive waves tilt to opposite sides.
		variation		= Random.Range(0, 2) *2 -1;		//This is used by waves to make the second wave rotate differently
		time			= 0;
		life			= 2.0f;
		FindTargetUnit();
		
		
		//Set the wave charge
		charge			= chargeAmount;
		maxCharge		= charge;
		
		//Attach the breath to the caster		
		if (castingObject != null) {
			transform.position 			= castingObject.position - (Vector3.up * 0.2f);
		} else {
			transform.position 			= position;
		}
		
		// Starts slightly ahead along the velocity so the first hit check is not at the caster.
		x					= transform.localPosition.x + xI * 0.15f;
		z					= transform.localPosition.z + zI * 0.15f;
		y					= transform.localPosition.y;
		// Full counter, so a wave object is made on the first effect tick.
		effectsCounter		= effectsRate;
		hitId				= -1;
		
		
		seeking				= true;
	}
	
	public override void SetAttackObject (AttackObject heroAttackObject) {
		base.SetAttackObject(heroAttackObject);
		attackObject.type 	= ElementType.Lightning;
	}
	
	public override void SetRotationVector (bool clockwise) {
		transform.eulerAngles = new Vector3(0, flyingAngle, 0);
		
		//Determine the rotation
		if (clockwise) {
			rotationVector			= new Vector3((Random.Range(0, 2) *2 -1) * 131, -(1010 + Random.value * 250), 56 + Random.value * 111);
		} else {
			rotationVector			= new Vector3((Random.Range(0, 2) *2 -1) * 131, 1010 + Random.value * 250, 56 + Random.value * 111);
		}
	}
	
	public override void SetCharge (float chargeAmount) {
		charge 					= chargeAmount;
		// Damage 0.6 to 2.1 times for charge 0 to 1, and life 1.0 to 2.4 s.
		damageObject.damageM 	= 0.6f + (1.5f * charge);
		life					= 1.0f + charge * 1.4f;
	}
	
	public override void Release (float angle) {
		FindTargetUnit();
	}
	
	protected override void RunEffects () {		
		// Each tick drops a damaging wave object along the path, flipping the side it tilts to.
		effectsCounter			+= t;
		if (effectsCounter >= effectsRate) {
			xIT				= xI * t;
			zIT				= zI * t;
			map.ConstrainVelocityToWalls(ref xIT, ref zIT, x,z, 0.4f);
			flyingAngle 	= Math.GetAngle(-xIT, zIT) - Mathf.PI/2;
			MakeWaveObject();
			effectsCounter   -= effectsRate;
			
			variation *= -1;
		}
	}

	protected virtual void MakeWaveObject () {
		//Do the damage
		map.DamageArea(damageObject, attackObject, x,z, 1.6f * damageObject.areaOfEffectM, false, true);
			
		// Visual size follows sin of the remaining charge fraction, peaking at about 0.58 of the
		// max charge.
		effectsController.MakeBladeWave(x, z, flyingAngle + (Random.value * 0.2f + 0.45f)*variation, 0.45f + Math.Sin(charge/maxCharge * 2.7f) * 0.75f);
		
		effectsController.MakeSparkBlast (x, 0, z, 0.2f, Vector3.up *4, 4f, 5, Color.red);
	}
	
	protected override void DeathEffect () {
	}
	
	protected override void Update () {
		//We need to limit the time in case the game hangs to avoid projectilies glitching
		t = Mathf.Clamp(Time.deltaTime, 0, 0.0334f);
		
		RunEffects();
		
		if (!released) {
			Debug.LogError("Why not released ?");
			return;
		}
		
		//Gradually decrease the charge
		charge -=t * 1.5f;
		
		if (charge <= 0) {
			life = 0;
		}
		else
		{
			SetCharge(charge);
		}

		//Gradually decrease the life
		if (life > 0) {
			time += t;
			//Redirect wave to the hit
			if (targetUnit != null) {
				xDiff	= targetUnit.x - x;
				zDiff	= targetUnit.z - z;
			} else {
				charge -= t * 0.32f;
				xDiff	= xI;
				zDiff	= zI;
			}
			
			dist 	= Mathf.Sqrt(xDiff * xDiff + zDiff * zDiff);
			if (dist > 0f) {
				newXI	= xDiff / dist * speed;
				newZI	= zDiff / dist * speed;
			} else {
				newXI	= 0f;
				newZI	= 0f;
			}
			
			// Blends the velocity toward the target by waveSeekAmount * t per frame instead of
			// turning instantly.
			xI = xI * (1f-t * waveSeekAmount) + newXI * t * waveSeekAmount;
			zI = zI * (1f-t * waveSeekAmount) + newZI * t * waveSeekAmount;
			
			//Calculate positions over time, using total distance or x, z
			xIT = xI * t;
			zIT = zI * t;			
			
			if (CheckCollisionsWithEnemies()) {
				//Reset the last enemy struck list and remove the last enemy from it
				if (enemiesStruck.Count > 1) {
					enemiesStruck.RemoveAt(0);
				}
				
				DeathEffect	();
				// Each enemy hit costs 0.06 charge and retargets; below that the wave runs out
				// through the drain.
				if (charge > 0.06f) {
					SetCharge(charge - 0.06f);
					flyingAngle 	= Math.GetAngle(-xI, zI)/Mathf.PI * 180 - 90;
					FindTargetUnit();
				}
			}
			//Make sure the wave doesn't go through walls
			map.ConstrainVelocityToWalls(ref xIT, ref zIT, x,z, 0.4f);
			x 					+= xIT;
			z 					+= zIT;
			transform.position 	= new Vector3(x, y, z);

		}else {
			gameObject.SetActiveRecursively (false);
		}
	}
}
