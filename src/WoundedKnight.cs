/*
 * A story knight that the hero can wake to hear a message, earning gold on the first talk. Awake
 * picks a resting or standing pose and registers with the story controller, which also supplies a
 * shared animator on activation. Awake then chooses the message, places the floating tag object,
 * and adds a sphere collider and a Clickable; without a story controller it destroys itself. In
 * Update, sleeping, waking, awake and falling asleep form a timed cycle. Use and UseForced move a
 * sleeping knight to waking, and an active ice shell freezes its pose until it is smashed.
 */
using UnityEngine;

[AddComponentMenu("Usable Objects/Wounded Knight")]
public class WoundedKnight : UsableObject
{
    public bool forceStory = false;
	/// <summary>
	/// States of the talk cycle. All flags start false, so a new knight counts 2 s awake, then 2 s
	/// falling asleep, before it can be woken.
	/// </summary>
	private bool sleeping = false;
	private bool fallingAsleep = false;
	private float wakeUpCounter = 0;
	private bool wakingUp = false;
    private float anticCounter = 0;
	
	
	/// <summary>
	/// Set on the first successful wake; it gates the gold reward, the unused pose and the annoyed
	/// sound.
	/// </summary>
	private bool usedOnce = false;
	
	
	/// <summary>
	/// Public copies of the base class's timer and active flag, refreshed every Update.
	/// </summary>
	public float checkTime2 = 0;
	public float checkCounter2 = 0;
	public bool isActive = false;
	
	/// <summary>
	/// Counts failed animator fetches while an enemy is visible at the knight's position.
	/// </summary>
	private int checkFails = 0;
    
    protected StoryController storyController;
    
    public NPCSounds nPCSounds;
    protected Hero hero;
    
    public string message = string.Empty;
    public string messageCode = string.Empty;
	
	/// <summary>
	/// Time of the last "cannot talk" text, used to space them out by 2 s.
	/// </summary>
	protected float cannotTalkTime = 0;
	
	public bool isHealthy = false;
	
	public bool randomHealth = true;
	
	public GameObject iceShell;

    /// <summary>
    /// Idle, talk and first-activation clip names; Awake overwrites them.
    /// </summary>
    private string animationNameIdle = "RestIdle";
    private string animationNameTalk = "RestTalk";
	private string animationNameUnused = "RestIdle";

    private Animation knightAnimator;
    public GibHolder iceShellGibs;

    protected bool talking = false;
    protected bool annoyed = false;
    protected float talkCounter = 0;

