/*
 * Lightning bolt drawn by a LineRenderer from a list of timed trail points, with an animated
 * texture strip of `frames` rows. While it charges, the points are stored relative to the caster
 * and drawn offset by the parent's position. Release converts them to world space. Once released,
 * the bolt steers toward a found enemy, can chain to further enemies after a hit, and otherwise
 * returns to the hero to refund energy. Points older than trailTime are dropped each frame, and
 * the object is deactivated when life runs out.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;



[AddComponentMenu("Projectiles/Lightning")]
public class Lightning : Projectile
{
	public int frames = 8;
	public float trailTime = 0.8f;
	protected float baseDamageM = 1;

	public Transform twirl;
	
	private float time;
	
	private int textureSize = 512;
	private float frameHeight = 1;
	
	private float frameRate = 0.0334f;
	
	private LineRenderer line;
	private Material material;
	
	/// <summary>
	/// Degrees per second that each wobble step rotates the bolt, which swings the twirl child and
	/// makes the line jagged.
	/// </summary>
	private Vector3 rotationVector = new Vector3(150, 111, 896);
	
	private float frameCounter;
	private int frame;
	
	/// <summary>
	/// Each point carries the time it was added, so RunPoints can age it out.
	/// </summary>
	private List<TronTrailSection> trailPoints;
	
	private Unit target;
	
	private float xDiff;
	private float zDiff;
	private float newXI;
	private float newZI;
	private float dist;
	private float searchCounter;
	
	/// <summary>
	/// Once set, the bolt stops moving and adding points, and its life drains faster.
	/// </summary>
	private bool stopped;
	
	/// <summary>
	/// Set when the bolt heads back to the hero; reaching the hero turns any remaining charge into
	/// energy.
	/// </summary>
	private bool returning;
	
	/// <summary>
	/// Cleared by any hit; if it is still set when life ends, a miss is scored.
	/// </summary>
	private bool hasNotHitYet = true;

	protected override void Awake ()
	{
		base.Awake ();
	}

	protected override void Setup()
	{
		line = GetComponent (typeof(LineRenderer)) as LineRenderer;
		
		textureSize = renderer.material.mainTexture.width;

		material = renderer.material;
		
		// Example: 8 frames give rows 0.125 high, and the texture scale shows one row at a time.
		frameHeight = 1f/frames;
		
		material.mainTextureScale = new Vector2 (1, frameHeight);
		material.mainTextureOffset = new Vector2 (0, frameHeight);
		
		trailPoints = new List<TronTrailSection>();
		
		enemiesStruck = new List<int>();
	}

	public override void Restart (ProjectileInfo projectileInfo, DamageObject dObject, Transform castingObject, Vector3 position, float angle, bool releaseImmediately, float chargeAmount)
	{
		base.Restart(projectileInfo, dObject, castingObject, position, angle, releaseImmediately, chargeAmount);
		baseDamageM = dObject.damageM;

		if (map == null)
		{
			map = SingletonLoader.GetMap();
		}
		
		target = null;

		stopped = false;
		
		time = 0;
		// Two seconds of life unless SetCharge later replaces it.
		life = 2;
		
		stopped = false;
		
		trailTime = 0.5f;
		
		charge = chargeAmount;

		line.SetWidth (0.3f + charge * 1.5f, 0.3f + charge * 1.5f);
		
		// Placed just below the caster; x, y and z are then read in the parent's local space.
		transform.position = castingObject.position - Vector3.up * 0.2f;
		x = transform.localPosition.x;
		z = transform.localPosition.z;
		y = transform.localPosition.y;
		
		ClearPoints();
		hitId = -1;
		
		returning = false;
		
		// Draws the empty trail at once, so no stale points from an earlier use are shown.
		RunPointsLocal();
		if (!releaseImmediately)
		{
			PlaySoundCharge();
		}
		else
		{
			PlaySoundRelease();
		}

		hasNotHitYet = true;
	}

	protected override void AdjustProjectileInfo ()
	{
		base.AdjustProjectileInfo ();

		if (damageObject.areaOfEffectM > 1)
		{

			baseDamageM *= 0.5f;
		}
	}
	
	public override void SplitRestart(ProjectileInfo projectileInfo, DamageObject dObject, Transform castingObject, Vector3 position, float angle, bool releaseImmediately, float chargeAmount)
	{
		base.SplitRestart(projectileInfo, dObject, castingObject, position, angle, releaseImmediately, chargeAmount);
		target = null;

		stopped = false;
		
		time = 0;
		
		line.SetWidth (0.3f + charge * 1.5f, 0.3f + charge * 1.5f);
		
		hitId = -1;
		
		returning = false;

		hasNotHitYet = true;
	}

	public override void SetAttackObject (AttackObject heroAttackObject)
	{
		base.SetAttackObject (heroAttackObject);
		attackObject.type = ElementType.Lightning;
	}

	public override void SetRotationVector(bool clockwise)
	{
		transform.eulerAngles = new Vector3 (0, flyingAngle, 0);

		if (clockwise)
		{
			// Roll of ±131, yaw of 1010 to 1260 (negative when clockwise) and pitch of 56 to 167,
			// all in degrees per second.
			rotationVector = new Vector3 ((Random.Range (0, 2) * 2 - 1) * (131), -(1010+Random.value * 250), (56 + Random.value * 111));
		}
		else
		{
			rotationVector = new Vector3 ((Random.Range (0, 2) * 2 - 1) * (131), (1010+Random.value * 250), (56 + Random.value * 111));
		}
	}
	
	public override void SetCharge (float chargeAmount)
	{
		charge = chargeAmount;

		// Charge 1 gives 1.54 times baseDamageM; charge 0 gives 0.1.
		damageObject.damageM = baseDamageM * (0.1f + 1.44f * charge);
		line.SetWidth (0.4f + charge * 0.35f, 0.4f + charge * 0.35f);
		effectsRate = 0.033f * (1f + (2 - charge * 1));

		// A higher charge widens the twirl radius up to a cap of 0.85.
		twirl.localPosition = new Vector3(0.15f + Mathf.Clamp(0.4f * charge, 0, 0.7f), 0, 0);
		// Life is 0.8 s at no charge and up to 1.7 s at full charge.
		life = 0.8f + charge * 0.9f;
		
		if (charge < 0.8f)
		{
			material.SetColor ("_TintColor", new Color (charge * 0.6f, 0.3f + charge * 0.05f, 0.5f, 0.5f));
		}
		else
		{
			material.SetColor ("_TintColor", Color.grey);
		}
	}

	public override void Release(float angle)
	{
		// Converts the stored points using the current parent position before base.Release runs,
		// because RunPoints draws them without any offset.
		ConvertPointsToWorld();
		base.Release(angle);
		y = 1.2f;
		
		// Searches again with the larger argument only when the first search finds no enemy.
		target = map.FindEnemy(x, z, flyingAngle, 40);
		if (target == null)
		{
			target = map.FindEnemy(x, z, flyingAngle, 65);
		}
	}
	
	public override void SplitRelease(float angle)
	{
		ConvertPointsToWorld();
		base.SplitRelease(angle);
		ClearPoints();
		trailTime = 0.4f;
		y = 1.2f;
		
		target = map.FindEnemy(x, z, flyingAngle, 40);
		if (target == null)
		{
			target = map.FindEnemy(x, z, flyingAngle, 65);
		}
	}

	protected override void RunEffects ()
	{
		effectsCounter += t;
		if (effectsCounter >= effectsRate)
		{
			effectsController.MakeSparkElectricParticles (twirl.position.x, twirl.position.y, twirl.position.z, 1);

			effectsCounter -= effectsRate;
		}
	}

	protected override void DeathEffect()
	{
		effectsController.MakeSparkElectricParticles (twirl.position.x, twirl.position.y, twirl.position.z, 10);
		
		effectsController.MakeSpark (x, z, 0.6f, flyingAngle, 0.45f, Color.white, EffectType.Spark);

		{
			
			if (damageObject.areaOfEffectM > 1)
			{
				float aoe = 0.8f + 1.3f * (damageObject.areaOfEffectM - 1) + 0.66f * charge * (damageObject.areaOfEffectM - 1);

				map.DamageArea(damageObject, attackObject, x, z, aoe, false, true);

				effectsController.MakeGroundDamage(x, z, Random.value * 360, aoe * 0.8f, new Color(0.9f, 0.9f, 0.9f, 0.5f));

				effectsController.MakeSparkRing(x, 0, z, new Color(0.9f, 0.9f, 0.9f, 0.5f), new Color(0.9f, 0.9f, 0.9f, 0.5f), 0.33f, aoe * 0.4f);
			}
		}
		
	}

	
	protected override void Update ()
	{
		// Caps each step at one 0.0334 s animation frame.
		t = Mathf.Clamp (Time.deltaTime, 0.0f, 0.0334f);

		RunEffects();
		if (!released)
		{
			x = transform.localPosition.x;
			z = transform.localPosition.z;
			y = transform.localPosition.y;
			
			frameCounter += t;
			
			if (frameCounter > frameRate)
			{
				frameCounter -= frameRate;
				
				// The charging animation cycles through the rows, and each frame adds one wobble
				// point relative to the caster.
				frame = (frame + 1) % frames;
				
				material.mainTextureOffset = new Vector2(0, frameHeight * frame);
				
				if (!stopped)
				{
					AddNextPoint(0,0,0, true);
				}
			}
			RunPointsLocal();
			
			time += t;
			
		}
		else
		{
			life -= t;
			if (life > 0)
			{
				// The trail shortens along with the remaining life, so it fades out as the bolt
				// dies.
				if (life < trailTime)
				{
					trailTime = life;
				}
				time += t;
				
				float a = 1;
				if (target != null)
				{
					xDiff = target.x - x;
					zDiff = target.z - z;
				}
				else
				{
					a = Random.value * 0.9f + 0.1f;
					xDiff = xI;
					zDiff = zI;
					searchCounter += t;
					// After 0.5 s with no target the bolt turns back to the hero.
					if (searchCounter > 0.5f)
					{
						returning = true;
						target = hero;
						searchCounter = 0;
					}
				}
				dist = Mathf.Sqrt (xDiff * xDiff + zDiff * zDiff);
				if (dist > 0)
				{
					newXI = xDiff/dist * speed;
					newZI = zDiff/dist * speed;
					// Keeps the old velocity, damped by 3t and faded out over the last 0.2 s of
					// life, and blends in the direction to the target. At t = 0.0334 this keeps
					// about 90% of the old velocity and adds about 20% of the desired one.
					xI = xI * (1 - t * 3) * Mathf.Clamp(life * 5, 0, 1) + newXI * t * 6;
					zI = zI * (1 - t * 3) * Mathf.Clamp(life * 5, 0, 1) + newZI * t * 6;
				}
				xIT = xI * t;
				zIT = zI * t;
				if (!stopped)
				{
					if (map.CheckProjectileCollisionsWithUsables(x, z, xIT, zIT, 0.3f))
					{
						hasNotHitYet = false;
					}
					if (map.CheckProjectileCollisionsWithEnemies(x, y, z, 0, 0, 0.6f, flyingAngle, ref xHit, ref zHit, ref enemiesStruck, info, damageObject, attackObject, damageObject.damageM))
					{
						hasNotHitYet = false;
						AddNextPoint(xHit, y, zHit, false);

						// Drops the oldest struck id once there is more than one, so the next
						// search excludes the latest victims.
						if (enemiesStruck.Count > 1)
						{
							enemiesStruck.RemoveAt (0);
						}
						if (projectileSound.hitTerrain != null && Random.value > 0.5f)
						{
							sound.PlaySoundEffect(projectileSound.hitTerrain, 0.4f);
						}
						else
						{
							PlaySoundHit();
						}

						DeathEffect ();

						// Any charge above 0.3 always chains; otherwise chains acts as the chance
						// to continue.
						if (charge > 0.3f || Random.value < chains)
						{
							// Each hit costs up to one chain; charge 1 costs 0.8.
							chains -= 1 - Mathf.Clamp(charge * 0.2f, 0, 0.4f);
							if (chains <= 0)
							{
								SetCharge(charge - 0.2f - charge * 0.3f);
							}
							else
								if (charge < 0.3f)
								{
									chains -= 0.5f;
								}
								else
								{
									SetCharge(charge - 0.04f - charge * 0.1f);
								}
							
							// Converts the velocity heading to degrees for the next enemy search.
							flyingAngle = Math.GetAngle(-xI,zI) / (float)System.Math.PI * 180 - 90;
							x = xHit;
							z = zHit;
							target = map.FindEnemy(x, z, flyingAngle, 120, enemiesStruck);
							if (target != null)
							{
								x = xHit;
								z = zHit;
							}
							else
							{
								returning = true;
								target = hero;
								stopped = false;
							}
						}								
						else
						{
							stopped = true;
						}
					}
				}
				else
				{
					// A stopped bolt loses life at double speed, or at 1.5 times speed while
					// returning.
					if (!returning)
					{
						life -= t;
					}
					else
					{
						life -= t * 0.5f;
					}
				}
				// Only runs once, because charge is zeroed after the hero gains 40% of it as
				// energy.
				if (returning && dist < 0.3f && charge > 0)
				{
					hero.AddEnergy(charge * 0.4f);
					charge = 0;
				}

				frameCounter += t;

				if (!stopped)
				{
					map.ConstrainVelocityToWalls (ref xIT, ref zIT, x, z, 0.4f);
					
					x += xIT;
					z += zIT;
				}
				if (frameCounter > frameRate)
				{
					frameCounter -= frameRate;
					
					frame ++;
					
					material.mainTextureOffset = new Vector2(0, frameHeight * frame);

					if (!stopped)
					{
						AddNextPoint(x, y, z, true);
					}
					
					RunPoints();
				}

				transform.position = new Vector3 (x, y, z);
			}
			else
			{
				if (hasNotHitYet)
				{
					Scoring.RegisterMiss();
				}
				gameObject.SetActiveRecursively(false);
			}
		}
	}
	
	private void AddNextPoint(float xhit, float yhit, float zhit, bool wobble)
	{
		if (wobble)
		{
			// Rotates the bolt by one frame's worth of rotationVector, then records the twirl's
			// offset from the bolt's centre.
			transform.eulerAngles += rotationVector * frameRate;
			trailPoints.Add (new TronTrailSection(
				new Vector3 (xhit + twirl.position.x - transform.position.x, yhit + twirl.position.y - transform.position.y, zhit + twirl.position.z - transform.position.z), time));
		}
		else
		{
			// A hit point is stored exactly at height 1, with no wobble.
			trailPoints.Add (new TronTrailSection(new Vector3 (xhit, 1, zhit), time));
		}
	}
	
	private void ClearPoints()
	{
		trailPoints.Clear();
		line.SetVertexCount(trailPoints.Count);
	}
	
	private void RunPoints()
	{
		for (int i = 0; i < trailPoints.Count; i ++)
		{
			if (trailPoints[i].time < time - trailTime)
			{
				trailPoints.RemoveAt (i);
				i --;
			}
		}
		
		// The texture tiles once per point along the line.
		material.mainTextureScale = new Vector2(trailPoints.Count * frameHeight, frameHeight);
		
		line.SetVertexCount(trailPoints.Count);
		for (int i = 0; i < trailPoints.Count; i ++)
		{
			line.SetPosition(i, trailPoints[i].point);
		}
	}
	
	private void RunPointsLocal()
	{
		for (int i = 0; i < trailPoints.Count; i ++)
		{
			if (trailPoints[i].time < time - trailTime)
			{
				trailPoints.RemoveAt (i);
				i --;
			}
		}
		
		material.mainTextureScale = new Vector2(trailPoints.Count * frameHeight, frameHeight);
		
		line.SetVertexCount(trailPoints.Count);
		
		for (int i = 0; i < trailPoints.Count; i ++)
		{
			// Points are stored relative to the parent while charging, so each is drawn offset by
			// the parent's current position.
			line.SetPosition(i, transform.parent.position + trailPoints[i].point);
		}
	}
	
	private void ConvertPointsToWorld()
	{
		for (int i = 0; i < trailPoints.Count; i ++)
		{
			trailPoints[i].point = transform.parent.position + trailPoints[i].point;
		}
	}
}
