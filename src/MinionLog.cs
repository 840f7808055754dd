/*
 * A minion that moves by hopping. While it is grounded, CalculateVelocity springs its height scale
 * and winds its pitch (xEuler) forward, creeping along its heading, and once the pitch passes 25
 * degrees Hop launches it. AnimateAirTime then applies gravity, ties pitch to vertical speed, and
 * kicks the spring on landing. Restart and IncreaseSpeed randomise speed per log, and the attack
 * squashes it and lunges along its facing.
 */
using UnityEngine;

public class MinionLog : Minion
{
	
	protected float yEulerAdd;
	/// <summary>
	/// yScaleI is the velocity of a spring that drives yScaleCurrent, the height scale written to
	/// localScale each frame.
	/// </summary>
	protected float yScaleI;
	protected float yScaleCurrent = 1;
	/// <summary>
	/// Scales how fast pitch winds up between hops, so larger values reach the 25-degree hop
	/// threshold sooner.
	/// </summary>
	public float bounceDelaySpeedM = 1;
	
	protected override void Awake ()
	{
		base.Awake ();
		moveSoundVolume = 0.5f;
	}

	public override bool Restart (Point p, Point heroPoint, Point sPoint, Swarm swarm) {
		// Seeds the spring at rest height so it does not begin from a leftover squash.
		yScaleCurrent = yScale;

		bool b = base.Restart (p, heroPoint, sPoint, swarm);
		// Set after the base restart so this value is the one kept, between 0.5 and 0.8 of
		// baseMovementSpeed.
		movementSpeed = baseMovementSpeed*(0.5f + 0.3f*Random.value);
		return b;
	}

    public override void IncreaseSpeed(float m)
    {
        // Gives 0.7m to 0.8m of baseMovementSpeed; for example, m = 2 yields 1.4 to 1.6 times the
        // base.
        movementSpeed = baseMovementSpeed * (m * 0.7f + m * 0.1f * Random.value);
    }
	
	protected override void AnimateMovement() {
		// Only advances the counter by horizontal speed; localScale is left to CalculateVelocity
		// and AnimateAttack.
		animationCounter += (Mathf.Abs (xIT) + Mathf.Abs (zIT))*animationRate;
	}

	protected override void AnimateAngle() {
		// While attacking with actionCounter left, it turns toward the target at rate 13.
		// Otherwise it faces its velocity at rate 7 on the ground and keeps its heading in the
		// air.
		if (actionType == ActionType.Attacking) {
			//turn to target;
			if (actionCounter>0) {
				float enemyAngle = Math.GetAngle (-xDiff, zDiff) / Mathf.PI * 180 - 90;
				yEuler = Mathf.LerpAngle(yEuler, enemyAngle, t*13);
				transform.eulerAngles = new Vector3 (xEuler, yEuler, zEuler);
			} else {
				transform.eulerAngles = new Vector3 (xEuler, transform.eulerAngles.y, zEuler);
			}
		} else {
			if (y <= yHeight) {
				float enemyAngle = Math.GetAngle (-xIT, zIT) / Mathf.PI * 180 - 90;
				yEuler = Mathf.LerpAngle(yEuler, enemyAngle, t*7);
				transform.eulerAngles = new Vector3 (xEuler, yEuler, zEuler);
			} else {
				transform.eulerAngles = new Vector3 (xEuler, yEuler, zEuler);
			}
		}
	}

	protected override void AnimateAttack () {
		
		transform.localScale = new Vector3 (xScale * 0.8f , yScale * 0.8f , zScale * 1.45f);
		
		// Horizontal launch speed is 1.45 times movementSpeed clamped to 3..10; for example,
		// movementSpeed 4 gives 5.8, and 1 gives the floor of 3. Upward speed is 13.
		Vector2 target = Math.Point2OnCircle (transform.eulerAngles.y/180*Mathf.PI, Mathf.Clamp(movementSpeed*1.45f, 3,10));
		
		xI = target.x;
		zI = target.y;
		yI = 13;
		y += yScale*0.2f;
	}
	
	protected override void AnimatePanicAngle() {
		// Uses the same turning rules as AnimateAngle.
		if (actionType == ActionType.Attacking) {
			//turn to target;
			if (actionCounter>0) {
				float enemyAngle = Math.GetAngle (-xDiff, zDiff) / Mathf.PI * 180 - 90;
				yEuler = Mathf.LerpAngle(yEuler, enemyAngle, t*13);
				transform.eulerAngles = new Vector3 (xEuler, yEuler, zEuler);
			} else {
				transform.eulerAngles = new Vector3 (xEuler, transform.eulerAngles.y, zEuler);
			}
		} else {
			if (y <= yHeight) {
				float enemyAngle = Math.GetAngle (-xIT, zIT) / Mathf.PI * 180 - 90;
				yEuler = Mathf.LerpAngle(yEuler, enemyAngle, t*7);
				transform.eulerAngles = new Vector3 (xEuler, yEuler, zEuler);
			} else {
				transform.eulerAngles = new Vector3 (xEuler, yEuler, zEuler);
			}
		}
	}
	