    /// <summary>
    /// Always plays the activate effect. Talking needs one random draw above 0.54, or, before the
    /// first use, a second draw above 0.2. That gives about 0.46 + 0.54 * 0.8 ≈ 0.89 on the first
    /// use and 0.46 after. Talking after the first use is marked annoyed.
    /// </summary>
    protected override void PlaySound()
    {
        if (nPCSounds != null)
        {
            sound.PlaySoundExplosion(nPCSounds.activateEffect, 0.33f);
            if (Random.value > 0.54f || (!usedOnce && Random.value > 0.2f))
            {
                talking = true;
                talkCounter = 0;
                if (usedOnce) annoyed = true;
            }
        }
        else Debug.LogError("ShopKeeper has no sounds ");
    }
	protected override void Awake() {
        
        map = SingletonLoader.GetMap();
        hero = SingletonLoader.GetHero();
        sound = SingletonLoader.GetSound();
        checkTimeAmount = 0.45f;
		
		// randomHealth overrides isHealthy and picks Rest or Stand clips with equal odds. Only the
		// isHealthy path uses a separate "HealthyIdle" clip for the unused pose.
		if (randomHealth) {
			if (Random.Range(0,2) == 0) {
				animationNameIdle = "RestIdle";
        		animationNameTalk = "RestTalk";
				
				animationNameUnused = "RestIdle";
			} else {
				animationNameIdle = "StandIdle";
        		animationNameTalk = "StandTalk";
				
				animationNameUnused = "StandIdle";
			}
		} else if (isHealthy) {
			animationNameIdle = "StandIdle";
        	animationNameTalk = "StandTalk";
		
			animationNameUnused = "HealthyIdle";
		} else {
			animationNameIdle = "RestIdle";
        	animationNameTalk = "RestTalk";
		
			animationNameUnused = "RestIdle";
		}
		
        storyController = SingletonLoader.GetStoryController();
        
        if (storyController != null)
        {	
			storyController.RegisterKnight(this);
            SnapPosition();
            
            // Two fields of at most one character each count as unset, and the story controller
            // then supplies the next story. Otherwise any non-empty messageCode is translated,
            // replacing message. Only when messageCode is empty is the given message kept.
            if (messageCode.Length <= 1 && message.Length <= 1)
            {
                message = storyController.GetNextStory();
            }
            else if (messageCode.Length > 0)
            {
                message = Language.Get(messageCode);
            }

            // If the tag object has a SpriteText, a normal knight shows "!" on it and scales up
            // its wave; a forceStory knight shows the translated "KNIGHT SPEAK".
            if (deactivateObjectOnUse != null)
            {
                if (!forceStory)
                {//link notification tag to SpriteText of quest/talk spot
                    SpriteText st = deactivateObjectOnUse.GetComponent<SpriteText>();
                    if (st != null)
                    {
                        st.Text = "!";
                        MacroMapFlagWave wav = deactivateObjectOnUse.GetComponent<MacroMapFlagWave>();
                        if (wav != null)
                        {
                            wav.IncreaseScale(2.2f);
                        }
                        else
                        {
                            Debug.LogError("No WAve");
                        }
                    }
                }
                else
                {
                    SpriteText st = deactivateObjectOnUse.GetComponent<SpriteText>();
                    if (st != null)
                    {
                        st.Text = Language.Get("KNIGHT SPEAK");
                    }
                }
                float rotationY = transform.eulerAngles.y;
                //Magic way to calculate coordinates of the tag above the knights head
                rotationY -= 180f;
                // The yaw is shifted to [-180, 180) and compressed with sign * sqrt(|r|) * 2.5 +
                // 180. For a yaw of 270, r = 90 and sqrt(90) * 2.5 ≈ 23.7, giving 203.7°; a yaw of
                // 90 gives 156.3°.
                float tagRotation = Mathf.Sign(rotationY)*Mathf.Sqrt(Mathf.Abs(rotationY))*2.5f+180f;//different to knight rotation for asthectic reasons
                if (tagRotation < 0) tagRotation += 360f;
                Vector2 newPos = Vector3.zero;
                // Resting knights use a 0.5 radius and base height 1.5; standing ones use 1 and
                // 2.3. Without forceStory, extra height (2.4 or 3) is added and the whole offset
                // is halved. A resting tag therefore sits 1.95 up, or 1.5 with forceStory.
                if (animationNameIdle.Contains("Rest"))
                {
                    newPos = Math.Point2OnCircle(tagRotation * Mathf.PI / 180f, 0.5f);
                    deactivateObjectOnUse.transform.position = transform.position + new Vector3(newPos.x, 1.5f + (forceStory ? 0f : 2.4f), newPos.y) * (forceStory ? 1 : 0.5f);
                }
                else
                {
                    newPos = Math.Point2OnCircle(tagRotation * Mathf.PI / 180f, 1f);
                    deactivateObjectOnUse.transform.position = transform.position + new Vector3(newPos.x, 2.3f + (forceStory ? 0f : 3f), newPos.y) * (forceStory ? 1 : 0.5f);
                }
                // The tag is tilted 18° and turned half a circle from tagRotation.
                deactivateObjectOnUse.transform.eulerAngles = new Vector3(18f, tagRotation + 180f, 0);
            }
            
            
            // Adds a 4.6-radius sphere collider and a Clickable component at load.
            SphereCollider c = gameObject.AddComponent(typeof(SphereCollider)) as SphereCollider;
            c.radius = 4.6f;
            
            effectsController = SingletonLoader.GetEffectsController();
            
    		gameObject.AddComponent(typeof(Clickable));
        }
        else {
            // The knight cannot run without a story controller.
            DestroySelf();
        }
	}

