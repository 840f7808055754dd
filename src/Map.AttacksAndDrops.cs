/*
 * Runs area effects and pickups for the map: a knock test against one target, hero heal and energy
 * pulses, enemy bezerk and panic sweeps, and drops from pooled potions, coins, ankhs, magic rings
 * and a single dark ranger dummy. Range tests reuse shared fields (sqrRange, xDiff, zDiff,
 * sqrDist, dist, angle, attempts, xInc, zInc), so each call overwrites what the previous one left
 * there. Pooled items are found by scanning arrays for a game object that is not active and are
 * then relaunched with Restart; when none is free, the potion, coin and magic ring makers drop
 * nothing. Drops placed near a spot step through Direction values, using CheckIfDirectionIsOpen on
 * the tile grid and GetRadianAngle to aim. Ankh drops are gated by death counts: RegisterDeath
 * raises canDropAnkh or mustDropAnkh, callers read them through CanDropAnkh and MustDropAnkh, and
 * MakeAnkh and RegisterAnkhDrop lower them.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Map : MonoBehaviour{
	/// <summary>
	/// Tests only targetUnit against a circle of the given radius around (x, z), comparing squared
	/// distances so no root is taken until a hit is found. An invulnerable target returns false.
	/// Damage falls off linearly through mul = 1 - dist / radius: with radius 4 and the target 1
	/// unit away, mul is 0.75, and it reaches 0 at the edge.
	/// </summary>
	public bool EnemyAttackFull(int damage, AttackObject attackObject, float shake, float x, float z, float radius, float force, EffectType effectType, Unit targetUnit){
		hasHit					= false;
		sqrRange				= radius * radius;

		if(!targetUnit.invulnerable){
			xDiff				= targetUnit.x - x;
			zDiff				= targetUnit.z - z;
			sqrDist				= xDiff * xDiff + zDiff * zDiff;

			// The sqrDist > 0 test rejects a target exactly on the origin, which would make dist
			// zero and the divisions below undefined.
			if(sqrDist < sqrRange && sqrDist > 0f){
				dist			= Mathf.Sqrt(sqrDist);
				hasHit			= true;

				float mul		= 1f - dist / radius;

				// Each direction component is clamped to -10..10, so a negative component (a target
				// to the left or below the origin) keeps its sign. The angle passed here is the shared
				// field, as last written elsewhere, not something computed in this call.
				targetUnit.Knock(damage, attackObject, Mathf.Clamp(xDiff / dist, -10f, 10f), Mathf.Clamp(zDiff / dist, -10f, 10f), 0f, mul, angle);
				// force / dist is clamped to 0.1..force and then multiplied by the raw offset, so
				// from 1 unit outward the push length is about force, but nearer in it shrinks:
				// force 2 at dist 3 gives factor 0.667 and push length 2, while at dist 0.5 the
				// factor is capped at 2 and the push length is 1.
				targetUnit.Push(xDiff * Mathf.Clamp(force / dist, 0.1f, force), zDiff * Mathf.Clamp(force / dist, 0.1f, force));
				
				if(effectType != EffectType.None){
					effectsController.MakeEnemyAttackEffect(targetUnit.x, 1.2f, hero.z, 0.6f, 0f, 0.2f + shake * 0.5f, new Color(1f, 1f, 1f), effectType);
				}
				if(shake > 0f){
					cameraController.ShakeX(shake, shake);
				}
			}
		}

		return hasHit;
	}

	/// <summary>
	/// The distance test has no lower bound, so a hero standing on the centre counts. Returns true
	/// whenever the hero is in range and not invulnerable, even at full health, when nothing is
	/// added.
	/// </summary>
	public bool HealHero(float x, float z, float radius, float amount){
		sqrRange				= radius * radius;

		if(!hero.invulnerable){
			xDiff				= hero.x - x;
			zDiff				= hero.z - z;
			sqrDist				= xDiff * xDiff + zDiff * zDiff;
			
			if(sqrDist < sqrRange){
				if(hero.health < hero.maxHealth){
					// The heal is a fraction of max health, rounded up: maxHealth 90 and amount
					// 0.05 give 4.5, so 5. The text shows this full amount even if the clamp below
					// then cuts it.
					int healthAmount	= (int)Mathf.Ceil((float)hero.maxHealth * amount);
					hero.health			+= healthAmount;
					MakeVampirismText(healthAmount, hero.x, 1.2f, hero.z);
					
					if(hero.health > hero.maxHealth){
						hero.health		= hero.maxHealth;
					}
				}

				return true;
			}
		}

		return false;
	}
	
	/// <summary>
	/// Adds amount straight to hero.energy with no cap applied in this method. Returns true only
	/// when the hero is in range and not invulnerable.
	/// </summary>
	public bool EnergizeHero(float x, float z, float radius, float amount){
		sqrRange				= radius * radius;

		if(!hero.invulnerable){
			xDiff				= hero.x - x;
			zDiff				= hero.z - z;
			sqrDist				= xDiff * xDiff + zDiff * zDiff;
			
			if(sqrDist < sqrRange){
				hero.energy			+= amount;

				return true;
			}
		}

		return false;
	}
	
	/// <summary>
	/// Shake, ShakeX and ShakeY pass their arguments straight to cameraController.
	/// </summary>
	public void Shake(float amount, float speed){
		cameraController.Shake(amount, speed);
	}

	public void ShakeX(float amount, float speed){
		cameraController.ShakeX(amount, speed);
	}
	
	public void ShakeY(float amount, float speed){
		cameraController.ShakeY(amount, speed);
	}

	/// <summary>
	/// Each enemy first passes a cheap per-axis box test sized to its radius plus 7, then a fixed
	/// squared-distance limit of 95 (about 9.75 units) that does not depend on the enemy's radius.
	/// The unit itself, and any enemy exactly on (x, z), are skipped.
	/// </summary>
	public void MakeEnemiesBezerk(Unit unit, float x, float z) {
		for(int i = 0; i < enemies.Count; i++){
			if(enemies[i].gameObject.active && enemies[i] != unit && !enemies[i].invulnerable){
				enemyRadius			= enemies[i].radius + 7f;
				xDiff				= enemies[i].x - x;

				if(Mathf.Abs(xDiff) < enemyRadius){
						zDiff		= enemies[i].z - z;

						if(Mathf.Abs(zDiff) < enemyRadius){
							sqrDist		= xDiff * xDiff + zDiff * zDiff;
							if(sqrDist > 0f && sqrDist < 95f){
							
								enemies[i].Bezerk(unit);
							}
						}
				}
			}
		}
	}

	/// <summary>
	/// The area is a square of half-width range on each axis, not a circle, while the spark ring is
	/// drawn with 0.4 times range.
	/// </summary>
	public void MakeEnemiesPanic(float x, float z, float range) {
		effectsController.MakeSparkRing(x, 0f, z, new Color(0.5f, 1f, .4f,0.5f),new Color(.2f, .5f, 0f,0.5f), 0.33f, range * 0.4f);

		for(int i = 0; i < enemies.Count; i++){
			if(enemies[i].gameObject.active && !enemies[i].invulnerable){
				xDiff				= enemies[i].x - x;
				
				if(Mathf.Abs(xDiff) < range){
					zDiff		= enemies[i].z - z;
					
					if(Mathf.Abs(zDiff) < range){
						enemies[i].Panic();
					}
				}
			}
		}
	}

	/// <summary>
	/// x and z are not read, so this behaves like MakeAllEnemiesBezerk(unit): every active,
	/// vulnerable enemy other than unit turns on it.
	/// </summary>
	public void MakeEnemiesBezerkStrong(Unit unit, float x, float z) {
		for(int i = 0; i < enemies.Count; i++){
			if(enemies[i].gameObject.active && enemies[i] != unit && !enemies[i].invulnerable){
				enemies[i].Bezerk(unit);
			}
		}
	}

	public void MakeAllEnemiesBezerk(Unit unit){
		for(int i = 0; i < enemies.Count; i++){
			if(enemies[i].gameObject.active && enemies[i] != unit && !enemies[i].invulnerable){
				enemies[i].Bezerk(unit);
			}
		}
	}

	public void ResetEnemyMorales(){
		for(int i = 0; i < enemies.Count; i++){
			if(enemies[i].gameObject.active && !enemies[i].invulnerable){
				enemies[i].ResetMorale();
			}
		}
	}
	/// <summary>
	/// With more than two enemies, each active enemy is set on a random other list index, rerolling
	/// while the pick equals its own index; with at least three entries a different index always
	/// exists. The target picked may be inactive or invulnerable, and invulnerable enemies are not
	/// skipped on this path. The duration argument lies in 10.5..13.5. With one or two enemies they
	/// panic instead.
	/// </summary>
	public void MakeAllEnemiesBezerk(){
		if(enemies.Count > 2){
			for(int i = 0; i < enemies.Count; i++){
				if(enemies[i].gameObject.active){
					int rand			= Random.Range(0, enemies.Count);
					while(rand == i){
						rand			= Random.Range(0, enemies.Count);
					}

					enemies[i].Bezerk(enemies[rand], 10.5f + Random.value * 3f);
				}
			}
		}
		else if(enemies.Count > 0){
			for(int i = 0; i < enemies.Count; i++){
				if(enemies[i].gameObject.active && !enemies[i].invulnerable){
					enemies[i].Panic();
				}
			}
		}
	}

	/// <summary>
	/// Tries one random slot first, then scans from index 0, so a free potion is found whenever one
	/// exists. Returns null when every potion of the type is active or the type matches no branch.
	/// Each pool array must hold at least one entry, because a slot is indexed before any length
	/// check.
	/// </summary>
	private Potion FindInactivePotion(PotionType type){
		if(type == PotionType.Health){
			int rand	= Random.Range(0, potionsHealth.Length);

			if(!potionsHealth[rand].gameObject.active){
				return potionsHealth[rand];
			}
			else{
				for(int i = 0; i < potionsHealth.Length; i++){
					if(!potionsHealth[i].gameObject.active){
						return potionsHealth[i];
					}
				}
			}
		}
		else if(type == PotionType.Energy){
			int rand	= Random.Range(0, potionsEnergy.Length);

			if(!potionsEnergy[rand].gameObject.active){
				return potionsEnergy[rand];
			}
			else{
				for(int i = 0; i < potionsEnergy.Length; i++){
					if(!potionsEnergy[i].gameObject.active){
						return potionsEnergy[i];
					}
				}
			}
		}
		else if(type == PotionType.Experience){
			int rand	= Random.Range(0, potionsExperience.Length);

			if(!potionsExperience[rand].gameObject.active){
				return potionsExperience[rand];
			}
			else{
				for(int i = 0; i < potionsExperience.Length; i++){
					if(!potionsExperience[i].gameObject.active){
						return potionsExperience[i];
					}
				}
			}
		}
		else if(type == PotionType.Damage){
			int rand	= Random.Range(0, potionsDamage.Length);

			if(!potionsDamage[rand].gameObject.active){
				return potionsDamage[rand];
			}
			else{
				for(int i = 0; i < potionsDamage.Length; i++){
					if(!potionsDamage[i].gameObject.active){
						return potionsDamage[i];
					}
				}
			}
		}
		else if(type == PotionType.Chaos){
			int rand	= Random.Range(0, potionsCrazy.Length);
			
			if(!potionsCrazy[rand].gameObject.active){
				return potionsCrazy[rand];
			}
			else{
				for(int i = 0; i < potionsCrazy.Length; i++){
					if(!potionsCrazy[i].gameObject.active){
						return potionsCrazy[i];
					}
				}
			}
		}

		return null;
	}

	public void MakePotion(float x, float y, float z, float radianAngle, PotionType type){
		Potion potion		= FindInactivePotion(type);
		
		if(potion != null){
			// The launch vector has length 3 to 3.3 along radianAngle. y is not used, and the
			// potion starts exactly at (x, z).
			Vector2 point			= Math.Point2OnCircle(radianAngle, 3f + Random.value * .3f);
			potion.Restart(x, z, point.x, point.y, 8f);
		}
	}

	/// <summary>
	/// A respawn clears both counters, while SaveHeroFromDeath clears only the since-save count.
	/// </summary>
	public void RespawnHero(){
		deathsSinceRespawn	= 0;
		deathsSinceSave		= 0;
	}

	public void SaveHeroFromDeath(){
		deathsSinceSave		= 0;
	}

	/// <summary>
	/// Distance here is the larger of the two axis gaps, so the area is a square: gaps of 5 and 6
	/// give 6, which is inside the 6.2 limit.
	/// </summary>
	public bool CanDropAnkh(float x, float z){
		return (canDropAnkh && Mathf.Max(Mathf.Abs(x - hero.x), Mathf.Abs(z - hero.z)) < 6.2f);
	}
	public bool MustDropAnkh(float x, float z){
		return (mustDropAnkh && Mathf.Max(Mathf.Abs(x - hero.x), Mathf.Abs(z - hero.z)) < 6.2f);
	}
	public bool CanDropAnkh(){
		return canDropAnkh;
	}
	public bool MustDropAnkh(){
		return mustDropAnkh;
	}
	/// <summary>
	/// Flags are only raised here, never cleared. With minDeathsToAnkh 10, the 11th death since the
	/// last ankh sets canDropAnkh and the 21st sets mustDropAnkh, but only while the hero holds no
	/// ankh.
	/// </summary>
	public void RegisterDeath(){
		deaths++;
		deathsSinceSave++;
		deathsSinceRespawn++;
		hero.ChargeShards(1);
		deathsSinceAnkh++;

		if(!hero.HasAnkh()){
			if(deathsSinceAnkh > minDeathsToAnkh * 2){
				mustDropAnkh	= true;
			}
			else if(deathsSinceAnkh > minDeathsToAnkh){
				canDropAnkh		= true;
			}
		}
	}

	/// <summary>
	/// Only ever raises the threshold: with 2 ankhs found the floor is 39, so a current value of 26
	/// becomes 39 and a value of 42 stays 42.
	/// </summary>
	public void ResetMinDeaths(){
		minDeathsToAnkh	= Mathf.Max(minDeathsToAnkh, 15 + ankhsFound * 12);
	}

	/// <summary>
	/// The threshold is set after counting the new ankh, so the first ankh makes it 26 and the
	/// second 42. The help notice, with time slowed to 0.03, appears only until the player-help
	/// flag has been set once.
	/// </summary>
	public void RegisterAnkhDrop(){
		ankhsFound++;
		minDeathsToAnkh		= 10 + ankhsFound * 16;
		deathsSinceAnkh		= 0;
		canDropAnkh			= false;
		mustDropAnkh		= false;

		if(!GameController.GetPlayerHelp_HasPickedUpAnkh()){
			GameController.SetPlayerHelp_HasPickedUpAnkh();
			SceneController.SlowTimeTo(.03f);
			Interface.ShowNotification(NotificationType.Alert, Language.Get("NOTIFICATION ANKHDESCRIPTION"), 2f, true);
		}
	}

	/// <summary>
	/// Restarts every non-null ankh in the pool at the same spot, whether or not it is active.
	/// Subtracting 16 can drive deathsSinceAnkh below zero, which delays the next flags from
	/// RegisterDeath. mustDropAnkh is cleared but canDropAnkh is left as it was. y is not used.
	/// </summary>
	public void MakeAnkh(float x, float y, float z){
		if(ankhs.Length > 0){
			for(int i = 0; i < ankhs.Length; i++){
				if(ankhs[i] != null){
					ankhs[i].Restart(x, z, 0f, 0f, 10f);
				}
			}
		}
		else{
			Debug.LogError("There are no Ankhs in pool");
		}
		deathsSinceAnkh		-= 16;
		mustDropAnkh		= false;
	}

	/// <summary>
	/// Returns the first ring that is non-null and not active, or null when the pool is empty
	/// (which also logs an error) or every ring is in use.
	/// </summary>
	public MagicRing MakeMagicRing(float x, float z, ElementType type, float charge) {
		if(magicRings.Length > 0){
			for(int i = 0; i < magicRings.Length; i++){
				if(magicRings[i] != null && !magicRings[i].gameObject.active){
					magicRings[i].Restart(x, z, charge, type);
					return magicRings[i];
				}
			}
		}
		else{
			Debug.LogError("There are no MagicRings in pool");
		}
		return null;
	}

	/// <summary>
	/// Only one dummy is kept, and each MakeDarkRangerDummy call restarts that same instance; until
	/// one is registered the call does nothing.
	/// </summary>
	public void RegisterDarkRangerDummy(DarkRangerDummy darkRangerDummy){
		this.darkRangerDummy = darkRangerDummy;
	}
	
	public void MakeDarkRangerDummy(float x, float z, DamageObject damageObject, AttackObject attackObject, float yEuler, int level) {
		if(darkRangerDummy != null){
			darkRangerDummy.Restart(x, z, yEuler, damageObject, attackObject, level);
		}
	}

	public void MakeMagicRingFailSound() {
		// Uses the first pooled ring only to play the sound, so magicRings must hold at least one
		// non-null entry.
		magicRings[0].PlayFailSound();
	}
	
	/// <summary>
	/// These counters change only through these calls and have no floor or cap.
	/// </summary>
	public void AddPotionCount(){
		potionsCount++;
	}
	public void DecreasePotionCount(){
		potionsCount--;
	}
	public void DecreasePotionEnergyCount(){
		potionsEnergyCount--;
	}
	public void AddPotionEnergyCount(){
		potionsEnergyCount++;
	}
	public int GetPotionsCount(){
		return potionsCount;
	}
	public int GetEnergyPotionsCount(){
		return potionsEnergyCount;
	}
	public void MakePotion(float x, float y, float z, PotionType type){
		Potion potion		= FindInactivePotion(type);
		
		if(potion != null){
			// Zero velocity, so the potion appears exactly at (x, z); y is not used.
			potion.Restart(x, z, 0f, 0f, 8f);
		}
	}

	/// <summary>
	/// Tries up to 9 directions, starting at startDirection and stepping one enum value each time,
	/// with values of 17 or more wrapping to Up. On success it also advances startDirection once,
	/// so the caller's next drop starts from the next direction. If no direction is open, nothing
	/// is launched and startDirection has moved on by 9.
	/// </summary>
	public void MakePotionNearby(int row, int collumn, float x, float z, ref Direction startDirection, PotionType type){
		Potion potion		= FindInactivePotion(type);
		if(potion != null){
			attempts			= 0;
			while(attempts < 9){
				if(CheckIfDirectionIsOpen(x, z, startDirection, 1, 4)){
					// Writing the shared angle field here also changes the value the next
					// EnemyAttackFull passes to Knock.
					angle		= GetRadianAngle(startDirection);
					Vector2 point			= Math.Point2OnCircle(angle, 3f + Random.value * .3f);
					// The start point is offset by 0.06 of the launch vector, about 0.18 to 0.2
					// units toward the open direction.
					potion.Restart(x + point.x * .06f, z + point.y * .06f, point.x, point.y, 10.23f);

					startDirection	= (Direction)((int)startDirection + 1);
					if((int)startDirection >= 17){
						startDirection = Direction.Up;
					}

					return;
				}
				else{
					attempts++;
					startDirection	= (Direction)((int)startDirection + 1);
					if((int)startDirection >= 17){
						startDirection = Direction.Up;
					}
				}
			}
		}
	}

	/// <summary>
	/// Penny, Quarter, Shilling and Pound each have their own pool. Every other worth, including
	/// Gem and Guinea, draws from coinsBlue, so callers must set the worth on the coin afterward.
	/// Returns null when every coin in that pool is active.
	/// </summary>
	private Coin FindInactiveCoin(CoinWorth worth){
		if(worth == CoinWorth.Penny){
			for(int i = 0; i < coinsBronze.Length; i++){
				if(!coinsBronze[i].gameObject.active){
					return coinsBronze[i];
				}
			}
		}
		else if(worth == CoinWorth.Quarter){
			for(int i = 0; i < coinsGreen.Length; i++){
				if(!coinsGreen[i].gameObject.active){
					return coinsGreen[i];
				}
			}
		}
		else if(worth == CoinWorth.Shilling){
			for(int i = 0; i < coinsSilver.Length; i++){
				if(!coinsSilver[i].gameObject.active){
					return coinsSilver[i];
				}
			}
		}
		else if(worth == CoinWorth.Pound){
			for(int i = 0; i < coinsGold.Length; i++){
				if(!coinsGold[i].gameObject.active){
					return coinsGold[i];
				}
			}
		}
		else{
			for(int i = 0; i < coinsBlue.Length; i++){
				if(!coinsBlue[i].gameObject.active){
					return coinsBlue[i];
				}
			}
		}
		
		return null;
	}

	/// <summary>
	/// Greedy breakdown into coins. After each large coin, the remainder is rounded down to a
	/// multiple of 100, 25 or 5, so the total dropped can be less than moneys. For 130: a Gem
	/// leaves 80, which rounds to 0, so only one coin drops. attempts is never incremented here, so
	/// the loop ends only when moneys reaches 0. Coins already in the list are launched only once,
	/// on the pass that adds them.
	/// </summary>
	public void MakeCoins(float x, float z, int moneys, float radianAngle){
		float startAngle	= Random.value * Mathf.PI * 2f;
		attempts			= 0;

		int times					= 0;
		List<Coin>	coinList		= new List<Coin>();
		while(moneys > 0 && attempts < 10){
			if(moneys > 50){
				moneys				-= 50;
				Coin coin			= FindInactiveCoin(CoinWorth.Gem);

				if(coin != null){
					coin.SetCoinWorth(CoinWorth.Gem);
					coinList.Add(coin);
				}

				times++;
				if(times > 0){
					// Any tier above 25 ends the drop: 40 becomes 15 after the Guinea, and then
					// rounds down to 0.
					moneys		= (moneys / 100) * 100;
				}
			}
			else	if(moneys > 25){
				moneys				-= 25;
				Coin coin			= FindInactiveCoin(CoinWorth.Guinea);
				
				if(coin != null){
					coin.SetCoinWorth(CoinWorth.Guinea);
					coinList.Add(coin);
				}

				times++;
				if(times > 0){
					moneys		= (moneys / 100) * 100;
				}
			}
			else	if(moneys > 10){
				moneys				-= 10;
				Coin coin			= FindInactiveCoin(CoinWorth.Pound);
				
				if(coin != null){
					coin.SetCoinWorth(CoinWorth.Pound);
					coinList.Add(coin);
				}

				times++;
				if(times > 1){
					// From the second coin on, a Pound leaves a multiple of 25. Tracing 20: Pound
					// leaves 10, Shilling leaves 5, two Quarters leave 1, and a Penny leaves 0, so
					// the coins add up to the full 20.
					moneys		= (moneys / 25) * 25;
				}
			}
			else	if(moneys > 5){
				moneys				-= 5;
				Coin coin			= FindInactiveCoin(CoinWorth.Shilling);
				
				if(coin != null){
					coin.SetCoinWorth(CoinWorth.Shilling);
					coinList.Add(coin);
				}
				times++;
				if(times > 2){
					moneys		= (moneys / 5) * 5;
				}
			}
			else	if(moneys > 2){
				moneys				-= 2;
				Coin coin			= FindInactiveCoin(CoinWorth.Quarter);
				
				if(coin != null){
					coin.SetCoinWorth(CoinWorth.Quarter);
					coinList.Add(coin);
				}
				if(times > 4){
					moneys		= (moneys / 5) * 5;
				}
				times++;
			}
			else	if(moneys > 0){
				moneys				-= 1;
				Coin coin			= FindInactiveCoin(CoinWorth.Penny);
				
				if(coin != null){
					coin.SetCoinWorth(CoinWorth.Penny);
					coinList.Add(coin);
				}
				times++;
			}
			foreach(Coin coin in coinList){
				// Each coin gets an angle that depends on the count when it is launched.
				if(!coin.gameObject.active){
					// With times 1 the offset is half a turn's quarter, pi / 2; with times 4 it is
					// pi / 8.
					startAngle			= radianAngle + Mathf.PI / (float)times * 0.5f;
					MakeCoin(coin, x, z, startAngle);
				}
			}
		}
	}

	/// <summary>
	/// Tiles span from -tilesWide / 2 for tilesWide steps, so a width of 3 covers -1..1 and a width
	/// of 4 covers -2..1, measured from the truncated centre. Each open tile gets exactly one coin.
	/// Nothing drops when no tile is open.
	/// </summary>
	public void MakeCoinsAround(float x, float z, int tilesWide, int tilesDeep, int moneys){
		List<Point>		availablePoints		= new List<Point>();
		for(int a = -tilesWide / 2; a < -tilesWide / 2 + tilesWide; a++){
			for(int b = -tilesDeep / 2; b < -tilesDeep / 2 + tilesDeep; b++){
				if(IsTileOpen((int)(x + a), (int)(z + b))){
					availablePoints.Add(new Point((int)(x + a), (int)(z + b)));
				}
			}
		}

		if(availablePoints.Count > 0){
			// Integer division: 100 over 5 open tiles gives 20 per tile. With fewer moneys than
			// tiles this is 0, and every coin becomes a Penny.
			int moneyFactor			= moneys / availablePoints.Count;

			for(int i = 0; i < availablePoints.Count; i++){
				float xInc			= availablePoints[i].x - x;
				float zInc			= availablePoints[i].z - z;

				// A quarter turn (radians) on from GetAngle's result, so the coin flies out toward its tile.
				float angle			= Math.GetAngle(xInc, -zInc) + Mathf.PI / 2;

				Vector2 point		= Math.Point2OnCircle(angle, 3f + Random.value * .2f);

				// The worth per tile is randomized between 0.1 and 1.5 times the share, so the
				// total dropped differs from moneys: a share of 20 maps to 2..30, from Quarter up
				// to Guinea.
				CoinWorth worth		= GetNearestCoinWorth((int)(moneyFactor * (.1f + Random.value * 1.4f) ));

				float speed			= 1.6f + .5f * Random.value;

				// The coin starts 70% of the way toward its tile, with a launch vector of length 3
				// to 3.2 scaled by 1.6 to 2.1.
				MakeCoin(x + xInc * .7f, z + zInc * .7f, point.x * speed, point.y * speed, worth);
			}
		}
	}

	/// <summary>
	/// The cut points fall halfway between the amounts MakeCoins subtracts for adjacent tiers (1,
	/// 2, 5, 10, 25, 50): 17 gives Pound and 18 gives Guinea. Zero or negative input gives Penny.
	/// </summary>
	protected CoinWorth GetNearestCoinWorth(int worth){
		if(worth <= 1){
			return CoinWorth.Penny;
		}
		else if(worth <= 3){
			return CoinWorth.Quarter;
		}
		else if(worth <= 7){
			return CoinWorth.Shilling;
		}
		else if(worth <= 17){
			return CoinWorth.Pound;
		}
		else if(worth <= 37){
			return CoinWorth.Guinea;
		}
		else{
			return CoinWorth.Gem;
		}
	}

	/// <summary>
	/// Each coin goes through MakeCoinNearby, which leaves the shared attempts at 0..9, so the
	/// attempts &lt; 10 test never stops this loop; it ends when moneys reaches 0, which it does
	/// because every pass subtracts at least 1.
	/// </summary>
	public void MakeCoinsNearby(int row, int collumn, float x, float z, int moneys, ref Direction startDirection){
		float startAngle	= Random.value * Mathf.PI * 2f;
		attempts			= 0;

		int times					= 0;
		while(moneys > 0 && attempts < 10){
			if(moneys > 50){
				moneys				-= 50;
				MakeCoinNearby(row, collumn, x, z, ref startDirection, CoinWorth.Gem);

				times++;
				// From the fourth coin on, the rest is rounded down to a multiple of the tier just
				// paid. When a Gem is the seventh coin or later, moneys is set to 0, which ends
				// the drop.
				if(times > 3){
					if(times > 6){
						moneys = 0;
					}
					moneys		= (moneys / 50) * 50;
				}
			}
			else	if(moneys > 25){
				moneys				-= 25;
				MakeCoinNearby(row, collumn, x, z, ref startDirection, CoinWorth.Guinea);
				times++;
				if(times > 3){
					moneys		= (moneys / 25) * 25;
				}
			}
			else	if(moneys > 10){
				moneys				-= 10;
				MakeCoinNearby(row, collumn, x, z, ref startDirection, CoinWorth.Pound);
				times++;
				if(times > 3){
					moneys		= (moneys / 10) * 10;
				}
			}
			else	if(moneys > 5){
				moneys				-= 5;
				MakeCoinNearby(row, collumn, x, z, ref startDirection, CoinWorth.Shilling);
				times++;
				if(times > 3){
					moneys		= (moneys / 5) * 5;
				}
			}
			else	if(moneys > 2){
				moneys				-= 2;
				MakeCoinNearby(row, collumn, x, z, ref startDirection, CoinWorth.Quarter);
				if(times > 3){
					moneys		= (moneys / 2) * 2;
				}
				times++;
			}
			else	if(moneys > 0){
				moneys				-= 1;
				MakeCoinNearby(row, collumn, x, z, ref startDirection, CoinWorth.Penny);
				times++;
			}
			startAngle			+= Mathf.PI / (float)times + Random.value * .65f;
		}
	}

	/// <summary>
	/// The launch vector has length 3 to 3.3 along radianAngle. The coin starts 0.06 of that vector
	/// away from (x, z).
	/// </summary>
	public void MakeCoin(float x, float z, float radianAngle, CoinWorth worth){
		Coin coin		= FindInactiveCoin(worth);
		
		if(coin != null){
			Vector2 point			= Math.Point2OnCircle(radianAngle, 3f + Random.value * .3f);
			coin.Restart(x + point.x * .06f, z + point.y * .06f, point.x, point.y, 10.23f);
			coin.SetCoinWorth(worth);
		}
	}

	/// <summary>
	/// The caller supplies the velocity directly. The last Restart argument varies from 8 to 11.2,
	/// where the angle overload uses a fixed 10.23.
	/// </summary>
	public void MakeCoin(float x, float z, float xI, float zI, CoinWorth worth){
		Coin coin		= FindInactiveCoin(worth);
		
		if(coin != null){
			coin.Restart(x + xI * .06f, z + zI * .06f, xI, zI, 8f + Random.value * 3.2f);
			coin.SetCoinWorth(worth);
		}
	}

	public void MakeCoin(Coin coin, float x, float z, float radianAngle){
		if(coin != null){
			Vector2 point			= Math.Point2OnCircle(radianAngle, 3f + Random.value * .3f);
			coin.Restart(x + point.x * .06f, z + point.y * .06f, point.x, point.y, 10.23f);
			// The worth that MakeCoins set when it drew the coin for its tier is reapplied.
			coin.SetCoinWorth((CoinWorth)coin.worth);
		}
	}

	/// <summary>
	/// Up is 0 and each step clockwise adds pi / 8, so Right is pi / 2 and Left is 1.5 pi. Random
	/// gives a uniform angle, and any other value gives -1000f. The Nearby makers and
	/// GetLootRadianAngle reach this only after CheckIfDirectionIsOpen has accepted one of the
	/// sixteen compass values.
	/// </summary>
	public float GetRadianAngle(Direction direction){
		if(direction == Direction.Up){
			return 0f;
		}
		else if(direction == Direction.UpUpRight){
			return 		Mathf.PI * .125f;
		}
		else if(direction == Direction.UpRight){
			return		Mathf.PI * .25f;
		}
		else if(direction == Direction.UpRightRight){
			return		Mathf.PI * .375f;
		}
		else if(direction == Direction.Right){
			return		Mathf.PI * .50f;
		}
		else if(direction == Direction.DownRightRight){
			return		Mathf.PI * .625f;
		}
		else if(direction == Direction.DownRight){
			return 		Mathf.PI * .75f;
		}
		else if(direction == Direction.DownDownRight){
			return		Mathf.PI * 0.875f;
		}
		else if(direction == Direction.Down){
			return 		Mathf.PI;
		}
		else if(direction == Direction.DownDownLeft){
			return 		Mathf.PI * 1.125f;
		}
		else if(direction == Direction.DownLeft){
			return 		Mathf.PI * 1.25f;
		}
		else if(direction == Direction.DownLeftLeft){
			return		Mathf.PI * 1.375f;
		}
		else if(direction == Direction.Left){
			return 		Mathf.PI * 1.5f;
		}
		else if(direction == Direction.UpLeftLeft){
			return		Mathf.PI * 1.625f;
		}
		else if(direction == Direction.UpLeft){
			return 		Mathf.PI * 1.75f;
		}
		else if(direction == Direction.UpUpLeft){
			return		Mathf.PI * 1.875f;
		}
		else if(direction == Direction.Random){
			return 		Mathf.PI * 2f * Random.value;
		}
		return -1000f;
	}

	/// <summary>
	/// The X and Z tables are not unit length: UpRight is (0.4, 0.4), about 0.57 long, while Right
	/// is (1, 0). Any value not listed returns -10f.
	/// </summary>
	public float GetVelocityX(Direction direction){
		if(direction == Direction.Up){
			return 0f;
		}
		else if(direction == Direction.UpUpRight){
			return .25f;
		}
		else if(direction == Direction.UpRight){
			return .4f;
		}
		else if(direction == Direction.UpRightRight){
			return .6f;
		}
		else if(direction == Direction.Right){
			return 1f;
		}
		else if(direction == Direction.DownRightRight){
			return .6f;
		}
		else if(direction == Direction.DownRight){
			return .4f;
		}
		else if(direction == Direction.DownDownRight){
			return .25f;
		}
		else if(direction == Direction.Down){
			return 0f;
		}
		else if(direction == Direction.DownDownLeft){
			return -.25f;
		}
		else if(direction == Direction.DownLeft){
			return -.4f;
		}
		else if(direction == Direction.DownLeftLeft){
			return -.6f;
		}
		else if(direction == Direction.Left){
			return -1f;
		}
		else if(direction == Direction.UpLeftLeft){
			return -.6f;
		}
		else if(direction == Direction.UpLeft){
			return -.4f;
		}
		else if(direction == Direction.UpUpLeft){
			return -.25f;
		}
		else if(direction == Direction.Random){
			return Random.value * 2f - 1f;
		}
		return -10f;
	}

	public float GetVelocityZ(Direction direction){
		if(direction == Direction.Up){
			return 1f;
		}
		else if(direction == Direction.UpUpRight){
			return .6f;
		}
		else if(direction == Direction.UpRight){
			return .4f;
		}
		else if(direction == Direction.UpRightRight){
			return .25f;
		}
		else if(direction == Direction.Right){
			return 0f;
		}
		else if(direction == Direction.DownRightRight){
			return -.25f;
		}
		else if(direction == Direction.DownRight){
			return -.4f;
		}
		else if(direction == Direction.DownDownRight){
			return -.6f;
		}
		else if(direction == Direction.Down){
			return -1f;
		}
		else if(direction == Direction.DownDownLeft){
			return -.6f;
		}
		else if(direction == Direction.DownLeft){
			return -.4f;
		}
		else if(direction == Direction.DownLeftLeft){
			return -.25f;
		}
		else if(direction == Direction.Left){
			return 0f;
		}
		else if(direction == Direction.UpLeftLeft){
			// UpLeftLeft, UpLeft and UpUpLeft give positive z here, like the other Up entries,
			// so those three point above the horizontal.
			return .25f;
		}
		else if(direction == Direction.UpLeft){
			return .4f;
		}
		else if(direction == Direction.UpUpLeft){
			return .6f;
		}
		else if(direction == Direction.Random){
			return Random.value * 2f - 1f;
		}
		return -10f;
	}

	/// <summary>
	/// Sets the shared xInc and zInc to a step for the direction, and rejects Random or any
	/// unlisted value. It then checks the tiles from minDist to maxDist steps out, inclusive,
	/// rounding each step. tiles is indexed without bounds checks, so the start must stay far
	/// enough inside the grid.
	/// </summary>
	protected bool CheckIfDirectionIsOpen(float startX, float startZ, Direction direction, int minDist, int maxDist){
		if(direction == Direction.Up){
			xInc			= 0f;
			zInc			= 1f;
		}
		else if(direction == Direction.Down){
			xInc			= 0f;
			zInc			= -1f;
		}
		else if(direction == Direction.Left){
			xInc			= -1f;
			zInc			= 0f;
		}
		else if(direction == Direction.Right){
			xInc			= 1f;
			zInc			= 0f;
		}
		else if(direction == Direction.UpLeft){
			xInc			= -.66f;
			zInc			= .66f;
		}
		else if(direction == Direction.UpRight){
			xInc			= .66f;
			zInc			= .66f;
		}
		else if(direction == Direction.DownRight){
			xInc			= .66f;
			zInc			= -.66f;
		}
		else if(direction == Direction.DownLeft){
			xInc			= -.66f;
			zInc			= -.66f;
		}
		else if(direction == Direction.DownDownLeft){
			xInc			= -.35f;
			zInc			= -.8f;
		}
		else if(direction == Direction.DownLeftLeft){
			xInc			= -.8f;
			zInc			= -.35f;
		}
		else if(direction == Direction.UpLeftLeft){
			xInc			= -.8f;
			zInc			= .35f;
		}
		else if(direction == Direction.UpUpLeft){
			xInc			= -.35f;
			zInc			= .8f;
		}
		else if(direction == Direction.UpRightRight){
			xInc			= .8f;
			zInc			= .35f;
		}
		else if(direction == Direction.UpUpRight){
			xInc			= .35f;
			zInc			= .8f;
		}
		else if(direction == Direction.DownDownRight){
			xInc			= .35f;
			zInc			= -.8f;
		}
		else if(direction == Direction.DownRightRight){
			xInc			= .8f;
			zInc			= -.35f;
		}
		else{
			return false;
		}

		for(int i = minDist; i <= maxDist; i++){
			// UpRight from (10.4, 5.7) with steps 1 to 4: the rounded offsets are 1, 1, 2 and 3,
			// so tiles (11,6), (11,6), (12,7) and (13,8) are tested, with one tile checked twice.
			if(!tiles[(int)(startX + Mathf.Round(i * xInc)), (int)(startZ + Mathf.Round(i * zInc))].IsOpen()){
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Follows the same direction walk as MakePotionNearby, but sets the worth after Restart
	/// because the blue pool serves several worths. When no coin is free, startDirection and the
	/// shared attempts are left unchanged.
	/// </summary>
	public void MakeCoinNearby(int row, int collumn, float x, float z, ref Direction startDirection, CoinWorth worth){
		Coin coin		= FindInactiveCoin(worth);

		if(coin != null){
			attempts			= 0;
			while(attempts < 9){
				if(CheckIfDirectionIsOpen(x, z, startDirection, 1, 4)){
					angle		= GetRadianAngle(startDirection);
					Vector2 point			= Math.Point2OnCircle(angle, 3f + Random.value * .3f);
					coin.Restart(x + point.x * .06f, z + point.y * .06f, point.x, point.y, 9f + Random.value * 2f);
					coin.SetCoinWorth(worth);

					startDirection	= (Direction)((int)startDirection + 1);
					if((int)startDirection >= 17){
						startDirection = Direction.Up;
					}

					return;
				}
				else{
					attempts++;
					startDirection	= (Direction)((int)startDirection + 1);
					if((int)startDirection >= 17){
						startDirection = Direction.Up;
					}
				}
			}
		}
	}

	/// <summary>
	/// Starts at one of the first eight Direction values at random and tries nine in turn, with
	/// values of 17 or more wrapping to Up. Returns -1f when none of them is open.
	/// </summary>
	public float GetLootRadianAngle(float x, float z){
		int myRow				= (int)x;
		int	myCollumn			= (int)z;
		
		Direction direction		= (Direction)Random.Range(0, 8);
		attempts				= 0;
		while(attempts < 9){
			if(CheckIfDirectionIsOpen(x, z, direction, 1, 4)){
				return GetRadianAngle(direction);
			}
			else{
				attempts++;
				direction		= (Direction)((int)direction + 1);
				if((int)direction >= 17){
					direction = Direction.Up;
				}
			}
		}
		
		return -1f;
	}
}
