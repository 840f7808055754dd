/*
 * Runs a boss statue that, once activated, puts its StatueUnit on the map's enemy list and works
 * through waves. Odd waves fire a volley of three seeking projectiles, and even waves laugh and
 * call minions, and later leaders, from two swarms. Its health scales with monster level. Each hit
 * feeds a jiggle animation that grows stronger as health falls. RunJiggling drives the rotation
 * and the gem glow from whichever mode is active. When both swarms are empty, StatueEffect pays
 * out experience, coins and a sack, then detaches the statue from the swarms and the director.
 */
using UnityEngine;

[AddComponentMenu("Usable Objects/Statue Death")]
public class StatueDeath : Statue {
	
	/// <summary>
	/// Speed factor set on each hit from healthM and decayed during the damage jiggle; it scales
	/// how fast the phase counters advance.
	/// </summary>
	protected float jiggleSpeedM = 1.0f;
	/// <summary>
	/// Smoothed rotation amplitude that is applied to jiggleTransform; each mode eases it toward
	/// its own target at a rate of 10 per second.
	/// </summary>
	protected float jiggleAmountActual = 1.0f;

	protected float jiggleOpenCount;

	/// <summary>
	/// Goes from 0.2 at full health to 1.0 at zero health (see Damage), so hits shake the statue
	/// harder as it weakens.
	/// </summary>
	protected float healthM = 1.0f;
	public EnemySound enemySound;
	
	/// <summary>
	/// Blend weight from the gem's base tint toward gemGlowColor; it rises during a volley and
	/// falls after the last shot.
	/// </summary>
	protected float gemGlowM = 1.0f;
	public UnityEngine.Renderer gemRenderer;
	protected UnityEngine.Material gemMaterial;
	protected Color gemColor;
	public Color gemGlowColor = Color.white;

	protected float laughTime = 2;
	protected bool laughing;
	
	protected float hurtTime=2;
	protected float hurtM=1;
	
	protected bool firingProjectiles = false;
	protected float projectileCounter = 0;
	protected float projectileTime = 3;
	protected ProjectileController projectileController;
	public Projectile statueProjectile;
	protected DamageObject projectileDamageObject=new DamageObject(0,0,0,0,0,0,0,0,1,0,0,0,1,false,0, 0, 1,1,0,0,1,1, false);
	protected ProjectileInfo projectileInfo = new ProjectileInfo(1);

	/// <summary>
	/// Countdown thresholds at which the three projectiles of a volley spawn; Awake recomputes them
	/// from projectileTime.
	/// </summary>
	protected float projectileTime1 = 0.4f;
	protected float projectileTime2 = 0.3f;
	protected float projectileTime3 = 0.2f;
	
	protected float useCountDown=5;
	
	protected override void Awake () {
		if (Map.heroType == HeroType.BladeMaster) {
			radius++;
		}
		base.Awake ();
		jiggleCounter = 1.45f;
		waveTime = 10;
		projectileController = SingletonLoader.GetProjectileController();
		if (projectileController != null) {
			projectileController.AddStatueProjectile(statueProjectile);
			
			projectileCounter = 4;
		} else {
			Debug.LogError("No Projectile Controller ");
		}
		// Projectile damage follows monster level: level 10 gives 3 + 8 = 11.
		projectileDamageObject.damageNormal = 3+(int)(GameController.GetMonsterLevel()*0.8f);
		projectileInfo.seeking = 3f;

		if (gemRenderer != null) {
			// Reading Renderer.material gives this renderer its own material instance, so the tint
			// changes in RunJiggling stay on this gem.
			gemMaterial = gemRenderer.material;
			gemColor = gemMaterial.GetColor("_TintColor");
			
		} else {
			Debug.LogError("No Gem !!");
		}
		
		// With projectileTime 3, the thresholds are 2.1, 1.2 and 0.3 seconds left, which spaces
		// the shots 0.9 s apart.
		projectileTime1 = projectileTime * 0.7f;
		projectileTime2 = projectileTime * 0.4f;
		projectileTime3 = projectileTime * 0.1f;
		
		// SetStatueHealth writes to statueUnit, so the unit must be added before that call.
		statueUnit = gameObject.AddComponent<StatueUnit>();
		
		SetStatueHealth();
	}
	
