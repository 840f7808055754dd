/*
 * A slow-forming arrow. After Restart it drifts and fades in near the hero, turning with the
 * hero's attack angle, and releases itself once its counter passes 0.5. After release it moves,
 * seeks and drains life, and on a hit it may chain once before dying. Update drives the forming,
 * flying and fading stages, with chains capped at one and splits treated as a chance of one.
 */
using UnityEngine;

[AddComponentMenu("Projectiles/Arrow Epic")]
public class ArrowEpic : Arrow
{
	/// <summary>
	/// Fade-in rate. Restart picks it between 0.625 and 0.775, so release comes after 0.5 / rate
	/// seconds, about 0.65 to 0.8.
	/// </summary>
	float releaseTimeM = 0.6f;
	protected float releaseCounter;
	protected Color color;
	
	protected override void Setup ()
	{
		base.Setup ();
		
		splitDeviation = 35;
		life = 5;
		lifeTime = 5;
		
		sparkColor = new Color(0.5f, 0, 0.85f, 1);
	}
	
	public override void Restart (ProjectileInfo projectileInfo, DamageObject damageObject, Transform castingObject, Vector3 position, float angle, bool releaseImmediately, float chargeAmount)
	{
		base.Restart (projectileInfo, damageObject, castingObject, position, angle, releaseImmediately, chargeAmount);
		
		releaseCounter = 0;
		transform.eulerAngles = new Vector3(0, hero.GetAttackAngle() + angle, 0);
	
		// The tint is saved so the fade-in changes only its alpha, and renderer.material gives
		// this arrow its own material instance.
		color = renderer.material.GetColor("_TintColor");
		
		transform.parent = null;
		renderer.material.SetColor("_TintColor", new Color (color.r, color.g, color.b, releaseCounter) );
		
		releaseTimeM = 0.625f + Random.value * 0.15f;
		
		if (chains > 1) {
			chains = 1;
		}
		
		life = lifeTime;
	}
	
	protected override void AdjustProjectileInfo ()
	{
		base.AdjustProjectileInfo ();
		
		splitDeviation = 30;
		splits = info.splits;
		
		// A fractional split count acts as a probability: 0.4 gives one split 40% of the time and
		// none otherwise, while values above 1 are cut to 1.
		if (splits > 1) {
			splits = 1;
		} else if (splits > 0) {
			splits = (Random.value < splits) ? 1 : 0;
		}
	}
	
	protected override void RunEffects ()
	{
		effectsCounter += t;
		if (effectsCounter >= effectsRate) {
			effectsCounter -= effectsRate;
		}
	}
	
	protected override void ReleaseEffects ()
	{
		effectsController.MakeSparkMagicParticles( x, y, z, 4 );
	}
		
	protected override void RunSeeking ()
	{
		base.RunSeeking ();
		
		life -= t;
		if (life < 0) {
			DeathEffect();
			Death();	
		}
	}
	
	protected override void DeathEffect ()
	{
		effectsController.MakeSparkBlast( x, y, z, 0, Vector3.up * 2, 2, 4, sparkColor );
		effectsController.MakeSparkRingBroken(x, y, z, sparkColor, sparkColor, 0.18f, 0.25f);
		meshRenderer.enabled = false;
	}
	
	protected override bool CheckCollisionsWithEnemies()
	{
		if (map.CheckProjectileCollisionsWithEnemies(x, y, z, xI, zI, radius, flyingAngle, 
												ref xHit, ref zHit, 
												ref enemiesStruck, 
												info, 
												damageObject, attackObject, 1)) 
		{
			hero.AddEnergy(energyBonus);
			PlaySoundHit();
			return true;
		}
		return false;
	}
	
	protected override void Update ()
	{
		// Frame time is capped at 0.05 so one long frame cannot move the arrow a large step.
		t = Mathf.Clamp( Time.deltaTime, 0, 0.05f );
		
		if ( !released ) {
			x += xI * t;
			// Before release, velocity shrinks by a factor of 1 - 2t each frame, so the arrow
			// slows to a hover while y eases toward 1.2.
			xI *= (1 - t * 2);
			z += zI * t;
			zI *= (1 - t * 2);
			y = Mathf.Lerp(y, 1.2f, t);
			
			float angle;
			Vector3 angles = transform.eulerAngles;
			angle = Mathf.LerpAngle(angles.y, hero.GetAttackAngle() + flyingAngle, t * 2);
			
			transform.eulerAngles = new Vector3(0, angle, 0);
			
			releaseCounter += t * releaseTimeM;
			
			transform.position = new Vector3(x, y, z);
			if (releaseCounter > 0.5f) {
				Release ( hero.GetAttackAngle() + flyingAngle );
				
				renderer.sharedMaterial = renderer.sharedMaterial;
			} else {
				renderer.material.SetColor("_TintColor", new Color(color.r, color.g, color.b, releaseCounter));
			}
		} else if (!fading) {
			if (trail.time < trailTime) {
				trail.time += t;
			}
			
			xIT = xI * t;
			zIT = zI * t;
			
			if (CheckCollisionsWithEnemies() || CheckCollisionsWithWalls() || CheckCollisionsWithUsableObjects()) {
				// With chains capped at 1, the first hit continues unless Random.value is exactly
				// 1. Chains then falls to 0, so the next hit always kills, and a hit that left
				// xHit and zHit at 0 also kills.
				if (chains <= Random.value || (xHit == 0 && zHit == 0)) {
					DeathEffect();
					Death();
				} else {
					xHit = zHit = 0;
					chains--;
					RunMovement();	
				}
			}
			else {
				RunMovement();
				RunEffects();
				RunSeeking();
				if (seeking) {
					transform.eulerAngles = new Vector3(0, flyingAngle, 0);	
				}
				CheckVisible();
			}
		} else {
			fadeTime -= t;
			if (fadeTime <= 0) {
				gameObject.active = false;	
			}
		}
	}
}
