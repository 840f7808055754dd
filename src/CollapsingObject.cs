/*
 * Snaps the trap to a half-unit grid on restart and registers its trigger at the offset tile.
 */
using UnityEngine;

public class CollapsingObject : Trap
{
	public Vector3 triggerOffset;

	public override void Restart()
	{
		base.Restart();
		
		x = Mathf.Round(transform.position.x * 2)/2;
		z = Mathf.Round(transform.position.z * 2)/2;

		map.AddTrigger((int)(triggerOffset.x + x), (int)(triggerOffset.z + z), new TriggerTrap(this), trapTiles);
	}
}
