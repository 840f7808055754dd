/*
 * Makes a breakable scenery object that shatters into gibs when used, rewrites the map tiles it
 * covered and may drop loot or spawn enemies. Awake settles in advance whether it carries loot,
 * which coin value it holds, whether a maggot or mummy hides in it and the coin and potion odds,
 * using treasure level, a saved skin and unlocked perks. Use then rolls one random value against
 * these settings to pick the drops, removes the object from the map and marks it used, so later
 * calls return false.
 */
using UnityEngine;

[AddComponentMenu("Usable Objects/Destroyable")]
public class Destroyable : UsableObject
{
	public GibHolder gibHolder = null;
	protected Material sharedMaterial;
	
	protected CoinWorth coinWorth;
	
	public bool canHaveMaggot = false;
	public bool canHaveMummy = false;
	
	protected float force = 1.4f;
	/// <summary>
	/// Use drops a coin only when its roll exceeds this, so a lower value means more coins; Awake
	/// overwrites the default.
	/// </summary>
	protected float coinChance = 0.4f;
	/// <summary>
	/// Chance that Use's roll picks from the potion table; Awake sets it from a perk, and
	/// AddPotionChance can raise it.
	/// </summary>
	protected float potionChance = 0.04f;
	public bool hasLoot = true;
	
	/// <summary>
	/// Destructions that are not complete destructions
	/// </summary>
	public bool partialDestruction = false;
	public GameObject partiallyDestroyedObject = null;
	public TileProperty partialDestroyedTileProperty = TileProperty.Wall;
	
	protected MeshFilter meshF;
	
	protected Hero hero = null;
	
	protected Director director;
	
	public override void Restart()
	{
		base.Restart();
		if ( partiallyDestroyedObject != null ) 
		{ 
			partiallyDestroyedObject.active = false; 
			// A partly destroyable object keeps its remains hidden until Gib and never carries
			// loot.
			hasLoot = false;
		}
		hero = SingletonLoader.GetHero();
	}
	
	protected override void Awake()
	{
		if ( partiallyDestroyedObject != null )
		{
			hasLoot = false;
		}
		
		// The material comes from this renderer or, failing that, from the first child that has
		// one; the mesh filter is only looked up in the first case.
		if ( renderer != null )
		{
			meshF = gameObject.GetComponent(typeof(MeshFilter)) as MeshFilter;
			sharedMaterial = renderer.sharedMaterial;
		}
		else
		{
			for ( int i=0; i<transform.childCount; i++ )
			{
				if ( transform.GetChild(i).renderer != null )
				{
					sharedMaterial = transform.GetChild(i).renderer.sharedMaterial;
					break;
				}
			}
		}
		
		if (hasLoot)
		{
			int t = GameController.GetTreasureLevel();
			
			if ( t <= 0 ) { t = 1; }
			
			// Worked example: treasure level 10 gives Random.Range(2, (int)(Random.value × 17));
			// with Random.value 0.5 that is 2 to 7, so the value is 3 to 8.
			t = 1 + Random.Range(t/5, (int)(Random.value * t * 1.7f));
			
			if ( P31Prefs.GetInt("Saved_Hero_Skin_" + Map.heroType, -1)>0 && P31Prefs.GetString("Hero_Skin_" + Map.heroType) == SkinType.SkinDarkRanger_Armour1.ToString() )
			{
				// When the saved skin check passes, the value rises by a third and is rounded up,
				// e.g. 8 becomes 11, a Pound.
				t = (int) Mathf.Ceil ( t*1.33f );	
			}
			
			// Thresholds from high to low are 25, 10, 5, 2 and 1.
			if ( t >= 25 ) { coinWorth = CoinWorth.Guinea; }
			else if ( t >= 10 ) { coinWorth = CoinWorth.Pound; }
			else if ( t >= 5) { coinWorth = CoinWorth.Shilling; }
			else if ( t >= 2) { coinWorth = CoinWorth.Quarter; }
			else if ( t >= 1) { coinWorth = CoinWorth.Penny; }
			else { coinWorth = CoinWorth.Nothing; }
		}
					
		director = SingletonLoader.GetDirector();
		
		if ( canHaveMaggot )
		{
			// Hidden enemies are rolled once here, so a later Use sees a fixed outcome.
			canHaveMaggot = (Director.GetMaggotChance() >= Random.value);
		}
		
		if ( canHaveMummy )
		{
			canHaveMummy = (Director.GetMummyChance() >= Random.value);
		}
		
		// The perk lowers the coin threshold to 0.1, so about 90% of plain loot rolls give a coin
		// instead of 65%, and only 6% of objects lose their loot instead of 10%.
		if( ContentController.IsUnlocked(PerkType.FindMoreGold) )
		{
			coinChance = 0.1f;
			
			if ( Random.value > 0.94f ) { hasLoot = false; }
		}
		else
		{
			if ( Random.value > 0.9f ) { hasLoot = false; }
			coinChance = 0.35f;
		}	
		
		if ( ContentController.IsUnlocked(PerkType.FindMorePotions) )
		{
			potionChance = 0.075f;
		}
		else
		{
			potionChance = 0.05f;
		}
		
		if ( hasLoot ) 
		{ 
			// lootSpawned keeps scoring from counting this object's loot spawn more than once.
			if(!lootSpawned)
				Scoring.RegisterLootSpawn();
			lootSpawned = true;
		}
		base.Awake();
	}
	
