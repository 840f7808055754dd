/*
 * Enemy extends Unit with enemy-side combat reactions, sound throttling, state changes ordered by
 * a swarm or the director, experience rewards and teardown. Awake caches the hero, scene
 * controller and sound before anything else runs. Restart places and resets an enemy each time the
 * level is entered. Incoming hits go through ReduceHealth, which turns a DamageObject into direct
 * damage, damage over time and status effects, and then picks Panic, Stun or Hurt. Deactivate
 * returns a living enemy to its swarm or the director. Death reports to the map and scoring, and
 * DestroySelf frees materials and drops references.
 */
using UnityEngine;

/// <summary>
/// This is the base class for enemies. Inherit from this class if your enemy
/// needs special knowledge about interactions with the maze, its
/// surrounding and other units.
/// </summary>
[AddComponentMenu("Enemies/Enemy Base")]
public class Enemy : Unit {
  /// <summary>
  /// Damage before modifiers; currentDamage is reset to it in Awake, Unweaken and ResetMorale.
  /// </summary>
  public int baseDamage = 2;
  /// <summary>
  /// Effective damage; Weaken halves baseDamage with integer division, so 3 becomes 1.
  /// </summary>
  protected int currentDamage = 2;
  protected bool autonomous = true;
  protected Unit targetUnit;
  public float speechWordTime = 0.4f;
  public float speechPitchI = 0.1f;
  public float speechPitch = 1.0f;
  protected int speechWordCount = 3;
  /// <summary>
  /// Offset from the centre of the hero's spawn cell, set in Restart; Bezerk(Unit) uses it as its
  /// reach scale.
  /// </summary>
  public float xDiff;
  public float zDiff;
  protected float xSwarmMotion;
  protected float zSwarmMotion;
  /// <summary>
  /// Counter that ResetMorale, CancelLurk and CancelRetreat set to 0 or 0.1.
  /// </summary>
  protected float thinkCounter = 1;
  protected float thinkRate = 1;
  public bool hasBones;
  public bool isBoss;
  public bool canSpawnOtherEnemies;
  public EnemySound enemySounds;
  /// <summary>
  /// Throttle for repeats of the same sound; PlaySound sets it to 0.8 and skips the same type while
  /// it is above zero.
  /// </summary>
  protected float soundDelay = 0;
  protected SoundType lastEnemySound;
  public Point startPoint = new Point(0, 0);
  protected AttackObject enemyAttackObject = new AttackObject(-3);
  protected Swarm swarm;
  public bool isSpeaker = false;
  protected float speechCounter = 0;
  /// <summary>
  /// Running total of damage that has caused a stun in Hurt; only a hit larger than this total
  /// stuns again.
  /// </summary>
  protected float damageResist = 0;
  protected float damageResistLoss = 1;
  /// <summary>
  /// Grows with each stun in Hurt and is subtracted from or compared with later stuns, so repeated
  /// hits stun for less time.
  /// </summary>
  protected float stunResist = 0;
  /// <summary>
  /// Crit multiplier read once in Awake from ContentController.
  /// </summary>
  protected float criticalsUnlockedM = 1;
  protected bool experienceGiven = false;
  [HideInInspector]
  public bool experienceEmpty = false;
  /// <summary>
  /// Copied from maxHealth in Awake.
  /// </summary>
  protected int maxDeathHealth = 9999999;
  public bool canDeactivateWhenOutsideView = true;
  public EnemySpawnType enemySpawnType = EnemySpawnType.Pool1;
  /// <summary>
  /// Plague spread limiter: ReduceHealth counts plague applications up to 25, after which it needs
  /// a 9 second gap, tracked by plagueTime.
  /// </summary>
  protected int plagueCount = 0;
  protected float plagueTime = 0;

  //externally linked variables
  protected Hero hero = null; //used to get experience

  public float weight = 1;

  //player features
  public bool isHeavy = false;
  public float resistStun = 0;
  public float resistFreeze = 0;
  public float resistPhysical = 0;
  public float resistFire = 0;
  public float resistIce = 0;
  public float resistEthereal = 0;
  public float resistPoison = 0;
  public float resistKnockBack = 0;
  public float resistPsychological = 0;
  public bool isHovering = false;

  /// <summary>
  /// Fetches singletons and the crit multiplier, and copies baseDamage into currentDamage, after
  /// Unit has set up.
  /// </summary>
  protected override void Awake() {
    base.Awake();
    maxDeathHealth = maxHealth;
    currentDamage = baseDamage;
    hero = SingletonLoader.GetHero();
    sceneController = SingletonLoader.GetSceneController();
    AssignSharedMaterial();
    criticalsUnlockedM = ContentController.GetCriticalsMultiplier();
    sound = SingletonLoader.GetSound();
  }

