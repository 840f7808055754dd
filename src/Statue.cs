/*
 * Turns a statue into a guarded objective backed by an added StatueUnit enemy, whose health by
 * default is 200 plus 120 per monster level. Restart's body runs once: it walls off the footprint
 * and creates two swarms from the parent LevelSetpiece. While activated and unused, Update spins
 * two spirals, compares the unit's health with currentHealth to drive jiggle and gib stages, and
 * calls enemy waves on a five-second cycle. The statue ends through StatueEffect, which drops loot
 * once the late waves are cleared, or through Death when the unit is killed. Both lead to
 * deactivateObjectOnUse being sent Use, directly or after a delay.
 */
using System;
using UnityEngine;

[AddComponentMenu("Usable Objects/Statue")]
public class Statue : UsableObject
{
	public ParticleEmitter emitter;

	public Color color;

	protected float t = 0.0334f;

	private Vector3 pos;

	protected Hero hero;

	protected float spiralCounter;

	protected float usedCounter;

	public Transform spiral1;

	public Transform spiral2;

	protected Director director;

	protected float enemyCounter;

	protected int enemyWaves;

	protected float waveTime = 5f;

	protected int enemyPoolId;

	protected Swarm swarms1;

	protected Swarm swarms2;

	protected bool hasActivated;

	protected int finishedWaves;

	protected StatueUnit statueUnit;

	protected int currentHealth = 1;

	protected int totalHealth = 1;

	protected bool setup;

	public Transform jiggleTransform;

	public Gib[] gibsDamageStages;

	public Gib[] gibsUponDeath;

	protected int damageStage;

	protected bool showingGibs;

	public bool showingGibsAtStart;

	public GameObject[] remainingPieces;

	protected float jiggleAmount;

	protected float jiggleCounter;

	protected bool jiggling;

	public bool alwaysShowSelf;

	protected float usedCountDown = 3f;

	protected override void Awake()
	{
		base.Awake();
		hero = SingletonLoader.GetHero();
		director = SingletonLoader.GetDirector();
		if (sound == null)
		{
			sound = SingletonLoader.GetSound();
		}
		statueUnit = gameObject.AddComponent<StatueUnit>();
		statueUnit.health = 2;
		SetStatueHealth();
		map = SingletonLoader.GetMap();
	}

	public override void Restart()
	{
		// The setup flag makes this body run only once, even if Restart is called again.
		if (!setup)
		{
			setup = true;
			SnapPosition();
			used = false;
			gameObject.SetActiveRecursively(true);
			x = transform.position.x;
			z = transform.position.z;
			int tileX = (int)x;
			int tileZ = (int)z;
			// Walls a tilesWide by tilesDeep block centred on the truncated position. C# division
			// truncates, so tilesWide 3 covers offsets -1..1 and tilesWide 4 covers -2..1.
			for (int i = -tilesWide / 2; i < -tilesWide / 2 + tilesWide; i++)
			{
				for (int j = -tilesDeep / 2; j < -tilesDeep / 2 + tilesDeep; j++)
				{
					map.MakeTileWall(tileX + i, tileZ + j);
				}
			}
			pos = transform.position;
			statueUnit.radius = radius;
			statueUnit.weight = 0.1f;
			statueUnit.x = x;
			statueUnit.z = z;
			if (transform.parent != null)
			{
				LevelSetpiece levelSetpiece = transform.parent.gameObject.GetComponent<LevelSetpiece>();
				if (levelSetpiece != null)
				{
					// Both swarms start at the statue's tile and watch the statue. Without a
					// LevelSetpiece parent, only an error is logged and both swarms stay null.
					swarms1 = director.AddSwarm((int)x, (int)z, 20, levelSetpiece, 0.2f, 0.2f, null, false, false, 2f);
					swarms1.WatchStatue();
					swarms2 = director.AddSwarm((int)x, (int)z, 20, levelSetpiece, 0.2f, 0.2f, null, false, false, 2f);
					swarms2.WatchStatue();
				}
				else
				{
					Debug.LogError("Could not find setpeice in " + transform.parent.name);
				}
			}
			else
			{
				Debug.LogError("Statue not within Setpiece");
			}
			// Gibs start disabled either way. showingGibsAtStart only decides whether their
			// objects are visible, and remaining pieces are hidden unless it is set.
			showingGibs = showingGibsAtStart;
			if (gibsDamageStages != null && gibsDamageStages.Length > 0)
			{
				for (int k = 0; k < gibsDamageStages.Length; k++)
				{
					gibsDamageStages[k].enabled = false;
					if (!showingGibs)
					{
						gibsDamageStages[k].gameObject.active = false;
					}
					else
					{
						gibsDamageStages[k].gameObject.active = true;
					}
				}
			}
			if (gibsUponDeath != null && gibsUponDeath.Length > 0)
			{
				for (int l = 0; l < gibsUponDeath.Length; l++)
				{
					gibsUponDeath[l].enabled = false;
					if (!showingGibs)
					{
						gibsUponDeath[l].gameObject.active = false;
					}
					else
					{
						gibsUponDeath[l].gameObject.active = true;
					}
				}
			}
			if (remainingPieces != null && remainingPieces.Length > 0)
			{
				for (int m = 0; m < remainingPieces.Length; m++)
				{
					if (!showingGibs)
					{
						remainingPieces[m].active = false;
					}
				}
			}
		}
	}

