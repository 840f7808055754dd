/*
 * A homing, splitting missile built on FireBall's held-then-launched flow, with three states
 * driven by Update: held, flying, and fading after Death. Release and SplitRelease may spawn child
 * missiles through the projectile controller, giving each part of the charge and lowering this
 * one's. They then set the velocity, delay seeking briefly and open the wall-ignoring window.
 * FindTargetUnit and CheckSeeking choose between enemies, a usable tile and the hero. On a hit,
 * remaining chains decide between DeathEffect plus fading, or a charge cut, a retarget and
 * DeathEffectMinor.
 */
using UnityEngine;

public class MagicMissile : FireBall
{
	public Transform Twirl1;
	public Transform Twirl2;
	public Transform Twirl3;

	/// <summary>
	/// Set by Death. From then on Update stops moving the missile and shrinks it and its trail
	/// until fadeTime runs out, then deactivates the object.
	/// </summary>
	protected bool fading;

    public TrailRenderer trail;
	protected float rotateAngle;
	protected int seekThinkCount;

	protected float trailTime = 1;	
    protected float fadeTime = 1;
    
    /// <summary>
    /// The original value holds the turn rate derived from projectile info. The current value is
    /// the target that seekAngularAmount is eased toward each frame, and it is raised when the
    /// missile falls back to the hero.
    /// </summary>
    protected float originalAngularSeekAmount = 3.0f;
	protected float currentAngularSeekAmount = 3.0f;

	protected override void Setup()
	{	
		projectileController = SingletonLoader.GetProjectileController();
		radius = 0.35f;
		radiusWalls = -0.2f;
		
		trail.time = 0;
	}
	
	public override void Restart(ProjectileInfo projectileInfo, DamageObject dObject, Transform castingObject, Vector3 position, float angle, bool releaseImmediately, float chargeAmount)
	{
        fading = false;

		base.Restart(projectileInfo, dObject, castingObject, position, angle, releaseImmediately, chargeAmount);
		
		life = lifeTime;
		
		trail.time = 0;
	}

	public override void SplitRestart(ProjectileInfo projectileInfo, DamageObject dObject, Transform castingObject, Vector3 position, float angle, bool releaseImmediately, float chargeAmount)
	{
        fading = false;
	
	    base.SplitRestart(projectileInfo, dObject, castingObject, position, angle, releaseImmediately, chargeAmount);
	    
        life = lifeTime;
	}

	public override void SetAttackObject(AttackObject heroAttackObject)
	{
	    base.SetAttackObject(heroAttackObject);
	    attackObject.type = ElementType.Ethereal;
	}

