/*
 * Runs a collapsing-floor trap. Restart resets a rectangle of ground tiles and a trigger area, and
 * prepares per-piece fall timing. Use, which acts once until the next Restart, turns the rectangle
 * into chasm and may chain another FallingGround. Update then drops and spins each ground piece
 * with water effects for 2.5 seconds before hiding the pieces. Awake records each piece's starting
 * local position and rotation so Restart can put the pieces back.
 */
using UnityEngine;

[AddComponentMenu("Usable Objects/Falling Ground")]
public class FallingGround: Trap
{
	public int triggerWidth = 3;
	public int triggerHeight = 3;
	public Vector3 triggerOffset = new Vector3();
	public Transform[] groundObjects;
	protected float t = 0.0334f;
	protected float[] fallingDelays;
	protected float[] fallingSpeeds;
	protected int objectCount = 1;
	public float[] groundObjectsHeights;
	public Vector3[] originalObjectsLocalPositions;
	public Vector3[] originalObjectsEulers;
	protected AttackObject attackObject = new AttackObject(-5);
	protected DamageObject damageObject = new DamageObject(0, 0, 0, 0, 0, 0, 0, 2, 1, 1, 0, 0, 0, false, 0, 0, 1, 1, 0, 0, 1, 1, false);
	
	protected bool falling = false;
	protected float fallingCounter = 0;
	
	public GameObject water;
	
	protected override void Awake()
	{
		base.Awake();
		
		// groundObjects must be filled before Awake runs. The saved poses use the same indices as
		// groundObjects.
		objectCount = groundObjects.Length;
		originalObjectsLocalPositions = new Vector3[objectCount];
		for(int i = 0; i < objectCount; i += 1)
		{
			originalObjectsLocalPositions[i] = groundObjects[i].transform.localPosition;
		}
		originalObjectsEulers = new Vector3[objectCount];
		for(int i = 0; i < objectCount; i += 1)
		{
			originalObjectsEulers[i] = groundObjects[i].transform.localEulerAngles;
		}
		
		map.RegisterTrap(this);
	}
	
	public override void Restart()
	{
		used = false;
		fallingCounter = 0;
		particlesCounter = 0;
		falling = false;
		
		// Snaps to the half-unit grid. For example, 3.26 becomes Round(6.52) * 0.5 = 3.5.
		x = Mathf.Round(transform.position.x * 2) * 0.5f;
		z = Mathf.Round(transform.position.z * 2) * 0.5f;
		map.AddTrigger((int)(triggerOffset.x + x), (int)(triggerOffset.z + z), new TriggerTrap(this), triggerWidth, triggerHeight);
		
		int _x = (int) x;
		int _z = (int) z;
		
		// Covers tilesWide by tilesDeep tiles centred on the snapped position; for example,
		// tilesWide 3 at _x 10 spans 9 to 11. Use turns these same tiles into chasm.
		for(int i = _x - tilesWide/2; i < _x - tilesWide/2 + tilesWide; i += 1)
		{
			for(int j = _z - tilesDeep/2; j < _z - tilesDeep/2 + tilesDeep; j += 1)
			{
				map.MakeTileGround(i, j);
			}
		}
		
		objectCount = groundObjects.Length;
		fallingDelays = new float[objectCount];
		for(int i = 0; i < objectCount; i += 1)
		{
			groundObjects[i].transform.localPosition = originalObjectsLocalPositions[i];
		}
		for(int i = 0; i < objectCount; i += 1)
		{
			groundObjects[i].transform.localEulerAngles = originalObjectsEulers[i];
			groundObjects[i].gameObject.active = true;
		}
		for(int i = 0; i < objectCount; i += 1)
		{
			// Delays are staggered by index, from 0.16 to 0.25 s per step, and are shuffled below
			// so the pieces drop in a random order.
			fallingDelays[i] = i * (0.16f + Random.value * 0.09f);
		}
		fallingSpeeds = new float[objectCount];
		for(int i = 0; i < objectCount; i += 1)
		{
			// The starting vertical speed lies between -0.4 and 0.5, so some pieces hop slightly
			// before gravity takes over.
			fallingSpeeds[i] = Random.value * -0.9f + 0.5f;
		}
		groundObjectsHeights = new float[objectCount];
		for(int i = 0; i < objectCount; i += 1)
		{
			groundObjectsHeights[i] = groundObjects[i].position.y;
		}
		for(int i = 0; i < objectCount; i += 1)
		{
			// Swaps each delay with the one at a random index. This mixes the order but keeps the
			// same set of delay values.
			int j = Random.Range(0, objectCount);
			float temp = fallingDelays[i];
			fallingDelays[i] = fallingDelays[j];
			fallingDelays[j] = temp;
		}
		
		LayerMask noLightLayer = LayerMask.NameToLayer("NoLights");
		water.layer = noLightLayer;
	}
	
