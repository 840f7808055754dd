/*
 * Keeps reusable pools of projectile instances so that firing a shot reuses an idle object instead
 * of creating a new one. Activate runs SetupPools. The first run fills the pools that match
 * Map.heroType. Later runs only reattach controllers to the instances that already exist. Enemy,
 * boss, trap and story pools are filled on demand by the Add methods, and each is filled only
 * while it is empty. SpawnProjectile and SpawnSplitProjectile ask GetProjectile for the first
 * inactive instance, which it leaves in the shared nextProjectile field, and then restart it.
 * Stop, cancel, resume and the two destroy methods walk the same pool arrays.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles all player projectiles
/// </summary>
[AddComponentMenu("Projectiles/Projectile Controller")]
public class ProjectileController : MonoBehaviour
{
	
	// Magic Fire prefabs
	public Projectile arrowNormalPrefab;
	/// <summary>
	/// Prefab fields are assigned on the component and serve only as templates for FillPool.
	/// SetupPools clears the ones the current hero type does not use.
	/// </summary>
	public Projectile arrowFirePrefab;
	public Projectile arrowIcePrefab;
	public Projectile arrowPoisonPrefab;
	public Projectile arrowEtherealPrefab;
	public Projectile arrowMagicPrefab;
	public Projectile arrowSeekerPrefab;
	public Projectile arrowBouncerPrefab;
	public Projectile arrowMightyPrefab;
	public Projectile arrowSavagePrefab;	
	
	// Battle Mage Prefabs
	public Projectile fireballPrefab;
	public Projectile meteorPrefab;
	public Projectile iceShardPrefab;
	public Projectile lightningPrefab;
	public Projectile magicMissilePrefab;
	public Projectile beamPrefab;
	public Projectile bladeWavePrefab;
	public Projectile lightningShardPrefab;
	
	// Magic Fire projectiles
	private Projectile[] arrowsNormal;
	private Projectile[] arrowsFire;
	private Projectile[] arrowsPoison;
	private Projectile[] arrowsEthereal;
	private Projectile[] arrowsMagic;
	private Projectile[] arrowsIce;
	private Projectile[] arrowsSeeker;
	private Projectile[] arrowsBouncer;
	private Projectile[] arrowsMighty;
	private Projectile[] arrowsSavage;
		
	
	// Battle Mage projectiles
	private Projectile[] fireballs;
	private Projectile[] meteors;
	private Projectile[] iceShards;
	private Projectile[] lightning;
	private Projectile[] magicMissiles;
	private Projectile[] beams;
	private Projectile[] bladeWaves;
	
	
	// Enemy Projectiles
	private Projectile[] acidSpit;
	/// <summary>
	/// Enemy-side pools stay null until an Add method fills them. DestroyMapProjectiles destroys
	/// them between levels, while the hero pools are kept.
	/// </summary>
	private Projectile[] evilMissiles;
	private Projectile[] trapProjectiles;
	private Projectile[] lightningShards;
	private Projectile[] bossProjectiles;
	private Projectile[] greaterEnemyProjectiles;
	private Projectile[] minionProjectiles;
	private Projectile[] statueProjectiles;
	private Projectile[] specialProjectiles;
	private Projectile[] storyProjectiles;
	
	// Projectiles we disabled
	private List<Projectile> disableProjectiles;
	
	// Projectile that we are currently using
	Projectile nextProjectile;
	
	/// <summary>
	/// Lets DestroySelf tear everything down once and ignore repeated calls.
	/// </summary>
	protected bool destroyed;
	/// <summary>
	/// False until the first SetupPools call. After that, SetupPools skips instantiation and only
	/// calls AssignControllers on the existing instances.
	/// </summary>
	protected bool setup;

	
	
	// Initialize variables
	void Awake ()
	{
		// disableProjectiles must exist before StopAllProjectiles or CancelProjectiles calls Clear
		// on it.
		destroyed = false;
		
		// Create a list to keep track of disabled projectiles
		disableProjectiles = new List<Projectile>();
	}

	
	
	/// <summary>
	/// Setup our projectile pool 
	/// - If it is first time loading projectiles this level, we need to setup a pool of them
	/// - Otherwise we can just assigning controllers to already instantiated projectiles
	/// </summary>
	public void Activate()
	{
		// Setup projectile pools
		SetupPools();
	}
	
	/// <summary>
	/// The first call picks which pools to fill from Map.heroType. Each later call walks every pool
	/// and reattaches controllers. Both paths end by asking Unity to unload assets that nothing
	/// references any more.
	/// </summary>
	protected void SetupPools()
	{
		// The setup flag is set before filling, so a second Activate never instantiates a second
		// set of hero projectiles.
		if ( !setup )
		{
			setup = true;
			
			// Setup projectiles pool for Battle Mage
			if ( Map.heroType == HeroType.BattleMage )
			{
				// Battle Mage
				FillPool(ref fireballs, fireballPrefab, 10);
				FillPool(ref iceShards, iceShardPrefab, 20);
				FillPool(ref lightning, lightningPrefab, 10);
				FillPool(ref magicMissiles, magicMissilePrefab, 16);
				FillPool(ref beams, beamPrefab, 6);

				// Don't need these, since the fire systems is disabled for the index purpose
				meteorPrefab = null;
				// Nulling the prefabs this hero never fires drops this component's references to
				// them, so the Resources.UnloadUnusedAssets call at the end of SetupPools can
				// release them.
				arrowBouncerPrefab = null;
				arrowEtherealPrefab = null;
				arrowFirePrefab = null;
				arrowIcePrefab = null;
				arrowMagicPrefab = null;
				arrowNormalPrefab = null;
				arrowPoisonPrefab = null;
				arrowSeekerPrefab = null;
			}
			else if ( Map.heroType == HeroType.DarkRanger )
			{
				// Dark Ranger arrow pools
				FillPool(ref arrowsNormal, arrowNormalPrefab, 10 );
				// Each pool size is the most projectiles of that kind that can be live at once.
				// For example, arrowsMighty holds 5, so a sixth Mighty arrow fired while five are
				// still active gets no instance, and SpawnProjectile returns null.
				FillPool(ref arrowsFire, arrowFirePrefab, 10 );
				FillPool(ref arrowsMagic, arrowMagicPrefab, 15 );
				FillPool(ref arrowsIce, arrowIcePrefab, 10 );
				FillPool(ref arrowsEthereal, arrowEtherealPrefab, 10 );
				FillPool(ref arrowsPoison, arrowPoisonPrefab, 10 );
				FillPool(ref arrowsSeeker, arrowSeekerPrefab, 10 );
				FillPool(ref arrowsBouncer, arrowBouncerPrefab, 10 );
				FillPool(ref arrowsMighty, arrowMightyPrefab, 5 );
				FillPool(ref arrowsSavage, arrowSavagePrefab, 11 );

				// Don't need these, since the spell systems is disabled for the index purpose
				fireballPrefab = null;
				meteorPrefab = null;
				iceShardPrefab = null;
				lightningPrefab = null;
				magicMissilePrefab = null;
				beamPrefab = null;	
			}
			else if ( Map.heroType == HeroType.BladeMaster )
			{
				// BladeMaster
				FillPool(ref bladeWaves, bladeWavePrefab, 5);
				
				// Don't need these, since the spell systems is disabled for the index purpose
				fireballPrefab = null;
				meteorPrefab = null;
				iceShardPrefab = null;
				lightningPrefab = null;
				magicMissilePrefab = null;
				beamPrefab = null;
				meteorPrefab = null;
				arrowBouncerPrefab = null;
				arrowEtherealPrefab = null;
				arrowFirePrefab = null;
				arrowIcePrefab = null;
				arrowMagicPrefab = null;
				arrowNormalPrefab = null;
				arrowPoisonPrefab = null;
				arrowSeekerPrefab = null;
			}
			else
			{
				// Leaves every hero pool null, so only the on-demand enemy pools can be filled
				// afterwards.
				Debug.LogError( "Hero Type Not Defined... No projectiles will be available" );
			}
			
		}
		else
		{
			// Setup all of our projectile pools
			SetupPool( ref arrowsNormal );
			// This is the reuse path. SetupPool skips any pool that was never filled, so pools for
			// other hero types are harmless here.
			SetupPool( ref arrowsFire);
			SetupPool( ref arrowsMagic);
			SetupPool( ref arrowsIce);
			SetupPool( ref arrowsPoison);
			SetupPool( ref arrowsMighty);
			SetupPool( ref arrowsSavage);
			SetupPool( ref arrowsEthereal);
			SetupPool( ref arrowsMagic);
			SetupPool( ref arrowsIce);
			SetupPool( ref arrowsSeeker);
			SetupPool( ref arrowsBouncer);
			SetupPool( ref magicMissiles);
			SetupPool( ref fireballs);		
			SetupPool( ref meteors);
			SetupPool( ref iceShards);
			SetupPool( ref lightning);
			SetupPool( ref beams);
			SetupPool( ref bladeWaves );
			SetupPool( ref acidSpit);
			SetupPool( ref evilMissiles);
			
			// Bosses
			SetupPool ( ref bossProjectiles);
			SetupPool ( ref greaterEnemyProjectiles);
			SetupPool ( ref statueProjectiles);
			SetupPool ( ref minionProjectiles);
			SetupPool ( ref trapProjectiles);

			SetupPool ( ref specialProjectiles);
			SetupPool ( ref storyProjectiles);			
		}
		
		// Clean
		Resources.UnloadUnusedAssets();
	}
	

	
	// Just instantiates a group of projectiles
	private void FillPool( ref Projectile[] pool, Projectile projectilePrefab, int count)
	{
		// Writing through ref replaces the caller's field with a fresh array. Instances held by
		// any earlier array are not destroyed here. A count of 0 yields an empty array.
		pool = new Projectile[count];

		for (int i=0; i<count; i++)
		{
			// Each clone is an independent copy of the prefab. GetProjectile treats an instance as
			// free only while its GameObject is inactive.
			pool[i] = Instantiate(projectilePrefab) as Projectile;
		}
	}
	
	
	
	/// <summary>
	/// Spawns a projectile
	/// </summary>
	/// <returns>
	/// The projectile.
	/// </returns>
	/// <param name='type'>
	/// Type.
	/// </param>
	/// <param name='info'>
	/// ProjectileInfo object containing base projectile data
	/// </param>
	/// <param name='damageObject'>
	/// Damage.
	/// </param>
	/// <param name='position'>
	/// Where projectile starts from
	/// </param>
	/// <param name='angle'>
	/// It's angle
	/// </param>
	/// <param name='releaseImmediately'>
	/// If true projectile will be released before it's charged
	/// </param>
	/// <param name='charge'>
	/// Some projectiles are based on charge strength
	/// </param>
	public Projectile SpawnProjectile(ProjectileType type, ProjectileInfo info, DamageObject damageObject, Transform castingObject, Vector3 position, float angle, bool releaseImmediately, float charge)
	{
		// GetProjectile returns its pick through the shared nextProjectile field rather than a
		// return value. Restart and SetType must use it right away, before any other spawn call
		// overwrites it.
		if ( GetProjectile(type))
		{
			nextProjectile.Restart(info, damageObject, castingObject, position, angle, releaseImmediately, charge);
			// The type is stamped after Restart, so the instance carries the type it was spawned
			// as, whatever pool it came from.
			nextProjectile.SetType(type);
			
			// Record it
			return nextProjectile;
		}

		// Returned when the matching pool has no inactive instance. Callers must handle a null
		// projectile.
		return null;
	}

	/// <summary>
	/// Picks an instance exactly like SpawnProjectile, but initialises it through SplitRestart
	/// instead of Restart.
	/// </summary>
	public Projectile SpawnSplitProjectile(ProjectileType type, ProjectileInfo info, DamageObject damageObject, Transform castingObject, Vector3 position, float angle, bool releaseImmediately, float charge)
	{
		if ( GetProjectile(type))
		{
			nextProjectile.SplitRestart(info, damageObject, castingObject, position, angle, releaseImmediately, charge);
			nextProjectile.SetType(type);
			
			// Record it
			return nextProjectile;
		}
		
		return null;
	}
	
	

	
	
	// Gets a projectile of the given type
	private bool GetProjectile(ProjectileType type)
	{

		

		// Next projectile gets our first projectile of the ones that aren't active
		switch( type )
		{
		// Each case is a linear scan that returns the lowest-index inactive instance. For example,
		// in a 10-slot fireball pool where slots 0 to 3 are active, slot 4 is returned. Low slots
		// are therefore reused first.
		case ProjectileType.Arrow:		
			for(int i = 0; i < arrowsNormal.Length; i++)
			{
				if (!arrowsNormal[i].gameObject.active)
				{
					nextProjectile = arrowsNormal[i];
					return true;
				}
			}
			break;
		case ProjectileType.MagicArrow:		
			for(int i = 0; i < arrowsMagic.Length; i++)
			{
				if (!arrowsMagic[i].gameObject.active)
				{
					nextProjectile = arrowsMagic[i];
					return true;
				}
			}
			break;
			
		case ProjectileType.FireArrow:		
			for(int i = 0; i < arrowsFire.Length; i++)
			{
				if (!arrowsFire[i].gameObject.active)
				{
					nextProjectile = arrowsFire[i];
					return true;
				}
			}
			break;
		case ProjectileType.IceArrow:		
			for(int i = 0; i < arrowsIce.Length; i++)
			{
				if (!arrowsIce[i].gameObject.active)
				{
					nextProjectile = arrowsIce[i];
					return true;
				}
			}
			break;
		case ProjectileType.ArrowMighty:		
			for(int i = 0; i < arrowsMighty.Length; i++)
			{
				if (!arrowsMighty[i].gameObject.active)
				{
					nextProjectile = arrowsMighty[i];
					return true;
				}
			}
			break;
		case ProjectileType.ArrowSavage:		
			for(int i = 0; i < arrowsSavage.Length; i++)
			{
				if (!arrowsSavage[i].gameObject.active)
				{
					nextProjectile = arrowsSavage[i];
					return true;
				}
			}
			break;
		case ProjectileType.ArrowEthereal:		
			for(int i = 0; i < arrowsEthereal.Length; i++)
			{
				if (!arrowsEthereal[i].gameObject.active)
				{
					nextProjectile = arrowsEthereal[i];
					return true;
				}
			}
			break;
		case ProjectileType.PoisonArrow:		
			for(int i = 0; i < arrowsPoison.Length; i++)
			{
				if (!arrowsPoison[i].gameObject.active)
				{
					nextProjectile = arrowsPoison[i];
					return true;
				}
			}
			break;
		case ProjectileType.ArrowBouncer:		
			for(int i = 0; i < arrowsBouncer.Length; i++)
			{
				if (!arrowsBouncer[i].gameObject.active)
				{
					nextProjectile = arrowsBouncer[i];
					return true;
				}
			}
			break;
		case ProjectileType.ArrowSeeker:		
			for(int i = 0; i < arrowsSeeker.Length; i++)
			{
				if (!arrowsSeeker[i].gameObject.active)
				{
					nextProjectile = arrowsSeeker[i];
					return true;
				}
			}
			break;	
			
				
		case ProjectileType.Fireball:		
			for(int i = 0; i < fireballs.Length; i++)
			{
				if (!fireballs[i].gameObject.active)
				{
					nextProjectile = fireballs[i];
					return true;
				}
			}
			break;
		case ProjectileType.Meteor:		
			for(int i = 0; i < meteors.Length; i++)
			{
				if (!meteors[i].gameObject.active)
				{
					nextProjectile = meteors[i];
					return true;
				}
			}
			break;		
		case ProjectileType.Lightning:		
			for(int i = 0; i < lightning.Length; i++)
			{
				if (!lightning[i].gameObject.active)
				{
					nextProjectile = lightning[i];
					return true;
				}
			}
			break;		
		case ProjectileType.IceShard:		
			for(int i = 0; i < iceShards.Length; i++)
			{
				if (!iceShards[i].gameObject.active)
				{
					nextProjectile = iceShards[i];
					return true;
				}
			}
			break;	
		case ProjectileType.MagicMissile:		
			for(int i = 0; i < magicMissiles.Length; i++)
			{
				if (!magicMissiles[i].gameObject.active)
				{
					nextProjectile = magicMissiles[i];
					return true;
				}
			}
			break;
		case ProjectileType.Beam:		
			for(int i = 0; i < beams.Length; i++)
			{
				if (!beams[i].gameObject.active)
				{
					nextProjectile = beams[i];
					return true;
				}
			}
			break;
		case ProjectileType.BladeWave:		
			for(int i = 0; i < bladeWaves.Length; i++)
			{
				if (!bladeWaves[i].gameObject.active)
				{
					nextProjectile = bladeWaves[i];
					return true;
				}
			}
			break;
		case ProjectileType.AcidSpit:		
			for(int i = 0; i < acidSpit.Length; i++)
			{
				if (!acidSpit[i].gameObject.active)
				{
					nextProjectile = acidSpit[i];
					return true;
				}
			}
			break;
		case ProjectileType.EvilMissile:		
			for(int i = 0; i < evilMissiles.Length; i++)
			{
				if (!evilMissiles[i].gameObject.active)
				{
					nextProjectile = evilMissiles[i];
					return true;
				}
			}
			break;
		case ProjectileType.TrapProjectile:		
			for(int i = 0; i < trapProjectiles.Length; i++)
			{
				if (!trapProjectiles[i].gameObject.active)
				{
					nextProjectile = trapProjectiles[i];
					return true;
				}
			}
			break;
		case ProjectileType.BossProjectile:		
			// From here on the loops read Length once into a local. The result is the same as the
			// earlier cases.
			for(int i = 0, length = bossProjectiles.Length; i < length; i++)
			{
				if (!bossProjectiles[i].gameObject.active)
				{
					nextProjectile = bossProjectiles[i];
					return true;
				}
			}
			break;
		case ProjectileType.GreaterEnemyProjectile:		
			for(int i = 0, length = greaterEnemyProjectiles.Length; i < length; i++)
			{
				if (!greaterEnemyProjectiles[i].gameObject.active)
				{
					nextProjectile = greaterEnemyProjectiles[i];
					return true;
				}
			}
			break;
			
		case ProjectileType.StatueProjectiles:		
			for(int i = 0, length = statueProjectiles.Length; i < length; i++)
			{
				if (!statueProjectiles[i].gameObject.active)
				{
					nextProjectile = statueProjectiles[i];
					return true;
				}
			}
			break;			
			

			
			
		case ProjectileType.SpecialProjectile:		
			for(int i = 0, length = specialProjectiles.Length; i < length; i++)
			{
				if (!specialProjectiles[i].gameObject.active)
				{
					nextProjectile = specialProjectiles[i];
					return true;
				}
			}
			break;
		case ProjectileType.StoryProjectile:		
			for(int i = 0, length = storyProjectiles.Length; i < length; i++)
			{
				if (!storyProjectiles[i].gameObject.active)
				{
					nextProjectile = storyProjectiles[i];
					return true;
				}
			}
			break;
		case ProjectileType.MinionProjectile:		
			for(int i = 0, length = minionProjectiles.Length; i < length; i++)
			{
				if (!minionProjectiles[i].gameObject.active)
				{
					nextProjectile = minionProjectiles[i];
					return true;
				}
			}
			break;
		}

		// Reached when the pool is full or when no case matches the type. In both cases
		// nextProjectile keeps its previous value, so callers must check the return value.
		return false;
	}
	
	
	
	
	
	// Attaches the projectile controller to each projectile
	private void SetupPool(ref Projectile[] pool)
	{
		// Null pools and null slots are skipped, so this can run over every pool whatever hero
		// type filled them.
		if (pool != null)
		{
			for(int i = 0; i < pool.Length; i++)
			{
				if (pool[i] != null)
					pool[i].AssignControllers();
			}
		}
	}
	

	
	// Update is called once per frame
	void Update ()
	{
	}
	
	
	
	// Add prefab for given boss' projectiles
	public void AddBossProjectile(Projectile projectilePrefab)
	{
		// A pool is filled only while it is null or empty. A second call with a different prefab
		// keeps the first prefab's seven instances. Because DestroyPool leaves an empty array, the
		// next level's call refills it.
		if ( bossProjectiles == null || bossProjectiles.Length <= 0 )
			FillPool(ref bossProjectiles, projectilePrefab, 7);
	}
	
	// Add prefab for given greater enemy's projectiles
	public void AddGreaterEnemyProjectile(Projectile projectilePrefab)
	{
		if ( greaterEnemyProjectiles == null || greaterEnemyProjectiles.Length <= 0 )
			FillPool(ref greaterEnemyProjectiles, projectilePrefab, 7);
	}
	
	/// <summary>
	/// Statue, special, story, acid spit and trap pools hold six instances each. Evil missiles hold
	/// nine and minion projectiles hold ten.
	/// </summary>
	public void AddStatueProjectile(Projectile projectilePrefab)
	{
		if ( statueProjectiles == null || statueProjectiles.Length <= 0 )
			FillPool(ref statueProjectiles, projectilePrefab, 6);
	}
	
	public void AddSpecialProjectile(Projectile projectilePrefab)
	{
		if ( specialProjectiles == null || specialProjectiles.Length <= 0 )
			FillPool(ref specialProjectiles, projectilePrefab, 6);
	}
	
	public void AddStoryProjectile(Projectile projectilePrefab)
	{
		if ( storyProjectiles == null || storyProjectiles.Length <= 0 )
			FillPool(ref storyProjectiles, projectilePrefab, 6);
	}
	
	public void AddEvilMissileProjectile(Projectile projectilePrefab)
	{
		if ( evilMissiles == null || evilMissiles.Length <= 0 )
			FillPool(ref evilMissiles, projectilePrefab, 9);
	}
	
	public void AddMinionProjectile(Projectile projectilePrefab)
	{
		if ( minionProjectiles == null || minionProjectiles.Length <= 0 )
			FillPool(ref minionProjectiles, projectilePrefab, 10);
	}

	public void AddAcidSpitProjectile(Projectile projectilePrefab)
	{
		if ( acidSpit == null || acidSpit.Length <= 0 )
			FillPool(ref acidSpit, projectilePrefab, 6);
	}
	
	public void AddTrapProjectile(Projectile projectilePrefab)
	{
		if ( trapProjectiles == null || trapProjectiles.Length <= 0 )
			FillPool(ref trapProjectiles, projectilePrefab, 6);
	}


	
	// Cancel all projectiles
	// - triggerted by world countdown
	public void CancelProjectiles()
	{
		// Clear disableProjectiles list
		disableProjectiles.Clear();
		

		// Active projectiles get Stop instead of being switched off directly. The disabled list is
		// cleared first, so a later ResumeAllProjectiles does not revive projectiles paused before
		// the cancel. The ethereal, seeker, bouncer, magic missile, beam and blade wave pools are
		// not in this list and are left as they are.
		CancelPool(arrowsNormal);
		CancelPool(arrowsFire);
		CancelPool(arrowsMagic);
		CancelPool(arrowsIce);
		CancelPool(arrowsPoison);
		CancelPool(arrowsMighty);
		CancelPool(arrowsSavage);
		
		CancelPool(fireballs);
		CancelPool(meteors);
		CancelPool(iceShards);
		CancelPool(lightning);
		CancelPool(acidSpit);		
		CancelPool(bossProjectiles);
		CancelPool(greaterEnemyProjectiles);
		CancelPool(statueProjectiles);
		CancelPool(minionProjectiles);
		CancelPool(trapProjectiles);
		CancelPool(evilMissiles);
		CancelPool(storyProjectiles);
		CancelPool(specialProjectiles);
	}
	
	
	
	// Stops all projectiles
	// - This is triggered by Map.OpenRestartMenu()
	public void StopAllProjectiles()
	{
		// Clear disableProjectiles list
		disableProjectiles.Clear();
		
		

		// Unlike CancelProjectiles, this deactivates the active instances outright and records
		// them, so ResumeAllProjectiles can switch the same ones back on.
		StopPool(arrowsNormal);
		StopPool(arrowsFire);
		StopPool(arrowsMagic);
		StopPool(arrowsIce);
		StopPool(arrowsPoison);
		StopPool(arrowsMighty);
		StopPool(arrowsSavage);
		
		StopPool(fireballs);
		StopPool(meteors);
		StopPool(iceShards);
		StopPool(lightning);
		StopPool(acidSpit);		
		StopPool(bossProjectiles);
		StopPool(greaterEnemyProjectiles);
		StopPool(statueProjectiles);
		StopPool(minionProjectiles);
		StopPool(trapProjectiles);
		StopPool(evilMissiles);
		StopPool(specialProjectiles);		
		StopPool(storyProjectiles);
	}	
	
	
	
	// Stops each projectile in a given pool
	private void StopPool(Projectile[] pool)
	{
		// Only instances that were active get recorded. Idle ones therefore stay idle after a
		// resume.
		if (pool != null)
		{
			for(int i = 0; i < pool.Length; i++)
			{
				// If this arrow was active, disable it
				if (pool[i].gameObject.active)
				{
					// Record the projectile
					disableProjectiles.Add(pool[i]);
					
					// Disable it
					pool[i].gameObject.SetActiveRecursively(false);
				}
			}
		}
	}
	
	
	
	// Cancels each projectile in a given array
	private void CancelPool(Projectile[] pool)
	{
		if (pool != null)
		{
			for(int i = 0; i < pool.Length; i++)
			{
				// If this arrow was active, stop it
				if (pool[i].gameObject.active)
				{
					// Projectile.Stop runs the projectile's own stop handling. Whether and when
					// the instance becomes inactive, and free for reuse, depends on that method.
					pool[i].Stop();
				}
			}
		}
	}
		
	
	// Destroys the given pool
	private void DestroyPool(ref Projectile[] pool)
	{
		if (pool != null)
		{
			for(int i = 0; i < pool.Length; i++)
			{
				if (pool[i] != null)
					LevelGenerator.DestroyObjectCompletely(pool[i].transform);
			}
		}
		
		// The pool ends as an empty array rather than null. GetProjectile's loop then finds
		// nothing and returns false, and the Add methods see Length 0 and refill.
		pool = new Projectile[0];
	}
	
	
	
	// Go across the given pool and send them to dontDestroyObject
	private void DontDestroyPool(ref Projectile[] pool)
	{
		if (pool != null)
		{
			for(int i = 0; i < pool.Length; i++)
			{
				if (pool[i] != null)
				{
					// DontDestroyOnLoad keeps the instance alive through the scene change.
					// Deactivating it marks it free, so GetProjectile can hand it out again in the
					// next level.
					DontDestroyOnLoad(pool[i].transform);
					pool[i].gameObject.SetActiveRecursively(false);
				}
			}
		}
	}
	
	
	
	// Resume all projectiles we disabled
	public void ResumeAllProjectiles()
	{
		// Iterate through disabled projectiles and reactive them
		for(int i = 0; i < disableProjectiles.Count; i++)
		{
			// Reactivates each recorded instance. The list is emptied only by the next stop,
			// cancel or destroy call, so calling this twice reactivates the same instances again.
			disableProjectiles[i].gameObject.SetActiveRecursively(true);
		}
	}
	
	

	/// <summary>
	/// Call this if the Map is being destroyed
	/// Some projectiles are currently parented to the fireballs (meteors and shards), so we need to prevent that from happening when scene changes
	/// </summary>
	public void DestroyMapProjectiles()
	{		
		// Clear disable projectiles
		if (disableProjectiles != null)
			disableProjectiles.Clear();

		// Hero pools survive the map change and are reused by the setup path of the next
		// SetupPools call. The enemy pools below are rebuilt per level through the Add methods.
		DontDestroyPool(ref arrowsNormal);
		DontDestroyPool(ref arrowsFire);
		DontDestroyPool(ref arrowsMagic);
		DontDestroyPool(ref arrowsIce);
		DontDestroyPool(ref arrowsPoison);
		DontDestroyPool(ref arrowsMighty);		
		DontDestroyPool(ref arrowsSavage);
		DontDestroyPool(ref arrowsEthereal);
		DontDestroyPool(ref arrowsMagic);
		DontDestroyPool(ref arrowsIce);
		DontDestroyPool(ref arrowsSeeker);
		DontDestroyPool(ref arrowsBouncer);
		DontDestroyPool(ref magicMissiles);
		DontDestroyPool(ref fireballs);		
		DontDestroyPool(ref meteors);
		DontDestroyPool(ref iceShards);
		DontDestroyPool(ref lightning);
		DontDestroyPool(ref beams);
		DontDestroyPool(ref bladeWaves);
		
		// These projectiles are destroyed (and recreated with every level)
		DestroyPool(ref acidSpit);
		// After these calls each enemy pool is an empty array, ready for the next level's Add call
		// to refill it.
		DestroyPool(ref evilMissiles);	
		DestroyPool(ref bossProjectiles);
		DestroyPool(ref greaterEnemyProjectiles);
		DestroyPool(ref statueProjectiles);
		DestroyPool(ref minionProjectiles);
		DestroyPool(ref trapProjectiles);
		
		DestroyPool(ref specialProjectiles);
		DestroyPool(ref storyProjectiles);
	}

	
	/// <summary>
	/// Destroys itself and childs
	/// </summary>
	public void DestroySelf()
	{	
		// The flag is set before any destruction, so a repeated call returns straight away.
		if (!destroyed)
		{
			// Destroyed
			destroyed = true;
			
			// Clear disable projectiles
			if (disableProjectiles != null)
				disableProjectiles.Clear();

			// Every pool, hero and enemy alike, is destroyed and left as an empty array before the
			// controller's own object is removed.
			DestroyPool(ref arrowsNormal);
			DestroyPool(ref arrowsFire);
			DestroyPool(ref arrowsMagic);
			DestroyPool(ref arrowsIce);
			DestroyPool(ref arrowsPoison);
			DestroyPool(ref arrowsMighty);
			DestroyPool(ref arrowsSavage);

			DestroyPool(ref arrowsEthereal);
			DestroyPool(ref arrowsMagic);
			DestroyPool(ref arrowsIce);
			DestroyPool(ref arrowsSeeker);
			DestroyPool(ref arrowsBouncer);

			DestroyPool(ref magicMissiles);
			DestroyPool(ref fireballs);		
			DestroyPool(ref meteors);
			DestroyPool(ref iceShards);
			DestroyPool(ref lightning);
			DestroyPool(ref beams);
			DestroyPool(ref bladeWaves);
			DestroyPool(ref acidSpit);
			DestroyPool(ref evilMissiles);	
			DestroyPool(ref bossProjectiles);
			DestroyPool(ref greaterEnemyProjectiles);
			DestroyPool(ref statueProjectiles);
			DestroyPool(ref minionProjectiles);
			DestroyPool(ref trapProjectiles);
			DestroyPool(ref specialProjectiles);
			DestroyPool(ref storyProjectiles);
			
			// Finally destroy our self
			LevelGenerator.DestroyObjectCompletely(transform);
		}
	}
	
}
