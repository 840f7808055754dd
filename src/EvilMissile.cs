/*
 * A homing missile that always chases the hero. It reuses MagicMissile's flight, fade and trail
 * handling, but replaces the targeting, split tuning, visuals and damage curve. Restart runs the
 * parent chain, in which AdjustProjectileInfo turns seeking on. FindTargetUnit then overwrites
 * seekAmount from seekSpeed, and life is fixed at 9. LateUpdate lengthens the trail after each
 * frame until fading begins.
 */
using UnityEngine;

public class EvilMissile : MagicMissile
{
	protected float baseSeekSpeed = 4.8f;

	public Color poofColor = new Color(1, 0.7f, 0.2f);

	public override void Restart(ProjectileInfo projectileInfo, DamageObject dObject, Transform castingObject, Vector3 position, float angle, bool releaseImmediately, float chargeAmount)
	{
		// Starting at zero lets LateUpdate grow the trail length from nothing toward 1 over about
		// a second of play.
		trailTime = 0;
		
		base.Restart(projectileInfo, dObject, castingObject, position, angle, releaseImmediately, chargeAmount);

        FindTargetUnit();
        life = 9;
	}

	protected override void Setup()
	{
	    baseSeekSpeed = seekSpeed;
	    	
		projectileController = SingletonLoader.GetProjectileController();
		radius = 0.35f;
		radiusWalls = -0.2f;
		
		// With charge 1, MagicMissile.Release tests -10 + 0.6 against a random value in 0..1, so
		// that split test never passes.
		splits = -10;
	}

	protected override void FindTargetUnit()
	{
	    targetUnit = hero;
	    seeking = true;
	    
        seekSpeed = baseSeekSpeed;
        // For example, a seekSpeed of 4.8 gives a seekAmount of 120.
        seekAmount = seekSpeed * 25;
	}

	protected override void RunEffects()
	{
		transform.LookAt(Camera.main.transform);
		
		rotateAngle += t;
		
		float sine = Math.Sin(rotateAngle * 13) * 0.1f;
		
		Twirl1.localScale = new Vector3(1.35f + sine, 1.35f + sine, 1.35f + sine);
		Twirl1.localEulerAngles = new Vector3(0, 0, rotateAngle * 40);
	    Twirl2.localEulerAngles = new Vector3(0, 0, rotateAngle * 73);
	    Twirl3.localEulerAngles = new Vector3(rotateAngle * 453 * (0.1f + charge), rotateAngle * 13, rotateAngle * rotateAngle * 5);
	}

	protected override void AdjustProjectileInfo()
	{	
	    splits = -10;
	    
	    seeking = true;
		seekAmount = info.seeking * 70 + 190;
	    currentAngularSeekAmount = 0.9f;
		seekAngularAmount = 0.15f;
	}
	
	protected override void DeathEffect()
	{
    	map.MakeLightEffect(x, z, 5, new Color(0, 1, 0.3f));

        rotateAngle = 0;
    	
    	effectsController.MakeSmokeEffect(x + Random.value * 0.7f - 0.35f, y, z + Random.value * 0.7f - 0.35f, 1.1f, 0, 0.7f, poofColor, EffectType.Smoke);
		effectsController.MakeSparkMagicParticles(x, y, z, 12);
    	effectsController.MakeSmokeEffect(x + Random.value * 0.7f - 0.35f, y, z + Random.value * 0.7f - 0.35f, 1.1f, 0, 0.7f, poofColor, EffectType.Smoke);
	}

	public override void SetCharge(float chargeAmount)
	{
        charge = chargeAmount;
	
	    effectsRate = 0.033f * (1 + (2 - charge * 2));
	
	    scale = 0.1f + charge * 0.155f;
	    
		transform.localScale = new Vector3(scale, scale, scale);	    
	    
        damageObject.damageM = Mathf.Clamp(0.2f + charge * 0.8f, 0, 2);
	}

	protected override void Death()
	{
		fading = true;
        fadeTime = trail.time;
	}
	
	protected override bool CheckCollisionsWithEnemies()
	{	
		if (targetUnit == null)
		{
		    targetUnit = map.GetHero();
		}
		return CheckProjectileCollisionsWithUnit(targetUnit);
	}	
	
	protected override bool CheckCollisionsWithUsableObjects()
	{
	    return false;
	}	
	
    protected override void Update()
    {
        base.Update();
        

        // MagicMissile.Update also subtracts t from life, so life drains twice per frame and the 9
        // set in Restart lasts about 4.5 seconds.
        life -= t;

        if (life <= 0 && gameObject.active)
        {
            Death();
        }
    }

	private void LateUpdate()
	{
        if (!fading)
        {
        	if (trailTime > trail.time)
        	{
        	    trail.time += t;
        	}
        	if (trailTime < 1)
        	{
        	    trailTime += t;
        	}
	    }	
	}
}