    /// <summary>
    /// Plays the idle clip only if an animator is already held.
    /// </summary>
    public void Setup()
    {
        if (knightAnimator != null)
        {
            knightAnimator.Play(animationNameIdle);
        }
    }

    /// <summary>
    /// The animator is shared and borrowed from the story controller when the knight becomes
    /// active, then moved onto this knight's position and rotation.
    /// </summary>
    protected override void ActivateObject()
    {
        if (knightAnimator == null)
        {
            knightAnimator = storyController.GetKnightAnimator();

        }
        
        if (knightAnimator != null)
        {
			// Set to -1, so after a successful fetch six failures (-1 up to 5) are needed to
			// disable the knight, against five from the initial 0.
			checkFails = -1;
			
            knightAnimator.gameObject.SetActiveRecursively(true);
            knightAnimator.gameObject.active = true;
            knightAnimator.transform.position = transform.position;
            knightAnimator.transform.eulerAngles = transform.eulerAngles;
			// Before the first use the unused pose plays; after it, the idle pose plays. An active
			// ice shell instead freezes the idle clip at speed 0.
			if (iceShell == null || iceShell.active == false) {
				
				if (usedOnce == false) {
					knightAnimator.Play(animationNameUnused);
				} else {
					knightAnimator.Play(animationNameIdle);
				}
			
			} else {
				knightAnimator[animationNameIdle].speed = 0;
                
				knightAnimator.Play(animationNameIdle);
			}

            base.ActivateObject();
        }
        else
        {
            // With no animator available, the check is retried after 0.5 s.
            checkTime = 0.5f;
            if (map.IsEnemyVisible(x,z)) { // If we lost knight, but enemy is visible, check lots
                checkFails++;
            }
            if (checkFails > 4) {
                gameObject.SetActiveRecursively(false);
            }
        }
		
    }
	
	protected override bool CheckIsVisible() {
		return map.IsKnightVisible(x, z);
	}
	protected override bool CheckIsInvisible() {
		return map.IsKnightInVisible(x, z);
	}
	
    public override void DeactivateObject()
    {
        if (knightAnimator != null)
        {
            knightAnimator.gameObject.SetActiveRecursively(false);
            knightAnimator = null;
        }
        base.DeactivateObject();
    }

    /// <summary>
    /// When paused the check interval is half of checkTimeAmount, 0.225 s. Otherwise it is 0.45 *
    /// timeM + linearDiff / 20, clamped to 0.05 to 2 s. With timeM = 1 and linearDiff = 10 that
    /// gives 0.95 s.
    /// </summary>
    protected override void SetCheckTime(float timeM)
    {
        if ( SceneController.isPaused ) {
            checkTime = checkTimeAmount * 0.5f;
        } else {
            checkTime = Mathf.Clamp(checkTimeAmount * (timeM ) + (linearDiff / 20f), 0.05f, 2f);
        }
    }

