using UnityEngine;



[AddComponentMenu("Enemies/Boss Base")]
public class Boss : GreaterEnemy {

	public Enemy minionPrefab1;
	public Enemy minionPrefab2;
	
	protected override void AdjustAnimations() {
		base.AdjustAnimations();
		
		animationSpeech = animation["Speech"];
		
		animationSpeech.speed = 1f;
		
	}
	
	protected override void Awake() {
		base.Awake();
		
		//prevent boss from activating at the start
		gameObject.SetActiveRecursively(false);
	}
	
	public override bool Death(){	
		
		base.Death();
		
		swarm.RemoveEnemy(this);
		Scoring.RegisterBossDeath(this);
		
		return true;
	}
	
	protected override void CheckPosition() {
		//never call it - is impossible to despawn the boss
	}
	
	public override void Retreat() {
		//never call it - is impossible to get away from the boss
	}
	
	protected override void RestoreHealth() {
		// Example: health 40, maxHealth 200, maxDeathHealth 120 gives min(120, 20+50+30) = 100;
		// the value never rises.
		maxDeathHealth = Mathf.Min(maxDeathHealth, health/2 + maxHealth/4 + maxDeathHealth/4);
		
		health = maxDeathHealth;
	}
}
