/*
 * Drives a lootable chest from registration through opening. Awake registers the chest with the
 * level generator and adds a sphere collider and a Clickable. Restart records the resting
 * rotation, scale and grid cell while the chest is unused. Use arms a countdown that Animate
 * consumes in stages: a wind-up squash, then the used mesh, particles and SpawnLoot, then a hop
 * under gravity and a squish after landing, after which the resting transform is restored and the
 * component disabled. OpenChest and DisableChest instead put the chest into its used state without
 * any animation.
 */
using System;
using UnityEngine;

[AddComponentMenu("Usable Objects/Chest")]
public class Chest : UsableObject
{
	protected float animateCounter;

	protected float animateTime = 2f;

	protected float y;

	protected float yI;

	protected float xScale;

	protected float zScale;

	protected float xEuler;

	protected float xEulerNew;

	protected float yEuler;

	protected float zEuler;

	protected float yScale = 1f;

	protected float xScaleNew = 1f;

	protected float yScaleNew = 1f;

	public Mesh usedMesh;

	private MeshFilter meshF;

	protected float useCountDown;

	protected float useCountDownTime = 0.3f;

	protected float squichingCounter;

	protected float squichingTime = 1.5f;

	protected float zScaleI;

	protected float zScaleNew;

	public bool giveAnkh;

	protected int row;

	protected int collumn = -10;

	public bool secret;

	protected float t;

	public Direction lootSpawnDirection = Direction.Random;

	protected override void Awake()
	{
		LevelGenerator levelGenerator = SingletonLoader.GetLevelGenerator();
		if (levelGenerator != null)
		{
			levelGenerator.RegisterChest(this);
		}
		if (secret)
		{
			Scoring.RegisterSecretSpawn();
			chanceToSpawn = 1f;
		}
		SphereCollider sphereCollider = (SphereCollider)gameObject.AddComponent(typeof(SphereCollider));
		sphereCollider.radius = 30.2f;
		gameObject.AddComponent(typeof(Clickable));
		base.Awake();
	}

	public override void Restart()
	{
		// Only an unused chest takes a new baseline. The captured rotation and scale are what
		// Animate returns to after the squish, and row and collumn are x and z truncated to whole
		// tiles.
		if (!used)
		{
			base.Restart();
			if (gameObject != null && gameObject.active)
			{
				xEuler = transform.eulerAngles.x;
				yEuler = transform.eulerAngles.y;
				zEuler = transform.eulerAngles.z;
				y = 0f;
				xScale = transform.localScale.x;
				zScale = transform.localScale.z;
				yScale = transform.localScale.y;
				meshF = (MeshFilter)GetComponent(typeof(MeshFilter));
				row = (int)x;
				collumn = (int)z;
				if (deactivateObjectOnUse != null)
				{
					SpriteText spriteText = deactivateObjectOnUse.GetComponent<SpriteText>();
					if (spriteText != null)
					{
						spriteText.Text = Language.Get("CHEST SPEAK");
					}
				}
			}
		}
	}

	public override void Restart(Point p, float eulerY)
	{
		if (!used)
		{
			base.Restart(p, eulerY);
			xEuler = transform.eulerAngles.x;
			yEuler = eulerY;
			zEuler = transform.eulerAngles.z;
			y = 0f;
			xScale = transform.localScale.x;
			zScale = transform.localScale.z;
			yScale = transform.localScale.y;
			meshF = (MeshFilter)GetComponent(typeof(MeshFilter));
			row = (int)x;
			collumn = (int)z;
			if (deactivateObjectOnUse != null)
			{
				SpriteText spriteText = deactivateObjectOnUse.GetComponent<SpriteText>();
				if (spriteText != null)
				{
					spriteText.Text = Language.Get("CHEST SPEAK");
				}
			}
		}
	}

	public bool IsUsed()
	{
		return used;
	}