	public override void AddPotionChance()
	{
		// Adds 0.38 only while the chance is under 0.3, so 0.05 becomes 0.43 and later calls
		// change nothing.
		if( potionChance < 0.3f )
			potionChance += (0.38f);
	}
	
	protected virtual void Gib()
	{
		GibHolder gib = effectsController.FindInactiveGibHolder();
		// The spin argument, Random.value × 400 − 160, lies between −160 and 240.
		gib.Restart(gibHolder, transform.position, transform.localScale, transform.rotation, sharedMaterial, force, 0, 0, Random.value*400f - 160f );
		
		// Full destruction turns every covered tile into ground; partial destruction maps them by
		// partialDestroyedTileProperty, with Wall kept as wall, Unwalkable or Chasm made
		// impassable and anything else ground.
		if ( !partialDestruction )
		{
			if ( occupiedTiles != null ) 
			{
				for ( int i=0; i<occupiedTiles.Length; i++)
				{ 
					map.MakeTileGround ( occupiedTiles[i].row, occupiedTiles[i].collumn );
				}
			}
		}
		else
		{		
			if ( occupiedTiles != null )
			{
				for ( int i=0; i<occupiedTiles.Length; i++)
				{ 
					if ( partialDestroyedTileProperty == TileProperty.Wall ) 
					{
						map.MakeTileWall ( occupiedTiles[i].row, occupiedTiles[i].collumn );
					}
					else if ( partialDestroyedTileProperty == TileProperty.Unwalkable || partialDestroyedTileProperty == TileProperty.Chasm ) 
					{
						map.MakeTileImpassable ( occupiedTiles[i].row, occupiedTiles[i].collumn );
					}
					else
					{
						map.MakeTileGround ( occupiedTiles[i].row, occupiedTiles[i].collumn );
					}
				}
			}
			
			if ( partiallyDestroyedObject != null ) 
			{ 
				partiallyDestroyedObject.active = true; 
			}
		}
	}	

