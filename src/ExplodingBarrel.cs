/*
 * Turns a barrel into a timed elemental explosion: Awake picks damage and colours from barrelType
 * and the level, Use starts a fuse and blocks the tile, and Animate wobbles the barrel on each
 * call until the fuse runs out. At that point Animate fires the effects, damages and pushes around
 * the barrel, breaks it apart and deactivates it. Use and Animate share the fuse through
 * useCountDown.
 */
using UnityEngine;
using System;

[AddComponentMenu("Usable Objects/Exploding Barrel")]
public class ExplodingBarrel: Destroyable
{
	public ElementType barrelType = ElementType.Physical;
	
	/// <summary>
	/// These scales are captured in Awake. The wobble is computed relative to them, and they are
	/// restored just before the barrel breaks.
	/// </summary>
	protected float xScale = 0;
	protected float zScale = 0;
	/// <summary>
	/// Fuse time left, in seconds. It starts at 0, so a call to Animate before Use takes the
	/// explosion branch at once. Use sets it to useCountDownTime.
	/// </summary>
	protected float useCountDown = 0;
	
	protected DamageObject damageObject;
	protected AttackObject attackObject;
	
	protected float t = 0.033f;
	protected float yScale = 1;
	protected float useCountDownTime = 0.9f;
	
	protected Color explodeColor1 = Color.white;
	protected Color explodeColor2 = Color.white;
	protected Color smokeColor1 = Color.white;
	protected Color smokeColor2 = Color.black;
	
	protected override void Awake()
	{
		map = SingletonLoader.GetMap();
		sound = SingletonLoader.GetSound();
		effectsController = SingletonLoader.GetEffectsController();
		
		xScale = transform.localScale.x;
		yScale = transform.localScale.y;
		zScale = transform.localScale.z;
		
		attackObject = new AttackObject(-5, barrelType, 0);
		// Damage grows with the monster level. For example, level 3 gives 5 + 12 = 17, and Poison
		// doubles that to 34.
		int damage = (5 + GameController.GetMonsterLevel() * 4);
		
		LevelGenerator levelGenerator = FindObjectOfType(typeof(LevelGenerator)) as LevelGenerator;
		levelType = levelGenerator.tilesetLevelType;
		
		// Only Fire, Ice and Poison build a damageObject; any other barrelType leaves it all zero
		// (no damage) while DamageArea still receives it on explosion.
		if(barrelType == ElementType.Fire)
		{
			damageObject = new DamageObject(0, damage, 0, 0, 0, damage, 0, 1.4f, 1, 0, 0, 0, 0, false, 0, 0, 1, 1, 0, 0, 1, 1, false);
			
			explodeColor1 = new Color(0.7f, 0.45f, 0.0f, 0.6f);
			explodeColor2 = new Color(0.5f, 0.05f, 0.0f, 0.3f);
			smokeColor1 = new Color(0.65f, 0.35f, 0.16f, 0.5f);
			smokeColor2 = new Color(0, 0, 0, 0);
		}
		else if(barrelType == ElementType.Ice)
		{
			damageObject = new DamageObject(0, 0, damage, 0, 0, 0, 0, 1.25f, 0.08f, 1, 0, 0, 0, false, 0, 0, 1, 1, 0, 0, 1, 1, false);
			
			explodeColor1 = new Color(0.2f, 0.5f, 0.8f, 0.6f);
			explodeColor2 = new Color(0.0f, 0.1f, 0.5f, 0.3f);
			smokeColor1 = new Color(0.35f, 0.50f, 0.75f, 0.5f);
			// On Tundra levels Ice smoke fades toward a grey-blue; elsewhere it fades toward
			// transparent black.
			if(levelType == LevelType.Tundra)
			{
				smokeColor2 = new Color(0.30f, 0.3f, 0.4f, 0);
			}
			else
			{
				smokeColor2 = new Color(0, 0, 0, 0);
			}
		}
		else if(barrelType == ElementType.Poison)
		{
			damageObject = new DamageObject(1, 0, 0, 0, damage * 2, 0, 0, 1.1f, 1, 0, 0, 0, 0, false, 0, 0, 1, 1, 0, 0, 1, 1, true);
			
			explodeColor1 = new Color(0.5f, 1.0f, 0.3f, 0.6f);
			explodeColor2 = new Color(0.0f, 1.0f, 0.0f, 0.3f);
			smokeColor1 = new Color(0.3f, 0.7f, 0.3f, 0.5f);
			smokeColor2 = new Color(0.0f, 0.35f, 0.0f, 0.0f);
		}
		
		sharedMaterial = renderer.sharedMaterial;
		
		force = 3;
		
		map.RegisterTrap(this);
	}
	