	public override void Release(float angle)
	{
        fading = false;
        
        life = lifeTime;
	
        enemiesStruck.Clear();
        
        var random = Random.value;
        // The split chance grows with splits and charge. With splits 0 and charge 1 the test is
        // 0.6 against a random value, so about 60 percent of releases split, and the charge first
        // drops to 0.66. With splits 2 the test always passes and the charge is kept.
        if (splits + (charge - 0.25f) * 0.8f > random && charge > 0)
        {
            if (splits < random)
            {
            	charge *= 0.66f;
            }
            
            // A three-way split needs charge above 0.75 and splits above 1 plus a random value in
            // 0..1. The children fly 35 degrees to each side with a third of the charge, while
            // this missile keeps 0.4 of it and flies straight.
            if (charge > 0.75f && splits > 1 + Random.value)
            {
                float angle1 = angle - 35;
                float angle2 = angle + 35;
                
                // The first child goes through Release, so it can split again by the same rules,
                // while the second uses SplitRelease. This missile's charge is cut only when both
                // children spawn.
                Projectile splitProjectile = projectileController.SpawnSplitProjectile(ProjectileType.MagicMissile, info, damageObject, transform.parent, transform.position, angle1, false, charge * 0.33f);
                if (splitProjectile != null)
                {
                    splitProjectile.SetCharge(charge * 0.33f);
                    splitProjectile.SetAttackObject(attackObject);
                    splitProjectile.Release(angle1);
                
                    splitProjectile = projectileController.SpawnSplitProjectile(ProjectileType.MagicMissile, info, damageObject, transform.parent, transform.position, angle2, false, charge * 0.33f);
                    if (splitProjectile != null)
                    {
                        splitProjectile.SetCharge(charge * 0.33f);
                        splitProjectile.SetAttackObject(attackObject);
                        splitProjectile.SplitRelease(angle2);
                        SetCharge(charge * 0.4f);
                    }
                }
            }
            else
            {
                // A two-way split. With charge 0.66, half is 0.33, which is not above 0.35, so the
                // child goes 20 degrees one way and this missile turns 20 degrees the other, each
                // with 0.33. Above a charge of 0.7 the child flies straight and this missile keeps
                // its angle.
                float angle1 = angle + 20;
                if (charge * 0.5f > 0.35f)
                {
                    angle1 = angle;
                }
                else
                {
                    angle -= 20;
                }
                
                Projectile splitProjectile = projectileController.SpawnSplitProjectile(ProjectileType.MagicMissile, info, damageObject, transform.parent, transform.position, angle1, false, charge * 0.5f);
                if (splitProjectile != null)
                {
                    splitProjectile.SetCharge(charge * 0.5f);
                    splitProjectile.SplitRelease(angle1);
                    SetCharge(charge * 0.5f);
                }
            }

        }

		transform.parent = null;
		
		scale = transform.localScale.x * 3;
		
		released = true;
		
		speedVector = Math.Point2OnCircle(angle * Mathf.PI / 180, speed);
		x = transform.position.x;
		z = transform.position.z;
		xI = speedVector.x;
		zI = speedVector.y;
		
		flyingAngle = angle;
		
		// For 0.21 seconds Update skips RunSeeking, so the missile first flies straight along the
		// release angle.
		seekAmountCurrent = 0;
		seekingDelay = 0.21f;
		
		if (seeking)
		{
			FindTargetUnit();
		}
		
		StopSoundCharge();		
		PlaySoundRelease();
		
		IgnoreWallCollisions();
	}
	
	/// <summary>
	/// Unlike Release, splitting here ignores splits and randomness: any charge above 0.35 splits,
	/// using narrower angles of 25 and 16.5 degrees. Children get a third or half of the charge, so
	/// splitting stops once charges fall to 0.35 or below; charge 0.6 gives two 0.3 missiles that
	/// split no further. No sound plays and life is not reset here.
	/// </summary>
	public override void SplitRelease(float angle)
	{
        enemiesStruck.Clear();
    
        if (charge > 0.35f)
        {
                if (charge > 0.75f)
                {
                    float angle1 = angle - 25;
                    float angle2 = angle + 25;
                    
                    // The second child is only spawned when the first one was, as in Release.
                    Projectile splitProjectile = projectileController.SpawnSplitProjectile(ProjectileType.MagicMissile, info, damageObject, transform.parent, transform.position, angle1, false, charge * 0.33f);
                    if (splitProjectile != null)
                    {
                        splitProjectile.SetCharge(charge * 0.33f);
                        splitProjectile.Release(angle1);
                        
                        splitProjectile = projectileController.SpawnSplitProjectile(ProjectileType.MagicMissile, info, damageObject, transform.parent, transform.position, angle2, false, charge * 0.33f);
                        if (splitProjectile != null)
                        {
                            splitProjectile.SetCharge(charge * 0.33f);
                            splitProjectile.SplitRelease(angle2);
                            SetCharge(charge * 0.4f);
                        }
                    }
                }
                else
                {
                    float angle1 = angle + 16.5f;
                    if (charge * 0.5f > 0.35f)
                    {
                        angle1 = angle;
                    }
                    else
                    {
                        angle -= 16.5f;
                    }
                    Projectile splitProjectile = projectileController.SpawnSplitProjectile(ProjectileType.MagicMissile, info, damageObject, transform.parent, transform.position, angle1, false, charge * 0.5f);
                    if (splitProjectile != null)
                    {
                        splitProjectile.SetCharge(charge * 0.5f);
                        splitProjectile.SplitRelease(angle1);
                        SetCharge(charge * 0.5f);
                    }
                }
		}
	    
		transform.parent = null;
		
		scale = transform.localScale.x * 3;
		
        
		
		released = true;
		
        speedVector = Math.Point2OnCircle(angle * Mathf.PI / 180, speed);
		x = transform.position.x;
		z = transform.position.z;
		xI = speedVector.x;
		zI = speedVector.y;
		
		flyingAngle = angle;
        
        seekAmountCurrent = 0;
		seekingDelay = 0.21f;
		
		if (seeking)
		{
			FindTargetUnit();
		}
		
		IgnoreWallCollisions();
	}

