/*
 * Drives a wall turret trap. Restart aligns it to the half-unit grid and a 45° facing, lays
 * trigger tiles in a lane ahead of it and scales damage to the hero's level. Use arms a short
 * contraction that Update animates: one projectile is fired at the peak, then the turret springs
 * back while a cooldown runs before the next Use is accepted.
 */
using UnityEngine;
using System;

[AddComponentMenu("Usable Objects/Gargoyle")]
public class Gargoyle: Trap
{
	/// <summary>
	/// Cooldown in seconds after Use. It is counted down only in the shooting phase, and when it
	/// ends ready is set again.
	/// </summary>
	protected float useDelay = 0;
	protected TriggerTrap trigger;
	protected float yI;
	protected bool contracting = false;
	protected bool shooting = false;
	protected float m;
	protected float zScaleMI;
	protected float xEuler = 0;
	protected float yEuler;
	private int row;
	private int collumn;
	protected Vector3 projectileOffset;
	public ProjectileInfo projectileInfo = null;
	public float firingDelay = 0.2f;
	protected float delay = 2f;
	protected float y = -1.95f;
	protected bool ready = true;
	
	protected float t = 0.033f;
	protected float zScaleM = 1;
	protected float zScale = 1;
	protected float xScale = 1;
	protected float yScale = 1;
	protected ProjectileController projectileController = null;
	protected AttackObject attackObject = new AttackObject(-5);
	public DamageObject damageObject = new DamageObject(5);
	protected DamageObject damageObjectHero = new DamageObject(5);
	
	protected override void Awake()
	{
		base.Awake();
		
		zScale = transform.localScale.z;
		yScale = transform.localScale.y;
		xScale = transform.localScale.x;
		
		trigger = new TriggerTrap(this);
	}
	
	public override void Restart()
	{
		base.Restart();
		
		if(!gameObject.active)
			return;
		
		x = Mathf.Round(transform.position.x * 2) / 2;
		z = Mathf.Round(transform.position.z * 2) / 2;
		transform.eulerAngles = new Vector3(0, Mathf.Round(transform.eulerAngles.y / 45) * 45, 0);
		
		// sx and sz are the signs of the facing's x and z parts, with a 0.1 dead zone. A near-zero
		// part counts as 0, and diagonals step along both axes.
		Vector2 o = Math.Point2OnCircle(transform.eulerAngles.y / 180 * (float)Math.PI, 0.4f);
		projectileOffset = new Vector3(o.x, -0.1f, o.y);
		int sx = 0;
		if(o.x > 0.1f)
			sx = 1;
		else if(o.x < -0.1f)
			sx = -1;
		
		int sz = 0;
		if(o.y > 0.1f)
			sz = 1;
		else if(o.y < -0.1f)
			sz = -1;
		
		yEuler = transform.eulerAngles.y;
		
		row = (int) x;
		collumn = (int) z;
		// Places triggers at distances 1 to 8 along the facing. Each step also covers the tile one
		// further along x, which widens the lane.
		for(int i = 1; i < 9; i += 1)
		{
			map.AddTrigger(row + i*sx, collumn + i*sz, trigger, trapTiles);
			map.AddTrigger(row + (i + 1)*sx, collumn + i*sz, trigger, trapTiles);
		}
		
		Hero h = SingletonLoader.GetHero();
		if(h != null)
		{
			int level = h.GetLevel();
			// Levels outside 0 to 50 fall back to 5. For example, level 10 gives damageObject 14
			// and the hero copy 4 + (int)6 = 10.
			if(level < 0 || level > 50)
				level = 5;
			damageObject.damageNormal = 4 + level;
			damageObjectHero.damageNormal = 4 + (int) (level * 0.6f);
		}
	}
	
	public override bool Use()
	{
		if(ready)
		{
			base.Use();
			
			ready = false;
			counter = 0;
			contracting = true;
			shooting = false;
			zScaleMI = 0;
			zScaleM = 1;
			
			if(projectileController == null)
				projectileController = SingletonLoader.GetProjectileController();
			
			useDelay = delay;
			if(usableSound != null)
			{
				sound.PlaySoundExplosion(usableSound.useOrSmashVariation, 0.4f);
			}
		}
		// Returns false whether or not the turret fired.
		return false;
	}
	
	protected virtual void Shoot()
	{
		if(usableSound != null)
		{
			sound.PlaySoundExplosion(usableSound.useOrSmash, 0.4f);
		}
		Projectile p = projectileController.SpawnProjectile(projectileInfo.type, projectileInfo, damageObject, transform, transform.position + projectileOffset, transform.eulerAngles.y, true, 0);
		
		p.SetHeroDamage(damageObjectHero);
		p.MakeHitEnemies();
	}
	
	protected override void Update()
	{
		t = Mathf.Clamp(Time.deltaTime, 0f, 0.0667f);
		
		if(contracting)
		{
			counter += t;
			// Over firingDelay the z scale falls from 1 to 0.55, the tilt reaches -13.5° and x and
			// y swell by up to 13.5%. When m reaches 1 the turret fires once and hands off to the
			// spring phase with an outward kick of 6.
			m = counter / firingDelay;
			if(m >= 1)
			{
				m = 1;
				shooting = true;
				contracting = false;
				
				zScaleMI = 6;
				Shoot();
			}
			zScaleM = 1 - m * 0.45f;
			xEuler = -30 * (1 - zScaleM);
			transform.eulerAngles = new Vector3(xEuler, yEuler, 0);
			transform.localScale = new Vector3(xScale + xScale * (1 - zScaleM) * 0.3f, yScale + yScale * (1 - zScaleM) * 0.3f, zScale * zScaleM);
		}
		else if(shooting)
		{
			// Spring-back phase: zScaleMI acts as a velocity pulled toward a scale of 1 with
			// stiffness 204 and damped at a rate of 6 per second.
			zScaleM = zScaleM + zScaleMI * t;
			zScaleMI += (1 - zScaleM) * t * 204;
			zScaleMI *= 1 - t * 6;
			
			if(useDelay > 0)
			{
				// The cooldown uses unclamped frame time. Once it ends, the pose is held wherever
				// the spring left it.
				t = Time.deltaTime;
				useDelay -= t;
				if(useDelay <= 0)
				{
					ready = true;
					shooting = false;
				}
			}
			xEuler = -30 * (1 - zScaleM);
			transform.eulerAngles = new Vector3(xEuler, yEuler, 0);
			transform.localScale = new Vector3(xScale + xScale * (1 - zScaleM) * 0.3f, yScale + yScale * (1 - zScaleM) * 0.3f, zScale * zScaleM);
		}
	}
	
	public override void DestroySelf()
	{
		projectileController = null;
		base.DestroySelf();
	}
}