	protected override void Animate()
	{
		// Clamping the step to 0.066 s keeps one slow frame from burning most of the 0.9 s fuse at
		// once.
		t = Mathf.Clamp(Time.deltaTime, 0, 0.066f);
		useCountDown -= t;
		if(useCountDown <= 0)
		{
			if(barrelType == ElementType.Fire)
			{
				effectsController.MakeSparkBlast(x, 0.7f, z, 0.3f, Vector3.up * 5, 10, 24, new Color(1.0f, 0.5f, 0.0f, 1.0f));
			}
			else if(barrelType == ElementType.Poison)
			{
				effectsController.MakeSparkBlast(x, 0.7f, z, 0.3f, Vector3.up * 5, 10, 24, new Color(0.0f, 1.0f, 0.0f, 1.0f));
			}
			else if(barrelType == ElementType.Ice)
			{
				effectsController.MakeSparkBlast(x, 0.7f, z, 0.3f, Vector3.up * 5, 10, 24, new Color(0.2f, 0.5f, 1.0f, 1.0f));
			}
			
			effectsController.MakeExplosionEffect(x, 0.85f, z, 1.1f, 0, 1.6f, Color.white, EffectType.Explosion);
			effectsController.MakeSpiralSmokeBlast(x, 0.5f, z, smokeColor1, smokeColor2, 1.6f, 3, 2.2f, 400);
			effectsController.MakeSpiralFireBlast(x, 0.7f, z, explodeColor1, explodeColor2, 1.4f, 4, 1.2f, -400);
			effectsController.MakeSpiralFireBlast(x, 0.5f, z, explodeColor1, explodeColor2, 1.65f, 3, 0.8f, 600);
			map.MakeLightEffect(x, z, 6, explodeColor1 * 0.5f);
			map.MakeTileGround((int)x, (int)z);
			
			map.DamageArea(damageObject, attackObject, x, z, 3.0f, true, true);
			map.PushHero(x, z, 1.7f, 11);
			sound.PlaySoundEffect(usableSound.useOrSmash, 0.6f);
			
			// Resets the wobble, so the object is left at the scale recorded in Awake before Gib
			// and deactivation.
			transform.localScale = new Vector3(xScale, yScale, zScale);
			
			Gib();
			
			gameObject.SetActiveRecursively(false);
			
			map.Shake(8,8);
		}
		else
		{
			// m runs from 0 to 1 over the fuse. mi is a shaking term: its frequency falls as
			// useCountDown, squared inside the sine, runs down, and its size grows with m.
			float m = (useCountDownTime - useCountDown) / useCountDownTime;
			float mi = (float)Math.Sin(useCountDown * useCountDown * 30) * 0.6f * m;
			// Remaps progress to a swell. At m = 0 this gives sin(3.25) ≈ -0.11, a slight squeeze.
			// At m = 1 it gives sin(1.5π + 3.25) ≈ 0.99, so by the end x and y bulge about 16% and
			// z shrinks about 23%.
			m = (float) Math.Sin((m * m * (float)Math.PI) * 1.5f + 3.25f);
			transform.localScale = new Vector3(xScale + xScale * 0.16f * (m + mi), yScale + yScale * 0.16f * (m + mi), zScale - zScale * 0.23f * (m - mi));
		}
	}
	
	public override bool Use()
	{
		used = true;
		activated = false;
		map.RemoveUsableObject(this);
		// Removes the barrel from the map's usable objects and blocks its tile for the fuse.
		// Animate sets the tile back to ground when the barrel explodes.
		map.MakeTileImpassable((int)x, (int)z);
		useCountDown = useCountDownTime;
		sound.PlaySoundEffect(usableSound.useOrSmashVariation, 0.3f);
		effectsController.MakeSparkBlast(x, 0.7f, z, 0.25f, Vector3.up * 7, 4, 7, new Color(0.6f, 0.5f, 0.3f, 1.0f));
		
		return true;
	}
}
