/*
 * Plays a temporary decoy that registers with the Map at Start, stays hidden until Restart places
 * it, and then counts down from lifeTime. While alive it grows in on a spring, spins two trail
 * points around itself, emits particles and calls Map.MakeAllEnemiesBezerk with itself every 0.7
 * s. When the countdown ends it plays blasts, resets enemy morale, deals area damage in a 3.5
 * radius and deactivates. The Damage and Knock overrides only tilt it and play a sound, and return
 * false; health is untouched, so only the countdown ends it. Restart must run before the damage
 * and effect fields are meaningful.
 */
using UnityEngine;

public class DarkRangerDummy : Unit {
  /// <summary>
  /// Seconds until the next MakeAllEnemiesBezerk call; Restart sets it to 0, so the first call
  /// happens on the first Update.
  /// </summary>
  protected float bezerkCounter;
  /// <summary>
  /// xEuler is the hit tilt and xEulerI its angular speed, driven as a damped spring in Update.
  /// </summary>
  protected float xEulerI;
  protected float xEulerDiff;
  protected float xEuler;
  protected float yEuler;
  
  /// <summary>
  /// Overwritten in Awake by the prefab's local x scale; that becomes the size the grow-in spring
  /// settles at.
  /// </summary>
  protected float targetScale = 0.25f;
  protected float scale = 0.1f;
  protected float scaleI;
  protected bool scaling;
  
  protected Material glowMaterial;
  protected AttackObject attackObject;
  protected DamageObject damageObject = new DamageObject(1.0f);
  protected ElementType type;
  
  protected Color explodeColor1 = Color.white;
  protected Color explodeColor2 = Color.white;
  protected Color smokeColor1 = Color.white;
  protected Color smokeColor2 = Color.black;
  protected Color particleColor = Color.black;
  protected Color materialColor = new Color(0.022f, 0.47f, 0.0f, 1);
  
  public Transform spiralTransform1;
  public Transform spiralTransform2;
  protected float spiralCounter;
  
  public TrailRenderer spiralTrail1;
  public TrailRenderer spiralTrail2;
  protected float spiralSize;
  protected float spiralTargetSize = 0.5f;
  protected float spiralSizeI = 1.0f;
  protected float spiralTime;
  protected Material spiralMaterial;
  
  public EnemySound dummySound;
  
  protected float lifeTime = 6.0f;  
  
  public DarkRangerDummy (){}
  
  protected override void Awake  (){
    // renderer.material gives this renderer its own material instance, but spiralMaterial is the
    // shared asset, so its tint change reaches every renderer using it.
    glowMaterial = renderer.material;
    
    spiralMaterial = spiralTrail1.sharedMaterial;
    
    z = transform.position.z;
    x = transform.position.x;
    y = 0;
    map = FindObjectOfType(typeof(Map)) as Map;
    
    targetScale = transform.localScale.x;
    sound = FindObjectOfType(typeof(Sound)) as Sound;
  }
  
  /// <summary>
  /// The decoy is registered while still in its prefab state and then hidden with its children;
  /// Restart reactivates it recursively.
  /// </summary>
  protected override void Start(){
    base.Start();
    map.RegisterDarkRangerDummy(this);
    Debug.Log("Has Registers Dummy");
    gameObject.SetActiveRecursively(false);
    
    Setup();
  }
  