	protected override void RunEffects()
	{
		transform.LookAt(Camera.main.transform);
		
		effectsCounter += t;
		if (effectsCounter >= effectsRate)
		{
		    effectsController.MakeSparkMagicParticles(x, y, z, 1);
		    effectsCounter -= effectsRate;
		}
		
		rotateAngle += t;
		
		// The sine swings Twirl1's scale between 1.15 and 1.35 about twice a second, and Twirl3's
		// spin on its first axis speeds up with charge.
		float sine = Math.Sin(rotateAngle * 13) * 0.1f;
		
		Twirl1.localScale = new Vector3(1.25f + sine, 1.25f + sine, 1.25f + sine);
		Twirl1.localEulerAngles = new Vector3(0, 0, rotateAngle * 40);
		
	    Twirl2.localEulerAngles = new Vector3(0, 0, rotateAngle * 73);
	    Twirl3.localEulerAngles = new Vector3(rotateAngle * 453 * (0.1f + charge), rotateAngle * 13, rotateAngle * rotateAngle * 5);
	}

	protected override void AdjustProjectileInfo()
	{	
	    splits = info.splits;
	
	    seeking = true;
		// With info.seeking 2 this gives a seekAmount of 420 and a turn-rate target of 1.6.
		// seekAngularAmount starts halfway from 1, at 1.3, and Update eases it upward.
		seekAmount = info.seeking * 125 + 170;
	    currentAngularSeekAmount = originalAngularSeekAmount = 1 + info.seeking * 0.3f;
		seekAngularAmount = (1 + currentAngularSeekAmount) / 2;
		
		// Runs at the end of each Restart and SplitRestart, right after baseDamageM is copied from
		// the damage object. An area bonus therefore costs 40 percent of the multiplier used by
		// SetCharge and the death effects.
		if (damageObject.areaOfEffectM > 1)
		{
		    baseDamageM *= 0.6f;
		}
	}
	
	/// <summary>
	/// Smaller impact used when the missile bounces. Area damage happens only with an area
	/// multiplier a above 1, at radius 0.8 + 1.3(a - 1) + 0.66·charge·(a - 1); a of 2 and charge 1
	/// give 2.76, against 3.6 in DeathEffect.
	/// </summary>
	protected virtual void DeathEffectMinor()
	{
    	map.MakeLightEffect(x, z, 5, new Color(0.7f, 0, 1));

		effectsController.MakeEnemyAttackEffect(x, y, z, 1.6f, transform.eulerAngles.y, 0.73f, new Color(1.0f, 0.7f, 0.2f), EffectType.Smash);
        
        float chargeM = Mathf.Clamp(0.22f + charge * 1.05f, 0, 3);
        damageObject.damageM = baseDamageM * chargeM;

        if (damageObject.areaOfEffectM > 1)
        {
        	map.DamageArea(damageObject, attackObject, x, z, 0.8f + 1.3f * (damageObject.areaOfEffectM - 1) + 0.66f * charge * (damageObject.areaOfEffectM - 1), true, true);
        }

    	effectsController.MakeSmokeEffect(x + Random.value * 0.7f - 0.35f, y, z + Random.value * 0.7f - 0.35f, 1.1f, 0, 0.7f, new Color(0.7f, 0, 1), EffectType.Smoke);
    	effectsController.MakeSparkMagicParticles(x, y, z, 4);
	}