	protected override void Animate()
	{
		// Clamping the step to 0.066 s keeps one long frame from throwing the hop or squish far
		// past its target.
		t = Mathf.Clamp(Time.deltaTime, 0f, 0.066f);
		if (useCountDown <= 0f)
		{
			if (squichingCounter > 0f)
			{
				// The counter falls at 0.9 per second, so the 1.5 s squichingTime lasts about 1.67
				// s before the transform snaps back and the component is disabled.
				squichingCounter -= t * 0.9f;
				if (squichingCounter <= 0f)
				{
					squichingCounter = 0f;
					enabled = false;
					transform.localScale = new Vector3(xScale, yScale, zScale);
					transform.eulerAngles = new Vector3(xEuler, yEuler, zEuler);
				}
				else
				{
					// zScaleI starts at -7 on landing, and both terms decay by (1 - 6t) per frame.
					// This gives a damped squash where z shrinks while x and y widen by half as
					// much, all scaled by 1/38.
					zScaleI *= 1f - t * 6f;
					zScaleNew *= 1f - t * 6f;
					zScaleNew += zScaleI * t;
					transform.localScale = new Vector3(xScale - zScaleNew * 0.5f / 38f, yScale - zScaleNew * 0.5f / 38f, zScale + zScaleNew / 38f);
					xEulerNew *= 1f - t * 5f;
					transform.eulerAngles = new Vector3(xEuler + xEulerNew, yEuler, zEuler);
				}
			}
			else
			{
				// Gravity of 22 acts on the launch speed of 7.5, so the chest rises about 1.28
				// units and stays airborne about 0.68 s.
				yI -= 22f * t;
				y += yI * t;
				xEulerNew = Math.Sin(y * 2f + yI * 0.5f) * -16f;
				if (yI > 0f)
				{
					xScaleNew = Math.Sin(Mathf.Clamp(y, 0f, 2f) * 3f);
				}
				else
				{
					xScaleNew *= 1f - t * 4f;
				}
				yScaleNew = -xScaleNew;
				if (y <= 0f)
				{
					y = 0f;
					transform.position = new Vector3(x, y, z);
					transform.localScale = new Vector3(xScale, yScale, zScale);
					transform.eulerAngles = new Vector3(xEuler + xEulerNew, yEuler, zEuler);
					zScaleI = -7f;
					squichingCounter = squichingTime;
				}
				else
				{
					transform.position = new Vector3(x, y, z);
					// While rising, z stretches and y shrinks by up to 0.5/38: 0.2 * 7.5 = 1.5 is
					// clamped to 0.5, and a falling yI clamps to 0. x bulges with xScaleNew.
					transform.localScale = new Vector3(xScale + 0.3f * xScaleNew / 38f, yScale - Mathf.Clamp(0.2f * yI, 0f, 0.5f) / 38f, zScale + Mathf.Clamp(0.2f * yI, 0f, 0.5f) / 38f);
					transform.eulerAngles = new Vector3(xEuler + xEulerNew, yEuler, zEuler);
				}
			}
		}
		else
		{
			useCountDown -= t;
			if (useCountDown <= 0f)
			{
				// At the end of the wind-up, the used mesh, sparks, twinkles and loot all appear
				// in one frame, and the chest launches upward at 7.5.
				yI = 7.5f;
				y = 0.01f;
				effectsController.MakeSparkFireParticles(x, z, 45);
				effectsController.MakeTwinkleParticles(x, 0.5f, z, 0.5f, 3f, 1f, 12);
				meshF.mesh = usedMesh;
				SpawnLoot();
			}
			else
			{
				// windupProgress rises from 0 to 1 over the windup. Use sets useCountDown to 0.5, which
				// is above useCountDownTime, so windupProgress starts negative.
				float windupProgress = (useCountDownTime - useCountDown) / useCountDownTime;
				transform.localScale = new Vector3(xScale + 0.15f * windupProgress / 38f, yScale + 0.3f * windupProgress / 38f, zScale - 0.4f * windupProgress / 38f);
			}
		}
	}

	protected void SpawnLoot()
	{
		// Range(1, 9) excludes 9, so a random direction is 1 to 8. The map places coins and then
		// the swag sack near the chest's cell, passing the same direction by ref to both. A fixed
		// direction instead throws them along its radian angle.
		if (lootSpawnDirection == Direction.Random)
		{
			Direction direction = (Direction)UnityEngine.Random.Range(1, 9);
			// Coins scale with treasure level L as 7L plus 0 to 8 times L, so L = 2 gives 14 to
			// 30. The fixed-direction branch gives 10 to 134 regardless of level.
			map.MakeCoinsNearby(row, collumn, x, z, 7 * GameController.GetTreasureLevel() + UnityEngine.Random.Range(0, 9) * GameController.GetTreasureLevel(), ref direction);
			map.MakeSwagSackNearby(row, collumn, x, z, ref direction);
		}
		else
		{
			float radianAngle = map.GetRadianAngle(lootSpawnDirection);
			map.MakeCoins(x, z, 10 + UnityEngine.Random.Range(0, 125), radianAngle);
			map.MakeSwagSack(x, z, radianAngle);
		}
		if (giveAnkh && !map.GetHero().HasAnkh())
		{
			map.MakeAnkh(x, 0.3f, z);
		}
	}

	/// <summary>
	/// Use only arms the 0.5 s countdown and records the open, and Animate does the rest. It
	/// returns true even for a chest already used.
	/// </summary>
	public override bool Use()
	{
		if (!used)
		{
			useCountDown = 0.5f;
			base.Use();
			// Secret and normal chests are counted apart, as CalculateChests replays them.
			if (secret)
			{
				LevelGenerator.IncreaseSecretChestsOpen();
				Scoring.RegisterSecretFound();
			}
			else
			{
				LevelGenerator.IncreaseChestsOpen();
			}
		}
		return true;
	}

	public void OpenChest()
	{
		if (meshF != null)
		{
			meshF.mesh = usedMesh;
		}
		used = true;
		if (occupiedTiles != null)
		{
			for (int i = 0; i < occupiedTiles.Length; i++)
			{
				map.MakeTileImpassable(occupiedTiles[i].row, occupiedTiles[i].collumn);
			}
		}
		if (deactivateObjectOnUse != null)
		{
			deactivateObjectOnUse.gameObject.SetActiveRecursively(false);
		}
	}

	public override bool IsXperiaUsable()
	{
		return used ? false : true;
	}

	public override string GetUseMessage()
	{
		return Language.Get("OPEN");
	}

	public override void UseForced()
	{
		if (!used)
		{
			Use();
		}
	}

	/// <summary>
	/// DisableChest takes the chest out of the map's usable list, turns its tiles back to ground
	/// and destroys it. A secret chest is also reported to Scoring.
	/// </summary>
	public void DisableChest()
	{
		map.RemoveUsableObject(this);
		if (occupiedTiles != null)
		{
			for (int i = 0; i < occupiedTiles.Length; i++)
			{
				map.MakeTileGround(occupiedTiles[i].row, occupiedTiles[i].collumn);
			}
		}
		used = true;
		chanceToSpawn = 1f;
		if (secret)
		{
			Scoring.RegisterSecretDisable();
		}
		DestroySelf();
	}
}
