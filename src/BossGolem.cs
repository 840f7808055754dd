using UnityEngine;

//Golem - Boss type. Resistant to damage, always hits hard, can deflect arrows by rolling.
public class BossGolem : Golem {
	
	protected float minionsCounter = 1.0f;
	
	// Use this for initialization
	protected override void Awake() {
		base.Awake();
		
		// The boss starts inactive and has to be activated before it acts.
		gameObject.SetActiveRecursively(false);
	}
	
	public override void Retreat() {
		//Golems never retreat.
	}
	
	public override void Idle(float time) {
		//Golems never idle.
	}
	
	// Use this for initialization
	protected override void Start() {
		base.Start();
		
		StartSpeech();
	}
	
	protected override void CheckPosition() {
		//Golems don't care.
	}

	protected override void ConsiderAttacking() {
		base.ConsiderAttacking();
		
		// Minion calls stop for good once minionsCounter is at or below zero without wrapping; a
		// full swarm retries after 3 s, a call waits 6 s.
		if (minionsCounter > 0.0f) {
			minionsCounter -= t;
			if (minionsCounter <= 0.0f) {
				if (swarm.HasRoomForMinions()) {
					CallMoreMinions();
					minionsCounter = 6.0f;
				} else {
					minionsCounter = 3.0f;
				}
			}
		}
	}
	
	public override bool Death() {
		base.Death();
		swarm.RemoveEnemy(this);
		Scoring.RegisterBossDeath(this);
		return true;
	}
	
	protected override void RestoreHealth() {
		// Each restore can only lower the death health, e.g. health 40, maxHealth 200,
		// maxDeathHealth 100 gives min(100, 20+50+25)=95.
		maxDeathHealth = Mathf.Min(maxDeathHealth, (health / 2) + (maxHealth / 4) + (maxDeathHealth / 4));
		health = maxDeathHealth;
	}
	
	protected override void AdjustAnimations() {
		base.AdjustAnimations();
		
		animationSpeech.speed = 0.7f;
	}
}
