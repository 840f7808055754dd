/*
 * Drives one melee enemy through a per-frame state machine: Update clamps the frame time t, runs
 * shared timers, then dispatches on actionType to a group of Run*, Think*, Calculate* and Animate*
 * methods. All of them share the position x/y/z, the velocity xI/yI/zI, the per-frame displacement
 * xIT/zIT and the baseline scale captured in Awake. Restart places the minion through
 * SetupStartPosition, while Spew, PopOut, Birth and KnockBack launch it into airborne states that
 * land back in Moving. Every damage path ends in Death, which plays effects, gibs and deactivates
 * the minion, then rolls a single random value to pick one loot drop.
 */
using UnityEngine;

[AddComponentMenu("Enemies/Minion Base")]
public class Minion : Enemy 
{

	
	/// <summary>
	/// When true, RunHurtMovement also eases the scale toward the squashed hurt pose through
	/// AnimateHurt.
	/// </summary>
	public bool animationSqueeze = false;
	/// <summary>
	/// Baseline scales read from the transform in Awake; every squash and stretch animation eases
	/// back toward them. RunDying lowers yScale itself, not just the transform.
	/// </summary>
	protected float yScale;
	protected float xScale;

	/// <summary>
	/// Phase of the walk squash in AnimateMovement; it grows with distance travelled times
	/// animationRate, so a minion standing still stops bobbing.
	/// </summary>
	protected float animationCounter = 0f;

	protected float zScale = 1f;
	public float animationRate = 1f;

	/// <summary>
	/// Written only by RunSpeech, together with yEuler.
	/// </summary>
	protected float targetAngle;
	protected float yEuler;

	protected float moveSoundVolume = 0.7f;

	public GibHolder gibs;

	/// <summary>
	/// yHeightBase is the resting height. yHeight is the live ground height: AnimateMovement
	/// recomputes it every frame from the squash, and every landing test compares y against it.
	/// </summary>
	public float yHeightBase = 0f;
	protected float yHeight = 0f;

	/// <summary>
	/// Delayed sound: Update counts soundCountdown down and plays nextSoundType when it crosses
	/// zero, but only if the map reports the minion as visible.
	/// </summary>
	protected float soundCountdown;
	protected SoundType nextSoundType;

	// Movement
	public float baseMovementSpeed = 3f;
	/// <summary>
	/// Steering destination chosen by ThinkMovement or ConsiderAttacking and turned into velocity
	/// by CalculateVelocity.
	/// </summary>
	protected float xTarget;
	protected float zTarget;
	// Patrolling
	protected int targetPointIndex = 0;

	// Animation
	protected float xEuler;
	protected float zEuler;
	/// <summary>
	/// Tilt rate in degrees per second, applied to xEuler while falling, birthing or spinning after
	/// a knockback.
	/// </summary>
	protected float xEulerI;

	public float attackRange = 1f;
	public float attackTime = 0.3f;
	public float attackDelay = 0.6f;

	/// <summary>
	/// thinkCounterMovement counts down to the next ThinkMovement pass and is reloaded from
	/// thinkRateMovement; Start randomises both values.
	/// </summary>
	protected float thinkCounterMovement = 0.5f;
	protected float thinkRateMovement = 0.5f;
	/// <summary>
	/// Attacks are only allowed once this has counted down to zero; landing from an attack or a
	/// hurt hop reloads it with attackDelay.
	/// </summary>
	protected float attackDelayCounter = 0.2f;

	/// <summary>
	/// Seconds the minion stays hidden in the pit before RunEnteringFromPit shows it and starts its
	/// leap.
	/// </summary>
	protected float enterDelay = 0f;
	/// <summary>
	/// Skips the fall damage of one hard landing in RunFalling and is cleared when used; KnockBack
	/// always clears it.
	/// </summary>
	protected bool immuneFromFall = false;

	/// <summary>
	/// True: chase targetUnit. False: walk toward targetPoint, for patrol, lurk or panic.
	/// </summary>
	protected bool targetingUnit = true;
	/// <summary>
	/// Patrol, lurk or flee destination in map units, used while targetingUnit is false.
	/// </summary>
	public Point targetPoint = new Point(22, 22);
	protected int patrolDirection = 1;

	// Being Panicked
	protected Unit hitUnit;
	/// <summary>
	/// Panic circling: panicAngleI is the spin rate in degrees per second and panicAngleM weights
	/// circling against fleeing. Panic randomises both.
	/// </summary>
	protected float panicAngleI = 200f;
	protected float panicAngleM = 0.5f;

	/// <summary>
	/// Coin denomination dropped on death, fixed once in Awake from the treasure level.
	/// </summary>
	protected CoinWorth coinWorth;

	// calculation values
	protected float dist;
	/// <summary>
	/// Squared distance to the target, computed in Panic to scale its push.
	/// </summary>
	protected float sqrDist;
	/// <summary>
	/// Angle of the last hit; DeathEffects aims the blood splatter along it.
	/// </summary>
	protected float attackedAngle;

	/// <summary>
	/// Running angle in degrees of the panic circle, advanced by panicAngleI each grounded panic
	/// frame.
	/// </summary>
	protected float panicAngle = 0;

	// mass drop chances
	protected float coinChance = 0.9f;
	/// <summary>
	/// These initial values are always overwritten in Awake according to the unlocked perks.
	/// </summary>
	protected float potionChance = 0.05f;

	// Boss speech!
	protected float speechSpeed = 17f;

	/// <summary>
	/// Unmodified attack range; Bezerk widens attackRange, and ResetMorale and Restart restore it
	/// from this value.
	/// </summary>
	protected float originalAttackRange = 1f;
		
	/// <summary>
	/// Captures the baseline scale and height, then fixes the coin value and drop chances for this
	/// minion.
	/// </summary>
	protected override void Awake () 
	{
		base.Awake();
		originalAttackRange = attackRange;
		
		AssignSharedMaterial();

		actionType = ActionType.Moving;
		yHeight = yHeightBase;

		// Reading the scale here, before any animation changes the transform, gives the baseline
		// every animation returns to.
		yScale = transform.localScale.y;
		xScale = transform.localScale.x;
		zScale = transform.localScale.z;

		int gold = GameController.GetTreasureLevel();
		
		// Forces a treasure level of at least 1, so the Random.Range call below always has a
		// non-empty range.
		if(gold <= 0)
			gold = 1;

		// The integer Random.Range excludes its upper bound. For a treasure level of 9 it picks 3
		// to 8, so gold is 4 to 9; for level 1 it picks 0, so gold is 1.
		gold = 1+ Random.Range(gold/3, gold);

		// old skin bonus gold
		// this is a simple bonus for time served to those who have our old pledge skin
		if(P31Prefs.GetInt("Saved_Hero_Skin_"+Map.heroType, -1) > 0)
		{
			// The bonus applies only if a saved skin exists for this hero type and the equipped
			// skin matches that one value.
			if(P31Prefs.GetString("Hero_Skin_"+Map.heroType)
				== SkinType.SkinDarkRanger_Armour1.ToString())
			{
				// Rounds up after the 40% bonus, so 6 gold becomes ceil(8.4) = 9.
				gold = (int)Mathf.Ceil((float)gold*1.4f);
			}
		}

		// Maps the gold amount to a coin denomination by thresholds; for example, 9 gold falls
		// into the 5 or more band and gives a Shilling.
		if(gold >= 25)
			coinWorth = CoinWorth.Pound;
		else if(gold >= 10)
			coinWorth = CoinWorth.Pound;
		else if(gold >= 5)
			coinWorth = CoinWorth.Shilling;
		else if(gold >= 2)
			coinWorth = CoinWorth.Quarter;
		else if(gold >= 1)
			coinWorth = CoinWorth.Penny;
		else
			coinWorth = CoinWorth.Nothing;

		// Drop chances are compared against one shared roll in Death, so raising coinChance also
		// widens the band left over after the potion and ankh checks.
		if(ContentController.IsUnlocked(PerkType.FindMoreGold))
		{
			coinChance = 0.5f;
		}
		else
		{
			coinChance = 0.3f;
		}

		if(ContentController.IsUnlocked(PerkType.FindMorePotions))
		{
			potionChance = 0.118f;
		}
		else
		{
			potionChance = 0.062f;
		}
	}
	
	/// <summary>
	/// Runs after Awake; puts the minion at its current transform position and aims it at the hero.
	/// </summary>
	protected override void Start () 
	{
		base.Start();
		// Each minion gets its own think period between 0.23 and 0.58 seconds, which spreads
		// re-targeting across frames.
		thinkCounterMovement = thinkRateMovement = 0.23f+Random.value*0.35f;

		x = transform.position.x;
		z = transform.position.z;

		targetUnit = hero;
		xTarget = targetUnit.x;
		zTarget = targetUnit.z;

		// Speed is 60% to 90% of baseMovementSpeed; with a base of 3 that is 1.8 to 2.7 units per
		// second.
		movementSpeed = baseMovementSpeed*(0.6f+0.3f*Random.value);
	}