	protected override void AnimateAngleLurk() {
		
		// Lurking always faces its velocity, turning at the faster rate 13.
		float enemyAngle = Math.GetAngle(-xIT, zIT)/Mathf.PI * 180 - 90;
		yEuler = Mathf.LerpAngle(yEuler, enemyAngle, t*13);
		transform.eulerAngles = new Vector3(xEuler, yEuler, zEuler);
		
	}
	
	protected override void CalculateVelocity() {
		xDiff = xTarget-x;
		zDiff = zTarget-z;
		float angle = Math.GetAngle (-xDiff, zDiff) - Mathf.PI/2;
		
		// The grounded branch runs only when the log is at or below yHeight and not rising.
		if (y <= yHeight && yI <= 0) {
			SlowMovement();
			yEuler = Mathf.LerpAngle(yEuler, angle*180/Mathf.PI, t*12);
			// A negative yI means it just came down, so it snaps to the ground and restarts the
			// wind-up at pitch speed 12.
			if (yI<0) {
				yI = 0;
				y = yHeight;
				xEulerI = 12;
			} else {
				// The spring target is yScale times 1 + (-10 - xEuler)/150, so the log squashes as
				// it pitches forward; for example, xEuler 20 targets 0.8 yScale.
				yScaleI += (yScale*(1 + (-10-xEuler)/150) - yScaleCurrent)*t*44*speedM;
				yScaleI *= (1-t*speedM*5);
				yScaleCurrent += yScaleI*t*speedM;
				// Pitch speed accelerates each frame, clamped to 12..320 degrees per second.
				xEulerI = Mathf.Clamp(xEulerI + t*speedM*127*bounceDelaySpeedM, 12, 320);
				xEuler += t*xEulerI * speedM;
				// Between -22 and 25 degrees of pitch it creeps along yEuler; past 25 it hops.
				if (xEuler > -22 && xEuler < 25) {
					Vector2 jumpDirection = Math.Point2OnCircle(yEuler/180*Mathf.PI, movementSpeed);
					xI += jumpDirection.x*1*t ;
					zI += jumpDirection.y*1*t ;
				} else if (xEuler > 25) {
					Hop ();
				}
				transform.localScale = new Vector3(xScale, yScaleCurrent, zScale);
			}
		} else {
			// Airborne, horizontal speed decays and the spring targets 0.5 yScale plus 0.07 per
			// unit of vertical speed; for example, yI 12 targets 1.34 yScale.
			xI *= 1-t;
			zI *= 1-t;
			yScaleI += (yScale*(0.5f+Mathf.Abs(yI)*0.07f) - yScaleCurrent)*t*50;
			yScaleI *= (1-t*10);
			yScaleCurrent += yScaleI*t;
			transform.localScale = new Vector3(xScale, yScaleCurrent, zScale);
			
			if (y <= yHeight) {
				yI = 0;
				y = yHeight;
				xEulerI = 5;
			}
		}
	}
	
	/// <summary>
	/// Damps horizontal speed by t*6 per frame. It is virtual, so a subclass can change ground
	/// friction.
	/// </summary>
	protected virtual void SlowMovement() {
		xI *= 1-t*6;
		zI *= 1-t*6;
	}
	
	protected virtual void Hop () {
		// Launches with upward speed 12, a fast pitch spin and a height-stretch impulse.
		// Horizontal velocity is set to movementSpeed along yEuler, and dist becomes the target
		// distance less 0.3 of that speed.
		yI = 12;
		xEulerI = 35;
		yScaleI = 4;
		Vector2 jumpDirection = Math.Point2OnCircle(yEuler/180*Mathf.PI, movementSpeed);
		dist = Mathf.Sqrt(xDiff*xDiff + zDiff*zDiff) - movementSpeed*0.3f;
		xI = jumpDirection.x ;
		zI = jumpDirection.y ;
	}
	
	protected override void AnimateAirTime() {
		// Gravity is 60 per second squared. While airborne, pitch equals 3 times vertical speed;
		// for example, yI 12 gives 36 degrees.
		if (yI > 0) {
			yI -= 60*t;
			y += yI*t;
			xEuler = yI*3;
		} else if (y > yHeight) {
			yI -= 60*t;
			y += yI*t;
			if (y <= yHeight) {
				yI = 0;
				y = yHeight;
				// On landing, pitch speed 180 and a spring kick of -2 give the impact squash
				// before the next wind-up.
				xEulerI = 180;
				yScaleI = -2;
			} else {
				xEuler = yI*3;
			}
		}
	}
	
}
