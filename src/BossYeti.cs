/*
 * A Yeti boss that is switched off on Awake, opens with a speech, calls minions on a timer while
 * attacking, and on death leaves its swarm and is recorded as a boss kill.
 */
using UnityEngine;

public class BossYeti : Yeti
{	
	protected override void AdjustAnimations()
	{
		base.AdjustAnimations();
		animationSpeech.speed = 0.7f;
	}
	
	protected override void Awake()
	{
		base.Awake();
		gameObject.SetActiveRecursively(false);
	}
	
	#region Controls
	public override void Retreat()
	{
	}
	
	public override void Idle(float time)
	{
	}
	#endregion
	
	#region Behavior
	protected override void Start()
	{
		base.Start ();
		StartSpeech();
	}
	
	protected override void CheckPosition() 
	{
	}
	
	protected override void ConsiderAttacking()
	{
		base.ConsiderAttacking();
		if (minionsCounter > 0)
		{
			minionsCounter -= t;
			if (minionsCounter <= 0)
			{
				if (swarm.HasRoomForMinions())
				{
					CallMoreMinions();
					minionsCounter = 6;
				}
				else
				{
					minionsCounter =  3;
				}
			}
		}
	}
	
	protected override void RestoreHealth()
	{
		// The cap can only fall: health 40, maxHealth 100, cap 80 gives 20 + 25 + 20 = 65.
		maxDeathHealth = Mathf.Min(maxDeathHealth, health/2 + maxHealth/4 + maxDeathHealth/4);
		health = maxDeathHealth;
	}
	
	public override bool Death()
	{
		base.Death();
		swarm.RemoveEnemy(this);
		Scoring.RegisterBossDeath(this);
		// Reports true whatever base.Death returned.
		return true;
	}
	#endregion
}