  protected virtual void SetupDamageObjects() {
  }

  /// <summary>
  /// Freezes movement and makes the enemy invulnerable for a speech action; a speaker needs a
  /// non-null swarm for the cutscene anchor.
  /// </summary>
  protected virtual void StartSpeech() {
    actionCounter = 10;
    if(isSpeaker) {
      sceneController.StartCutscene(10, 4, swarm.transform);
    }
    xI = zI = 0;
    counter = 2.5f;
    invulnerable = true;
    actionType = ActionType.Speech;
  }

  /// <summary>
  /// Hides the enemy once the map says it has left the playable area, unless
  /// canDeactivateWhenOutsideView is off.
  /// </summary>
  protected virtual void CheckPosition() {
    if(!map.IsEnemyInPlayableArea(x, z) && canDeactivateWhenOutsideView) {
      Deactivate();
    }
  }

  /// <summary>
  /// A living enemy is handed back for later reactivation: to its swarm if it has one, otherwise as
  /// a director trigger. A dead one is only dropped from its swarm. Either way it is removed from
  /// the map and hidden with all its children.
  /// </summary>
  public virtual void Deactivate() {
    if(health > 0) { //alive
      if(swarm != null) {
        swarm.EnemyDeactivates(this);
      } else {
        //add trigger
        director.AddTrigger(this);
      }
    } else { //is zombie-able
      if(swarm != null) {
        swarm.RemoveEnemy(this);
      }
    }

    map.RemoveEnemy(this);
    gameObject.SetActiveRecursively(false);
  }

  /// <summary>
  /// Throttled playback at volume 0.4. A different sound type plays at once, and the same type
  /// plays again only once soundDelay has reached zero. Types not listed play nothing but still
  /// reset the throttle.
  /// </summary>
  protected virtual void PlaySound(SoundType soundType) {
    if(enemySounds != null) {
      if(soundType != lastEnemySound || soundDelay <= 0) {
        lastEnemySound = soundType;
        soundDelay = 0.8f;
        if(soundType == SoundType.Greeting) {
          sound.PlaySoundCreature(enemySounds.greetings, 0.4f);
        } else if(soundType == SoundType.Attack) {
          sound.PlaySoundCreature(enemySounds.attacks, 0.4f);
        } else if(soundType == SoundType.Death) {
          sound.PlaySoundCreature(enemySounds.deaths, 0.4f);
        } else if(soundType == SoundType.Panic) {
          sound.PlaySoundCreature(enemySounds.panics, 0.4f);
        } else if(soundType == SoundType.Hurt) {
          sound.PlaySoundCreature(enemySounds.hurts, 0.4f);
        } else if(soundType == SoundType.Idle) {
          sound.PlaySoundCreature(enemySounds.idles, 0.4f);
        } else if(soundType == SoundType.SpecialMove1) {
          sound.PlaySoundCreature(enemySounds.special1, 0.4f);
        } else if(soundType == SoundType.SpecialMove2) {
          sound.PlaySoundCreature(enemySounds.special2, 0.4f);
        } else if(soundType == SoundType.SpecialMove3) {
          sound.PlaySoundCreature(enemySounds.special3, 0.4f);
        } else if(soundType == SoundType.Speech) {
          sound.PlaySoundCreature(enemySounds.speech, 0.4f);
        } else if(soundType == SoundType.Move) {
          sound.PlaySoundCreature(enemySounds.moves, 0.4f);
        }
      }
    }
  }

  /// <summary>
  /// Same throttling as the fixed-volume overload, with the caller's volume v.
  /// </summary>
  protected virtual void PlaySound(SoundType soundType, float v) {
    if(enemySounds != null) {
      if(soundType != lastEnemySound || soundDelay <= 0) {
        lastEnemySound = soundType;
        soundDelay = 0.8f;
        if(soundType == SoundType.Greeting) {
          sound.PlaySoundCreature(enemySounds.greetings, v);
        } else if(soundType == SoundType.Attack) {
          sound.PlaySoundCreature(enemySounds.attacks, v);
        } else if(soundType == SoundType.Death) {
          sound.PlaySoundCreature(enemySounds.deaths, v);
        } else if(soundType == SoundType.Panic) {
          sound.PlaySoundCreature(enemySounds.panics, v);
        } else if(soundType == SoundType.Hurt) {
          sound.PlaySoundCreature(enemySounds.hurts, v);
        } else if(soundType == SoundType.Idle) {
          sound.PlaySoundCreature(enemySounds.idles, v);
        } else if(soundType == SoundType.SpecialMove1) {
          sound.PlaySoundCreature(enemySounds.special1, v);
        } else if(soundType == SoundType.SpecialMove2) {
          sound.PlaySoundCreature(enemySounds.special2, v);
        } else if(soundType == SoundType.SpecialMove3) {
          sound.PlaySoundCreature(enemySounds.special3, v);
        } else if(soundType == SoundType.Speech) {
          sound.PlaySoundCreature(enemySounds.speech, v);
        } else if(soundType == SoundType.Move) {
          sound.PlaySoundCreature(enemySounds.moves, v);
        }
      }
    }
  }

