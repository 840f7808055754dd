/*
 * A TreeEnt boss that is switched off on Awake. On Start it turns to face its target (the hero
 * when none is set), stands invulnerable in a speech action and starts a cutscene around itself.
 * Retreat, idle and position checks do nothing.
 */
using UnityEngine;

[AddComponentMenu("Enemies/Boss Treent")]
public class BossTreent : TreeEnt
{	
	protected override void AdjustAnimations()
	{
		base.AdjustAnimations();
		animationSpeech = animation["Speech"];
		animationSpeech.speed = 0.22f;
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
		base.Start();
		if (targetUnit == null)
		{
			targetUnit = hero;
		}
		xDiff = targetUnit.x - x;
		zDiff = targetUnit.z - z;
		// Converts GetAngle's radians to degrees and subtracts 90, so the result can be used
		// directly as the Y Euler angle.
		facingAngle = (Math.GetAngle(-xDiff, zDiff) / Mathf.PI) * 180f - 90;
		transform.eulerAngles = new Vector3(0, facingAngle, 0);
		actionType = ActionType.Speech;
		xI = zI = 0;
		actionCounter = 7;
		targetingUnit = true;
		PlayAnimation(animationIdle);
		CrossfadeAnimation(animationSpeech, 0.5f);
		SceneController sceneController = SingletonLoader.GetSceneController();
		sceneController.StartCutscene(10, 4, transform);
		counter = 2.5f;
		invulnerable = true;
	}
	
	protected override void CheckPosition() 
	{
	}

	protected override void RestoreHealth()
	{
		maxDeathHealth = Mathf.Min(maxDeathHealth, health/2 + maxHealth/4 + maxDeathHealth/4);
		health = maxDeathHealth;
	}
	#endregion
}
