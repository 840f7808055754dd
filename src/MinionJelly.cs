/*
 * A minion whose size is re-rolled on each restart. Awake stores the prefab's scale, animation
 * rate, health, radius and height as bases, and Restart multiplies all of them by one random
 * factor before calling the base restart, so sizes never compound. On death it may drop coins
 * through the swarm.
 */
using UnityEngine;

public class MinionJelly : Minion {
	
	protected float baseAnimationRate;
	protected float baseXScale;
	protected float baseYScale;
	protected float baseZScale;
	protected float basMaxHealth = 12;
	protected float baseRadius = 0.5f;
	protected float baseYHeight = 0.4f;
	
	protected override void Awake () {
		base.Awake ();
		baseAnimationRate = animationRate;
		baseXScale = xScale;
		baseYScale = yScale;
		baseZScale = zScale;
		basMaxHealth = maxHealth;
		baseRadius = radius;
		baseYHeight = yHeightBase;
	}
	
	public override bool Restart (Point p, Point heroPoint, Point sPoint, Swarm swarm) {
		// sizeM lies between 0.875 and 1.125. For example, a base max health of 12 with sizeM 1.1
		// gives (int)13.2 = 13 health.
		float sizeM = Random.value*0.25f + 0.875f;
		xScale	= baseXScale	*	sizeM;
		yScale	= baseYScale	*	sizeM;
		zScale	= baseZScale	*	sizeM;
		animationRate	= baseAnimationRate	*	sizeM;
		health	= maxHealth	=	(int)(basMaxHealth*sizeM);
		yHeight	= yHeightBase	=	baseYHeight*sizeM;
		radius = baseRadius*sizeM;
		return base.Restart (p, heroPoint, sPoint, swarm);
	}
	
	public override bool Death () {
		if (swarm!=null && swarm.AreThereCoinsLeft()) {
			// The cast applies to coinWorth only. Above a coinChance of 0.3 the drop is coinWorth
			// times 5 to 7, otherwise times 3 to 5, laid out heading up or down at random.
			if (coinChance > 0.3f) {
				Direction d = Direction.Up;
				if (Random.value > 0.5) d = Direction.Down;
				map.MakeCoinsNearby(Mathf.RoundToInt(x), Mathf.RoundToInt(z), x, z, (int)coinWorth*(5 + Random.Range(0, 3)), ref d);
			} else {
				Direction d = Direction.Up;
				if (Random.value > 0.5) d = Direction.Down;
				map.MakeCoinsNearby(Mathf.RoundToInt(x), Mathf.RoundToInt(z), x, z, (int)coinWorth*(3 + Random.Range(0, 3)), ref d);
			}
		}
		return base.Death ();
	}
}