  /// <summary>
  /// Plays at once with no throttle and leaves lastEnemySound and soundDelay untouched. It does not
  /// check enemySounds for null, so callers must.
  /// </summary>
  protected virtual void PlaySoundImportant(SoundType soundType, float v) {
    if(soundType == SoundType.Greeting) {
      sound.PlaySoundCreature(enemySounds.greetings, v);
    } else if(soundType == SoundType.Attack) {
      sound.PlaySoundCreature(enemySounds.attacks, v);
    } else if(soundType == SoundType.Death) {
      sound.PlaySoundCreature(enemySounds.deaths, v);
    } else if(soundType == SoundType.Panic) {
      sound.PlaySoundCreature(enemySounds.panics, v);
    } else if(soundType == SoundType.Hurt) {
      sound.PlaySoundCreature(enemySounds.hurts, v);
    } else if(soundType == SoundType.Idle) {
      sound.PlaySoundCreature(enemySounds.idles, v);
    } else if(soundType == SoundType.SpecialMove1) {
      sound.PlaySoundCreature(enemySounds.special1, v);
    } else if(soundType == SoundType.SpecialMove2) {
      sound.PlaySoundCreature(enemySounds.special2, v);
    } else if(soundType == SoundType.SpecialMove3) {
      sound.PlaySoundCreature(enemySounds.special3, v);
    } else if(soundType == SoundType.Speech) {
      sound.PlaySoundCreature(enemySounds.speech, v);
    } else if(soundType == SoundType.Move) {
      sound.PlaySoundCreature(enemySounds.moves, v);
    }
  }

  /// <summary>
  /// Decides whether a hit interrupts the current action. When either resistStun or resistKnockBack
  /// is zero or less, a plain comparison of stun against accumulated resistance decides. When both
  /// are set, a damage-fraction or random test decides, and damageResist blocks re-stuns from
  /// smaller hits. A stunned enemy is never interrupted here.
  /// </summary>
  protected virtual void Hurt(float stun, int damage) {
    if(actionType != ActionType.Stunned) {
      if(resistStun <= 0 || resistKnockBack <= 0) {
        PlaySound(SoundType.Hurt);
        // Example: stun 0.4 with stunResist 0 and resistStun 0 passes, giving actionCounter 0.8
        // and stunResist 1.2. A second identical hit then fails, since 1.2 is not below 0.4.
        if(stunResist + resistStun < stun) {
          // A lurking, pit-entering or falling enemy keeps its action. It only wakes nearby
          // lurkers and returns.
          if(actionType == ActionType.Lurking || actionType == ActionType.EnteringFromPit || actionType == ActionType.Falling) {
            damage = (int)(damage * 1.25f);
            if(swarm != null) {
              // Lurkers are alerted at the midpoint between this enemy and targetUnit, so
              // targetUnit must be set whenever a swarm exists.
              swarm.AlertLurkers((targetUnit.x + x) * 0.5f, (targetUnit.z + z) * 0.5f);
            }
            return;
          } else {
            if(swarm != null) {
              swarm.AlertLurkers((targetUnit.x + x) * 0.5f, (targetUnit.z + z) * 0.5f);
            }
            actionType = ActionType.Hurt;
            actionCounter = (0.4f + stun) * (1 - resistStun);
            stunResist += stun * 3;
          }
        }
      } else {
        PlaySound(SoundType.Hurt);
        // Example: resistStun 0.1, maxHealth 100 and damage 30 give 0.2 < 0.3, so the hit stuns.
        // Otherwise it stuns only if a random roll beats resistStun and stunResist is below stun.
        if(resistStun * 2 < damage * 1.0f / maxHealth || (Random.value > resistStun && stunResist < stun)) {
          if(actionType == ActionType.Lurking || actionType == ActionType.EnteringFromPit || actionType == ActionType.Falling) {
            damage = (int)(damage * 1.25f);
            if(swarm != null) {
              swarm.AlertLurkers((targetUnit.x + x) * 0.5f, (targetUnit.z + z) * 0.5f);
            }
            return;
          } else {
            if(damageResist < damage) {
              if(swarm != null) {
                swarm.AlertLurkers((targetUnit.x + x) * 0.5f, (targetUnit.z + z) * 0.5f);
              }
              damageResist += damage;
              // Half of the current health is stored at the moment of the stun.
              damageResistLoss = health * 0.5f;
              // Damage beyond 15% of maxHealth adds up to 0.9 s. Example: damage 40, maxHealth
              // 100, stun 0.4 and resistStun 0.1 give (25*0.5/100 + 0.4) * 0.9 = 0.4725.
              float stunDuration = (Mathf.Clamp(((damage - maxHealth * 0.15f) * 0.5f) / maxHealth, 0, 0.9f) + stun) * (1 - resistStun);
              if(stunResist > 0) {
                // The stun lasts only as long as it exceeds the resistance already built up,
                // capped at 1 s. If nothing remains, the action is kept and actionCounter becomes
                // 0.1.
                actionCounter = Mathf.Clamp(stunDuration - stunResist, 0, 1);
                if(actionCounter > 0) {
                  actionType = ActionType.Hurt;
                } else {
                  actionCounter = 0.1f;
                }
                stunResist += stunDuration * 3;
              } else {
                actionCounter = Mathf.Clamp(stunDuration, 0, 1);
                actionType = ActionType.Hurt;
                stunResist = stunDuration * 3;
              }
            }
          }
        }
      }
    }
  }