	protected override void SetStatueHealth() {
		// Level 10 gives 600 + 1300 + 100 = 2000. The squared term caps at 4000, so level 70 gives
		// 600 + 9100 + 4000 = 13700.
		currentHealth = totalHealth = 600+GameController.GetMonsterLevel()*130 + Mathf.Clamp(GameController.GetMonsterLevel()*GameController.GetMonsterLevel(),0, 4000);
		statueUnit.maxHealth = totalHealth;
		statueUnit.health = totalHealth;
		
	}
	
	protected override void ActivateObject () {
		base.ActivateObject ();
		if (statueUnit != null) {
			
			// A unit already at zero health is not put back on the map's enemy list.
			if (statueUnit.health > 0) {

				map.AddEnemy(statueUnit);

			}

		}
		emitter.emit = false;

	}
	
	protected override void ShowNotification () {
		Interface.ShowNotification(NotificationType.Alert, Language.Get("NOTIFICATION DESTROYRELIC"));
	}
	
	
	public override void DeactivateObject () {
		
		base.DeactivateObject();
		if (statueUnit != null) {
			map.RemoveEnemy(statueUnit);
		}

		
	} 
	
	public override void Death() {
		base.Death();
		effectsController.MakeSparkBlast(x, 1, z, 0.3f, Vector3.up * 5, 10, 24, gemGlowColor);
		if (statueUnit != null) {
			map.RemoveEnemy(statueUnit);
		}

	}
	
	protected void Laugh() {
		laughing = true;
		laughTime = 2;
		if (enemySound != null) {
			sound.PlaySoundExplosion(enemySound.speech, 1);
		}
	}
	
	protected override void CallEnemies () {
		// Odd waves start a volley. Waves 0 and 2 call 3 and 5 minions from swarms1 and swarms2.
		// From wave 4, each even wave calls 7 minions plus one leader, using swarms1 on multiples
		// of 4 and swarms2 otherwise. If swarms1 is null, swarms2 is used instead.
		if (enemyWaves%2 == 1) {
			if (enemySound != null) {
				sound.PlaySoundExplosion(enemySound.attacks, 0.7f);
			}
			// Setting the counter to the full projectileTime lets RunJiggling walk it down through
			// all three spawn thresholds.
			projectileCounter = projectileTime;
			firingProjectiles = true;
			emitter.emit = true;
		} else if (enemyWaves < 4){
			Laugh();
			if (enemyWaves%4 == 0 && swarms1 != null) {
				if (swarms1.HasRoomForMinions()) {
					swarms1.CallMoreMinions(enemyWaves+3, swarms1.minionsCount);
				}
			} else if (swarms2 != null) {
				if (swarms2.HasRoomForMinions()) {
					swarms2.CallMoreMinions(enemyWaves+3, swarms2.minionsCount);
				}
			} else {
				
			}
		} else {
			Laugh();
			if (enemyWaves%4 == 0 && swarms1 != null) {
				
				if (swarms1.HasRoomForMinions()) {
					swarms1.CallMoreMinions(7, swarms1.minionsCount);
				}
				int prevornum = swarms1.leadersCount;
				if (swarms1.HasRoomForLeaders(1)) {
					swarms1.CallMoreLeaders(prevornum, swarms1.leadersCount);
				}
				
			} else if (swarms2 != null) {
				
				if (swarms2.HasRoomForMinions()) {
					swarms2.CallMoreMinions(7, swarms2.minionsCount);
				}
				int prevornum = swarms2.leadersCount;
				if (swarms2.HasRoomForLeaders(1)) {
					swarms2.CallMoreLeaders(prevornum, swarms2.leadersCount);
				}
				
			}
			
		}

		enemyWaves++;
		// The delay to the next wave grows by one second per wave: 7 s after the first wave,
		// capped at 12 s from wave 6 on.
		waveTime = 6 + Mathf.Clamp(enemyWaves, 0, 6);
	}
	
	protected override void Damage (int oldHealth, int newHealth) {
		base.Damage (oldHealth, newHealth);
		// Half health gives healthM = 1 - 0.5*0.8 = 0.6. The hurt sound plays at most once every 2
		// seconds and never while laughing.
		float amount2 = (float)newHealth / (float)totalHealth;
		healthM =  1.0f-amount2*0.8f;
		if (!laughing && (Time.time - hurtTime > 2f)) {
			if (enemySound != null) {
				sound.PlaySoundExplosion(enemySound.hurts, 0.6f);
			}
			hurtTime = Time.time;
			hurtM = 1;
		}
	}
	
