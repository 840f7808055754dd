/*
 * Boss variant of Beholder that adds itself to the map's greater-enemy list on Restart and removes
 * itself on Death or Deactivate. While Moving, Update calls in minions every 3 units of t, and
 * Hurt passes only about one hit in ten.
 */
using UnityEngine;

public class BossBeholder : Beholder
{
	protected float beholderCallCounter;
	protected float originalYScale = 1;
	
	
	protected override void Awake()
	{
		base.Awake();
		gameObject.SetActiveRecursively(false);
		
		attackSoundChance = 1.01f;
		attackArea = attackRange * 0.6f;
		health = maxDeathHealth = maxHealth;
		originalYScale = transform.localScale.y;
		
	}
	public override bool Restart(Point p, Point heroPoint, Point sPoint, Swarm swarm)
	{
		map.AddGreaterEnemy(this);
		
		yScale = originalYScale;
		transform.localScale = new Vector3 (xScale, yScale, zScale);
		actionType = ActionType.Moving;
		attackDelayCounter = 4f;
		
		return base.Restart (p, heroPoint, sPoint, swarm);
	}

	protected override void RestoreHealth()
	{
	
		// The cap never rises: it becomes the smaller of the old cap and half of health plus a
		// quarter each of maxHealth and the old cap, e.g. 40/2 + 100/4 + 100/4 = 70.
		maxDeathHealth = Mathf.Min(maxDeathHealth, health / 2 + maxHealth/4 + maxDeathHealth / 4);
		health = maxDeathHealth;
	}
	public override void Retreat ()
	{
	}
	public override void Idle (float time)
	{
	}
	
	protected override void RunMovement ()
	{	
        xIT = xI * t * speedM;
        zIT = zI * t * speedM;
		if(map != null)
		{
			map.ConstrainVelocityToWalls(ref xIT, ref zIT, x, z, radius);
		}
		else
			map = SingletonLoader.GetMap();
		
		x+=xIT;
		z+=zIT;
	}
	public override bool Death()
	{
		map.RemoveGreaterEnemy(this);
		return base.Death();
	}
	public override void Deactivate()
	{
		CancelProjectile();
		// A boss with health left goes back to its swarm, or to the director as a trigger if it
		// has none; a dead one only leaves its swarm.
		if(health>0)
		{
			if(swarm != null)
			{
				swarm.EnemyDeactivates(this);
			}
			else
			{
		 		director.AddTrigger(this);
			}
		}
		else
		{
			if(swarm != null)
			{
				swarm.RemoveEnemy(this);
			}
		}
		map.RemoveGreaterEnemy(this);
		map.RemoveEnemy(this);
		actionType = ActionType.Dying;
		yScale = 0.8f;
		yI = xI = zI = 0;
		invulnerable = true;
		unitRenderer.enabled = false;
		gameObject.SetActiveRecursively(false);
	}

	protected override void Start()
	{
		base.Start();
		StartSpeech();
	}
	
	
	protected override void Gib()
	{
		base.Gib();
		map.DamageArea(new DamageObject(beamDamageObject, 10f), enemyAttackObject, x, z, 20f, false, false);
		effectsController.MakeSparkRing(x, 0, z, new Color(1, 0.4f, 0, 0.5f), new Color(1, 0, 0, 0.5f), 0.6f, 4);
	}
	protected override void Hurt(float stun, int damage)
	{	
		// Random.value above 0.9 passes about one call in ten, and only when stunResist is not
		// positive.
		if(Random.value>0.9f && stunResist<=0)
		{
			base.Hurt(stun, damage);
		}
	}
	
	protected override void CheckPosition ()
	{
	}
	
	protected override void Update()
	{
		if(actionType==ActionType.Moving)
		{
			beholderCallCounter += t;
			if(beholderCallCounter > 3)
			{
				// Subtracting 3 keeps the overshoot, so the calls keep a steady 3-unit rhythm.
				beholderCallCounter -= 3f;
				PlaySound (SoundType.Speech, 0.7f);
				swarm.CallMoreMinions(5, 9);
				attackDelayCounter += 1.5f;
			}
		}
		base.Update ();
	}
}