	protected override void DeathEffect()
	{
    	map.MakeLightEffect(x, z, 5, new Color(0.7f, 0, 1));

		effectsController.MakeEnemyAttackEffect(x, y, z, 1.6f, transform.eulerAngles.y, 0.73f, new Color(1.0f, 0.7f, 0.2f), EffectType.Smash);
        
        float chargeM = Mathf.Clamp(0.22f + charge * 1.05f, 0, 3);
        damageObject.damageM = baseDamageM * chargeM;

        if (damageObject.areaOfEffectM > 1)
        {
        	map.DamageArea(damageObject, attackObject, x, z, 0.8f + 2 * (damageObject.areaOfEffectM - 1) + 0.8f * charge * (damageObject.areaOfEffectM - 1), true, true);
        }

        rotateAngle = 0;
    	
    	effectsController.MakeSmokeEffect(x + Random.value * 0.7f - 0.35f, y, z + Random.value * 0.7f - 0.35f, 1.1f, 0, 0.7f, new Color(0.7f, 0, 1), EffectType.Smoke);
		effectsController.MakeSparkMagicParticles(x, y, z, 12);
    	effectsController.MakeSmokeEffect(x + Random.value * 0.7f - 0.35f, y, z + Random.value * 0.7f - 0.35f, 1.1f, 0, 0.7f, new Color(0.7f, 0, 1), EffectType.Smoke);
	}

	public override void SetCharge(float chargeAmount)
	{
        charge = chargeAmount;
	
	    // Charge 0 gives a spark interval of about 0.066 seconds and charge 1 about 0.050, so
	    // stronger missiles shed sparks faster. Damage is the base times 0.22 + 1.05·charge,
	    // capped at 5.
	    effectsRate = 0.033f + 0.01667f * (2 - charge);
	
	    scale = 0.05f + charge * 0.055f;
	    
		transform.localScale = new Vector3(scale, scale, scale);	    
	    
        damageObject.damageM = baseDamageM * Mathf.Clamp(0.22f + charge * 1.05f, 0, 5);
	}

	protected override void Death()
	{
		fading = true;
        // The fade lasts as long as the trail currently is, so a missile that dies before its
        // trail grows is deactivated almost at once.
        fadeTime = trail.time;
	}
	
	protected virtual bool CheckCollisionsWithUsableObjects()
	{
	    if (map.CheckProjectileCollisionsWithUsables(x, z, xIT, zIT, 0.1f))
		{			
		    hero.AddEnergy(0);
		    		
		    PlaySoundHitTerrain();	
	
			return true;
		}

		return false;
	}	
	
	/// <summary>
	/// Targets are tried in order: enemies with 40, then with 75, then a usable tile in range,
	/// stored in targetPositionX and targetPositionZ. If all fail, the hero becomes the target with
	/// a faster random turn rate, and enemiesStruck is cleared so enemies already hit can be chosen
	/// again.
	/// </summary>
	protected override void FindTargetUnit()
	{
	    targetUnit = map.FindEnemy(x, z, flyingAngle, 40, enemiesStruck);
	    if (targetUnit == null)
	    {
	    	targetUnit = map.FindEnemy(x, z, flyingAngle, 75, enemiesStruck);
	    }

        if (targetUnit == null)
        {
        	
            if (map.CheckForUsableObjectsInRange(x, z, flyingAngle, 45, 14, ref targetPositionX, ref targetPositionZ))
            {
                currentAngularSeekAmount = originalAngularSeekAmount;
                seeking = true;
                seekingPoint = true;
            }
            else
            {
                currentAngularSeekAmount = originalAngularSeekAmount * 1.5f + Random.value * 0.5f;
                targetUnit = hero;
                enemiesStruck.Clear();
                seekingPoint = false;
            }
        }
        else
        {
            seeking = true;
            seekingPoint = false;
            currentAngularSeekAmount = originalAngularSeekAmount;
        }
	}

	protected override void CheckSeeking()
	{
        if (seekingPoint)
        {
            if (!map.IsTileUsable(targetPositionX, targetPositionZ))
            {
                FindTargetUnit();
            }
            return;
        }
        if (targetUnit == null)
        {
            seeking = false;
            return;
        }
        // A dead target is replaced only while seekAmount is above 60; otherwise seeking ends.
        if (targetUnit.health <= 0)
        {
            if (seekAmount > 60)
            {
                FindTargetUnit();
            }
            else
            {
                seeking = false;
                return;
            }
        }
        else
        {
            if (seekAmount <= 0)
            {
                seeking = false;
                return;
            }

            if (targetUnit == hero)
            {
                seekThinkCount++;
                // On every fifth check while homing on a living hero, the missile searches for
                // enemies again and loses 0.75 of its life, so chasing the hero shortens the
                // flight.
                if (seekThinkCount > 4)
                {
                    if (targetUnit.health > 0)
                    {
                        enemiesStruck.Clear();
                        FindTargetUnit();
                        seekThinkCount = 0;

                        life -= 0.75f;
                    }
                    else
                    {
                        seekThinkCount = 0;
                        seeking = false;
                        return;
                    }
                }
            }
        }
	}
	
