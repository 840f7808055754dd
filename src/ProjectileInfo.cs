/// <summary>
/// A serializable set of projectile modifiers: chain, split, seek and area multipliers, bouncing,
/// and an enemy id to skip, where -1 means none. The five-argument constructor sets charge to 0
/// instead of the field default of 1. The optional-int constructor keeps every field default and
/// does not use its argument.
/// </summary>
[System.Serializable]
public class ProjectileInfo {

	public ProjectileType type;
	public float chains;
	public float splits;
	public float seeking;
	public bool bouncing;
	public int avoidEnemyId = -1;
	public float charge = 1f;
	public float aOEMultiplier = 1.0f;
	
	public ProjectileInfo(float chns, float splts, float sking, float aOEM, bool boncing) {
		charge = 0;
		chains = chns;
		splits = splts;
		seeking = sking;
		aOEMultiplier = aOEM;
		avoidEnemyId = -1;
		bouncing = boncing;
	}
	
	public ProjectileInfo(int d = 0) {
	}
}