  public virtual void KnockBack(float knockBackM, float xSpeed, float zSpeed, float xDiff, float zDiff, float damageM, float pRadius, float yI) {
  }

  /// <summary>
  /// Steps run in order: critical roll, weaken roll, per-element damage, fire and poison damage
  /// over time, frozen shatter, then the health change. Status reactions apply only if the enemy
  /// survives.
  /// </summary>
  protected override void ReduceHealth(DamageObject dObject, float damageM, bool isEnemy) {
    int totalDamage = 0;
    if(dObject.criticalChance > 0) {
      if(Random.value < dObject.criticalChance) {
        // Example: criticalsUnlockedM 1 and criticalsM 2 double damageM.
        damageM *= criticalsUnlockedM + (dObject.criticalsM - 1);
        float angle = Random.value * 180;
        effectsController.MakePoofSplashEffect(x, 1.2f, z, 0.25f, angle, 0.65f, new Color(0, 0.7f, 0.8f), EffectType.Slice);
        effectsController.MakePoofSplashEffect(x, 1.2f, z, 0.25f, angle + 90, 0.65f, new Color(0, 0.7f, 0.8f), EffectType.Slice);
        effectsController.MakeSparkRing(x, 1.2f, z, new Color(0, 0.41f, 0.5f), new Color(0, 0.41f, 0.5f), 0.3f, 0.52f);
        map.MakeCriticalText(x, y + 1.5f, z);
      }
    }

    if(dObject.weakenChance > 0 && Random.value < dObject.weakenChance) {
      Weaken(3);
    }
    if(weakened) {
      // Weakened enemies take 50% more from every element after this point.
      damageM *= 1.5f;
    }

    if(dObject.damageNormal > 0) {
      // Each element is rounded separately before summing. Example: damageM 1, damageNormal 10 and
      // resistPhysical 0.3 give 7.
      totalDamage += (int)Mathf.Round(damageM * dObject.damageNormal * (1 - resistPhysical));
    }
    if(dObject.damageIce > 0) {
      totalDamage += (int)Mathf.Round(damageM * dObject.damageIce * (1 - resistIce));
    }
    if(dObject.damageEthereal > 0) {
      totalDamage += (int)Mathf.Round(damageM * dObject.damageEthereal * (1 - resistEthereal));
    }
    if(dObject.damageFire > 0) {
      totalDamage += (int)Mathf.Round(damageM * dObject.damageFire * (1 - resistFire));
      // Compares the total summed so far, including earlier elements, against current health.
      if(totalDamage >= health && dObject.fireyExplodingCorpses) {
        fireyDeath = true;
      }
    }
    if(dObject.damagePoison > 0) {
      dOTPoison += (int)Mathf.Round(damageM * dObject.damagePoison);
      // Damage over time is spread at a fifth per tick, rounded up. Example: 12 accumulated gives
      // rate 3.
      dOTPoisonRate = (int)Mathf.Ceil(dOTPoison / 5.0f);

      if(dObject.plague) {
        // Allows plague while fewer than 25 applications have happened, or after 9 s since the
        // last one. Exceeding 25 resets the count to 0.
        if(plagueCount < 25 || Time.time - plagueTime > 9) {
          plague = true;
          plagueCount++;
          if(plagueCount > 25) {
            plagueCount = 0;
          }
          plagueTime = Time.time;
          // Spread plague deals one more than this enemy's current poison rate and inherits the
          // hit's tasty-poison and panic chances.
          plagueDamage.damagePoison = dOTPoisonRate + 1;
          plagueDamage.tastyPoisonChance = dObject.tastyPoisonChance;
          plagueDamage.panicChance = dObject.panicChance;
          plagueAttack.id = lastAttackObject.id;
        }
      }
      if(dObject.vampirism > 0) {
        lastVampiricEffect = dObject.vampirism;
        effectedByVampirism = true;
      }
    }

    if(dObject.damageDOT > 0) {
      // Burning damage over time is scaled by resistFire, with the same one-fifth rate rule as
      // poison.
      dOTFire += (int)Mathf.Round(damageM * dObject.damageDOT * (1 - resistFire));
      dOTFireRate = (int)Mathf.Ceil(dOTFire / 5.0f);
      if(dObject.fireyExplodingCorpses) {
        fireyDeath = true;
      }
      if(dObject.vampirism > 0) {
        lastVampiricEffect = dObject.vampirism;
        effectedByVampirism = true;
      }
    }

    if(frozen) {
      if(dObject.damageDOT > 0 || dObject.damageFire > 0) {
        // On a frozen enemy, fire is added a second time without the resistFire factor, which is
        // the shatter bonus.
        dOTFire += (int)Mathf.Round(damageM * dObject.damageDOT); //fire does not stack with cold
        totalDamage += (int)Mathf.Round(damageM * dObject.damageFire); //but it shatters a frozen enemy
        //shatter the ice statue
        float angle = Random.value * 180;
        effectsController.MakePoofSplashEffect(x, 1.2f, z, 0.33f, angle, 0.55f, new Color(0, 0.3f, 0.8f), EffectType.Slice);
        effectsController.MakePoofSplashEffect(x, 1.2f, z, 0.33f, angle + 90, 0.55f, new Color(0, 0.3f, 0.8f), EffectType.Slice);
        map.MakeShatterText(x, 1.7f, z);
      }
    }

    // The damage text is made even for zero, and health can drop below zero.
    MakeDamageText(totalDamage, new Color(0.5f, 0.5f, 0.5f, 1.0f));
    health -= totalDamage;
    // The vampirism state only changes when damage was actually dealt.
    if(totalDamage > 0) {
      if(dObject.vampirism > 0) {
        GiveVampirismToHero(totalDamage * dObject.vampirism);
        lastVampiricEffect = dObject.vampirism;
        effectedByVampirism = true;
      } else {
        effectedByVampirism = false;
      }
    }
    if(health > 0) {
      if(dObject.tastyPoisonChance > 0 && UnityEngine.Random.value < dObject.tastyPoisonChance) {
        BecomeDelicious();
        if(dObject.plague) {
          plague = true;
        }
      }

      //test if special features are set
      if(dOTFire > 0) {
        SetToOnFireMaterial();
      }

      if(dOTPoison > 0) {
        SetToPoisonedMaterial();
      }
      //test for frozen
      if((dObject.damageDOT <= 0) && dObject.slowM != 1 && (0.01f + Random.value > resistFreeze + (1 - dObject.slowChance))) {
        Freeze(dObject.slowM * (1 - resistFreeze));
      }

      //panic
      if(dObject.panicChance - resistPsychological > 0) {
        if(Random.value < dObject.panicChance - resistPsychological) {
          Panic();
          if(dObject.plague) {
            plague = true;
          }
        }
      } else if(dObject.stun > 0) {
        if(Random.value + resistStun < dObject.stun) {
          Stun(3, "STUN");
        } else {
          Hurt(0.4f, totalDamage);
        }
      } else {//stun the enemy instead
        Hurt(0.4f, totalDamage);
      }
    }
  }