	protected override void StartJiggle (int damage) {
		jiggling = true;
		// Each hit adds 0.6*damage plus a flat 10, scaled by healthM and capped at 40*healthM. At
		// healthM 0.6, a 20-damage hit from rest gives 7.2 + 6 = 13.2, under the cap of 24.
		jiggleAmount = Mathf.Clamp((jiggleAmount + damage*0.6f*healthM) + 10*healthM, 0.0f, 40*healthM);
		jiggleSpeedM = 2.5f * healthM;
	}
	
	protected override void RunJiggling () {
		// Modes are checked in priority order: a volley overrides laughing, and laughing overrides
		// the damage jiggle, so only one mode drives the rotation in a frame.
		if (firingProjectiles) {
			// Holding hurtTime at the current time silences the hurt sound in Damage for the whole
			// volley and for 2 s afterwards.
			hurtTime = Time.time;
			float counterAmount = projectileCounter / projectileTime;
			
			// Eases the amplitude toward 27. The roll below is scaled by the remaining fraction of
			// the counter, so the sideways sway fades as the volley runs down.
			jiggleAmountActual = (jiggleAmountActual*(1-t*10)) + (8 + 19) * t * 10;
			
			jiggleCounter += t * 5;
			jiggleOpenCount += t * 15;
			float sinV = Math.Sin(jiggleCounter);
			float cosV =  Math.Sin(jiggleOpenCount-1.4f);
			jiggleTransform.localEulerAngles = new Vector3(cosV*jiggleAmountActual*0.06f - jiggleAmountActual*0.7f,
			                                               0,
			                                               (sinV*jiggleAmountActual*0.4f)*counterAmount);

				
			gemMaterial.SetColor("_TintColor", (gemColor * (1-gemGlowM)) + (gemGlowColor * (gemGlowM*0.75f + 0.5f * cosV * gemGlowM)));
			// Each branch decrements the counter and spawns one projectile on the frame the
			// counter crosses that branch's threshold.
			if (projectileCounter > projectileTime1) {
				gemGlowM = Mathf.Clamp(gemGlowM + t * 4, 0, 1);
				projectileCounter -= t;
				
				if (projectileCounter <= projectileTime1) {
					

					projectileController.SpawnProjectile(ProjectileType.StatueProjectiles, projectileInfo, projectileDamageObject, transform, transform.position - Vector3.forward*1, 180, true, 0.5f);
				}
			} else if (projectileCounter > projectileTime2) {
				gemGlowM = Mathf.Clamp(gemGlowM + t * 4, 0, 1);
				projectileCounter -= t;
				if (projectileCounter <= projectileTime2) {
				
					projectileController.SpawnProjectile(ProjectileType.StatueProjectiles, projectileInfo, projectileDamageObject, transform, transform.position - Vector3.forward*1, 180, true, 0.5f);
				}
			} else if (projectileCounter > projectileTime3) {
				gemGlowM = Mathf.Clamp(gemGlowM + t * 4, 0, 1);
				projectileCounter -= t;
				if (projectileCounter <= projectileTime3) {
				

					projectileController.SpawnProjectile(ProjectileType.StatueProjectiles, projectileInfo, projectileDamageObject, transform, transform.position - Vector3.forward*1, 180, true, 0.5f);
				}
			} else {
				// After the last shot the glow fades at 6 per second. When the counter reaches
				// zero, the volley ends in a 0.4 s laugh and the damage jiggle is re-armed.
				gemGlowM = Mathf.Clamp(gemGlowM - t * 6, 0, 1);
				projectileCounter -= t;
				if (projectileCounter <= 0) {
					jiggling = true;
					laughing = true;
					laughTime = 0.4f;
					firingProjectiles = false;
					emitter.emit = false;
				}
			}

		} else if (laughing) {
			jiggleCounter += t * 5;
			jiggleOpenCount += t * 25;
			// The target amplitude is about 20 times the remaining laugh time, so a 2 s laugh
			// starts near 40 and dies out as laughTime runs down.
			jiggleAmountActual = (jiggleAmountActual*(1-t*10)) + (20*laughTime + (Math.Sin(jiggleCounter*3)*0.5f)*laughTime)*t*10;
			jiggleTransform.localEulerAngles = new Vector3(Math.Sin(jiggleOpenCount-1.4f)*jiggleAmountActual*0.5f - jiggleAmountActual*0.7f, 0,
			                                               Math.Sin(jiggleCounter)*jiggleAmountActual*0.4f);
			laughTime -= t;
			if (laughTime < 0) {
				laughing = false;
			}
		} else if (jiggling) {
			
			// The damage jiggle ends once the decaying jiggleAmount falls below 0.002.
			if (jiggleAmount < 0.002f) {
				jiggling = false;
			} else {

				jiggleCounter += t * (7 + jiggleSpeedM*10);
				jiggleOpenCount += t * (4 + jiggleSpeedM*23);

				jiggleAmountActual = ((jiggleAmountActual)*(1-t*10)) + ((jiggleAmount)*(0.5f + hurtM*0.6f))*t*10;

				jiggleTransform.localEulerAngles = new Vector3((Math.Sin(jiggleOpenCount-1.4f)*jiggleAmountActual*0.4f - jiggleAmountActual*0.8f),
				                                               0,
				                                               Math.Sin(jiggleCounter)*jiggleAmountActual);
				// Each frame jiggleAmount, jiggleSpeedM and hurtM shrink by factors of 1-t, 1-4t
				// and 1-t.
				jiggleAmount *= 1-t;
				jiggleSpeedM *= (1-t*4);
				hurtM *= 1-t;
			}
		}

	}
	
