/*
 * A minion that, when gibbed, asks its swarm to pop out a few minions at its exact position and
 * plays slime and spark-ring effects in its blood colour. Without a swarm, the gib adds nothing.
 */
using UnityEngine;

[AddComponentMenu("Enemies/Minion Infested")]
public class MinionInfested : Minion {
	
	protected Point point;
	
	public override bool Restart (Point p, Point heroPoint, Point sPoint, Swarm swarm) {
		point = p;
		return base.Restart (p, heroPoint, sPoint, swarm);
	}
	
	protected virtual void SpawnBroodlings () {
		if (swarm!=null) {
			// The Point is built from truncated ints, then its fields are set to the unrounded
			// floats, so the swarm gets the exact position.
			point = new Point((int)x, (int)z);
			point.x = x;
			point.z = z;
			// The int Random.Range(0, 2) returns 0 or 1, so 3 or 4 minions are requested.
			swarm.PopWithMinions(point, 15, 3 + Random.Range(0, 2));
			
			effectsController.MakeSlimeParticles(x, 0.5f, z, 0.8f, Vector3.up*9.5f, 5, 24, bloodColor);
			effectsController.MakeSparkRing(x, 0, z, new Color(bloodColor.r, bloodColor.g, bloodColor.b, 0.5f), bloodColor, 0.33f, 0.75f + radius*0.75f);
		}
	}

	protected override void Gib () {
		base.Gib();
		SpawnBroodlings();
	}
} 
