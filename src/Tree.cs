/*
 * Runs a tree that wobbles when hit and drops loot. Awake pre-rolls a small set of coin values
 * from the treasure level. Start asks the map for a loot angle, and a negative angle turns all
 * loot off. Each accepted Use tilts the tree by the hero's offset, kicks a damped spring, and
 * spends a reward on a coin, an energy potion or a potion from MakePotion. Animate settles the
 * spring and clears used, which lets Use act again.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Usable Objects/Tree")]
public class Tree : UsableObject {
	protected float angle;
	protected bool usedOnce;
	
	public Direction lootDirection = Direction.Random;
	
	protected CoinWorth[] coinsWorth;
	protected float force = 1.4f;
	protected int rewardsCount = 1;
	
	protected Direction nextDirection = Direction.Up;
	protected int collumn = -100;
	protected float xWobble;
	protected float xWobbleI;
	protected float xWobbleDiff;
	protected float lootRadianAngle;
	protected float t = 0.033f;
	
	protected int row;
	protected float lastUsedTime;
	
	protected Hero hero;
	
	protected float potionChance = 0.05f;
	
	protected override void Awake () {		
		base.Awake ();
		hero = SingletonLoader.GetHero();
		row = (int)transform.position.x;
		collumn = (int)transform.position.z;
		int evalue = GameController.GetTreasureLevel();
		if (evalue <= 0) {
			evalue = 1;
		}
		int minCoins = 0;
		if (ContentController.IsUnlocked(PerkType.FindMoreGold)) {
			minCoins = 1;
		} else {
			minCoins = UnityEngine.Random.Range(0, 2);
		}
		
		List<CoinWorth> coinsWorthList = new List<CoinWorth>();
		// Integer maths: treasure level 20 with a roll of 5 gives 1 + 100/10 = 11.
		int remainingValue = 1 + evalue * (UnityEngine.Random.Range(1, 11)) / 10;
		// The int Range excludes its maximum. At level 20 with value 0.9 the upper bound is 2 + 1
		// = 3, so from 0 to 2 coins are drawn, or 1 to 2 with the gold perk.
		int nCoins = UnityEngine.Random.Range(minCoins, 2 + (int)((UnityEngine.Random.value) * (float)evalue/15.0f));
		// Greedily takes the largest coin whose threshold is below the remaining value, and each
		// coin may end the loop early by zeroing nCoins. Value 11 yields a Pound, then a Penny.
		// Once the value is negative, iterations add nothing.
		for (int i = 0; i < nCoins; i+=1) {
			if (remainingValue > 25) {
				coinsWorthList.Add(CoinWorth.Guinea);
				remainingValue -=  25;
				if (UnityEngine.Random.value > 0.8f) {
					nCoins= 0;
				}
			}
			else if (remainingValue > 10) {
				coinsWorthList.Add(CoinWorth.Pound);
				remainingValue -= 10;
				if (UnityEngine.Random.value > 0.7f) {
					nCoins= 0;
				}

			}
			else if (remainingValue > 5) {
				coinsWorthList.Add(CoinWorth.Shilling);
				remainingValue -= 5;
				if (UnityEngine.Random.value > 0.7f) {
					nCoins= 0;
				}

			}
			else if (remainingValue > 2) {
				coinsWorthList.Add(CoinWorth.Quarter);
				remainingValue -= 2;
				if (UnityEngine.Random.value > 0.7f) {
					nCoins= 0;
				}

			}
			else if (remainingValue >= 0) {
				remainingValue-= 1;
				coinsWorthList.Add(CoinWorth.Penny);
				if (UnityEngine.Random.value > 0.5f) {
					nCoins= 0;
				}

			}
		}
		
		coinsWorth = coinsWorthList.ToArray();
		
		// Number of hits that pay a reward; Start sets it to -1 when the map gives no loot angle.
		rewardsCount = coinsWorth.Length;
		
		if (ContentController.IsUnlocked(PerkType.FindMorePotions)) {
			potionChance = 0.075f;
		} else {
			potionChance = 0.05f;
		}
	}
	
	
	/// <summary>
	/// Damped spring: the stiffness is 5*24 and velocity decays by 1-4t per frame. Once the angle
	/// is under 0.1 and the speed under 1, it snaps to zero and clears used.
	/// </summary>
	protected override void Animate () {

		t = Mathf.Clamp(Time.deltaTime, 0, 0.066f);
		
		xWobble  += t * xWobbleI;
		xWobbleDiff = -xWobble*5;
		xWobbleI += (xWobbleDiff*t*24);
		xWobbleI *= (1-t*4);
		if (Mathf.Abs(xWobble) < 0.1f && Mathf.Abs(xWobbleI) < 1.0f) {
			used = false;
			xWobble = 0;
		} 
		transform.eulerAngles = new Vector3(xWobble, angle, 0);
	}

	void Start () {
		
		lootRadianAngle = map.GetLootRadianAngle(x, z);
		if (lootRadianAngle >= 0) {
			if(!lootSpawned){
				Scoring.RegisterLootSpawn();
			}
			lootSpawned = true;			
			lootDirection = Direction.Random;
		} else {
			// With rewardsCount -1 and usedOnce already true, every reward branch in Use is
			// skipped and the loot is never registered as found.
			rewardsCount = -1;
			lootDirection = Direction.None;
			usedOnce = true;
		}		
	}	
	
	public override void Restart () {
		base.Restart();
		if (!gameObject.active) {
			return;
		}
		row = (int)transform.position.x;
		collumn = (int)transform.position.z;
	}	
	
	public override bool Use () {
		// A hit is accepted when the tree is idle or its wobble is small. The sound plays even for
		// hits rejected by the 0.21 s throttle.
		if (!used || ((Mathf.Abs(xWobbleI) < 10) && Mathf.Abs(xWobble) < 10))
		{	
			PlaySound();
			if (Time.time < lastUsedTime + 0.21f) {
				return false;
			}
			lastUsedTime = Time.time;
			float xx = hero.x - x;
			float zz = hero.z - z;
			// The angle between the hero and the tree is converted from radians to degrees and
			// offset by -90 to set the tilt heading.
			angle =  (Math.GetAngle(-xx, zz)/Mathf.PI)*180 - 90;
			transform.eulerAngles = new Vector3(5, angle, 0);
			xWobbleI = -115;
			effectsController.MakeSmokeEffect(x + UnityEngine.Random.value*0.2f-0.1f,
			                                  0.8f,
			                                  z + UnityEngine.Random.value*0.2f-0.1f,
			                                  1.4f, 0, 1.0f, new Color(0.1f,0.1f,0.1f, 0.9f), EffectType.Smoke);
			effectsController.MakeSmokeEffect(x + UnityEngine.Random.value*0.2f-0.1f,
			                                  0.8f,
			                                  z + UnityEngine.Random.value*0.2f-0.1f,
			                                  1.6f, 0, 1.0f, new Color(0.1f,0.1f,0.1f, 0.9f), EffectType.Smoke);
			effectsController.MakeSmokeEffect(x + UnityEngine.Random.value*0.2f-0.1f,
			                                  0.8f,
			                                  z + UnityEngine.Random.value*0.2f-0.1f,
			                                  1.2f, 0, 1.0f, new Color(0.1f,0.1f,0.1f, 0.9f), EffectType.Smoke);

			// When the hero is at 5 health or less and the map holds fewer than 2 potions, there
			// is a 70% chance of a potion. This can spend the last reward and take the count to
			// -1.
			if ((hero.health <= 5)
			    && (rewardsCount > -1) && (UnityEngine.Random.value > 0.3f) && (map.GetPotionsCount() < 2)) {
				MakePotion();
				
				rewardsCount--;
			} else if (rewardsCount > 0) {
				if (lootDirection == Direction.Random) {
					float randomValue = UnityEngine.Random.value;
					bool energyPotionMade = false;
					if (Map.heroType == HeroType.BattleMage && map.GetEnergyPotionsCount() < 2) {
						// For a BattleMage, energy below 0.1 gives a 67% chance of an energy
						// potion, and energy below 0.6 gives 33%, while fewer than 2 are on the
						// map.
						if (((hero.energy < 0.1f) &&(randomValue > 0.33f)) || ((randomValue > 0.667f) && (hero.energy < 0.6f))) {
							map.MakePotion(x, 0.5f, z, PotionType.Energy);
							energyPotionMade = true;
						}
					}
					if (!energyPotionMade) {
						// Otherwise 95% of rolls (92.5% with the potion perk) drop a random
						// pre-rolled coin within a quarter turn either side of the loot angle.
						if (randomValue > potionChance) {
							map.MakeCoin(x, z, lootRadianAngle + ((-0.25f + UnityEngine.Random.value*0.5f))*Mathf.PI, coinsWorth[UnityEngine.Random.Range(0, coinsWorth.Length)]);
						} else {
							
							
							MakePotion();
						}
					}
				}
				rewardsCount--;
			} else if (!usedOnce) {
				if (UnityEngine.Random.value < potionChance) {
					
					MakePotion();
					
				}
				
			}
			effectsController.MakeHolyParticles(x, 0.7f, z, 0.2f, Vector3.up*2, 20, Color.white);
			if (!usedOnce) {
				
				Scoring.RegisterLootFound();
				usedOnce = true;
			}
			used = true;
			
			PlaySound();
			
		}
		
		return false;
	}
	
	protected void MakePotion() {
		// A hero at or below 20% health with no potion on the map gets a health potion. At full
		// health, rolls 0 to 9 give Damage 3/10, Experience 1/10, Energy 4/10 and nothing 2/10.
		// Otherwise rolls 0 to 14 give Damage 3/15, Experience 1/15, Energy 2/15 and Health 9/15.
		if (hero.health <= hero.maxHealth/5 && map.GetPotionsCount() < 1) {
			map.MakePotionNearby(row, collumn, x, z, ref nextDirection, PotionType.Health);
		} else if (hero.health >= hero.maxHealth) {
			switch((int)(UnityEngine.Random.Range(0, 10))) {
			case 0 :
				map.MakePotionNearby(row, collumn, x, z, ref nextDirection, PotionType.Damage);
				break;
			case 1 : 
				map.MakePotionNearby(row, collumn, x, z, ref nextDirection, PotionType.Experience);
				break;
			case 2: 
				map.MakePotionNearby(row, collumn, x, z, ref nextDirection, PotionType.Energy);
				break;
			case 3: 
				map.MakePotionNearby(row, collumn, x, z, ref nextDirection, PotionType.Energy);
				break;
			case 4: 
				map.MakePotionNearby(row, collumn, x, z, ref nextDirection, PotionType.Energy);
				break;
			case 5: 
				map.MakePotionNearby(row, collumn, x, z, ref nextDirection, PotionType.Energy);
				break;
			case 6: 
				map.MakePotionNearby(row, collumn, x, z, ref nextDirection, PotionType.Damage);
				break;
			case 7: 
				map.MakePotionNearby(row, collumn, x, z, ref nextDirection, PotionType.Damage);
				break;
			}
		} else {
			switch((int)(UnityEngine.Random.Range(0, 15))) {
			case 0 :
				map.MakePotionNearby(row, collumn, x, z, ref nextDirection, PotionType.Damage);
				break;
			case 1 : 
				map.MakePotionNearby(row, collumn, x, z, ref nextDirection, PotionType.Experience);
				break;
			case 2: 
				map.MakePotionNearby(row, collumn, x, z, ref nextDirection, PotionType.Energy);
				break;
			case 3: 
				map.MakePotionNearby(row, collumn, x, z, ref nextDirection, PotionType.Energy);
				break;
				
			case 4: 
				map.MakePotionNearby(row, collumn, x, z, ref nextDirection, PotionType.Damage);
				break;
			case 5: 
				map.MakePotionNearby(row, collumn, x, z, ref nextDirection, PotionType.Damage);
				break;
			default:
				map.MakePotionNearby(row, collumn, x, z, ref nextDirection, PotionType.Health);
				break;
			}
		}
	}
}