	protected override bool CheckIsVisible()
	{
		return map.GetHeroMaxBoxDistance(x, z) < 10 ? true : false;
	}

	protected virtual void SetStatueHealth()
	{
		currentHealth = totalHealth = 200 + GameController.GetMonsterLevel() * 120;
		statueUnit.maxHealth = totalHealth;
		statueUnit.health = totalHealth;
	}

	protected override void ActivateObject()
	{
		activated = true;
		spiral1.gameObject.active = true;
		spiral2.gameObject.active = true;
		emitter.emit = true;
		// Reactivation reapplies currentHealth, the last value Update saw, and makes the unit a
		// special boss again. The notification is shown only on the first activation.
		if (statueUnit != null && statueUnit.health > 0)
		{
			director.AddSpecialBoss(statueUnit);
			statueUnit.health = currentHealth;
		}
		if (!hasActivated)
		{
			hasActivated = true;
			ShowNotification();
		}
	}

	protected virtual void ShowNotification()
	{
		Interface.ShowNotification(NotificationType.Alert, Language.Get("NOTIFICATION PROTECTRELIC"));
	}

	public override void DeactivateObject()
	{
		activated = false;
		spiral1.gameObject.active = false;
		spiral2.gameObject.active = false;
		emitter.emit = false;
		emitter.ClearParticles();
		if (statueUnit != null)
		{
			director.RemoveSpecialBoss(statueUnit);
		}
	}

	protected override void PlaySound()
	{
		if (usableSound != null && usableSound.useOrSmash != null)
		{
			sound.PlaySoundEffect(usableSound.useOrSmash, 0.75f);
		}
	}

	protected virtual void PlayBreakSound()
	{
		if (usableSound != null && usableSound.useOrSmashVariation != null)
		{
			sound.PlaySoundEffect(usableSound.useOrSmashVariation, 0.75f);
		}
	}

	protected virtual void StatueEffect()
	{
		used = true;
		lootSpawned = true;
		Scoring.RegisterLootSpawn();
		Scoring.RegisterLootFound();
		Direction direction = (Direction)UnityEngine.Random.Range(1, 9);
		// Coins are 10L plus 0 to 14 times L for treasure level L. The total is raised by a third
		// and rounded up when the saved hero skin is SkinDarkRanger_Armour1, so 48 becomes 64.
		int coins = 10 * GameController.GetTreasureLevel() + UnityEngine.Random.Range(0, 15) * GameController.GetTreasureLevel();
		if (P31Prefs.GetInt("Saved_Hero_Skin_" + Map.heroType, -1) > 0 && P31Prefs.GetString("Hero_Skin_" + Map.heroType) == SkinType.SkinDarkRanger_Armour1.ToString())
		{
			coins = (int)Mathf.Ceil(coins * 1.33f);
		}
		map.MakeCoinsAround(x, z, tilesWide + 2, tilesDeep + 2, coins);
		if (statueUnit.health > statueUnit.health / 2)
		{
			map.MakeSwagSackNearby((int)x, (int)z, x, z, ref direction);
		}
		direction += 8;
		map.MakeSwagSackNearby((int)x, (int)z, x, z, ref direction);
		PlaySound();
		usedCounter = 0f;
		emitter.gameObject.active = false;
		if (deactivateObjectOnUse != null)
		{
			// Clearing deactivateObjectOnUse after sending Use keeps the later Update and
			// UsedCountDown paths from sending it again.
			deactivateObjectOnUse.SendMessage("Use");
			deactivateObjectOnUse = null;
		}
		else
		{
			Debug.LogError("Cannot Use Gate ! ");
		}
		if (swarms1 != null)
		{
			swarms1.StopWatchingStatue();
		}
		if (swarms2 != null)
		{
			swarms2.StopWatchingStatue();
		}
		if (statueUnit != null)
		{
			director.RemoveSpecialBoss(statueUnit);
		}
	}