  /// <summary>
  /// Damage is halved and damage objects rebuilt only on the first weaken. Further calls just
  /// forward the new time.
  /// </summary>
  public override void Weaken(float time) {
    if(!weakened) {
      base.Weaken(time);
      currentDamage = baseDamage / 2;
      SetupDamageObjects();
    } else {
      base.Weaken(time);
    }
  }

  /// <summary>
  /// currentDamage is reset before the check. Damage objects are rebuilt only if the enemy was
  /// actually weakened.
  /// </summary>
  protected override void Unweaken() {
    currentDamage = baseDamage;
    if(weakened) {
      base.Unweaken();
      SetupDamageObjects();
    } else {
      base.Unweaken();
    }
  }

  public virtual void Bezerk(Unit unit) {
    float xDiff = unit.x - x;
    float zDiff = unit.z - z;
    // Here the local xDiff and zDiff are the distance to unit, while this.xDiff and this.zDiff are
    // the Restart offset. Example: an offset of (3, 1) accepts units closer than 10.4 in summed
    // axis distance.
    if(Mathf.Abs(xDiff) + Mathf.Abs(zDiff) < (Mathf.Abs(this.xDiff) + Mathf.Abs(this.zDiff)) * 2.6f) {
      if(Random.value > resistPsychological) {
        targetUnit = unit;
        bezerk = true;
        // Berserk lasts 6 to 8 s. The resistPsychological roll can refuse it.
        moralCheckCounter = 6 + Random.value * 2;
      }
    }
  }