	public FallingGround useOtherFallingGround = null;
	public override bool Use()
	{
		// Because of the used check, a repeat call does nothing. This also ends a chain of linked
		// FallingGround objects that loops back to one already used.
		if(!used)
		{
			used = true;
			falling = true;
			
			int _x = (int) x;
			int _z = (int) z;
			
			for(int i = _x - tilesWide/2; i < _x - tilesWide/2 + tilesWide; i += 1)
			{
				for(int j = _z - tilesDeep/2; j < _z - tilesDeep/2 + tilesDeep; j += 1)
				{
					map.MakeTileChasm(i, j);
				}
			}
			map.BounceTiles(_x, _z, tilesDeep, tilesWide);
			
			if(useOtherFallingGround != null)
			{
				useOtherFallingGround.Use();
			}
			
			PlaySound();
		}
		
		return true;
	}
	
	protected float particlesCounter = 0;
	private int particlesSpawnedCount;
	protected override void Update()
	{
		if(falling)
		{
			t = Mathf.Clamp(Time.deltaTime, 0f, 0.0667f);
			
			fallingCounter += t;
			particlesCounter += t;
			// Effect ticks fire every 0.0434 s of clamped time. Leftover time carries into the
			// next tick because the interval is subtracted rather than the counter reset.
			if(particlesCounter >= 0.0434f)
			{
				particlesCounter -= 0.0434f;
				
				if(fallingCounter < 1.5f)
				{
					effectsController.MakeSlimeParticlesSpray(x, -3f, z, 2, Vector3.up * 9, 2, map.waterSprayColor);
				}
				particlesSpawnedCount += 1;
				// Every seventh tick adds foam. Splashes are added only while the count is below
				// 20, which for a count starting at 0 means ticks 7 and 14.
				if(particlesSpawnedCount % 7 == 0)
				{
					float __x = x - Random.value * 3 + 1.5f;
					float __z = z - Random.value * 3 + 1.5f;
					
					effectsController.MakePoofSplashEffect(x - Random.value * 1.5f + 0.75f, -2.95f, z - Random.value * 1.5f + 0.75f, 4, Random.value * 360, 0.9f, map.foamColor, EffectType.Foam);
					if(particlesSpawnedCount < 20)
						effectsController.MakeSplash(__x, -2.94f, __z, 1, map.waterColor);
				}
			}
			
			if(fallingCounter < 2.5f)
			{
				for(int i = 0; i < objectCount; i += 1)
				{
					// Each piece waits out its delay, then falls with a downward acceleration of
					// 14 units per second squared. Odd and even indices spin in opposite
					// directions around z.
					if(fallingDelays[i] < 0)
					{
						fallingSpeeds[i] -= t * 14;
						groundObjectsHeights[i] += fallingSpeeds[i] * t;
						groundObjects[i].position = new Vector3(groundObjects[i].position.x, groundObjectsHeights[i], groundObjects[i].position.z);
						groundObjects[i].Rotate(new Vector3(groundObjects[i].localPosition.z * 5 * t, groundObjects[i].localPosition.x * 5 * t, (i % 2 * 2 - 1) * t * 12));
					}
					else
					{
						fallingDelays[i] -= t;
					}
				}
			}
			else
			{
				// After 2.5 s the pieces are hidden. Restart reactivates them and moves them back
				// to their saved poses.
				falling = false;
				
				for(int i = 0; i < objectCount; i += 1)
				{
					groundObjects[i].gameObject.active = false;
				}
			}
		}
	}
}
