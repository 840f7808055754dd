/*
 * An arrow that ricochets off walls instead of stopping. Each bounce plays a hit sound and sparks,
 * re-aims the velocity along the new heading at full speed, and costs one unit of life. Life also
 * drains with frame time until it runs out and the arrow dies.
 */
using UnityEngine;

[AddComponentMenu("Projectiles/Arrow Bouncer")]
public class ArrowBouncer : Arrow
{	
	public override void Restart (ProjectileInfo projectileInfo, DamageObject dObject, Transform castingObject, Vector3 position, float angle, bool releaseImmediately, float chargeAmount)
	{
		base.Restart (projectileInfo, dObject, castingObject, position, angle, releaseImmediately, chargeAmount);
		life = 6f;
		
		sparkColor = new Color(0.6f, 0, 0.3f, 0.7f);
	}
	
	protected override void RunEffects ()
	{
		life -= t;
		if (life <= 0) {
			meshRenderer.enabled = false;
			Death();
		}
	}
	
	protected override void CheckVisible()
	{
		if ( !map.IsEnemyInPlayableArea( x, z ) ) {
			Death();
		}
	}
	
	
	protected override bool CheckCollisionsWithWalls()
	{
		if ( map.BounceOffOfTheWalls(ref xIT, ref xI,
									 ref zIT, ref zI, 
										 	  x, z, 
											  0.05f)) 
		{
			PlaySoundHitTerrain();
			effectsController.MakeSparkRingBroken( x, y, z, Color.grey, sparkColor, 0.18f, 0.25f);
			
			
			// The heading is rebuilt from the velocity the wall check left, so the rotation and
			// velocity agree, and speed restores the magnitude.
			float angle = Math.GetAngle(-xI, zI) * 180 / Mathf.PI - 90;
			flyingAngle = angle;
			
			Vector2 p = Math.Point2OnCircle(flyingAngle * Mathf.PI / 180, speed);
			xI = p.x;
			zI = p.y;
			
			life--;
			
			transform.eulerAngles = new Vector3(0, flyingAngle, 0);
			enemiesStruck.Clear();
		}
		return false;
	}
	
}
