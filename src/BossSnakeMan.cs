/*
 * A SnakeMan boss that is switched off on Awake, opens with a speech on Start, never retreats,
 * idles or checks position, and calls minions on a timer while attacking.
 */
using UnityEngine;

public class BossSnakeMan : SnakeMan
{
	protected float minionsCounter = 1;

	#region Init
	protected override void AdjustAnimations()
	{
		base.AdjustAnimations	();
		animationSpeech = animation["Speech"];
		animationSpeech.speed = 0.3f + Random.value * 0.2f;
	}	
	protected override void Awake()
	{
		base.Awake();
		gameObject.SetActiveRecursively(false);
	}
	#endregion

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
		// Counts down by t; on expiry it calls minions and waits 6, or retries after 3 when the
		// swarm is full, so the timer is always reset.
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
	#endregion
}