	public virtual void Death()
	{
		// Death sets used without lootSpawned, so Update runs UsedCountDown and
		// deactivateObjectOnUse gets Use about 3 s later. The swarms stop watching, have
		// leaderless minions weakened and panic.
		used = true;
		GibStatue();
		if (swarms1 != null)
		{
			swarms1.StopWatchingStatue();
		}
		if (swarms2 != null)
		{
			swarms2.StopWatchingStatue();
		}
		emitter.gameObject.active = false;
		DeactivateObject();
		swarms1.weakenMinionsWithoutLeaders = true;
		swarms2.weakenMinionsWithoutLeaders = true;
		swarms1.Panic();
		swarms2.Panic();
	}

	protected virtual void GibStatue()
	{
		// Only damage-stage gibs not already launched by Damage are made here, so none is made
		// twice. All death gibs follow, then one explosion 1 unit up.
		if (renderer != null && !alwaysShowSelf)
		{
			renderer.enabled = false;
		}
		for (int i = 0; i < gibsDamageStages.Length; i++)
		{
			if (gibsDamageStages[i] != null && !gibsDamageStages[i].enabled)
			{
				MakeGib(gibsDamageStages[i]);
			}
		}
		for (int j = 0; j < gibsUponDeath.Length; j++)
		{
			if (gibsUponDeath[j] != null)
			{
				MakeGib(gibsUponDeath[j]);
			}
		}
		MakeExplosion(new Vector3(x, 1f, z));
	}

	protected virtual void MakeGib(Gib gib)
	{
		gib.enabled = true;
		gib.Restart(transform.position, 5f, 180f);
		gib.gameObject.layer = gameObject.layer;
	}

	protected virtual void MakeExplosion(Vector3 pos)
	{
		effectsController.MakeSparkBlast(pos.x, pos.y, pos.z, 0.3f, Vector3.up * 5f, 10f, 24, new Color(1f, 0.5f, 0f, 1f));
		Color fireBeginColor = new Color(0.7f, 0.45f, 0f, 0.6f);
		Color fireEndColor = new Color(0.5f, 0.05f, 0f, 0f);
		Color smokeBeginColor = new Color(0.65f, 0.35f, 0.16f, 0.5f);
		Color smokeEndColor = new Color(0f, 0f, 0f, 0f);
		effectsController.MakeSpiralSmokeBlast(pos.x, pos.y, pos.z, smokeBeginColor, smokeEndColor, 2.2f, 3f, 2.2f, 400f);
		effectsController.MakeSpiralFireBlast(pos.x, pos.y, pos.z, fireBeginColor, fireEndColor, 2f, 4f, 1.2f, -400f);
		map.ShakeY(9f, 9f);
		PlayBreakSound();
	}

	protected virtual void ShowGibs()
	{
		// Runs once, on the first hit. The intact renderer is hidden unless alwaysShowSelf is set,
		// and every gib and remaining piece becomes visible, though gibs stay disabled until
		// MakeGib.
		if (!showingGibs)
		{
			if (renderer != null && !alwaysShowSelf)
			{
				renderer.enabled = false;
			}
			if (gibsDamageStages != null && gibsDamageStages.Length > 0)
			{
				for (int i = 0; i < gibsDamageStages.Length; i++)
				{
					gibsDamageStages[i].gameObject.active = true;
				}
			}
			if (gibsUponDeath != null && gibsUponDeath.Length > 0)
			{
				for (int j = 0; j < gibsUponDeath.Length; j++)
				{
					gibsUponDeath[j].gameObject.active = true;
				}
			}
			if (remainingPieces != null && remainingPieces.Length > 0)
			{
				for (int k = 0; k < remainingPieces.Length; k++)
				{
					remainingPieces[k].active = true;
				}
			}
			showingGibs = true;
		}
	}

	public override void UseForced()
	{
	}

	public override bool Use()
	{
		return false;
	}

	protected virtual void AffectEnemies()
	{
	}