  public void Setup(){
    effectsController = (EffectsController)FindObjectOfType(typeof(EffectsController));
    
    particleColor = new Color(0.1f, 1.0f, 0.0f, 1.0f);
    explodeColor1 = new Color(0.2f, 0.4f, 0.1f, 0.6f);
    explodeColor2 = new Color(0.0f, 0.4f, 0.0f, 0.3f);
    smokeColor1 = new Color(0.2f, 0.6f, 0.2f, 0.5f);
    smokeColor2 = new Color(0.0f, 0.35f, 0.0f, 0.0f);
  }
  
    
  /// <summary>
  /// Colours and damage come from the attack's element; any element other than Fire, Ice, Poison or
  /// Ethereal takes the last branch. Several fields use +=, so they add onto whatever the damage
  /// object holds after ClearDamage. Example for Fire at level 8: damageFire +9, damageDOT +21,
  /// damage 30, knockBack 0.7.
  /// </summary>
  protected void SetupEffects(int level){
    if(type == ElementType.Fire){      
      materialColor = new Color(0.47f, 0.12f, 0.00f, 1);
      particleColor = new Color(0.8f, 0.3f, 0.0f, 1.0f);
      explodeColor1 = new Color(0.7f, 0.45f, 0.0f, 0.6f);
      explodeColor2 = new Color(0.5f, 0.05f, 0.0f, 0.3f);
      smokeColor1 = new Color(0.65f, 0.35f, 0.16f, 0.5f);
      smokeColor2 = new Color(0.0f, 0.0f, 0.0f, 0.0f);
      
      damageObject.damageFire += 1+level;
      damageObject.damageDOT += 5+level*2;
      damageObject.damage = level*3+6;
      
      if(level < 8){
        damageObject.knockBack = 1.05f;
      }else{
        damageObject.knockBack = 0.7f;
      }
    }else
    if(type == ElementType.Ice){
      materialColor = new Color(0, 0.12f, 0.47f, 1);      
      particleColor = new Color(0.0f, 0.2f, 0.8f, 1.0f);
      explodeColor1 = new Color(0.2f, 0.5f, 0.8f, 0.6f);
      explodeColor2 = new Color(0.0f, 0.1f, 0.5f, 0.3f);
      smokeColor1 = new Color(0.35f, 0.5f, 0.75f, 0.5f);
      smokeColor2 = new Color(0.0f, 0.0f, 0.0f, 0.0f);
      
      damageObject.damageIce += 4+level*2;
      damageObject.damage = level*2+4;
      
      // slowM is lowered and then clamped into a band that narrows with level. With slowM at 1.0,
      // level 3 gives 0.5 clamped to 0.2, and level 12 gives 0.13 clamped to 0.06.
      if(level < 6){
        damageObject.slowM = Mathf.Clamp(damageObject.slowM-0.5f, 0, 0.2f);
      }else if(level < 11){
        damageObject.slowM = Mathf.Clamp(damageObject.slowM-0.7f, 0, 0.1f);
      }else{
        damageObject.slowM = Mathf.Clamp(damageObject.slowM-0.87f, 0, 0.06f);
      }
    }else
    if(type == ElementType.Poison){      
      materialColor = new Color(0.12f, 0.47f, 0.00f, 1);
      particleColor = new Color(0.1f, 1.0f, 0.0f, 1.0f);
      explodeColor1 = new Color(0.5f, 1.0f, 0.3f, 0.6f);
      explodeColor2 = new Color(0.0f, 1.0f, 0.0f, 0.3f);
      smokeColor1 = new Color(0.3f, 0.7f, 0.3f, 0.5f);
      smokeColor2 = new Color(0.0f, 0.35f, 0.0f, 0.0f);
      
      damageObject.damagePoison += 3+level*2;
      damageObject.damageNormal += 3+level;
      damageObject.damage = level*3+6;
      if(level >= 10)
        damageObject.plague = true;
    }else
    if(type == ElementType.Ethereal){      
      materialColor = new Color(0.25f, 0.0f, 0.4f, 1);
      particleColor = new Color(0.35f, 0.0f, 0.5f, 1.0f);
      explodeColor1 = new Color(0.3f, 0.1f, 0.8f, 0.6f);
      explodeColor2 = new Color(0.3f, 0.0f, 0.5f, 0.3f);
      smokeColor1 = new Color(0.45f, 0.1f, 0.65f, 0.5f);
      smokeColor2 = new Color(0.0f, 0.0f, 0.0f, 0.0f);
      
      damageObject.damageEthereal += 6+level*3;
      damageObject.damage = level*3+6;
      if(level < 6)
        damageObject.weakenChance += 0.6f;
      else
        damageObject.weakenChance += 1.0f;
    }else{      
      materialColor = new Color(0.35f, 0.3f, 0.0f, 1);
      particleColor = new Color(0.6f, 0.5f, 0.0f, 1.0f);
      explodeColor1 = new Color(0.5f, 0.45f, 0.1f, 0.6f);
      explodeColor2 = new Color(0.3f, 0.0f, 0.0f, 0.3f);
      smokeColor1 = new Color(0.5f, 0.4f, 0.0f, 0.5f);
      smokeColor2 = new Color(0.3f, 0.0f, 0.0f, 0.0f);
      
      damageObject.damageNormal += 3+level*3;
      damageObject.damage = level*3+3;
      if(level < 6)
        damageObject.criticalChance += 0.3f;
      else
        damageObject.criticalChance += 0.6f;
    }
  }
  