	/// <summary>
	/// Reuses a pooled minion: resets morale, range, scale and target, then places it. Returns
	/// false when SetupStartPosition finds no way in and deactivates the minion.
	/// </summary>
	public override bool Restart(Point p, Point heroPoint, Point sPoint, Swarm swarm)
	{
		// Height is set before the base restart runs.
		y = yHeight;
		base.Restart(p, heroPoint, sPoint, swarm);

		xEuler = 0;

		RevertToSharedMaterial();

		// Cleared before SetupStartPosition, which sets a new delay only when the minion has to
		// leap in from a pit.
		enterDelay = 0f;

		nextActionType = ActionType.Moving;
		bool result = SetupStartPosition();

		attackRange = originalAttackRange;
		stunResist = 0f;

		ResetMorale();

		targetingUnit = true;
		targetUnit = hero;
		
		movementSpeed = baseMovementSpeed*(0.6f+0.3f*Random.value);

		transform.localScale = new Vector3(xScale, 
			yScale, zScale);

		// About 65% of successful spawns queue a greeting; a pit entry times it to enterDelay, so
		// the sound plays when the minion appears.
		if(result)
		{
			if(Random.value > 0.35f)
			{
				if(enterDelay > 0)
				{
					soundCountdown = enterDelay;
				}
				else
				{
					soundCountdown = Random.value*1f;
				}
				nextSoundType = SoundType.Greeting;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Turns the minion to face its target at once and picks a bob speed between 6 and 14 for
	/// RunSpeech.
	/// </summary>
	protected override void StartSpeech()
	{
		base.StartSpeech();


		if(targetUnit == null)
		{
			targetUnit = (Unit)hero;
		}

		xDiff =  targetUnit.x - x;
		zDiff =  targetUnit.z - z;

		// Facing convention used throughout: GetAngle(-dx, dz) in degrees minus 90 gives the y
		// rotation that points along (dx, dz).
		yEuler = Math.GetAngle(-xDiff, zDiff)*Mathf.Rad2Deg-90;
		
		transform.eulerAngles = new Vector3(0, 
			yEuler, 0);

		 speechSpeed = 6f+Random.value*8f;

		targetingUnit = true;
	}

	/// <summary>
	/// Speed becomes 0.9m to 1.1m times the base; for example m = 2 with a base of 3 gives 5.4 to
	/// 6.6.
	/// </summary>
	public override void IncreaseSpeed(float m)
	{
		movementSpeed = baseMovementSpeed*((m*0.9f)+(m*0.2f)*Random.value);
	}


	/// <summary>
	/// If the spawn tile is not ground, the minion leaps in from a pit toward the first ground
	/// neighbour, checked in the order above, below, right, left. It backs off 1.5 units and moves
	/// at 4 units per second toward that tile. Over a chasm it starts hidden at y = -4 with upward
	/// speed 25; otherwise it starts at ground height and is exempt from fall damage. With no
	/// ground neighbour it is deactivated and false is returned.
	/// </summary>
	protected virtual bool SetupStartPosition()
	{
		
		if(!map.IsTileGround((int)x, (int)z))
		{
			actionType = ActionType.EnteringFromPit;
			invulnerable = true;

			int mapX = (int)x;
			int mapZ = (int)z;

			// above!
			if(map.IsTileGround(mapX, mapZ+1))
			{
				xI = 0f;
				zI = 4f;
				z -= 1.5f;
				if(map.IsTileChasm(mapX, mapZ))
				{
					// Traced at 50 units per second squared in RunEnteringFromPit, yI = 25 from y
					// = -4 peaks near 2.25 after 0.5 seconds and returns to ground height 0 after
					// about 0.8 seconds, covering about 3.2 units sideways.
					yI = 25;
					y = -4f;
					unitRenderer.enabled = false;
				}
				else
				{
					yI = 0.1f;
					y = yHeight;
					immuneFromFall = true;
				}
				transform.position = new Vector3(x, y, z);

				enterDelay = Random.value*2.2f;
				
				invulnerable = true;

			}
			// below!
			else if(map.IsTileGround(mapX, (int)z-1))
			{
				xI = 0f;
				zI = -4f;
				z += 1.5f;
				if(map.IsTileChasm(mapX, mapZ))
				{
					yI = 25;
					y = -4f;
					unitRenderer.enabled = false;
				}
				else
				{
					yI = 0.1f;
					y = yHeight;
					immuneFromFall = true;
				}
				transform.position = new Vector3(x, y, z);
				enterDelay = Random.value*2.2f;
				invulnerable = true;
			}
			// to the right!
			else if(map.IsTileGround(mapX+1, mapZ))
			{
				xI = 4;
				zI = 0f;
				x -= 1.5f;
				if(map.IsTileChasm(mapX, mapZ))
				{
					yI = 25;
					y = -4f;
					unitRenderer.enabled = false;
				}
				else
				{
					yI = 0.1f;
					y = yHeight;
					immuneFromFall = true;
				}

				enterDelay = Random.value*2.2f;
				invulnerable = true;
				transform.position = new Vector3(x, y, z);
			}
			// to the left!
			else if(map.IsTileGround(mapX-1, mapZ))
			{
				xI = -4;
				x += 1.5f; 
				zI = 0f;
				if(map.IsTileChasm(mapX, mapZ))
				{
					yI = 25;
					y = -4f;
					unitRenderer.enabled = false;
				}
				else
				{
					yI = 0.1f;
					y = yHeight;
					immuneFromFall = true;
				}

				enterDelay = Random.value*2.2f;
				invulnerable = true;
				transform.position = new Vector3(x, y, z);
			}
			else
			{
				// No neighbour is ground, so there is nowhere to land: health is set to 1 and the
				// minion is deactivated.
				actionType = ActionType.Moving;
				Debug.LogError("Cannot leap in! x "+x+" z "+z);

				health = 1;
				Deactivate();
				return false;
			}

			// Faces the leap direction before the minion appears.
			float a = Math.GetAngle(-xI, zI)*Mathf.Rad2Deg-90;
		
			transform.eulerAngles = new Vector3(0, 
				a, 0);

			yEuler = a;
		}
		else
		{
			invulnerable = false;
		}
		return true;
	}

	/// <summary>
	/// Launches the minion from a given point at 60% scale, tilted back; RunSpewing brings the
	/// scale back toward the baseline and settles the minion into Moving on landing.
	/// </summary>
	public override void Spew(float x1, float y1, float z1, float xI, float yI, float zI)
	{
		float a = Math.GetAngle(-xI, zI)*Mathf.Rad2Deg-90;
		
		transform.eulerAngles = new Vector3(-25, 
			a, 0);

		xEuler = -30;

		x = x1; y = y1; z = z1;

		actionType = ActionType.Spewing;

		this.xI = xI;
		this.yI= yI;
		this.zI = zI;

		transform.localScale = new Vector3(xScale*0.6f, 
			yScale*0.6f, zScale*0.6f);
	}
	
	/// <summary>
	/// Throws the minion up at full scale with a backward spin, then places it at point in the
	/// Falling state, where RunFalling lands it.
	/// </summary>
	public override void PopOut(float ySpeed, Point point, Direction direction)
	{
		yI = ySpeed;
		y = yHeight+0.7f;

		xEulerI = -320 -Random.value*400f;

		immuneFromFall = true;

		transform.localScale = new Vector3(xScale, 
			yScale, zScale);

		if(direction == Direction.Random)
		{
			// Eight directions: the diagonals use (±1, ±1), which has length about 1.41, and the
			// axis cases use 1.45, so the speed is nearly equal in every direction.
			switch(Random.Range(0, 8))
			{
		case 0:
			xI = 1f;
			zI = 1f;
			break;
		case 1:
			xI = -1f;
			zI = 1f;
			break;
		case 2:
			xI = 1f;
			zI = -1f;
			break;
		case 3:
			xI = -1f;
			zI = -1f;
			break;
		case 4:
			xI = 1.45f;
			zI = 0f;
			break;
		case 5:
			xI = -1.45f;
			zI = 0f;
			break;
		case 6:
			xI = 0f;
			zI = -1.45f;
			break;
		case 7:
			xI = 0f;
			zI = 1.45f;
			break;
		default:
			xI = -1f;
			zI = -1f;
			break;

			}
		}
		else if(direction == Direction.None)
		{
			// Direction.None sends the minion away from the hero at 5% of the offset; with the
			// hero 10 units east, xI = -0.5.
			targetUnit = hero;
			xDiff = targetUnit.x - x;
			zDiff = targetUnit.z - z;

			xI = -xDiff*0.05f;
			zI = -zDiff*0.05f;
		}
		else
		{
			xI = 2.65f*map.GetVelocityX(direction);
			zI = 2.65f*map.GetVelocityZ(direction);

			x+= xI*0.2f;
			z+= zI*0.2f;
		}

		// Clears the per-frame displacement so no movement from the previous state carries into
		// the first airborne frame.
		xIT = 0f;
		zIT = 0f;

		x = point.x;
		z = point.z;


		invulnerable = true;
		actionType = ActionType.Falling;

		float a = Math.GetAngle(-xIT, zIT)*Mathf.Rad2Deg-90;
		yEuler = a;
		transform.eulerAngles = new Vector3(xEuler, a, zEuler);

	}

	/// <summary>
	/// Like PopOut, but it starts at 60% scale with a forward spin and enters the Birthing state;
	/// RunBirthing grows the scale back to normal.
	/// </summary>
	public override void Birth(float ySpeed, Point point, Direction direction)
	{
		yI = ySpeed;
		y = yHeight+0.7f;
		xEulerI = 320 +Random.value*400f;

		transform.localScale = new Vector3(xScale*0.6f, 
			yScale*0.6f, zScale*0.6f);

		if(direction == Direction.Random)
		{
			switch(Random.Range(0, 8))
			{
			case 0:

				xI = 1f;
				zI = 1f;
				break;
			case 1:
				xI = -1f;
				zI = 1f;
				break;
			case 2:
				xI = 1f;
				zI = -1f;
				break;
			case 3:
				xI = -1f;
				zI = -1f;
				break;
			case 4:
				xI = 1.45f;
				zI = 0f;
				break;
			case 5:
				xI = -1.45f;
				zI = 0f;
				break;
			case 6:
				xI = 0f;
				zI = -1.45f;
				break;
			case 7:
				xI = 0f;
				zI = 1.45f;
				break;
			default:
				xI = -1f;
				zI = -1f;
				break;
				
			}
		}
		else
		{
			xI = 2.65f*map.GetVelocityX(direction);
			zI = 2.65f*map.GetVelocityZ(direction);
			
			x+= xI*0.2f;
			z+= zI*0.2f;
		}
		
		xIT = 0f;
		zIT = 0f;
		
		x = point.x;
		z = point.z;
		
	
		invulnerable = true;
		actionType = ActionType.Birthing;

		float a = Math.GetAngle(-xIT, zIT)*Mathf.Rad2Deg-90;
		transform.eulerAngles = new Vector3(xEuler, a, zEuler);


	}

	/// <summary>
	/// Turns nearby enemies berserk against this minion and stuns it, unless it is still leaping in
	/// or falling.
	/// </summary>
	public override void BecomeDelicious()
	{
		if(actionType != ActionType.EnteringFromPit && 
			actionType != ActionType.Falling)
		{
			map.MakeEnemiesBezerk(this, x, z);
			Stun(0.7f);
			map.MakeTastyText(x, 1.2f, z);
		}
	}


	/// <summary>
	/// Starts a few seconds of fleeing, with a hop, for a live minion that is not entering, falling
	/// or dying. ThinkPanic and CalculatePanicMovement run it, and Update returns the minion to
	/// Idle when actionCounter runs out.
	/// </summary>
	public override void Panic()
	{
		if(health > 0 && actionType != ActionType.EnteringFromPit && 
			actionType != ActionType.Falling && 
			actionType != ActionType.Dying)
		{
			base.Panic();

			yI = 12;
			y = yHeight+0.06f;

			if(targetUnit == null)
			{
				targetUnit = (Unit)hero;
			}
			targetingUnit = false;
			xDiff = targetUnit.x - x;
			zDiff = targetUnit.z - z;
			sqrDist = xDiff*xDiff + zDiff*zDiff;

			// Adds a push along the hero offset with magnitude 1/distance; with the hero 2 units
			// east, xDiff = 2, sqrDist = 4, and xI grows by 0.5.
			xI += xDiff/sqrDist;
			zI += zDiff/sqrDist;

			targetPoint.x = x+xI*2f;
			targetPoint.z = z+zI*2f;

			
			thinkCounter = 0.1f;
			actionCounter = 3f;

			// Random.Range(0, 2)*2-1 gives -1 or +1, so the panic circle spins either way at 150
			// to 250 degrees per second.
			panicAngleI = (150+Random.value*100)*(Random.Range(0,2)*2-1);
			panicAngleM = 0.2f+Random.value*0.6f;
			invulnerable = false;
		}
	}

	/// <summary>
	/// Sends the minion to its swarm's nearest patrol point and picks a patrol direction of ±1.
	/// Think timers are shortened so it picks a new target soon.
	/// </summary>
	public override void Retreat()
	{
		base.Retreat();

		if(targetUnit == null)
		{
			targetUnit = (Unit)hero;
		}

		actionCounter = 1f;
		thinkCounterMovement = 0.1f+Random.value*0.4f;
		thinkCounter = 0.1f+Random.value*0.4f;

		// Tilt is cleared only when the minion is on the ground, so a leap or fall keeps its
		// airborne pose.
		if(actionType != ActionType.EnteringFromPit && 
			actionType != ActionType.Falling && 
			y == yHeight)
		{
			xEuler = 0;
		}
		if(swarm != null)
		{
			targetingUnit = false;
			targetPoint = swarm.GetNearestPatrolPosition(x, z, ref targetPointIndex);
			patrolDirection = Random.Range(0, 2)*2-1;
		}
	}

	public override void CancelRetreat()
	{
		base.CancelRetreat();
		targetingUnit = true;
	}

	/// <summary>
	/// A minion still leaping in from a pit is not switched at once: nextActionType is queued, and
	/// RunEnteringFromPit applies it when the minion lands.
	/// </summary>
	public override void Lurk()
	{
		if(actionType != ActionType.EnteringFromPit)
		{
			base.Lurk();
		}
		else
		{
			nextActionType = ActionType.Lurking;
		}

		if(targetUnit == null)
		{
			targetUnit = (Unit)hero;
		}

		thinkCounterMovement = 0.1f+Random.value*0.4f;
		thinkCounter = 0.1f+Random.value*0.4f;

		if(swarm != null)
		{
			targetingUnit = false;
			targetPoint = swarm.GetNearestPatrolPosition(x, z, ref targetPointIndex);
			patrolDirection = Random.Range(0, 1)*2-1;
		}
	}

	/// <summary>
	/// An index of -1 makes the next ThinkLurk pass choose the nearest patrol position instead of
	/// continuing along the patrol.
	/// </summary>
	public override void AlertLurker(float xTarget, float zTarget)
	{
		base.AlertLurker(xTarget, zTarget);
		targetPointIndex = -1;
		targetPoint = new Point((int)xTarget, (int)zTarget);
	}

	/// <summary>
	/// Starts the wind-up: RunAttack counts actionCounter down from attackTime and then lunges and
	/// deals the damage.
	/// </summary>
	protected virtual void Attack()
	{
		PlaySound(SoundType.Attack);

		actionType = ActionType.Attacking;
		actionCounter = attackTime;
	}

	protected virtual void SpecialMove1()
	{
		actionType = ActionType.SpecialMove1;


		PlaySound(SoundType.Attack);
	}


	/// <summary>
	/// Applies a projectile or area hit. A lethal hit with knockBack above 1 does not kill at once:
	/// health stays at 1 and the minion is launched, so landing or wall damage finishes it. Other
	/// lethal hits call Death. A minion still leaping in also dies when the remaining health is
	/// below 70% of the hit. Returns true only when Death was called here.
	/// </summary>
	public override bool Damage(float xP, float zP, 
	                            float xDiff, float zDiff, float pRadius, 
		                          float xSpeed, float zSpeed, float angle,
	                            	DamageObject damageObject, 
	                            	AttackObject attackObject,
	                            	float damageM)
	{
		if(health > 0)
		{	
			lastAttackObject = attackObject;

			ReduceHealth(damageObject, damageM, true);

			attackedAngle = angle;

			// For example, damage 10 to a minion leaping in with 6 health left kills it, because 6
			// < 7.
			if(health <= 0 || (actionType == ActionType.EnteringFromPit && 
			                   health < damageObject.damage*0.7f))
			{
				if(damageObject.knockBack > 1)
				{
					health = 1;
					dOTFire = 0;
					dOTPoison = 0;
					if(damageObject.slowM < 1f)
					{
						Freeze(damageObject.slowM);
					}
					KnockBack(damageObject.knockBack, 
					          xSpeed, zSpeed,
					          xDiff, zDiff, 
					          damageM, pRadius, 0);
				}
				else
				{
					if(damageObject.damageIce > 0)
					{
						TurnToIce();
					}

					Death();
					return true;
				}
			}
			else if(actionType != ActionType.Stunned)
			{
				effectsController.MakeSlimeParticles(x, 0.4f, z, 
				                                     0.4f, 
				                                     Vector3.up*6.5f, 2f, 8, 
				                                     bloodColor);
				Hurt(0.4f, (int)damageObject.damage);

				// A weak knockback still lands when the random roll allows it: with knockBack 0.6
				// and resistKnockBack 0.2 it lands whenever Random.value < 0.4, which is 40% of
				// hits.
				if(damageObject.knockBack > 1f || 
				   damageObject.knockBack > Random.value+resistKnockBack)
				{
					float knockMultiplier = damageObject.knockBack;
					KnockBack(knockMultiplier, 
					          xSpeed, zSpeed,
					          xDiff, zDiff, 
					          damageM, pRadius, 0);
				}
				else
				{
					// Otherwise a small shove away from the hit, scaled down by the combined
					// radii.
					xI += (xDiff+xSpeed*0.1f)/(pRadius+radius);
					zI += (zDiff+zSpeed*0.1f)/(pRadius+radius);
				}
			
				return false;
			}
		}
		return false;
	}

	/// <summary>
	/// Heavy knockback (above 1) launches the minion with a height and distance that grow with the
	/// multiplier. Light knockback gives a fixed hop plus a shove and makes the minion invulnerable
	/// until it lands. Both end in Falling.
	/// </summary>
	public override void KnockBack(float knockBackM, 
	                     float xSpeed, float zSpeed, 
	                   float xDiff, float zDiff, 
	                   float damageM, 
	                   float pRadius, float ySpeed)
	{
		immuneFromFall = false;

		if(knockBackM > 1)
		{
			actionType = ActionType.Falling;
			// Launch speed, clamped to 0–28; with knockBackM 2, damageM 1 and ySpeed 0 it is 8 + 9
			// + 10 = 27.
			yI = Mathf.Clamp(8f+
			                 9f*Mathf.Clamp(damageM, 0f, 1f)+
			                 (knockBackM-1f)*10f+ySpeed, 0f, 28);

			// Manhattan distance is used to normalise the direction; at zero distance only the hit
			// speed pushes the minion.
			float dist = Mathf.Abs(xDiff)+Mathf.Abs(zDiff);

			if(dist > 0f)
			{
				xI = ((xDiff/dist*knockBackM*0.2f+
				              xSpeed*0.03f*knockBackM)* damageM);

				zI = ((zDiff/dist*knockBackM*0.2f+
				              zSpeed*0.03f*knockBackM)* damageM);
			}
			else
			{
				xI = (xSpeed*0.03f*knockBackM*damageM);
				zI = (zSpeed*0.03f*knockBackM*damageM);
			}

			// Backward spin; knockBackM 2 gives -550 degrees per second, clamped to ±800.
			xEulerI = Mathf.Clamp(-150f+(knockBackM)*
			                      -200f, -800f, 800f);
		}
		else
		{
			actionType = ActionType.Falling;
			yI = 12.5f+knockBackM*2f;

			xI += (xDiff+xSpeed*0.015f)/(pRadius+radius);
			zI += (zDiff+zSpeed*0.015f)/(pRadius+radius);

			if(knockBackM < 0.1f)
				xEulerI = Mathf.Clamp(-220f, -800f, 800f);
			else
				xEulerI = Mathf.Clamp(-420f, -800f, 800f);
				
			invulnerable = true;
		}
	}

	/// <summary>
	/// Applies a direct integer hit. It is lethal at zero health, or while leaping in when less
	/// than half the damage in health remains. The push is divided by weight twice; weight 2 gives
	/// a quarter of the force.
	/// </summary>
	public override bool Damage(int damage, AttackObject attackObject,
	                            		float xForce, float zForce)
	{
		if(health > 0)
		{
			lastAttackObject = attackObject;
			ReduceHealth(damage, true);
			if(health <= 0 || (actionType == ActionType.EnteringFromPit && 
			                   health < damage*0.5f))
			{
				return Death();
			}

			if(actionType != ActionType.EnteringFromPit)
			{	
				Hurt(0.4f, damage);
				effectsController.MakeSlimeParticles(x, 0.4f, z, 
				                                     0.4f, 
				                                     Vector3.up*6.5f, 2f, 8, 
				                                     bloodColor);
				xI += xForce/weight/weight;
				zI += zForce/weight/weight;
			}
			
		}
		return false;
	}

	/// <summary>
	/// Applies a melee knock. It replaces the velocity rather than adding to it: xSpeed 20 with no
	/// resistance and knockBack 1 gives xI = 20 × 0.08 = 1.6. The lethal rules match the
	/// DamageObject overload of Damage.
	/// </summary>
	public override bool Knock(DamageObject damageObject, 
	                           AttackObject attackObject,
	                             float xSpeed, 
	                                         float zSpeed, 
	                                         float ySpeed, 
	                                         float force, 
	                                         float angle)
	{
		if(health > 0)
		{
			
			lastAttackObject = attackObject;
			xI = xSpeed*(1-resistKnockBack)*(0.03f+
			                              damageObject.knockBack*0.05f);
			zI = zSpeed*(1-resistKnockBack)*(0.03f+
			                              damageObject.knockBack*0.05f);
			
			ReduceHealth(damageObject, 
			             damageObject.damageM, true);

			attackedAngle = angle; 
			
			if(health <= 0 || (actionType == ActionType.EnteringFromPit && 
			                   health < damageObject.damage*0.7f))
			{
				health = 0;

				if(damageObject.knockBack > 1f)
				{
					health = 1;
					dOTFire = 0;
					dOTPoison = 0;
					if(damageObject.slowM < 1f)
					{
						Freeze(damageObject.slowM);
					}
					KnockBack(damageObject.knockBack, 
					          xSpeed, zSpeed,
					          xDiff, zDiff, 
					          damageObject.damageM, 
					          radius, 0);
				}
				else
				{
					if(damageObject.damageIce > 0)
					{
						TurnToIce();
					}
					return Death();
				}
			}
			else if(damageObject.knockBack > 1f || 
			        (damageObject.knockBack > Random.value+resistKnockBack &&
			         actionType != ActionType.Stunned))
			{
				float knockMultiplier = damageObject.knockBack;

				KnockBack(knockMultiplier, 
				          xSpeed, zSpeed,
				          0, 0, 
				          damageObject.damageM, force, ySpeed);
			}
			
		}
		return false;
	}

	/// <summary>
	/// Integer knock: sets the velocity to the hit speed and applies damage. Extra push and
	/// particles come only when the damage exceeds the current damageResist and the minion is not
	/// leaping in.
	/// </summary>
	public override bool Knock(int damage, AttackObject attackObject,
	                                       float xSpeed, 
	                           float zSpeed, 
	                           float ySpeed, 
	                           float force, 
	                           float angle)
	{
		lastAttackObject = attackObject;
		xI = xSpeed;
		zI = zSpeed;
		
		Hurt(1f, damage);
		ReduceHealth(damage, true);
		attackedAngle = angle; 
		if(health <= 0 || (actionType == ActionType.EnteringFromPit && 
		                   health < damage*0.7f))
		{
			health = 0;
			return Death();
		}

		if((damageResist < damage) &&
		   (actionType != ActionType.EnteringFromPit))
		{
			effectsController.MakeSlimeParticles(x, 0.4f, z, 
			                                     0.4f, 
			                                     Vector3.up*6.5f, 2f, 8, 
			                                     bloodColor);
			xI += xSpeed/weight/weight*force;
			zI += zSpeed/weight/weight*force;
			Hurt(0.4f, damage);
		}
		return false;
	}

	/// <summary>
	/// Only a grounded, walking minion is stopped; airborne or busy minions ignore the slow.
	/// </summary>
	public override void SlowDown(float time)
	{
		if(actionType == ActionType.Moving && y <= yHeight)
		{
			Stop(time);
		}
	}

	/// <summary>
	/// A grounded minion gets a hop: horizontal speed is halved and yI becomes yI + 9 to 11, capped
	/// at max(11, yI), so from rest it hops at 9 to 11. An airborne minion only switches to Falling
	/// with a tilt spin.
	/// </summary>
	public override void Bounce()
	{
		base.Bounce();
		if(actionType != ActionType.Falling)
		{
			if(y <= yHeight)
			{
				xI *= 0.5f;
				zI *= 0.5f;
				yI = Mathf.Clamp(yI+9f+Random.value*2f, -100f, 
				                 Mathf.Max(11f, yI));
			}
			actionType = ActionType.Falling;
			invulnerable = true;

			xEulerI = Mathf.Clamp(-70f+Random.value*-40f, -800f, 800f);
		}
	}

	/// <summary>
	/// Only the first weaken halves the damage (baseDamage 5 becomes 2); further calls only pass on
	/// to the base class.
	/// </summary>
	public override void Weaken(float time)
	{
		if(!weakened)
		{
			base.Weaken(time);
			
			currentDamage = (int)((float)baseDamage*0.5f);
			SetupDamageObjects();
		}
		else
		{
			base.Weaken(time);
		}
	}
	
	/// <summary>
	/// Subtracts health directly, bypassing resistance and hurt reactions; fall and wall-impact
	/// damage use it. Returns true when the hit killed.
	/// </summary>
	public override bool DamageSimple(int damage)
	{
		if(health > 0)
		{
			health -= damage;
			if(health <= 0)
			{
				if(frozen)
				{
					TurnToIce();
				}
				return Death();
			}
		}
		return false;
	}

	/// <summary>
	/// Spawns slime particles and, if a pooled gib holder is free, restarts it with the minion's
	/// pose and material. It always deactivates the minion, gibs or not.
	/// </summary>
	protected virtual void Gib()
	{
		effectsController.MakeSlimeParticles(x, y+0.4f, z, 0.4f, 
		                                     Vector3.up*6.5f, 2f, 16, bloodColor);

		if(frozen)
		{
			TurnToIce();
			effectsController.MakeIceGibsSmall(transform.position, transform.localScale, 
			                                   transform.rotation,1f, 0f, 0f);
		}

		GibHolder gibHolder = effectsController.FindInactiveGibHolder();
		
		if(gibHolder != null)
		{

			gibHolder.Restart(gibs, 
			                  transform.position, 
			                  transform.localScale, 
			                  transform.rotation, 
			                  renderer.sharedMaterial, 1f, xI*0.2f, zI*0.2f, 200f);
		}
		Deactivate();
	}

	/// <summary>
	/// Ground splatter is drawn only when y is exactly at yHeight: one splat 1.5 units along the
	/// hit angle and two at 1 unit, 0.5 radians to each side.
	/// </summary>
	protected virtual void DeathEffects()
	{
		if(y == yHeight)
		{
			float angle = attackedAngle*Mathf.Deg2Rad;
			Vector2 pos = Math.Point2OnCircle(angle, 1.5f);
			effectsController.MakeGroundSplatter(x+pos.x, z+pos.y, attackedAngle,
			                                     (0.45f+radius)*0.5f, bloodColor);
			pos = Math.Point2OnCircle((angle+0.5f), 1f);
			effectsController.MakeGroundSplatter(x+pos.x, z+pos.y, attackedAngle+45,
			                                     (0.45f+radius)*0.5f, bloodColor);
			pos = Math.Point2OnCircle((angle-0.5f), 1f);
			effectsController.MakeGroundSplatter(x+pos.x, z+pos.y, attackedAngle-45,
			                                     (0.45f+radius)*0.5f, bloodColor);
		}
		if(!frozen)
		{
			effectsController.MakeSplash(x, y+0.6f, z, 0.8f, 0f, 
			                             0.7f, bloodColor, EffectType.Splash);
		}
	}

	protected virtual void PlayDeathSound()
	{
		PlaySound(SoundType.Death);
	}

	/// <summary>
	/// Kills the minion: awards experience, plays effects, alerts the swarm and gibs the minion,
	/// which deactivates it. One loot roll then runs, and only on a ground tile. Always returns
	/// true.
	/// </summary>
	public override bool Death()
	{
		GivePlayerExperience();
		base.Death();

		PlayDeathSound();

		actionType = ActionType.Dying;
		invulnerable = true;
		DeathEffects();
		
		if(swarm != null)
		{
			swarm.Attack();
		}
		
		this.Gib();
		
		if(map.IsTileGround(x, z))
		{
			// One roll chooses the drop in priority order: potion if chance < potionChance, else
			// ankh if forced or chance < 0.09, else a coin if chance < coinChance. With 0.062 and
			// 0.3, a coin drops for rolls from 0.062 to 0.3 when no ankh applies.
			float chance = Random.value;

			if(chance < potionChance)
			{
				// A hero below a quarter of max health always gets a health potion.
				if(hero != null && hero.health < hero.maxHealth/4)
				{
					map.MakePotion(x, 0.5f, z, PotionType.Health);
				}
				else
				{
					// Integer Random.Range gives 0–32, 33 outcomes: 0–5 health, 6–15 damage
					// (health if potionsCount is 0), 16–27 energy, 28–30 damage, 31 chaos, 32 a
					// coin flip between chaos and damage.
					int roll = Random.Range(0, 33);

					if(roll <= 5)
					{
						map.MakePotion(x, 0.5f, z, PotionType.Health);
					}
					else if(roll <= 15)
					{
						if(map.GetPotionsCount() > 0)
						{
							map.MakePotion(x, 0.5f, z, PotionType.Damage);
						}
						else
						{
							map.MakePotion(x, 0.5f, z, PotionType.Health);
						}
					}
					else if(roll <= 27)
					{
						map.MakePotion(x, 0.5f, z, PotionType.Energy);
					}
					else if(roll <= 30)
					{
						map.MakePotion(x, 0.5f, z, PotionType.Damage);
					}
					else if(roll == 31)
					{
						map.MakePotion(x, 0.5f, z, PotionType.Chaos);
					}
					else
					{
						if(Random.value > 0.5f)
						{
							map.MakePotion(x, 0.5f, z, PotionType.Chaos);
						}
						else
						{
							map.MakePotion(x, 0.5f, z, PotionType.Damage);
						}
					}
				}
			}
			else if(map.MustDropAnkh(x, z) || 
				(chance < 0.09f && !hero.HasAnkh() && 
				map.CanDropAnkh(x, z)))
			{
				map.MakeAnkh(x, 0.5f, z);
			}

			else if(chance < coinChance && swarm != null &&
				swarm.AreThereCoinsLeft() )
			{
				map.MakeCoin(x, z, coinWorth);
			}
		}

		ClearOverTimeEffects();
		return true;
	}
	
	/// <summary>
	/// Plays the boss speech: the minion bobs its scale and height on a sine, fires the boss text
	/// once when counter crosses zero, and at the end turns to face its target and goes Idle for
	/// 0.2 seconds.
	/// </summary>
	protected virtual void RunSpeech() 
	{
		actionCounter -= t;

		if(counter > 0f)
		{
			counter -= t;
			
			if(counter <= 0f)
			{
				swarm.ShowBossText();
			}
		}
		

		// Bob amplitude: ±4% width and depth, ±12% height, ±6% of ground height.
		float a2 = Math.Sin(actionCounter*speechSpeed);

		transform.localScale = new Vector3(xScale+ xScale*0.04f*a2, 
		                                   yScale+yScale*0.12f*a2, 
		                                   zScale+zScale*0.04f*a2);
		
		y = yHeight + yHeight*0.06f*a2;

		transform.position = new Vector3(x, 
		                                 y, 
		                                 z);
		
		if(actionCounter <= 0f)
		{
			invulnerable = false;
			actionType = ActionType.Idle;
			actionCounter = 0.2f;
				
			// turn around to look the player in the eyes!
			xDiff = targetUnit.x - x;
			zDiff = targetUnit.z - z;
			
			targetAngle = yEuler = Math.GetAngle(-xDiff, zDiff)*Mathf.Rad2Deg-90;

			// Starts a drift toward the target at 10% of the offset; Idle damps it afterwards.
			xI = xDiff*0.1f;
			zI = zDiff*0.1f;
		}
	}

	/// <summary>
	/// Integrates velocity plus the swarm separation push, then lets the map clip the step against
	/// walls. If no map is set, it fetches one and moves unconstrained this frame.
	/// </summary>
	protected virtual void RunMovement()
	{
		xIT = xI*t*speedM;
		zIT = zI*t*speedM;

		if(map != null)
		{
			map.CalculateSwarmMotion(ref xSwarmMotion, ref zSwarmMotion, x, z, radius);

			xIT += xSwarmMotion*movementSpeed*t*speedM;
			zIT += zSwarmMotion*movementSpeed*t*speedM;
			// Decays the swarm push each frame; at the maximum t of 0.066 the factor is 1 - 0.264
			// = 0.736.
			xSwarmMotion *= 1-t*4f;
			zSwarmMotion *= 1-t*4f;
			map.ConstrainVelocityToWalls(ref xIT, ref zIT, x, z, radius);
		}
		else
		{
			map = SingletonLoader.GetMap();
		}
		
		x+= xIT;
		z+= zIT;
	}

	/// <summary>
	/// Same as RunMovement but drops the swarm push much faster, which keeps a winding-up attacker
	/// from being shoved; at t = 0.066 the factor is only 0.01.
	/// </summary>
	protected virtual void RunMovementSlow()
	{
		xIT = xI*t*speedM;
		zIT = zI*t*speedM;
		
		if(map != null)
		{
			
			map.CalculateSwarmMotion(ref xSwarmMotion, ref zSwarmMotion, x, z, radius);
			xIT += xSwarmMotion*movementSpeed*t*speedM;
			zIT += zSwarmMotion*movementSpeed*t*speedM;
			xSwarmMotion *= 1-t*15f;
			zSwarmMotion *= 1-t*15f;
			map.ConstrainVelocityToWalls(ref xIT, ref zIT, x, z, radius);
		}
		else
		{
			map = SingletonLoader.GetMap();
		}
		
		x+= xIT;
		z+= zIT;
	}
	
	/// <summary>
	/// Moves with walls but no swarm push, used during attack cool-down and dying.
	/// </summary>
	protected virtual void RunMovementIgnoreOthers()
	{
		xIT = xI*t*speedM;
		zIT = zI*t*speedM;
		
		if(map != null)
		{
			map.ConstrainVelocityToWalls(ref xIT, ref zIT, x, z, radius);
		}
		else
		{
			map = SingletonLoader.GetMap();
		}
		
		x+= xIT;
		z+= zIT;
		
	}
	
	/// <summary>
	/// Runs CheckPosition every thinkRate seconds. A berserk minion whose target has died returns
	/// to normal morale.
	/// </summary>
	protected virtual void Think()
	{
		thinkCounter -= t;

		if(thinkCounter <= 0.0f)
		{
			thinkCounter = thinkRate;

			CheckPosition();
		}

		if(bezerk && targetUnit.health <= 0)
		{
			ResetMorale();
		}
	}

	/// <summary>
	/// Like Think, and also advances to the next patrol point once within 2 units on both axes.
	/// </summary>
	protected virtual void ThinkRetreat()
	{
		thinkCounter -= t;
		
		if(thinkCounter <= 0.0f)
		{
			thinkCounter = thinkRate;
			
			CheckPosition();
			if(Mathf.Abs(targetPoint.x - x) < 2f && 
			   Mathf.Abs(targetPoint.z - z) < 2f)
			{
				if(swarm != null)
				{
					targetPoint = swarm.GetNextPatrolPosition(ref targetPointIndex,
					                                          patrolDirection);
				}
			}
		}
	}

	/// <summary>
	/// Patrols and watches for the target. It alerts the swarm when the target is within 8 units
	/// and within 60 degrees of the minion's facing. It picks a new patrol point on arrival or when
	/// actionTime runs out.
	/// </summary>
	protected virtual void ThinkLurk()
	{
		thinkCounter -= t;
		actionTime -= t;

		if(thinkCounter <= 0.0f)
		{
			thinkCounter = thinkRate;
			
			CheckPosition();
			
			
			float xDiffU = targetUnit.x - x;
			float zDiffU = targetUnit.z - z;
			
			if(xDiffU*xDiffU+zDiffU*zDiffU < 64) // within 8 units
			{
				float angle = Math.GetAngle(-xDiffU, zDiffU)*Mathf.Rad2Deg-90;
				
				// Wraps the difference into -180 to 180: facing 350 with a target angle of 10
				// gives -340, so the angle becomes 370 and the difference 20, which is inside the
				// 60-degree cone.
				if(angle - transform.eulerAngles.y > 180)
				{
					angle -= 360;
				}
				else if(angle - transform.eulerAngles.y < - 180)
				{
					angle += 360;
				}
				if(Mathf.Abs(angle - transform.eulerAngles.y) < 60) // 60 degrees
				{
					swarm.Attack();
					PlaySound(SoundType.Greeting);
				}
			}
	
			if((Mathf.Abs(targetPoint.x - x) < 2f && 
			   Mathf.Abs(targetPoint.z - z) < 2f) ||
				actionTime < 0)
			{
				 if(swarm != null)
				 {
				 	if(targetPointIndex < 0)	
				 	{
				 		// pick from nearby patrol positions
				 		targetPoint = swarm.GetNearestPatrolPosition(x, z, 
				 		                                             ref targetPointIndex);
				 	}
				 	else
				 	{
				 		// continue the patrol in the patrol's direction
				 		targetPoint = swarm.GetNextPatrolPosition(ref targetPointIndex, patrolDirection);
				 	}
				 	// wait at least 6 seconds before getting a new target
				 	actionTime = 6f;
				 }
			}
		}
	}


	/// <summary>
	/// Every think period it picks a flee point 4 units directly away from the target, using a
	/// Manhattan-normalised direction. If the minion is exactly on the target, the point is a
	/// random spot within ±1 unit.
	/// </summary>
	protected virtual void ThinkPanic()
	{
		thinkCounter -= t;
		
		if(thinkCounter <= 0.0f)
		{
			thinkCounter = thinkRate;

			if(targetUnit == null)
			{
				targetUnit = (Unit)hero;
			}
			targetingUnit = false;

			xDiff = targetUnit.x - x;
			zDiff = targetUnit.z - z;
			
			float dist = (Mathf.Abs(xDiff) + Mathf.Abs(zDiff));
			if(dist > 0)
			{
				targetPoint.x = x - (xDiff/dist)*4;
				targetPoint.z = z - (zDiff/dist)*4;

			}
			else
			{
				targetPoint.x = x - 1+Random.value*2;
				targetPoint.z = z - 1+Random.value*2;
			}
		}
	}
	
	/// <summary>
	/// Every thinkRateMovement seconds it refreshes xTarget/zTarget: either a stand-off point near
	/// the target unit, or the patrol point, switching to the chase when the unit comes near that
	/// point.
	/// </summary>
	protected virtual void ThinkMovement()
	{
		thinkCounterMovement -= t;

		if(thinkCounterMovement <= 0.0f)
		{
			thinkCounterMovement = thinkRateMovement;

			if(targetingUnit)
			{
				xDiff = targetUnit.x - x;
				zDiff = targetUnit.z - z;
				
				dist = (float)Mathf.Sqrt(xDiff*xDiff + zDiff*zDiff);
				if(dist > 0)
				{
					// Stops short of the target by attackRange - radius/2: with the target 5 units
					// east, attackRange 1 and radius 0.4, the point is 0.8 units west of the
					// target.
					xTarget = targetUnit.x - (xDiff/dist)*(attackRange-radius*0.5f);
					zTarget = targetUnit.z - (zDiff/dist)*(attackRange-radius*0.5f);
						
				}
				else
				{
					xTarget = targetUnit.x+Random.value;
					zTarget = targetUnit.z+Random.value;
				}
			}
			else
			{
				xDiff = (targetUnit.x - targetPoint.x);
				zDiff = (targetUnit.z - targetPoint.z);
				
				dist = (float)Mathf.Sqrt(xDiff*xDiff + zDiff*zDiff);
				
				xTarget = targetPoint.x;
				zTarget = targetPoint.z;
				// The 9-unit check is from the patrol point to the unit, not from the minion; when
				// the unit is that close, the minion starts chasing and the swarm attacks.
				if(dist < 9f && targetUnit !=null)
				{
					targetingUnit = true;
					if(swarm != null)
					{
						swarm.Attack();
					}

				}
			}
		}
	}

	/// <summary>
	/// Sets full-speed velocity straight toward xTarget/zTarget; when the minion is already exactly
	/// there, it picks a random jitter in each axis instead.
	/// </summary>
	protected virtual void CalculateVelocity()
	{
		xDiff = xTarget - x;
		zDiff = zTarget - z;
		
		dist = (float)Mathf.Sqrt(xDiff*xDiff + zDiff*zDiff);
		if(dist > 0)
		{
			xI = xDiff/dist*movementSpeed*speedM;
			
			zI = zDiff/dist*movementSpeed*speedM;
		}
		else
		{
			xI = (Random.value*2-1)*movementSpeed*speedM;
			
			zI = (Random.value*2-1)*movementSpeed*speedM;
		}
	}

	/// <summary>
	/// Order of one Moving step: retarget, steer, animate the walk, check the attack range, then
	/// apply gravity if airborne. ConsiderAttacking relies on dist from CalculateVelocity.
	/// </summary>
	protected virtual void CalculateMovement()
	{
		ThinkMovement();
		
		CalculateVelocity();
		AnimateMovement();
	
		ConsiderAttacking();

		AnimateAirTime();
	}

	/// <summary>
	/// Acts only when the stand-off point is within three frames of travel; with speed 3, t = 0.016
	/// and speedM 1, that is 0.144 units. If the unit is then within attackRange, the minion
	/// attacks or, while the delay runs, idles for attackDelay. Otherwise thinkCounterMovement is
	/// zeroed so the next frame retargets.
	/// </summary>
	protected virtual void ConsiderAttacking()
	{
		if(targetingUnit && dist < movementSpeed*t*3f*speedM)
		{
			xTarget = targetUnit.x;
			zTarget = targetUnit.z;
			xDiff = xTarget - x;
			zDiff = zTarget - z;
			
			dist = (float)Mathf.Sqrt(xDiff*xDiff + zDiff*zDiff);
			if(dist < attackRange)
			{
				if(attackDelayCounter <= 0)
				{
					Attack();
				}
				else
				{
					actionType = ActionType.Idle;
					
					actionCounter = attackDelay;
				}
			}
			else
			{
				thinkCounterMovement = 0;
			}
		}
	}

	/// <summary>
	/// Grounded, it eases the velocity at 3t per frame toward a mix of circling and fleeing.
	/// Circling is weighted panicAngleM + 0.3 and fleeing 1.4 - panicAngleM, so M = 0.2 gives 0.5
	/// and 1.2. Airborne, it only damps the velocity and applies gravity.
	/// </summary>
	protected virtual void CalculatePanicMovement()
	{
		if(y <= yHeight && yI <= 0f)
		{
			xTarget = targetUnit.x;
			zTarget = targetUnit.z;
		
			xDiff = xTarget - x;
			zDiff = zTarget - z;
			dist = (float)Mathf.Sqrt(xDiff*xDiff + zDiff*zDiff);
			

			panicAngle += t*panicAngleI;

			Vector2 cirPoint = Math.Point2OnCircle(
				(panicAngle *Mathf.Deg2Rad), movementSpeed);

			xI = xI*(1-t*3f) + ((cirPoint.x*(panicAngleM+0.3f)) + 
			                    (-xDiff/dist*movementSpeed)*
			                    (1.4f-panicAngleM))*t*3f;
			
			zI = zI*(1-t*3f) + ((cirPoint.y*(panicAngleM+0.3f)) + 
			                    (-zDiff/dist*movementSpeed)*
			                    (1.4f-panicAngleM))*t*3f;
		}
		else
		{
			xI *= (1-t);
			zI *= (1-t);
			
			AnimateAirTime();

		}
	}


	/// <summary>
	/// Gravity of 40 units per second squared while above ground; it snaps to yHeight on landing
	/// and tilts with the vertical speed.
	/// </summary>
	protected virtual void AnimateAirTime()
	{
		if(y > yHeight)
		{
			yI -= 40f*t;
			y += yI*t;

			if(y <= yHeight)
			{
				yI = 0f;
				y = yHeight;
				
			}
			xEuler = -0.5f*yI;
		}
	}

	/// <summary>
	/// Walk squash: height swings between 0.726 and 0.874 of yScale and depth ±16.4% out of phase.
	/// yHeight follows the squash (sin 0 with yScale 1 gives 0.9 of yHeightBase), and y is pinned
	/// to it, so a walking minion stays grounded.
	/// </summary>
	protected virtual void AnimateMovement()
	{
		animationCounter += (Mathf.Abs(xIT)+Mathf.Abs(zIT))*animationRate;
		
		float tmpYScale = yScale*0.8f+yScale*0.074f*Math.Sin(animationCounter);
		
		transform.localScale = new Vector3(xScale, 
		                                   tmpYScale, 
		                                   zScale+ zScale*0.164f*
		                                     Math.Sin(animationCounter-Mathf.PI*1.2f));
		
		yHeight = yHeightBase + yHeightBase*(tmpYScale-yScale)*0.5f;
		y = yHeight;
	}

	/// <summary>
	/// Wind-up: damps velocity and counts actionCounter down scaled by speedM; at zero it lunges
	/// and deals damage. After that, counter runs a 0.2-second timer while the cool-down animation
	/// lands the minion back into Moving.
	/// </summary>
	protected virtual void RunAttack()
	{
		if(actionCounter > 0)
		{
			xI *=1 - t*15f;
			zI *=1 - t*15f;
			actionCounter -= t*speedM;

			if(actionCounter <= 0)
			{
				counter = 0.2f;
				AnimateAttack();
				ExecuteAttack();
			}
			else
			{
				AnimateAttackAnticipation();
			}
			RunMovementSlow();
		}
		else
		{
			counter -= t;

			if(counter < 0)
			{
				counter = 0f;
			}
			AnimateAttackCoolDown();

			RunMovementIgnoreOthers();
		}
	}

	protected virtual void RunSpecialMove1()
	{
	}

	protected virtual void AnimateAttackAnticipation()
	{
		// r falls from 1 to 0 over the wind-up, stretching width toward 1.3x and depth toward 0.9x
		// while height stays at yScale; at r = 0.5 width is 1.15x. Tilt eases toward -25 degrees.
		float r = actionCounter/attackTime;

		float tmpYScale = yScale*r+yScale*1*(1-r);

		transform.localScale = new Vector3(xScale*r+xScale*1.3f*(1-r), 
		                                   tmpYScale, zScale*r+zScale*0.9f*(1-r));

		xEuler = xEuler*r + (-25f)*(1-r);
	}

	protected virtual void AnimateAttack()
	{
		// Lunge pose: squashed and stretched forward, launched along the facing at 2.2 times
		// movementSpeed with upward speed 13.
		transform.localScale = new Vector3(xScale*0.8f, 
		                                   yScale*0.8f, zScale*1.45f);

		Vector2 pos = Math.Point2OnCircle(transform.eulerAngles.y*Mathf.Deg2Rad, movementSpeed);

		xI = pos.x*2.2f;
		zI = pos.y*2.2f;

		yI = 13f;
		y += yScale*0.2f;
	}
	
	/// <summary>
	/// Hits in front over 1.45 times attackRange. On a hit it shows an effect radius +
	/// attackRange/3 ahead and resets morale if a berserk target died or the target is inactive.
	/// </summary>
	protected virtual void ExecuteAttack()
	{
		if(map.EnemyAttack(currentDamage, enemyAttackObject,
		                   0f, x, z, attackRange*1.45f, xI, zI,
		                   transform.eulerAngles.y,
		                   25f, EffectType.SlimeSplash, targetUnit))
		{
			Vector2 attackPos = Math.Point2OnCircle(
				transform.eulerAngles.y*Mathf.Deg2Rad, radius+attackRange*0.33f);

			effectsController.MakeEnemyAttackEffect(x+attackPos.x, 1.2f, 
			                                        z+attackPos.y, 
			                                        0.6f, 
			                                        transform.eulerAngles.y, 0.6f, 
			                                        bloodColor*2f, EffectType.SlimeSplash);

			if((bezerk && targetUnit.health <= 0) || !targetUnit.gameObject.active)
			{
				ResetMorale();
			}
		}
	}

	/// <summary>
	/// Switches to the given unit only if it is closer, in Manhattan distance, than 2.5 times the
	/// last computed xDiff/zDiff offset. Range grows by 1.1 times the unit's radius so the minion
	/// can reach large targets.
	/// </summary>
	public override void Bezerk(Unit unit)
	{
		float xDiffUnit = unit.x - x;
		float zDiffUnit = unit.z - z;
		
		if(Mathf.Abs(xDiffUnit)+Mathf.Abs(zDiffUnit) < 
			(Mathf.Abs(xDiff) + Mathf.Abs(zDiff)) * 2.5f)
		{
			targetUnit = unit;
			targetingUnit = true;
			bezerk = true;
			moralCheckCounter = 6f+Random.value*3f;
	
			attackRange = originalAttackRange+unit.radius*1.1f;
		}
	}

	public override void ResetMorale()
	{
		base.ResetMorale();

		attackRange = originalAttackRange;
		currentDamage = baseDamage;
	}

	/// <summary>
	/// Eases the scale back; with weight 5t kept but 3t added, height settles toward 0.6 of yScale.
	/// Gravity is 80, and landing reloads the attack delay and returns to Moving.
	/// </summary>
	protected virtual void AnimateAttackCoolDown()
	{
		transform.localScale = new Vector3(
			transform.localScale.x*(1 - t*5f)+xScale*t*5f, 
			transform.localScale.y*(1 - t*5f)+yScale*t*3f,
			transform.localScale.z*(1 - t*5f)+zScale*t*5f);

		if(y > yHeight)
		{
			yI -= 80f*t;
			y += yI*t;

			if(y <= yHeight)
			{
				yI = 0f;
				y = yHeight;
				
				attackDelayCounter = attackDelay;
				actionType = ActionType.Moving;
				invulnerable = false;
			}
			xEuler = -1f*yI-20f;
		}
	}

	/// <summary>
	/// Eases the scale at 5t per frame toward the hurt pose: full width, 70% height, 110% depth.
	/// </summary>
	protected virtual void AnimateHurt()
	{
		transform.localScale = transform.localScale*(1 - t*5f) 
			+ new Vector3(xScale, yScale*0.7f, zScale*1.1f)*
				t*5f;
	}

	protected virtual void AnimateIdle()
	{
	}

	/// <summary>
	/// Turns toward the movement direction at 4t times speedM per frame, keeping the current tilt.
	/// </summary>
	protected virtual void AnimateAngleLurk()
	{
		float angle = Math.GetAngle(-xIT, zIT)*Mathf.Rad2Deg-90;
		
		float yAngle = Mathf.LerpAngle(transform.eulerAngles.y, angle, t*4*speedM);
		
		transform.eulerAngles = new Vector3(xEuler, 
		                                    yAngle, 0);
	}

	/// <summary>
	/// Moving: turn smoothly toward the step direction, with no tilt. During the attack wind-up it
	/// turns faster (13t) toward xDiff/zDiff, which Update refreshes every frame to the target
	/// offset. After the lunge it keeps its heading.
	/// </summary>
	protected virtual void AnimateAngle()
	{
		if(actionType == ActionType.Moving)
		{	
			float angle = Math.GetAngle(-xIT, zIT)*Mathf.Rad2Deg-90;
			
			float yAngle = Mathf.LerpAngle(transform.eulerAngles.y, angle, t*4*speedM);
			
			transform.eulerAngles = new Vector3(0, 
			                                    yAngle, 0);
		}
		else if(actionType == ActionType.Attacking)
		{
			if(actionCounter > 0f)
			{
				float angle = Math.GetAngle(-xDiff, zDiff)*Mathf.Rad2Deg-90;
				float yAngle = Mathf.LerpAngle(transform.eulerAngles.y, angle, t*13);
				transform.eulerAngles = new Vector3(xEuler, 
				                                    yAngle, zEuler);
			}
			else
			{
				transform.eulerAngles = new Vector3(xEuler, 
				                                    transform.eulerAngles.y, zEuler);
			}
		}
	}

	protected virtual void AnimatePanicAngle()
	{
		if(y <= yHeight)
		{	
			float angle = Math.GetAngle(-xIT, zIT)*Mathf.Rad2Deg-90;
			
			float yAngle = Mathf.LerpAngle(transform.eulerAngles.y, angle, t*4*speedM);
			
			transform.eulerAngles = new Vector3(0, 
			                                    yAngle, 0);
		}
		else
		{
			transform.eulerAngles = new Vector3(xEuler, 
			                                    transform.eulerAngles.y, zEuler);
		}
	}

	/// <summary>
	/// Shared by Hurt and Stunned: it damps velocity, moves, and applies a gravity of 80 on any
	/// hop; landing returns the minion to Moving with a fresh attack delay.
	/// </summary>
	protected virtual void RunHurtMovement()
	{
		xI *=1 - t*4;
		zI *=1 - t*4;
		
		if(animationSqueeze)
		{
			AnimateHurt();
		}
		RunMovement();
		if(y > yHeight)
		{
			yI -= 80f*t;
			y += yI*t;
			if(y <= yHeight)
			{
				yI = 0f;
				y = yHeight;
				
				attackDelayCounter = attackDelay;
				actionType = ActionType.Moving;
			}
			xEuler = -0.5f*yI;
		}
	}

	/// <summary>
	/// Damps the slide and lowers the yScale field 0.2 per second; once it reaches 0.007 the game
	/// object is deactivated.
	/// </summary>
	protected virtual void RunDying()
	{
		xI *=1 - t*8f;
		zI *=1 - t*8f;
		
		yScale -= t*0.2f;

		transform.localScale = new Vector3(xScale, yScale, zScale);

		if(yScale <= 0.007f)
		{
			this.gameObject.active = false;
		}
	}

	/// <summary>
	/// First waits out enterDelay hidden, then shows the minion with a splash on water. After that
	/// it flies on a ballistic arc under 50 units per second squared. Landing on ground applies
	/// nextActionType; landing over a chasm switches to Falling. It writes transform.position
	/// itself because Update returns right after calling it.
	/// </summary>
	protected virtual void RunEnteringFromPit()
	{
		if(enterDelay > 0)
		{
			enterDelay -= t;
			
			if(enterDelay <= 0)
			{
				unitRenderer.enabled = true;
				if(map.IsTileWater((int)x, (int)z))
				{
					effectsController.MakeSplash(x, -2.94f, z, 1, 
					                             map.waterColor);
					effectsController.MakePoofSplashEffect(x,
					                                       -2.95f, z, 
					                                       4f, 
					                                       Random.value*360,
					                                       0.9f, 
					                                       map.foamColor, 
					                                       EffectType.Foam);
				}
			}
		}
		else
		{
			
			
			
			yI -= 50f*t;
			y += yI*t;
			
			if(yI <= 0f && y <= yHeight)
			{
				yI = 0f;
				y = yHeight;
				if(map.IsTileGround(x, z))
				{
					attackDelayCounter = attackDelay;
					actionType = nextActionType;
					invulnerable = false;
					
					if(!immuneFromFall && Random.value > 0.4f)
					{
						PlaySoundImportant(SoundType.Move, moveSoundVolume*0.7f);
					}
				}
				else if(map.IsTileChasm((int)x, (int)z))
				{
					
					actionType = ActionType.Falling;
				}
			}
			else if(yI < 1 && invulnerable
			        && map.IsTileGround(x, z))
			{
				invulnerable = false;
			}

			xEuler = -0.5f*yI;
					
			xIT = xI*t;
			zIT = zI*t;
			
			x += xIT;
			z += zIT;
			
			float a = Math.GetAngle(-xI, zI)
				*Mathf.Rad2Deg-90;
			transform.eulerAngles = new Vector3(xEuler, 
			                                    a, 
			                                    0);
			
			transform.position = new Vector3(x, y, z);
		}
	}

	/// <summary>
	/// Airborne arc under 30 units per second squared. A landing faster than 5 downward bounces at
	/// half speed with horizontal speed halved; a gentler one settles into Moving. Near the ground
	/// the spin eases toward a full turn, and the scale regrows from 60%, snapping to normal once
	/// within 0.05.
	/// </summary>
	protected virtual void RunBirthing()
	{
		yI -= 30f*t;
		y += yI*t;
		
		if(yI <= 0f && y <= yHeight)
		{
			if(map.IsTileChasm((int)x, (int)z))
			{
				actionType = ActionType.Falling;
				xEuler *= 0.1f;
			}
			else if(yI < -5)
			{
				yI *= -0.5f;
				
				xI *= 0.5f;
				zI *= 0.5f;
				y = yHeight;
			}
			else
			{
				y = yHeight;
				yI = 0f;
				xEuler = 0f;
				xEulerI = 0;
				zEuler = 0f;
				actionType = ActionType.Moving;
				invulnerable = false;
			}
		}
		else if(yI <6 && y < yHeight+2.5f)
		{
			invulnerable = false;
			xEulerI = 0;
			xEuler = Mathf.Repeat(xEuler, 360f);
			xEuler = Mathf.Lerp(xEuler, 360f, t*5f);
		}
		if(yI < 10f)
		{
			// When this fails, xIT/zIT keep their previous values, which Birth zeroed, so early
			// upward frames have no sideways travel.
			if(y > yHeight+3f|| yI<0)
			{
				xIT = xI*t;
				zIT = zI*t;
				xEuler += xEulerI*t;
				if(transform.localScale.x < xScale)
				{
					if(Mathf.Abs(transform.localScale.x - xScale) < 0.05f)
					{
						transform.localScale = new Vector3(xScale, yScale, zScale);
					}
					else
					{
						transform.localScale = 
							transform.localScale*(1-t*6f)+new Vector3(xScale, yScale, zScale)
								*t*6f;
					}
				}
			}
		}
		map.BounceOffOfTheWalls(ref xIT, ref xI, ref zIT, ref zI, x, z, radius);
		x += xIT;
		z += zIT;
		
		float a = Math.GetAngle(-xI, zI)*Mathf.Rad2Deg-90;
		transform.eulerAngles = new Vector3(xEuler, 
		                                    a, 
		                                    0);
	}

	/// <summary>
	/// Above ground: gravity of 30, bounces, fall damage and wall-impact damage. Once below ground
	/// height over a chasm, it keeps sinking and is deactivated at y &lt; -6, counted as a death
	/// only if already damaged. Facing uses +90, half a turn from the -90 used elsewhere.
	/// </summary>
	protected virtual void RunFalling()
	{
		yI -= 30f*t;
		if(y > yHeight)
		{
			y += yI*t;
			
			if(yI <= 0f && y <= yHeight)
			{	
				if(map.IsTileChasm((int)x, (int)z))
				{
					
				}
				else if(yI < - 5)
				{
					if(yI < -11)
					{
						if(!immuneFromFall)
						{
							// Fall damage grows with impact speed beyond 11: maxHealth 20 landing
							// at yI = -16 takes ceil(20 × 0.08 × 5) = 8.
							int damage = (int)Mathf.Ceil((float)maxHealth*0.08f*-(yI+11));
							MakeDamageText(damage, 0.4f, Color.grey);
							
							if(DamageSimple(damage))
							{
								if(fireyDeath)
								{
									FireyDeathEffect();
								}
								return;
							}
						}
						else
						{
							immuneFromFall = false;
						}
						PlaySoundImportant(SoundType.Move, moveSoundVolume);
					}
					// Lifting y just above yHeight keeps the minion in the above-ground branch for
					// the bounce.
					y  = yHeight+0.01f;
					yI *= -0.5f;
					
					xI *= 0.5f;
					zI *= 0.5f;
				}
				else
				{
					y = yHeight;
					yI = 0f;
					xEuler = 0f;
					xEulerI = 0f;
					actionType = ActionType.Moving;
					invulnerable = false;
				}
			}
			else if(yI <3f && y < yHeight+2.5f)
			{
				invulnerable = false;
				xEulerI = 0;
				if(xEuler < -60)
				{
					xEuler += 360;
				}
				else if(xEuler > 360)
				{
					xEuler -= 360;
				}
				xEuler = Mathf.Lerp(xEuler, 0, t*5f);
			}
			else
			{
				xEuler+= xEulerI*t;
			}
			xIT = xI*t;
			zIT = zI*t;
			
			// High or over a chasm, only walls stop the minion; low over ground, rails also stop
			// it.
			if( y > 1f || map.IsTileChasm((int)x, (int)z))
			{
				if(map.BounceOffOfTheWalls(ref xIT, ref xI, 
				                        ref zIT, ref zI, x, z, radius) && 
				   Mathf.Abs(xI)+Mathf.Abs(zI) > 5)
				{
					
					// Wall impact above a combined speed of 5: maxHealth 20 hitting at |xI|+|zI| =
					// 7 takes ceil(20 × 0.1 × 2) = 4.
					int damage = (int)Mathf.Ceil((float)maxHealth*0.1f*(Mathf.Abs(xI)
					                                                    +Mathf.Abs(zI)-5));
					MakeDamageText(damage, 0.4f, Color.white);
					if(DamageSimple(damage))
					{
						return;
					}
				}
			}
			else if(map.BounceOffOfTheWallsandRails(ref xIT, ref xI, ref zIT, ref zI, x, z, radius) && 
			        Mathf.Abs(xI)+Mathf.Abs(zI) > 5)
			{
				int damage = (int)Mathf.Ceil((float)maxHealth*0.1f*(Mathf.Abs(xI)
				                                                    +Mathf.Abs(zI)-5));
				MakeDamageText(damage, 0.4f, Color.white);
				if(DamageSimple(damage))
				{
					return;
				}
			}
		}
		else
		{
			if( y > -2.7f)
			{
				y += yI*t;
				
				if( y <= -2.7f && map.IsTileWater((int)x, (int)z))
				{
					effectsController.MakeSplash(x, -2.94f, z, 1, 
					                            map.waterColor);
					effectsController.MakePoofSplashEffect(x,
					                                     	-2.95f, z, 
					                                     	4f, 
					                                     	Random.value*360,
					                                     	0.9f, 
					                                     	map.foamColor, 
					                                     	EffectType.Foam);
				}
			}
			else
			{
				y += yI*t;
			}

			if(y < -6f)
			{
				
				if(health < maxHealth)
				{
					health = 0;
					base.Death();
				}
				Deactivate();
			}
			else
			{
				xEuler+= xEulerI*t;
				xIT = xI*t;
				zIT = zI*t;
				map.BounceOffOfThePitWalls(ref xIT, ref xI, ref zIT, ref zI, x, z, radius);
			}
		}
		
		
		x += xIT;
		z += zIT;
		
		float a = Math.GetAngle(-xI, zI)*Mathf.Rad2Deg+90;
		transform.eulerAngles = new Vector3(xEuler, 
		                                    a, 
		                                    0);
	}

	/// <summary>
	/// Like RunFalling without fall or impact damage: it bounces on hard landings, drops into
	/// Falling over a chasm, and eases the scale back from the spew size.
	/// </summary>
	protected virtual void RunSpewing()
	{
		yI -= 30f*t;
		if(y > yHeight)
		{
			y += yI*t;
			if(yI <= 0f && y <= yHeight)
			{
				if(map.IsTileChasm((int)x, (int)z))
				{
					actionType = ActionType.Falling;
				}
				else if(yI < -5)
				{
					y  = yHeight+0.01f;
					yI *= -0.5f;
					
					xI *= 0.5f;
					zI *= 0.5f;
				}
				else
				{
					y = yHeight;
					yI = 0f;
					xEuler = 0f;
					xEulerI = 0f;
					actionType = ActionType.Moving;
					invulnerable = false;
				}
			}
			else
			{
				xEulerI = 0;
				if(xEuler < -60)
				{
					xEuler += 360;
				}
				else if(xEuler > 360)
				{
					xEuler -= 360;
				}
				xEuler = Mathf.Lerp(xEuler, 0, t*2);
			}
			xIT = xI*t;
			zIT = zI*t;
			if(y > yHeight+0.1f || map.IsTileChasm((int)x, (int)z))
			{
				map.BounceOffOfTheWalls(ref xIT, ref xI, 
				                        ref zIT, ref zI, x, z, radius);
			}
			else
			{
				map.BounceOffOfTheWallsandRails(ref xIT, ref xI, ref zIT, ref zI, x, z, radius);
			}
		}

		transform.localScale = Vector3.Lerp(transform.localScale, 
		                      new Vector3(xScale, yScale, zScale), t*5);

		x += xIT;
		z += zIT;
		
		float a = Math.GetAngle(-xI, zI)*Mathf.Rad2Deg-90;
		transform.eulerAngles = new Vector3(xEuler, 
		                                    a, 
		                                    0);
	}


	
	/// <summary>
	/// Per frame: clamp the time step, decay the shared timers, play any pending sound, then run
	/// the branch for the current actionType and write the position.
	/// </summary>
	protected override void Update () 
	{
		// Clamping t to 0.066 keeps decay factors such as 1 - t*15 at 0.01 or above, so one long
		// frame cannot flip a velocity's sign.
		t = Mathf.Clamp(Time.deltaTime, 0.0f, 0.066f);

		damageResist =  Mathf.Clamp((float)damageResist - t*damageResistLoss, 
		               0, (float)maxHealth);

		attackDelayCounter -= t*speedM;

		stunResist -= t*0.2f;

		RunOverTimeEffects();

		if(soundCountdown > 0f)
		{
			soundCountdown -=t;

			if(soundCountdown <= 0f &&
			   map.IsEnemyVisible(x, z))
			{
				PlaySound(nextSoundType);
			}
		}
		else
		{
			// soundDelay only ticks down while no delayed sound is pending.
			soundDelay -= t;
		}

		if(actionType == ActionType.EnteringFromPit)
		{
			// Returns early because RunEnteringFromPit already writes transform.position and skips
			// the other states.
			RunEnteringFromPit();
			return;
		}
		else if(actionType == ActionType.Birthing)
		{
			RunBirthing();
		}
		else if(actionType == ActionType.Falling)
		{
			RunFalling();
		}
		else if(actionType == ActionType.Spewing)
		{
			RunSpewing();
		}
		else if(actionType == ActionType.Moving)
		{	
			CalculateMovement();
			RunMovement();
			
			Think();
			
			AnimateAngle();
		}
		else if(actionType == ActionType.Retreating)
		{	
			CalculateMovement();
			RunMovement();
			
			ThinkRetreat();
			
			AnimateAngleLurk();
		}
		else if(actionType == ActionType.Lurking)
		{	
			CalculateMovement();
			RunMovement();

			ThinkLurk();

			AnimateAngleLurk();
		}
		else if(actionType == ActionType.Panicking)
		{	
			CalculatePanicMovement();
			RunMovement();
			AnimateMovement();
			
			ThinkPanic();
			
			AnimatePanicAngle();
			// When the panic timer ends, the minion idles for 0.4 seconds and then chases the hero
			// again.
			actionCounter -= t;
			if(actionCounter <= 0f)
			{
				actionType = ActionType.Idle;
				panicked = false;
				targetingUnit = true;
				targetUnit = (Unit)hero;
				actionCounter = 0.4f;
			}
		}
		else if(actionType == ActionType.Hurt)
		{
			actionCounter -= t*speedM;
			if(actionCounter <= 0f)
			{
				actionType = ActionType.Moving;
			}
			RunHurtMovement();
			AnimateAngle();
		}
		else if(actionType == ActionType.Stunned)
		{
			actionCounter -= t*speedM;
			if(actionCounter <= 0f)
			{
				actionType = ActionType.Moving;
			}
			RunHurtMovement();
			AnimateAngle();
		}
		else if(actionType == ActionType.Idle)
		{
			xI *=1 - t*8f;
			zI *=1 - t*8f;
			
			actionCounter -= t*speedM;
			if(actionCounter <= 0f)
			{
				actionType = ActionType.Moving;
			}
			
			AnimateIdle();
			RunMovement();
			AnimateAngle();
		}
		else if(actionType == ActionType.Attacking)
		{
			// Refreshes the target offset every attack frame so the wind-up turn in AnimateAngle
			// tracks a moving target.
			xDiff = targetUnit.x - x;
			zDiff = targetUnit.z - z;
			

			RunAttack();

			AnimateAngle();
		}
		else if(actionType == ActionType.Dying)
		{
			RunDying();
			RunMovementIgnoreOthers();
			AnimateAngle();
		}
		else if(actionType == ActionType.SpecialMove1)
		{
			RunSpecialMove1();
		}
		else if(actionType == ActionType.Speech)
		{
			RunSpeech();
		}


		// States other than EnteringFromPit rely on this single write to move the transform.
		transform.position = new Vector3(x, y, z);
	}
}
