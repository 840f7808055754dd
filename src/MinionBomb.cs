/*
 * A suicide minion that hops at its target, blows itself up and hurts everything within
 * blastRange. Restart picks the explosion and smoke colours and the damage object by elementType
 * before the base restart runs. The anticipation and attack animations launch the bomb toward the
 * target, and ExecuteAttack then kills it through Death. Death plays the element's effects,
 * damages the area around the bomb and hits the hero. damageHeroM is shared state: Restart sets it
 * to 0.2 and ExecuteAttack raises it to 1.5, so a bomb that explodes by attacking hurts the hero
 * far more than one killed first.
 */
using UnityEngine;
using System;

public class MinionBomb : MinionGolem {
	
	public AttackObject attackObject;
	public DamageObject damageObject;
	
	public float blastRange = 3.0f;
	public float blastForce = 5.0f;
	
	protected float damageHeroM = 1;
	
	public ElementType elementType = ElementType.Fire;
	
	protected Color explodeColor1 = Color.white;
	protected Color explodeColor2 = Color.white;

	protected Color smokeColor1 = Color.white;
	protected Color smokeColor2 = Color.black;
	
	public override bool Restart(Point p, Point heroPoint, Point sPoint, Swarm swarm) {
	
		// Reset on every restart so that a bomb killed before it attacks deals only 0.2 of
		// currentDamage to the hero.
		damageHeroM = 0.2f;
	
		if(elementType == ElementType.Poison) {
			explodeColor1 = new Color(0.3f, 0.7f, 0.17f, 0.6f);
			explodeColor2 = new Color(0, 0.5f, 0, 0.6f);
			
			smokeColor1 = new Color(0.4f, 0.7f, 0.4f, 0.6f);
			smokeColor2 = new Color(0f, 0.4f, 0f, 0f);
		}
		else if(elementType == ElementType.Ice) {
			explodeColor1 = new Color(0.2f, 0.4f, 0.7f, 0.6f);
			explodeColor2 = new Color(0, 0.05f, 0.5f, 0.6f);
			
			smokeColor1 = new Color(0.35f, 0.5f, 0.75f, 0.6f);
			smokeColor2 = new Color(0.2f, 0.22f, 0.24f, 0f);
		}
		else {
			explodeColor1 = new Color(0.75f, 0.4f, 0f, 0.6f);
			explodeColor2 = new Color(0.5f, 0.05f, 0f, 0.6f);
			
			smokeColor1 = new Color(0.65f, 0.45f, 0.2f, 0.6f);
			smokeColor2 = new Color(0f, 0f, 0f, 0f);
		}
	
		// Runs before base.Restart, so the damage objects are built from whatever currentDamage
		// holds at this point.
		SetupDamageObjects();
		
		return base.Restart(p, heroPoint, sPoint, swarm);
	}
	protected override void SetupDamageObjects() {
		
		if(elementType == ElementType.Poison) {
			// currentDamage / 4 is integer division: currentDamage 10 gives 2 here, and (int)(10 *
			// 1.25f) truncates 12.5 to 12.
			damageObject = new DamageObject(currentDamage / 4, 0, 0, 0, (int)(currentDamage * 1.25f), 0, 0.0f, 1.2f, 1.0f, 1, 0, 0, 0, false, 0, 0, 1, 1, 0.1f, 0, 0, 1, true);
		}
		else if(elementType == ElementType.Ice) {
			damageObject = new DamageObject(0, 0, currentDamage, 0, 0, 0, 0.0f, 1.2f, 0.2f, 1, 0, 0, 0, true, 0, 0, 1, 1, 0.0f, 0, 0, 1, false);
		}
		else {
			damageObject = new DamageObject(0, currentDamage / 2, 0, 0, 0, currentDamage, 0.0f, 1.3f, 1f, 1, 0, 0, 0, true, 0, 0, 1, 1, 0.0f, 0, 0, 1, false);
		}
	}
	/// <summary>
	/// Empty override, so a bomb keeps closing in rather than backing off.
	/// </summary>
	public override void Retreat() {
	}
	