  /// <summary>
  /// Restart revives the decoy at ground height. It sets a fresh lifeTime countdown and 1000
  /// health, then takes the caller's damage object and clears it before SetupEffects fills it for
  /// this level. After that it restarts the grow-in and spiral state and plays the greeting sound.
  /// </summary>
  public void Restart(float x, float z, float yEuler, DamageObject dObject, AttackObject attckObject, int level){
    this.x = x;
    this.z = z;
    transform.position = new Vector3(x, 0, z);
    
    gameObject.SetActiveRecursively(true);
    counter = lifeTime;
    health = maxHealth = 1000;
    // attckObject must not be null, since its element picks the colours and damage. It is stored
    // along with the damage object for the burst.
    type = attckObject.type;
    attackObject = attckObject;
    
    damageObject = dObject;
    // SetupEffects accumulates into this object, so clearing must come before it.
    damageObject.ClearDamage();
    
    SetupEffects(level);
    spiralMaterial.SetColor("_TintColor", materialColor);
    
    xEulerI = 0;
    
    bezerkCounter = 0;
    // Starts at 15% of full size with a positive speed of 0.5, so the scale spring overshoots and
    // settles at targetScale.
    scale = targetScale*0.15f;
    transform.localScale = Vector3.one * scale;
    scaleI = 0.5f;
    scaling = true;
    
    effectsController.MakeSparkRing(x, 0, z, explodeColor1, explodeColor2, 0.35f, 0.6f);
    
    spiralTargetSize = 0.5f;
    spiralSize = 0.005f;
    spiralSizeI = 3;
    spiralTime = 0;
    // Zero trail time and moving both points to the unit keep a stale trail from the last life
    // from streaking across the map.
    spiralTrail1.time = spiralTime;
    spiralTrail2.time = spiralTime;
    spiralTransform1.position = transform.position+Vector3.up*0.8f;
    spiralTransform2.position = transform.position+Vector3.up*0.8f;
    
    // Sound is looked up again in case Awake found none.
    if(sound == null)
      sound = FindObjectOfType(typeof(Sound)) as Sound;
    if(sound != null)
      sound.PlaySoundEffect(dummySound.greetings, 0.5f);
  }
  