  /// <summary>
  /// Timed berserk with no range check. It also applies the poisoned look and bleeding.
  /// </summary>
  public virtual void Bezerk(Unit unit, float time) {
    if(Random.value > resistPsychological) {
      targetUnit = unit;
      bezerk = true;
      moralCheckCounter = time;
      SetToPoisonedMaterial();
      Bleed(4);
    }
  }

  protected override void GiveVampirismToHero(float amount) {
    hero.AddVampirism(amount);
  }

  /// <summary>
  /// Ends berserk and panic, retargets the hero and restores damage. A moving enemy rethinks at
  /// once.
  /// </summary>
  public override void ResetMorale() {
    RevertMaterial();
    bezerk = false;
    panicked = false;
    targetUnit = hero;
    if(actionType == ActionType.Moving) {
      thinkCounter = 0;
    }
    currentDamage = baseDamage;
  }

  /// <summary>
  /// During pit entry, falling or birthing, the idle is queued in nextActionType. The timers are
  /// still set in every case.
  /// </summary>
  public virtual void Idle(float time) {
    if(actionType == ActionType.EnteringFromPit || actionType == ActionType.Falling || actionType == ActionType.Birthing) {
      nextActionType = ActionType.Idle;
    } else {
      actionType = ActionType.Idle;
      xI = 0;
      zI = 0;
    }
    counter = time;
    actionCounter = time;
  }

  /// <summary>
  /// Shortens an idle, queues movement if the enemy is mid-entry, or retargets the hero. It always
  /// clears invulnerability.
  /// </summary>
  public virtual void CancelIdle() {
    if(actionType == ActionType.Idle) {
      counter = 0.2f;
      actionCounter = 0.5f;
    } else if(actionType == ActionType.EnteringFromPit || actionType == ActionType.Falling || actionType == ActionType.Birthing) {
      nextActionType = ActionType.Moving;
    } else if(actionType == ActionType.Moving) {
      targetUnit = hero as Unit; //extreme form of surpise confusion
    } else {
      actionType = ActionType.Idle;
      counter = 0.2f;
      actionCounter = 0.5f;
      targetUnit = hero as Unit; //extreme form of surpise confusion
    }
    invulnerable = false;
  }

  /// <summary>
  /// Ignored for dead, birthing, falling or dying enemies. During pit entry it is queued instead of
  /// replacing the action.
  /// </summary>
  public virtual void Retreat() {
    if(health > 0 && actionType != ActionType.Birthing && actionType != ActionType.Falling && actionType != ActionType.Dying) {
      invulnerable = false;
      if(actionType != ActionType.EnteringFromPit) {
        actionType = ActionType.Retreating; //overrides everything except entering a hole. Gets set after.
      } else {
        nextActionType = ActionType.Retreating;
      }
    }
  }

  /// <summary>
  /// Turns lurking into moving with a quick rethink, or rewrites a queued lurk. Enemies in entry,
  /// falling, birthing or dying states are left alone.
  /// </summary>
  public virtual void CancelLurk() {
    if(health > 0 && actionType != ActionType.Birthing && actionType != ActionType.EnteringFromPit && actionType != ActionType.Falling && actionType != ActionType.Dying) {
      invulnerable = false;
      if(actionType == ActionType.Lurking) {
        actionType = ActionType.Moving;
        thinkCounter = 0.1f; //look for targets as well
        actionTime = 0.1f;
      } else if(nextActionType == ActionType.Lurking) {
        nextActionType = ActionType.Moving;
      }
    }
  }

