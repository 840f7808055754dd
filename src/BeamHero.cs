/*
 * Hero beam whose charge never drops below 0.35, drawn with magic particles and smoke; each
 * effectsRate tick while released, it sets the damage multiplier from charge and damages a line
 * that widens with charge.
 */
using UnityEngine;

public class BeamHero : Beam {
	
	
	protected override void Awake () {
		base.Awake();
		effectsRate = 0.0667f;
	}
	
	/// <summary>
	/// Maps 0..1 onto 0.35..1, e.g. 0 gives 0.35 and 0.5 gives 0.675; after release Update feeds it
	/// the remaining-life fraction, so the floor still holds.
	/// </summary>
	public override void SetCharge (float chargeAmount) {
		//Min charge is 0.35
		charge = 0.35f + chargeAmount * 0.65f;
			
		//Make the effect bigger with charge
		float ballChargeFactor = Mathf.Clamp(charge*0.5f, 0, 1);
		// Charging and released balls use different formulas; with charge 1 and ballScale 2.5 the
		// inner ball is 0.875 while charging and 1.245 once released.
		if (!released) {
			ballInner.localScale = Vector3.one * (ballChargeFactor * ballScale * 0.5f + 0.25f);
			ballOuter.localScale = Vector3.one * (ballChargeFactor * ballScale * 0.6f + 0.35f);
		} else {
			ballInner.localScale = Vector3.one * (ballChargeFactor * ballScale * 0.9f + 0.12f);
			ballOuter.localScale = Vector3.one * (ballChargeFactor * ballScale * 1.1f + 0.2f);
			
		}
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
				
				effectsController.MakeSparkMagicParticles(x, y, z, 0f, 0f, 0f, 1.5f * charge, -5.0f, 	0.15f + 0.2f * charge, 0.45f, 6);
			}
		} else {
			// Multiplying by 3 keeps full width until the last third of life, e.g. a life fraction
			// of 0.2 gives 0.6.
			float lifeFactor				= Mathf.Clamp((life / lifeTime) * 3f, 0, 1);
			beamInner.localScale 			= new Vector3(beamScale * lifeFactor * 0.7f, yScale, beamScale  * lifeFactor * 0.7f);
			beamOuter.localScale 			= new Vector3(beamScale * lifeFactor, yScale, beamScale * lifeFactor); 
			
			beamInnerLowerLeft 				-= Vector2.up * t * 4.6f;
			beamOuterLowerLeft 				-= Vector2.up * t * 3.0f;
			
			beamInner.renderer.material.SetTextureOffset ("_MainTex", beamInnerLowerLeft);
			beamOuter.renderer.material.SetTextureOffset ("_MainTex", beamOuterLowerLeft);
				
			effectsCounter	+= t;
			if (effectsCounter >= effectsRate) {
				effectsCounter 	-= effectsRate;

				effectsController.MakeSparkMagicParticles(x, y, z, 0f, 0f, 0f, 1.5f * charge, -5.0f, 		0.1f + 0.2f * charge, 	0.25f + 0.25f * charge, 2);
				effectsController.MakeSparkMagicParticles(x, y, z, xI * 1f, 0f, zI * 1f, 1.2f * charge, 1f, 	0.2f, 					0.2f + charge * 0.2f, xDist, zDist, 5);
				
				effectsController.MakeSmokeEffect(xHit + Random.value * 0.5f - 0.25f, y + Random.value * 0.5f - 0.25f, zHit + Random.value * 0.5f - 0.25f, 1.1f, 0, 0.5f, new Color(0.7f, 0f, 1f), EffectType.Smoke);
				
				// Damage falls with charge as the beam decays, but never below 0.35 times.
				damageObject.damageM = charge;
				//Make sure we are damaging enemies all the time
				DealDamage();
			}
		}
	}
	
	
	/// <summary>
	/// Width runs from 0.54 to 0.8 because charge stays between 0.35 and 1.
	/// </summary>
	public override void DealDamage () {
		//Make sure we are damaging enemies all the time
		map.DamageLine(damageObject, attackObject, x, z, flyingAngle, xI, zI, xDist, zDist, 0.4f + 0.4f*charge, false, true, null);		
	}
}
