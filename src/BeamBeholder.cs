/*
 * Beam variant that swaps fire effects for colored sparks and smoke tinted by sparkColor, plays
 * quieter sounds and damages a narrower line that is also given targetUnit; the base Restart,
 * Release and Update flow is unchanged.
 */
using UnityEngine;

[AddComponentMenu("Projectiles/Beam")]
public class BeamBeholder : Beam {
	public Color sparkColor = Color.white;
	
	
	
	protected override void PlaySoundCharge () {
		if (projectileSound.charge != null) {
			sound.PlaySoundEffect(projectileSound.charge, 0.4f);
		}
	}
	
	protected override void PlaySoundRelease () {
		if (projectileSound.release != null) {
			sound.PlaySoundEffect(projectileSound.release, 0.6f);
		}
	}
	
	/// <summary>
	/// Ball grows linearly with charge; with ballScale 2.5 and charge 1 the inner ball is 2.6 and
	/// the outer 3.075.
	/// </summary>
	public override void SetCharge (float chargeAmount) {
		charge = chargeAmount;
			
		//Make the ball effect bigger with charge
		ballInner.localScale = Vector3.one * (charge * ballScale + 0.1f);
		ballOuter.localScale = Vector3.one * (charge * ballScale * 1.15f + 0.2f);
	}
	
	/// <summary>
	/// Line width is 0.9 times charge, under half the base beam's 2 times charge.
	/// </summary>
	public override void DealDamage () {
		//Make sure we are damaging enemies all the time - for all beam brothers the same
		map.DamageLine(damageObject, attackObject, x, z, flyingAngle, xI, zI, xDist, zDist, 0.9f * charge, true, false, targetUnit);		
	}
	
	protected override void RunEffects () {
		if (!released) {
			float t2 = charge * t;
			
			//Rotate the inner and outer ball
			ballInner.Rotate(12 * t2, 25 * t2, 45 * t2);
			ballOuter.Rotate(9 * t2, 14 * t2, 23 * t2);			
			
			effectsCounter	+= t;
			// Subtracting effectsRate instead of zeroing keeps the average emission rate steady
			// when frames are long.
			if (effectsCounter >= effectsRate) {
				effectsCounter 	-= effectsRate;

				x					= transform.position.x;
				y					= transform.position.y;
				z					= transform.position.z;
				
				effectsController.MakeSparkColorParticles(x, y, z, 0f, 0f, 0f, 4.5f * charge, -6.0f, 0.2f + 0.1f * charge, 0.4f, 2, sparkColor);
			}
		} else {
			// Beam width shrinks linearly with remaining life, e.g. life 2 of lifeTime 4 gives
			// half width.
			float lifeFactor				= Mathf.Clamp(life / lifeTime, 0, 1);
			beamInner.localScale 			= new Vector3(beamScale * lifeFactor * 0.7f, yScale, beamScale  * lifeFactor * 0.7f);
			beamOuter.localScale 			= new Vector3(beamScale * lifeFactor, yScale, beamScale * lifeFactor); 
			
			// The two layers scroll at different speeds so the beam looks like it flows.
			beamInnerLowerLeft 				-= Vector2.up * t * 4.6f;
			beamOuterLowerLeft 				-= Vector2.up * t * 3.0f;
			
			beamInner.renderer.material.SetTextureOffset ("_MainTex", beamInnerLowerLeft);
			beamOuter.renderer.material.SetTextureOffset ("_MainTex", beamOuterLowerLeft);
				
			effectsCounter	+= t;
			if (effectsCounter >= effectsRate) {
				effectsCounter 	-= effectsRate;
				
				effectsController.MakeSparkColorParticles(x, y, z, 0f, 0f, 0f, 4.5f * charge, -6.0f, 0.2f + 0.4f * charge, 0.15f + 0.45f * charge, 1, sparkColor);
				// Smoke is placed near the wall point xHit, zHit found during Release.
				effectsController.MakeSmokeEffect(xHit + Random.value * 0.5f - 0.25f, y, zHit + Random.value * 0.5f - 0.25f, 0.35f, Random.value*360, 0.4f + 0.2f * charge, sparkColor, EffectType.Smoke);
			}
		}
	}
}