    /// <summary>
    /// Base update runs first, so the mirrored values reflect this frame.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        checkTime2 = checkTime;
        checkCounter2 = counter;
        isActive = activated;
        if (wakingUp)
        {
            // The greeting or annoyed sound comes 0.25 s after PlaySound sets talking. That falls
            // inside the 0.3 s waking window, which is the only time talkCounter advances.
            if(talking) {
                talkCounter += Time.deltaTime;
                if (talkCounter > 0.25f) {
                    talking = false;
                    if (nPCSounds != null) {
                        if (!annoyed) sound.PlaySoundExplosion(nPCSounds.greetings, 0.6f);
                        else sound.PlaySoundExplosion(nPCSounds.annoyed, 0.6f);
                    }
                }
            }
            wakeUpCounter += Time.deltaTime;
            if (wakeUpCounter > 0.3f) {
                wakingUp = false;
                fallingAsleep = false;
                // Shown once per wake, for 3 + 0.033 s per character: a 100-character message
                // lasts 6.3 s.
                Interface.ShowNotification(NotificationType.Story, message, 3 + (message.Length * 0.033f), true);
            }
        }
        else if (fallingAsleep)
        {
            // After 2 s of falling asleep the knight is sleeping and can be woken again.
            anticCounter += Time.deltaTime;
            if (anticCounter > 2)
            {
                anticCounter = 0;
                fallingAsleep = false;
                sleeping = true;
                wakingUp = false;
            }
        }
        else if (!sleeping && !SceneController.isPaused)
        {
            // wakeUpCounter is not reset after waking, so this 2 s limit counts from the wake
            // itself, about 1.7 s after the message appears.
            wakeUpCounter += Time.deltaTime;
            if (wakeUpCounter > 2.0f)
            {
                fallingAsleep = true;
                sleeping = false;
                wakingUp = false;
                if (knightAnimator != null)
                {
                    knightAnimator.CrossFade(animationNameIdle, 1.5f);
                }
            }
        }
    }
    void Start() {
        
    }
    /// <summary>
    /// Does nothing unless the shell is active. It thaws the idle clip at speed 0.4, hides the
    /// shell, spawns small ice gibs, and, if a free GibHolder exists, detaches the shell and
    /// restarts the holder with iceShellGibs.
    /// </summary>
    protected void SmashIce() {
        if (iceShell != null && iceShell.active == true) {
            if (knightAnimator != null) {
				knightAnimator[animationNameIdle].speed = 0.4f;
                knightAnimator.CrossFade(animationNameIdle, 0.25f);
            }
            iceShell.active = false;
            effectsController.MakeIceGibsSmall(iceShell.transform.position, iceShell.transform.localScale, transform.rotation, 1.0f, 0, 0);
            GibHolder gib = effectsController.FindInactiveGibHolder();
            if (gib != null) {
                iceShell.transform.parent = null;
                gib.Restart(iceShellGibs, iceShell.transform.position, iceShell.transform.localScale, iceShell.transform.rotation,iceShell.renderer.sharedMaterial, 1.0f, 0, 0, 100);
            }
            if (nPCSounds != null) {
                sound.PlaySoundExplosion(nPCSounds.freeing, 0.4f);
            }
        }
    }

    /// <summary>
    /// The base restart can move the knight, so the cached x and z are read again from the
    /// transform.
    /// </summary>
    public override void Restart() {
        base.Restart();
        x = transform.position.x;
        z = transform.position.z;
    }
    public override void Restart(Point p, float eulerY)
    {
        base.Restart(p, eulerY);
        x = transform.position.x;
        z = transform.position.z;
    }
	
    /// <summary>
    /// Every use smashes the ice first. Waking needs the knight sleeping, no enemy within 9, and
    /// the hero within 4 on each axis, a square rather than a circle. A hero too far away gets no
    /// response.
    /// </summary>
    public override bool Use()
    {
        SmashIce();
        if (sleeping && !map.IsEnemyWithin(x,z,9))
        {
            if (Mathf.Abs(hero.x - x) < 4f && Mathf.Abs(hero.z - z) < 4f)
            {
                fallingAsleep = false;
                wakingUp = true;
                sleeping = false;
                wakeUpCounter = 0;
                if (deactivateObjectOnUse != null && deactivateObjectOnUse.active)
                {
                    Color _col = Color.cyan;
                    effectsController.MakeHolyParticles(deactivateObjectOnUse.transform.position.x, deactivateObjectOnUse.transform.position.y, deactivateObjectOnUse.transform.position.z, 0.15f, Vector3.up, 20, _col);
                    deactivateObjectOnUse.SetActiveRecursively(false);
                }
                if (knightAnimator != null)
                {
                    knightAnimator.CrossFade(animationNameTalk, 0.25f);
                }

                PlaySound();
                // Gold is paid once: 5 plus the treasure level, so level 3 shows "+8 GOLD".
                if (!usedOnce)
                {
                    int _gold = 5 + GameController.GetTreasureLevel();
					Inventory.gold+=_gold;
                    map.MakePickupText("+" + _gold + " GOLD", hero.x, hero.y+1.3f, hero.z, new Color(0.5f,0.35f,0.2f,1f));
                    usedOnce = true;
                }
                effectsController.MakeTwinkleParticles(x, 0.5f, z, 0.5f, 4, 1.0f, 20);
            }
        }
        else
        {
            // Reached while asleep with an enemy within 9, or while awake; only the sleeping case
            // reacts. There is a 70% chance of the unavailable sound, and at most every 2 s one of
            // two "cannot" texts is picked with equal odds.
            if(sleeping && Random.value>0.3f && nPCSounds!=null) {
                sound.PlaySoundExplosion(nPCSounds.unavailable, 0.6f);
            }
            if (sleeping && Time.time - cannotTalkTime > 2)
            {
                cannotTalkTime = Time.time;
                if (Random.value < 0.5f)
                {
                    map.MakeDamageText(Language.Get("KNIGHT CANNOT2"), x, 1f, z, new Color(0.5f, 0.4f, 0.16f, 0.5f));
                }
                else
                {
                    map.MakeDamageText(Language.Get("KNIGHT CANNOT1"), x, 1f, z, new Color(0.5f, 0.4f, 0.16f, 0.5f));
                }
            }
        }
        // Always returns false.
        return false;
    }
    /// <summary>
    /// Same sleeping and no-enemy test as Use, without the distance check.
    /// </summary>
    public override bool IsXperiaUsable()
    {
        return (sleeping && !map.IsEnemyWithin(x, z, 9));
    }
    public override string GetUseMessage()
    {
        return Language.Get("TALK");
    }
    /// <summary>
    /// Unlike Use, this skips the enemy check, allows 10 units per axis, and does nothing while the
    /// ice shell is active rather than smashing it. It is ignored during waking.
    /// </summary>
    public override void UseForced()
    {
        if (!wakingUp && sleeping)
        {
            if (iceShell == null || iceShell.active == false)
            {

                if (Mathf.Abs(hero.x - x) < 10f && Mathf.Abs(hero.z - z) < 10f)
                {
                    if (deactivateObjectOnUse != null && deactivateObjectOnUse.active)
                    {
                        Color _col = Color.cyan;
                        effectsController.MakeHolyParticles(deactivateObjectOnUse.transform.position.x, deactivateObjectOnUse.transform.position.y, deactivateObjectOnUse.transform.position.z, 0.15f, Vector3.up, 20, _col);
                        deactivateObjectOnUse.SetActiveRecursively(false);
                    }
                    if (knightAnimator != null)
                    {
                        knightAnimator.CrossFade(animationNameTalk, 0.25f);
                    }

                    PlaySound();
                    if (!usedOnce)
                    {
                        int _gold = 5 + GameController.GetTreasureLevel();
                        Inventory.gold += _gold;
                        map.MakePickupText("+" + _gold + " GOLD", hero.x, hero.y + 1.3f, hero.z, new Color(0.5f, 0.35f, 0.2f, 1f));
                        usedOnce = true;
                    }

                    wakingUp = true;
                    sleeping = false;
                    wakeUpCounter = 0;
                    effectsController.MakeTwinkleParticles(x, 0.5f, z, 0.5f, 4, 1.0f, 20);
                }
            }
        }
    }
    /// <summary>
    /// Tears down in order: it removes the tag's SpriteText, returns occupied tiles to ground,
    /// unregisters from the map, then destroys the held animator's object.
    /// </summary>
    public override void DestroySelf()
    {
        if (deactivateObjectOnUse != null)
        {
            SpriteText st = deactivateObjectOnUse.GetComponent<SpriteText>();
            if (st != null)
            {
                Destroy(st);
            }
        }

        if (occupiedTiles != null)
        {
            for (int tile = 0; tile < occupiedTiles.Length; tile++)
            {
                if (map != null)
                {
                    map.MakeTileGround(occupiedTiles[tile].row, occupiedTiles[tile].collumn);
                }
            }
        }
        if (map != null)
        {
            map.RemoveUsableObject(this);
        }
        if (knightAnimator != null)
        {
            Destroy(knightAnimator.gameObject);
        }

        // References are dropped before the base teardown.
        hero = null;
        storyController = null;
        effectsController = null;
        map = null;

        base.DestroySelf();
    }
}