	protected virtual void CallEnemies()
	{
		// Waves 0 to 4 go to swarms1 on even waves and swarms2 otherwise, asking for enemyWaves
		// minions. The counter advances only when the chosen swarm has room, so a full swarm holds
		// the wave back.
		if (enemyWaves < 5)
		{
			if (enemyWaves % 2 == 0 && swarms1 != null)
			{
				if (swarms1.HasRoomForMinions())
				{
					swarms1.CallMoreMinions(enemyWaves, swarms1.minionsCount);
					enemyWaves++;
				}
			}
			else if (swarms2 != null)
			{
				if (swarms2.HasRoomForMinions())
				{
					swarms2.CallMoreMinions(enemyWaves, swarms2.minionsCount);
					enemyWaves++;
				}
			}
			else
			{
				enemyWaves++;
			}
		}
		else if (enemyWaves < 15)
		{
			if (enemyWaves % 2 == 0 && swarms1 != null)
			{
				if (swarms1.HasRoomForMinions())
				{
					swarms1.CallMoreMinions(3, swarms1.minionsCount);
					enemyWaves++;
				}
				// Waves 5 to 14 ask for 3 minions plus 1 + floor(leadersCount / 2.5) leaders, so 5
				// leaders calls 3 more. Leaders are requested whether or not the wave advanced.
				int leadersToCall = 1 + (int)Mathf.Floor(swarms1.leadersCount / 2.5f);
				if (swarms1.HasRoomForLeaders(1))
				{
					swarms1.CallMoreLeaders(leadersToCall, swarms1.leadersCount);
				}
			}
			else if (swarms2 != null)
			{
				if (swarms2.HasRoomForMinions())
				{
					swarms2.CallMoreMinions(3, swarms2.minionsCount);
					enemyWaves++;
				}
				int leadersToCall = 1 + (int)Mathf.Floor(swarms2.leadersCount / 2.5f);
				if (swarms2.HasRoomForLeaders(1))
				{
					swarms2.CallMoreLeaders(leadersToCall, swarms2.leadersCount);
				}
			}
			swarms1.SetEnemiesNotDeactivate();
		}
		else
		{
			// From wave 15, each call ends the statue through StatueEffect once both swarms are
			// down to at most one minion and no leaders. After the fifth such call,
			// deactivateObjectOnUse is sent Use regardless.
			Debug.Log("Statue Wave " + enemyWaves + "  swarms1.GetMinionsCount() " + swarms1.GetMinionsCount() + "  swarms1.GetLeadersCount()  " + swarms1.GetLeadersCount() + "  swarms2.GetMinionsCount() " + swarms2.GetMinionsCount() + "  swarms2.GetLeadersCount()  " + swarms2.GetLeadersCount());
			if (swarms1.GetMinionsCount() <= 1 && swarms1.GetLeadersCount() == 0 && swarms2.GetMinionsCount() <= 1 && swarms2.GetLeadersCount() == 0)
			{
				StatueEffect();
			}
			finishedWaves++;
			if (finishedWaves > 4 && deactivateObjectOnUse != null)
			{
				deactivateObjectOnUse.SendMessage("Use");
				deactivateObjectOnUse = null;
			}
		}
	}

	protected virtual void StartJiggle(int damage)
	{
		jiggling = true;
		// Each damage point adds 0.3 degrees of sway, up to 15, and the phase starts at +1.45 or
		// -1.45 at random.
		jiggleAmount = Mathf.Clamp(jiggleAmount + damage * 0.3f, 0f, 15f);
		jiggleCounter = 1.45f * (UnityEngine.Random.Range(0, 2) * 2 - 1);
	}

	protected virtual void Damage(int oldHealth, int newHealth)
	{
		if (oldHealth <= 0)
		{
			return;
		}
		StartJiggle(oldHealth - newHealth);
		ShowGibs();
		// With several stages, health is split evenly: 560 over 4 stages is 140 each. A drop from
		// 560 (stage 4) to 400 (round(2.86) = 3) launches every not-yet-enabled stage from the new
		// stage up, so one big hit can break several. A single stage breaks when health first
		// falls to a seventh of the total.
		int stageCount = gibsDamageStages.Length;
		if (stageCount > 1)
		{
			int healthPerStage = totalHealth / stageCount;
			int oldStage = Mathf.RoundToInt((float)oldHealth / healthPerStage);
			int newStage = Mathf.RoundToInt((float)newHealth / healthPerStage);
			if (newStage < oldStage)
			{
				if (newStage < 0)
				{
					newStage = 0;
				}
				for (int i = newStage; i < stageCount; i++)
				{
					if (gibsDamageStages[i] != null && !gibsDamageStages[i].enabled)
					{
						MakeGib(gibsDamageStages[i]);
						MakeExplosion(gibsDamageStages[i].transform.position);
					}
				}
			}
		}
		else if (stageCount > 0 && newHealth <= totalHealth / 7 && oldHealth > totalHealth / 7)
		{
			MakeGib(gibsDamageStages[0]);
		}
		// Storing the new value stops Update from calling Damage again until the unit's health
		// changes.
		currentHealth = newHealth;
	}