	protected override void AnimateAttackAnticipation() {
		// m rises from 0 while actionCounter equals attackTime to 1 when it reaches 0, so the
		// swell and the wobble grow as the launch gets closer.
		m = (attackTime - actionCounter) / attackTime;
	
		float wobble = Math.Sin(actionCounter * actionCounter * 30) * 0.6f * m;
		float scaler = Math.Sin(m * m * Mathf.PI * 1.5f + 3.25f);
		
		transform.localScale = new Vector3(xScale * (1 + m*0.2f) + xScale * 0.16f * (scaler + wobble), yScale * (1 + m*0.2f) + yScale * 0.16f * (scaler + wobble), zScale * (1 + m*0.2f) - zScale * 0.23f * (scaler - wobble));
	
		// The lean target moves from -95 degrees at m = 0 toward 0 at m = 1, easing at t*15.
		xEuler = Mathf.LerpAngle(xEuler, -95 * (1 - m), t*15);
		xEulerI = 0;
	}
	protected override void AnimateAttack() {
		xEulerI = 1000;
		
		// Aims straight at the target through xDiff/zDiff rather than along yEuler. The angle is
		// converted to degrees, shifted by 90, then converted back to radians.
		float angle = Math.GetAngle(-xDiff, zDiff) / Mathf.PI  * 180 - 90; 
		Vector2 point = Math.Point2OnCircle(angle / 180 * Mathf.PI, 8);
		xI = point.x;
		zI = point.y;
		// A launch that is low and fast compared with the golem's (yI 5 and speed 8 here, against
		// 16 and 9).
		yI = 5;
		y += yScale * 0.2f;
	}
	protected override void ExecuteAttack() {
		// Zeroing health and raising damageHeroM before Death means the explosion's hero damage
		// uses 1.5: currentDamage 10 gives Ceil(15) = 15 instead of Ceil(2) = 2.
		health = 0;
		damageHeroM = 1.5f;
		Death();
	}
	/// <summary>
	/// Left empty so the base death path adds no effects of its own; all blast visuals come from
	/// Death below.
	/// </summary>
	protected override void FireyDeathEffect() { }
	public override bool Death() {
	
		// The base death runs first, and the blast below happens whether or not it reports a kill.
		bool killed = base.Death();
		
		if(elementType == ElementType.Fire) {
			effectsController.MakeSparkTwirls(x, z, 7);
			effectsController.MakeExplosionEffect(x, 1, z, 0.8f, 0, 1.5f, Color.white, EffectType.Explosion);
		}
		else if(elementType == ElementType.Poison) {
			effectsController.MakeHolyParticles(x, y + 0.3f, z, radius + 0.4f, Vector3.up * 5, 10, new Color(0, 1.0f, 0, 1));
			effectsController.MakeExplosionEffect(x, 1, z, 0.8f, 0, 1.5f, new Color(0.5f, 1, 0.5f, 1), EffectType.Explosion);
		}
		else if(elementType == ElementType.Ice) {
			effectsController.MakeHolyParticles(x, y + 0.3f, z, radius + 0.4f, Vector3.up * 5, 10, new Color(0.2f, 0.5f, 1, 1));
			effectsController.MakeExplosionEffect(x, 1, z, 0.8f, 0, 1.5f, new Color(0.6f, 0.6f, 1, 1), EffectType.Explosion);
		}
		
		effectsController.MakeSpiralSmokeBlast(x, 0.5f, z, smokeColor1, smokeColor2, 1.3f, 3.3f, 1.9f, 400);
		effectsController.MakeSpiralFireBlast(x, 0.5f, z, explodeColor1, explodeColor2, 1.5f, 3.5f, 1.15f, -400);
		
		map.MakeLightEffect(x, z, 6, explodeColor1 * 0.5f);
		
		// Area damage uses the element's damage object and a fresh AttackObject tagged with the
		// element and lastAttackObject's id.
		map.DamageArea(damageObject, new AttackObject(lastAttackObject.id, elementType, 0), x, z, blastRange, true, true);

		// Hero damage is rounded up, so any positive currentDamage deals at least 1.
		map.EnemyAttack((int)Mathf.Ceil(currentDamage * damageHeroM), attackObject, 5, x, z, blastRange, blastForce, EffectType.None, targetUnit);

		map.Shake(5, 5);
		
		return killed;
	}
	protected override void DeathEffects() { }
	
	protected override void Gib() {
		
		effectsController.MakeSlimeParticles(x, y + 0.4f, z, 0.4f, Vector3.up * 10, 6, 32, bloodColor);
		
		GibHolder holder = effectsController.FindInactiveGibHolder();
		if(holder != null) {
			// Gibs inherit the bomb's current pose and a fifth of its horizontal speed. They are
			// skipped when no inactive holder is free.
			holder.Restart(gibs, transform.position, transform.localScale, transform.rotation, renderer.sharedMaterial, 3, xI * 0.2f, zI * 0.2f, 200);
		}
		
		// Deactivation happens even when no gib holder was available.
		Deactivate();
	}
}