	public override bool Use()
	{
		// Loot counts as found whenever the flag is still set, even before the used check.
		if ( hasLoot ) 
		{ 
			if ( used ) { hasLoot = false; }
			Scoring.RegisterLootFound();
		}
		
		if ( used ) { return false; }
		
		// The object is deactivated before gibs and effects spawn; they use its transform and
		// stored coordinates.
		gameObject.SetActiveRecursively ( false );

		Gib();
		
		// Objects one tile thin in either direction get the smaller smoke blast, 1.3 against 2.5.
		if ( tilesDeep <= 1 || tilesWide <= 1 )
		{			
			Color c = new Color ( 0.45f, 0.45f, 0.45f, 0.6f );
			Color c2 = new Color ( 0f, 0f, 0f, 0f);
			
			effectsController.MakeSpiralSmokeBlast(x, 0.6f, z, c, c2, 1.3f, 1.8f, 0.92f, 400);
		}
		else
		{			
			Color c = new Color ( 0.45f, 0.45f, 0.45f, 0.6f );
			Color c2 = new Color ( 0f, 0f, 0f, 0f);
			
			effectsController.MakeSpiralSmokeBlast(x, 0.6f, z, c, c2, 2.5f, 1.8f, 0.92f, 400);
			
		}
		
		activated = false;
		
		effectsController.MakeSmokeEffect ( x + Random.value*0.2f - 0.1f, 0.8f, z + Random.value*0.2f - 0.1f, 0.7f, 0, 1f, new Color(0.1f, 0.1f, 0.1f, 0.9f), EffectType.Smoke);
		effectsController.MakeSmokeEffect ( x + Random.value*0.2f - 0.1f, 0.8f, z + Random.value*0.2f - 0.1f, 0.9f, 0, 1f, new Color(0.1f, 0.1f, 0.1f, 0.9f), EffectType.Smoke);
		
		if ( hasLoot )
		{
			// This single roll, t, drives every loot decision below, so the branches depend on
			// each other.
			float t = Random.value;
			
			// A badly hurt hero gets health first: below 3 health with t above 0.7 and fewer than
			// two potions out, or under a quarter of max health with t below 0.2 and none out.
			if ( hero != null && ( ( hero.health < 3 && t > 0.7f && map.GetPotionsCount() < 2 ) || ( hero.health < hero.maxHealth/4 && t < 0.2f && map.GetPotionsCount() == 0 ) ) )
			{
                map.MakePotion(x , 0.5f, z, PotionType.Health);
			}
			else if ( canHaveMaggot )
			{
				if( director != null )
				{
					director.SpawnMaggot( new Point((int)x,(int)z ), EnemySpawnType.Maggots );
				}
				else
					Debug.LogError("No Director");
			}
			
			// This chain is separate from the one above, so one use can drop both: at t 0.8, with
			// the hero at 2 health, no potions out and no mummy, a health potion spawns and then
			// 0.8 beats both odds, so a coin drops too.
			if ( canHaveMummy)
			{
				if( director != null )
				{
					director.SpawnMummy( new Point((int)x,(int)z ), EnemySpawnType.Mummies );
				}
				else
					Debug.LogError("No Director");
			}
			else if ( t < potionChance )
			{
				// Random.Range(0, 8) gives 0 to 7: two slots each for Experience, Damage and the
				// situational pick, and the default slots 6 and 7 give Health.
				int pc = Random.Range(0,8);
				
				switch ( pc )
				{
				case 0:
                    map.MakePotion(x, 0.5f, z, PotionType.Experience);
					break;
				case 1:
                    map.MakePotion(x, 0.5f, z, PotionType.Experience);
					break;
				case 2:
                    map.MakePotion(x, 0.5f, z, PotionType.Damage);
					break;	
				case 3:
                    map.MakePotion(x, 0.5f, z, PotionType.Damage);
					break;
				case 4:
				case 5:
					// Situational pick: more than 6 nearby enemies gives Chaos, else Health if the
					// hero is hurt, else Energy if more than one enemy is near, else Experience or
					// a 13% chance of an ankh.
					int eCount = map.GetNearbyEnemiesCount( x, z, 8, 8 );
					
					if ( eCount > 6 ) 
					{ 
                        map.MakePotion(x, 0.5f, z, PotionType.Chaos);
					}
					else
					{
						if ( hero.health < hero.maxHealth ) 
						{ 
                            map.MakePotion(x, 0.5f, z, PotionType.Health);
						}

						else if ( eCount > 1 )
						{ 
                            map.MakePotion(x, 0.5f, z, PotionType.Energy);
						}
						else
						{
							if ( (t%2) == 0f ) 
							{ 
                                map.MakePotion(x, 0.5f, z, PotionType.Experience);
							}
							else if ( map.CanDropAnkh() && Random.value < 0.13f )
							{
								map.MakeAnkh(x , 0.5f, z );
							}
						}
					}
					break;	
				default:
                	map.MakePotion(x , 0.5f, z, PotionType.Health);
					break;
				}
			}
			else
			{
				// A Battle Mage with fewer than two energy potions out may get Energy in place of
				// a coin while low on energy.
				if ( Map.heroType == HeroType.BattleMage && map.GetEnergyPotionsCount() < 2 )
				{
					if ( (hero.energy < 0.1f && t > 0.33f) || (t > 0.667f && hero.energy < 0.55f) )
					{
						map.MakePotion(x , 0.5f, z, PotionType.Energy);
					}
					else
					{
						
						if ( t > coinChance ) { map.MakeCoin(x, z, coinWorth); }
					}						
				}
				else
				{
					if ( t > coinChance ) { map.MakeCoin(x, z, coinWorth); }
				}
				
			}
		}
		
		
		
		effectsController.MakeHolyParticles(x, 0.7f, z, 0.2f, Vector3.up * 2, 20, Color.white);
		effectsController.MakeSparkFireParticles(x, z, 15);
		
		
		// Removing the object and setting used make any later Use return false with no drops.
		map.RemoveUsableObject(this);
		used = true;
		hasLoot = false;
		
		PlaySound();
		
		return true;
	}

}