	protected override bool CheckCollisionsWithEnemies()
	{	
		    if (map.CheckProjectileCollisionsWithEnemies(x, y, z, xI, zI, radius, flyingAngle, ref xHit, ref zHit, ref enemiesStruck, info, damageObject, attackObject, damageObject.damageM))
		    {
                PlaySoundHit();
			    return true;
		    }
		return false;
	}	
	
	protected override bool CheckCollisionsWithWalls()
	{
        if (ignoreWalls)
        {
            map.ConstrainVelocityToAir(ref xIT, ref zIT, x, z, 0.2f, ref hitEnemies);
            return false;
        }
        else	
		if (map.CheckProjectileCollisionsWithWalls(x, z, ref xIT, ref zIT, radiusWalls))
		{	
		    Scoring.RegisterMiss();
		    chains = 0;
			return true;
		}

		return false;
	}

	protected override void Update()
	{
	    
	    t = Mathf.Clamp(Time.deltaTime, 0, 0.05f);
	

		if (!released)
		{
			x = transform.position.x;
		    z = transform.position.z;
		    y = transform.position.y;
		    
		    RunEffects();
		}
		else
		if (!fading)
		{	
		    if (trail.time < trailTime)
		    {
		        trail.time += t;
		    }
		
			xIT = xI * t;
			zIT = zI * t;
            
			// xIT and zIT are set before the checks because the wall test may change them while
			// walls are ignored, and the checks stop at the first hit.
			if (CheckCollisionsWithEnemies() || CheckCollisionsWithUsableObjects() || CheckCollisionsWithWalls())
			{
			    // Charge below 0.14 ends the missile regardless of chains; otherwise the same
			    // chains test as in FireBall applies.
			    if (chains <= Random.value || charge < 0.14f)
			    {
    			    if (projectileSound.hitTerrain != null && Random.value > 0.5f)
				    {
					    sound.PlaySoundEffect(projectileSound.hitTerrain, 0.4f);
				    }
			        DeathEffect();
			        Death();
			    }
			    else
			    {
			        FindTargetUnit();
			    	SetCharge(charge * 1 - (1 / (chains + 1)));
			    	chains -= 1;
			    	
                    RunMovement();
			    	DeathEffectMinor();
			    }
			}
			else
			{		
				x += xIT;
				z += zIT;
			
                transform.position = new Vector3(x, 1.2f, z);
			
		        RunEffects();
			    if (seekingDelay <= 0)
			    {
			        RunSeeking();
			    }
			    else
			    {
			        seekingDelay -= t;
			    }	
			
		        CheckVisible();
			}
			
			// Eases the turn rate toward its target by 2 per second. It can overshoot by one step,
			// such as 0.1 at the 0.05 cap, and then steps back.
			if (seekAngularAmount < currentAngularSeekAmount)
			{
			    seekAngularAmount += t * 2;
			}
			else
			if (seekAngularAmount > currentAngularSeekAmount)
			{
			    seekAngularAmount -= t * 2;
			}

            RunIgnoreWalls();			

			
		}
		else
		{
		    // The fade counts down fadeTime, shortening the trail to match and shrinking the
		    // missile by 4·t per frame, about 20 percent at t = 0.05.
		    fadeTime -= t;
		    
		    if (fadeTime <= 0)
		    {
                gameObject.SetActiveRecursively(false);
            }
            else
            {
                if (trail.time > fadeTime)
                {
                    trail.time = fadeTime;
                }
                scale *= 1 - t * 4;
                transform.localScale = new Vector3(scale, scale, scale);
            }
		}
		
        life -= t;

        if (life <= 0 && gameObject.active)
        {
            Death();
        }
	}
}