	protected override void StatueEffect () {
		used = true;
		lootSpawned = true;
			if (enemySound != null) {
				sound.PlaySoundExplosion(enemySound.deaths, 1);
			}
		Debug.Log("STatue Effect ");

		hero.experience += hero.maxExperience;
		
		Scoring.RegisterLootSpawn();
		Scoring.RegisterLootFound();
		
		// Random.Range with int bounds excludes the maximum, so the cast gives a direction value
		// from 1 to 8.
		Direction nextDirection = (Direction) UnityEngine.Random.Range(1, 9);
		// Coin radius is the treasure level times 10 to 24. Level 2 with a roll of 5 gives 20 + 10
		// = 30, raised to ceil(39.9) = 40 when the hero's saved skin is the Dark Ranger armour.
		int coinRadius = 10*GameController.GetTreasureLevel() + UnityEngine.Random.Range(0, 15)*GameController.GetTreasureLevel();
		
		if (P31Prefs.GetInt("Saved_Hero_Skin_" + Map.heroType, -1) > 0 && P31Prefs.GetString("Hero_Skin_" + Map.heroType) == SkinType.SkinDarkRanger_Armour1.ToString()) {
			Debug.Log("More Gold for Dark Ranger Statue ");
			coinRadius = (int)Mathf.Ceil(coinRadius*1.33f);
		}
		
		map.MakeCoinsAround(x, z, tilesWide+2, tilesDeep+2, coinRadius);
		map.MakeSwagSackNearby((int)x, (int)z, x, z, ref nextDirection);
		usedCounter = 0;
		emitter.gameObject.active = false;
		map.RemoveUsableObject(this);
	
		// Detaches the swarms and the director from this statue once its reward has been paid.
		if (swarms1 != null) {
			swarms1.StopWatchingStatue();
		}
		if (swarms2 != null) {
			swarms2.StopWatchingStatue();
		}
		if (statueUnit != null) {
			director.RemoveSpecialBoss(statueUnit);
		}
		
	}
	
	protected override void UsedCountDown () {
		useCountDown -= t;
		
		
		// The reward is paid only when both swarms have no minions and no leaders left.
		// deactivateObjectOnUse is then sent Use and cleared, so the message goes out once.
		if (swarms1.GetMinionsCount() <= 0 && swarms1.GetLeadersCount() == 0 && 
		    swarms2.GetMinionsCount() <= 0 && swarms2.GetLeadersCount() == 0) {
			StatueEffect();
			lootSpawned = true;
			
			if (deactivateObjectOnUse != null) {
				deactivateObjectOnUse.SendMessage("Use");
				deactivateObjectOnUse = null;
			} else {
				Debug.LogError("Cannot Use Gate ! ");
			}
		}
	}
	
	protected override void PlayBreakSound () {
		// A statue that still has health plays the base break sound; a destroyed one plays its
		// smash sound at 0.75 volume.
		if (statueUnit.health > 0) {
			base.PlayBreakSound();
		} else if (usableSound.useOrSmash != null) {
			sound.PlaySoundEffect(usableSound.useOrSmash, 0.75f);
		}
	}
	
	protected override bool CheckIsVisible() {
		return (map.GetHeroMaxBoxDistance(x,z) < 10);
	}
	
	protected override bool CheckIsInvisible() {
		// While the hero is dead and not respawning, the statue counts as invisible regardless of
		// distance.
		if (hero.health <= 0 && hero.actionType != ActionType.Respawn) {
			return true;
		}
		return base.CheckIsInvisible();
	}
	
}