	protected virtual void RunJiggling()
	{
		if (!jiggling)
		{
			return;
		}
		// Sway decays by (1 - 5t) each frame until it falls under 0.002.
		if (jiggleAmount < 0.002)
		{
			jiggling = false;
			return;
		}
		jiggleCounter += t * 20f;
		jiggleTransform.localEulerAngles = new Vector3(0f, 0f, Math.Sin(jiggleCounter) * jiggleAmount);
		jiggleAmount *= 1f - t * 5f;
	}

	protected override void Update()
	{
		base.Update();
		if (activated)
		{
			t = Mathf.Clamp(Time.deltaTime, 0f, 0.0667f);
			if (!SceneController.isPaused)
			{
				if (!used)
				{
					RunJiggling();
					spiralCounter += t;
					Vector2 circleOffset = Math.Point2OnCircle(spiralCounter * 5f, 1.5f);
					float bob = Math.Sin(spiralCounter * 0.33f);
					// The spirals sit on opposite sides with mirrored offsets and bob in opposite
					// directions around height 1.75.
					spiral1.transform.position = new Vector3(x + circleOffset.x, 1.75f + bob * 0.6f, z + circleOffset.y);
					spiral2.transform.position = new Vector3(x - circleOffset.x, 1.75f - bob * 0.6f, z - circleOffset.y);
					if (statueUnit.health != currentHealth)
					{
						Damage(currentHealth, statueUnit.health);
					}
					// AffectEnemies fires when enemyCounter passes 1, and CallEnemies when it
					// passes 2, which resets it to -3. So after the first wave at 2 s, both repeat
					// every waveTime of 5 s, with the hook 1 s before each wave.
					if (enemyCounter < 1f)
					{
						enemyCounter += t;
						if (enemyCounter >= 1f)
						{
							AffectEnemies();
						}
					}
					else
					{
						enemyCounter += t;
						if (enemyCounter > 2f)
						{
							enemyCounter = 2f - waveTime;
							CallEnemies();
						}
					}
				}
				else
				{
					spiralCounter += t;
					// After use the spirals rise faster and faster, u' = 2 + u/2, reaching 4 after
					// about 1.4 s. Then deactivateObjectOnUse is sent Use if still set, and the
					// component turns off.
					usedCounter += t * 2f + usedCounter * t * 0.5f;
					if (usedCounter < 4f)
					{
						Vector2 circleOffset = Math.Point2OnCircle(spiralCounter * 7f, 1.5f);
						float bob = Math.Sin(spiralCounter * 0.33f);
						spiral1.transform.position = new Vector3(x + circleOffset.x, 1.75f + bob * 0.6f + usedCounter, z + circleOffset.y);
						spiral2.transform.position = new Vector3(x - circleOffset.x, 1.75f - bob * 0.6f + usedCounter, z - circleOffset.y);
					}
					else
					{
						if (deactivateObjectOnUse != null)
						{
							deactivateObjectOnUse.SendMessage("Use");
							deactivateObjectOnUse = null;
						}
						else
						{
							Debug.LogError("Cannot Use Gate ! ");
						}
						enabled = false;
					}
				}
			}
		}
		// This sits outside the activated block, so a statue that is used without spawned loot
		// still counts down after Death deactivates it.
		if (used && !lootSpawned)
		{
			UsedCountDown();
		}
	}

	protected virtual void UsedCountDown()
	{
		t = Mathf.Clamp(Time.deltaTime, 0f, 0.0667f);
		usedCountDown -= t;
		if (usedCountDown <= 0f)
		{
			lootSpawned = true;
			if (deactivateObjectOnUse != null)
			{
				deactivateObjectOnUse.SendMessage("Use");
				deactivateObjectOnUse = null;
			}
			else
			{
				Debug.LogError("Cannot Use Gate ! ");
			}
		}
	}

	public override void DestroySelf()
	{
		hero = null;
		base.DestroySelf();
	}
}