  protected override void Update(){
    t = Mathf.Clamp(Time.deltaTime, 0, 0.045f);
    
    // The split branch fires the panic sound once, on the frame the countdown crosses 0.8 s; with
    // lifeTime 6 that is after about 5.2 s.
    if(counter > 0.8f){
      counter -= t;
      if(counter <= 0.8f && sound != null){
        sound.PlaySoundEffect(dummySound.panics, 0.5f);
      }
    }else{
      counter -= t;
    }
    
    if(counter > 0){
      // Glow brightness is 0.05 + 0.6*spiralTime, so it rises with the trail length to about 0.95
      // at spiralTime 1.5.
      glowMaterial.SetColor("_TintColor", materialColor*(0.05f+spiralTime*0.6f));
      
      // Damped spring pulling the tilt back to 0: acceleration is -120*xEuler per second, and
      // speed decays by (1 - 4t). A hit sets xEuler 5 and speed -115, giving a tip and a wobble
      // back.
      xEuler += t*xEulerI;
      xEulerDiff = -xEuler*5;
      xEulerI += xEulerDiff*t*24;
      xEulerI *= (1-t*4);
      transform.eulerAngles = new Vector3(xEuler, Mathf.LerpAngle(transform.eulerAngles.y, yEuler, t*8), 0);
      
      
      // The grow-in spring stops and snaps to targetScale once both the distance and the speed
      // fall below 0.004.
      if(scaling){
        scaleI += (targetScale-scale)*t*30;
        scaleI *= (1-t*3);
        scale += scaleI*t;
        if(Mathf.Abs(targetScale-scale) < 0.004f && Mathf.Abs(scaleI) < 0.004f){
          scaling = false;
          scale = targetScale;
        }
        transform.localScale = Vector3.one * scale;
      }
      
      spiralCounter += t*2;
      // The second point uses the negated offset, so the two trails stay on opposite sides of the
      // unit. Their heights move in antiphase as 0.8 ± 0.35*sin(spiralCounter).
      Vector2 point = Math.Point2OnCircle(spiralCounter*3, spiralSize);
      float y = Math.Sin(spiralCounter);
      spiralTransform1.position = new Vector3(x+point.x, 0.8f+y*0.35f, z+point.y);
      spiralTransform2.position = new Vector3(x-point.x, 0.8f-y*0.35f, z-point.y);
      spiralSizeI += (spiralTargetSize-spiralSize)*t*20;
      spiralSizeI *= (1-t*1);
      spiralSize +=spiralSizeI*t;
      // The size spring can overshoot below zero; this floor keeps the radius positive.
      if(spiralSize < 0.001f){
        spiralSize = 0.001f;
      }
      
      // With more than 0.6 s left, the trails lengthen toward about 1.5 s and the spiral widens
      // toward 0.8. In the last 0.6 s the trail time shrinks at 2.2 per second and the spiral
      // collapses toward 0.001.
      if(counter > 0.6f){
        if(spiralTime < 1.5f){
          spiralTime += t*0.33f;
        }
        spiralTargetSize = 0.7f+y*0.6f;
        spiralTrail1.time = spiralTime;
        spiralTrail2.time = spiralTime;
        spiralTargetSize = 0.8f;
      }else{
        if(spiralTime > 0){
          spiralTime = Mathf.Clamp(spiralTime-t*2.2f, 0.0f, 1.0f);
        }        
        spiralTrail1.time = spiralTime;
        spiralTrail2.time = spiralTime;
        spiralTargetSize = 0.001f;
        scaleI *= (1-t*3);
      }
      
      

      bezerkCounter -= t;
      // Every 0.7 s the map is asked to turn enemies toward this decoy, marked by a smaller spark
      // ring.
      if(bezerkCounter <= 0){
        map.MakeAllEnemiesBezerk(this);
        bezerkCounter = 0.7f;
        effectsController.MakeSparkRing(x, 0, z, explodeColor1, explodeColor2, 0.33f, 0.4f);
      }
      
      effectsCounter -= t;
      if(effectsCounter <= 0){
        // Particle puffs every 0.067 s, using the counter inherited from Unit.
        effectsCounter = 0.067f;
        effectsController.MakeHolyParticles(x, 0.5f, z, 0.5f, new Vector3(0, 1.0f, 0), 3, particleColor);
        
      }
      
    }else{
      
      // Expiry sequence: sound, vibration, blasts, morale reset, then area damage with the damage
      // and attack objects set in Restart. Only this object is deactivated here, which stops
      // Update until the next Restart.
      if(sound != null){
        sound.PlaySoundExplosion(dummySound.deaths, 0.5f);
      }
      
      Debug.Log("Kaboom ");
      XperiaPlay.Vibrate();
      
    
      effectsController.MakeSparkBlast(x, 1, z, 0.1f, Vector3.up * 7, 11, 18, particleColor);      
      
      effectsController.MakeSpiralSmokeBlast(x, 0.5f, z, smokeColor1, smokeColor2, 1.6f, 3.0f, 2.2f, 400.0f);
      effectsController.MakeSpiralFireBlast (x, 0.7f, z, explodeColor1, explodeColor2, 1.4f, 4.0f, 1.2f, -400.0f);        
      map.ResetEnemyMorales();
      map.DamageAreaFull(damageObject, attackObject, x, z, 3.5f, true, false);
      
      gameObject.active = false;
    }
  }
  
  
  /// <summary>
  /// Every hit handler only sets the tilt and yaw and plays the hurt sound; returning false and
  /// leaving health alone keeps the decoy alive until its countdown ends.
  /// </summary>
  public override bool Damage(float xP, float zP, float xDiff, float zDiff, float pRadius, float xSpeed, float zSpeed, float angle, DamageObject damageObject, AttackObject attackObject, float damageM){
    yEuler = -angle;
    xEuler = 5;
    xEulerI = -115;
    if(sound != null){
      sound.PlaySoundEffect(dummySound.hurts, 0.5f);
    }
    return false;
  }
  /// <summary>
  /// This overload does not reset xEuler, so the wobble starts from the current tilt.
  /// </summary>
  public override bool Knock(DamageObject damageObject, AttackObject attackObject, float xSpeed, float zSpeed, float ySpeed, float force, float angle){
    yEuler = -angle;
    xEulerI = -115;
    if(sound != null){
      sound.PlaySoundEffect(dummySound.hurts, 0.5f);
    }
    return false;
  }
  public override bool Damage(int damage, AttackObject attackObject, float xForce, float zForce){
    
    // The force direction is converted from radians to degrees and shifted by -90 to give the yaw
    // the decoy turns to.
    float angle = Math.GetAngle(-xForce, zForce)/Mathf.PI*180-90;
    yEuler = -angle;
    xEuler = 5;
    xEulerI = -115;
    if(sound != null){
      sound.PlaySoundEffect(dummySound.hurts, 0.5f);
    }
    return false;
  }
  public override bool DamageSimple(int damage){
    // No direction is known, so the decoy turns to a random yaw.
    float angle = Random.value*360;
    yEuler = -angle;
    xEuler = 5;
    xEulerI = -115;
    if(sound != null){
      sound.PlaySoundEffect(dummySound.hurts, 0.5f);
    }
    return false;
  }
  public override bool Knock(int damage, AttackObject attackObject, float xSpeed, float zSpeed, float ySpeed, float force, float angle){
    yEuler = -angle;
    xEuler = 5;
    xEulerI = -115;
    if(sound != null){
      sound.PlaySoundEffect(dummySound.hurts, 0.5f);
    }
    return false;
  }
}