  /// <summary>
  /// Only an active retreat is cancelled. The enemy goes idle and looks for targets soon.
  /// </summary>
  public virtual void CancelRetreat() {
    if(health > 0 && (actionType != ActionType.EnteringFromPit && actionType != ActionType.Falling && actionType != ActionType.Dying)) {
      if(actionType == ActionType.Retreating) {
        actionType = ActionType.Idle; //go back to sleep
        thinkCounter = 0.1f; //look for targets as well
        actionTime = 0.1f;
      }
    }
  }

  /// <summary>
  /// Both branches give a 5 s lurk. Entry and falling states get it queued.
  /// </summary>
  public virtual void Lurk() {
    if(actionType != ActionType.EnteringFromPit && actionType != ActionType.Falling) {
      actionType = ActionType.Lurking; //overrides everything except entering a hole. Gets set after.
      actionTime = 5.0f; //max idle time
    } else {
      nextActionType = ActionType.Lurking;
      actionTime = 5.0f; //max idle time
    }
  }

  /// <summary>
  /// A lurker starts moving at once for 4 s and loses invulnerability. Any other state queues
  /// moving for 2 s.
  /// </summary>
  public virtual void AlertLurker(float xTarget, float zTarget) {
    if(health > 0 && actionType != ActionType.EnteringFromPit && actionType != ActionType.Falling && actionType != ActionType.Dying) {
      if(actionType == ActionType.Lurking) {
        actionType = ActionType.Moving;
        nextActionType = ActionType.Moving;
        actionTime = 4.0f; //re-set timer
        invulnerable = false;
      } else {
        nextActionType = ActionType.Moving; //overrides everything except entering a hole. Gets set after.
        actionTime = 2.0f; //set timer
      }
    }
  }

  public virtual void Bounce() {
  }

  /// <summary>
  /// Only a moving enemy is stopped.
  /// </summary>
  public virtual void SlowDown(float time) {
    if(actionType == ActionType.Moving) {
      Stop(time);
    }
  }

  /// <summary>
  /// Forces a short idle unless the enemy is entering, falling or birthing.
  /// </summary>
  public virtual void Stop(float time) {
    if(actionType != ActionType.EnteringFromPit && actionType != ActionType.Falling && actionType != ActionType.Birthing) {
      actionType = ActionType.Idle;
      counter = time; //short idle
    }
  }

  /// <summary>
  /// Is called whenever the player enteres the level.
  /// </summary>
  /// <param name="p">The row and collumn where the enemy should appear</param>
  /// <param name="heroPoint">The spawn point of the player. Used to assign a direction.</param>
  /// <param name="sPoint">The start point stored for this enemy.</param>
  /// <param name="swarm">The swarm controlling this enemy, or null.</param>
  public virtual bool Restart(Point p, Point heroPoint, Point sPoint, Swarm swarm) {
    // Without a swarm, autonomous and the previous swarm reference are left as they were.
    if(swarm != null) {
      autonomous = false;
      this.swarm = swarm;
    }
    // Clears weakening, stun build-up and damage over time left from an earlier life before
    // repositioning.
    Unweaken();
    stunResist = 0;
    ResetOverTimeEffects();
    startPoint = sPoint;
    x = p.x;
    z = p.z;
    xI = 0; zI = 0;
    xIT = 0;
    zIT = 0;
    yI = 0;
    transform.position = new Vector3(x, y, z);
    gameObject.SetActiveRecursively(true);
    // The hero point's row pairs with x and collumn with z, offset by 0.5 to the cell centre.
    xDiff = x - (heroPoint.row + 0.5f); //assign the direction the enemy appears from
    zDiff = z - (heroPoint.collumn + 0.5f); //distance from player, to be used by calling script
    // The angle is converted from radians to degrees and offset by -90, so a model facing east
    // turns toward the hero.
    float zAngle = Math.GetAngle(-xDiff, zDiff) / Mathf.PI * 180 - 90; //get the angle
    transform.eulerAngles = new Vector3(0, zAngle, 0); //align texture that points directly east to face the player
    RestoreHealth();
    actionType = ActionType.Idle;
    //setup so you can get experience from slaying
    experienceGiven = false;
    experienceEmpty = false;
    plagueCount = 0;
    plagueTime = 0;
    return true;
  }

  protected virtual void RestoreHealth() {
    health = maxHealth;
  }

