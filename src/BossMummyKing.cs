/*
 * Turns the mummy king into a boss that starts hidden with full health, opens with a slowed
 * speech, never retreats, idles or checks its position, and restores health on a cap that shrinks.
 */
using UnityEngine;

[AddComponentMenu("Enemies/Boss Mummy King")]
public class BossMummyKing : MummyKing
{
	protected float minionsCounter = 1.0f;

    protected override void AdjustAnimations()
    {
        base.AdjustAnimations();
		
		animationSpeech.speed = 0.22f;
    }

	protected override void Awake()
	{
		base.Awake();
		// Hidden until activated; health and the death cap both start full.
		gameObject.SetActiveRecursively(false);
		health = maxHealth;
		maxDeathHealth = maxHealth;
	}
	
	public override void Retreat() {}
	
	public override void Idle(float time) {}

    protected override void Start()
    {
        base.Start();
        StartSpeech();
    }

    protected override void CheckPosition()
	{
		return;
	}

	protected override void RestoreHealth()
	{
		
		maxDeathHealth = Mathf.Min(maxDeathHealth, health/2 + maxHealth/4 + maxDeathHealth/4);
	    health = maxDeathHealth;
	}
}