  public virtual void IncreaseSpeed(float m) {
  }

  public virtual void PopOut(float ySpeed, Point point, Direction direction) {
  }

  public virtual void Birth(float ySpeed, Point point, Direction direction) {
  }

  /// <summary>
  /// Only turns the enemy to face its launch velocity. Subclasses handle the motion.
  /// </summary>
  public virtual void Spew(float x1, float y1, float z1, float xI, float yI, float zI) {
    //assign the direction
    float zAngle = Math.GetAngle(-xI, zI) / Mathf.PI * 180 - 90;
    transform.eulerAngles = new Vector3(0, zAngle, 0);
  }

  public virtual void CatchFire(int fireDamage, bool explodes) {
    SetToOnFireMaterial();
    dOTFire += fireDamage;
    // The rate is recomputed from the new total. Example: 0 + 12 gives 3 per tick. The fire
    // counter restarts at 2 s, and explodes replaces any earlier fireyDeath.
    dOTFireRate = (int)Mathf.Ceil(dOTFire / 5.0f);
    dOTFireCounter = 2.0f;
    fireyDeath = explodes;
  }

  public virtual int CalculateExperience(Swarm enemySwarm) {
    if(enemySwarm != null) {
      // Example: maxHealth 100 in a level 4 swarm gives 1 + 2 + 5 = 8, then the swarm clamps it.
      // Level uses integer division.
      return enemySwarm.ClampExperience(1 + (enemySwarm.level / 2) + (int)Mathf.Round((float)maxHealth / 20));
    }
    // Example: maxHealth 100 without a swarm gives 1 + 7 = 8.
    return 1 + (int)maxHealth / 13;
  }

  protected virtual void GivePlayerExperience() {
    // Awards at most once per Restart. An amount of zero or less awards nothing and sets
    // experienceEmpty. Awarded experience is subtracted from the swarm's pool.
    if(!experienceGiven) {
      int exp = CalculateExperience(swarm);

      if(exp > 0) {
        hero.AddExperience(exp);
        if(swarm != null) {
          swarm.RemoveExperience(exp);
        }
      } else {
        experienceEmpty = true;
      }
      experienceGiven = true;
    }
  }

  public virtual void Resume() {
    gameObject.SetActiveRecursively(true);
  }

  public override bool Death() {
    health = 0;
    // Deaths of inactive enemies are not counted by the map or scoring.
    if(gameObject.active) {
      map.RegisterDeath();
      Scoring.RegisterEnemyDeath(this);
    }
    return base.Death();
  }

  /// <summary>
  /// Walks the hierarchy depth-first and destroys each renderer's materials and then the renderer
  /// itself.
  /// </summary>
  protected void DestroyChildRenderers(Transform renderTransform) {
    for(int i = 0; i < renderTransform.childCount; i++) {
      if(renderTransform.GetChild(i).renderer != null) {
        for(int j = 0; j < renderTransform.GetChild(i).renderer.materials.Length; j++) {
          Destroy(renderTransform.GetChild(i).renderer.materials[j]);
        }
        Destroy(renderTransform.GetChild(i).renderer);

        MeshFilter filter = renderTransform.GetComponent(typeof(MeshFilter)) as MeshFilter;
        if(filter != null) {
          Destroy(filter.mesh);
          Destroy(filter);
        }
      }
      if(renderTransform.GetChild(i).childCount > 0) {
        DestroyChildRenderers(renderTransform.GetChild(i));
      }
    }
  }

  public override void DestroySelf() {
    // The destroyed flag makes repeat calls do nothing. References are cleared so the destroyed
    // enemy holds nothing alive.
    if(!destroyed) {
      destroyed = true;
      materialBurning = null; //materials are destroyed when the map disposes of the enemy
      materialFrozen = null;
      materialPoison = null;
      if(renderer != null) {
        for(int i = 0; i < renderer.materials.Length; i++) {
          Destroy(renderer.materials[i]);
        }
      }
      if(unitRenderer != null) {
        for(int i = 0; i < unitRenderer.materials.Length; i++) {
          Destroy(unitRenderer.materials[i]);
        }
      }
      unitRenderer = null;
      DestroyChildRenderers(transform);

      effectsController = null;
      projectileController = null;
      sceneController = null;
      map = null;
      hero = null;
      targetUnit = null;
      enemySounds = null;
      swarm = null;
      director = null;
      Destroy(this.gameObject);
      if(this != null) { //shouldn't be necessary, but sometimes Unity complains dirt is destroyed twice.
        Destroy(this);
      }
    }
  }
}
