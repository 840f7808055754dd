/*
 * A hopping minion. On the ground, CalculateVelocity winds the pitch, and past 25 degrees it jumps
 * toward the target with upward speed 5. AnimateAirTime applies gravity of 40 and sets pitch to 7
 * times vertical speed, and AnimateMovement wobbles height and length in opposite phase. Debug
 * messages trace each phase of the hop.
 */
using UnityEngine;

public class MinionLogZoomZoom : Minion
{
	protected override void AnimateMovement() {
		animationCounter += (Mathf.Abs (xIT) + Mathf.Abs (zIT))*animationRate;
		
		// Height swings between 0.89 and 1.01 of yScale, while length swings by 6 percent in
		// opposite phase, both paced by distance moved.
		transform.localScale = new Vector3 (xScale, yScale * 0.95f + yScale*0.06f*Math.Sin(animationCounter), zScale + zScale*0.06f*Math.Sin(animationCounter-Mathf.PI));
	}
	
	protected override void AnimateAngle() {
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
			// Outside attacks it turns slowly toward its velocity, at rate 4.
			float enemyAngle = Math.GetAngle (-xIT, zIT) / Mathf.PI * 180 - 90;
            yEuler = Mathf.LerpAngle(yEuler, enemyAngle, t * 4);
			transform.eulerAngles = new Vector3 (xEuler, yEuler, zEuler);
		}
	}
	
	protected override void CalculateVelocity() {
		xDiff = xTarget-x;
		zDiff = zTarget-z;
		float angle = Math.GetAngle (-xDiff, zDiff) - Mathf.PI/2;
		
		if (y <= yHeight && yI <= 0) {
			xI *= 1-t*6;
			zI *= 1-t*6;
			
			if (yI<0) {
				Debug.Log ("Hit Ground "+ xEulerI + " xEuler "+xEuler);
				yI = 0;
				y = yHeight;
				// Landing sets pitch speed to -5, so pitch dips briefly before winding forward
				// again.
				xEulerI = -5;
			} else {
				if (xEuler < 0) {
					Debug.Log ("Winding "+xEulerI + " xEuler "+xEuler + "  zEuler " + zEuler + " yEuler " + yEuler);
				}
				xEulerI = Mathf.Clamp(xEulerI + t*127, -5, 220);
				xEuler += t*xEulerI;
				if  (xEuler > 25f) {
					
					Debug.Log ("Jump ");
					yI = 5;
					xEulerI = 35;
					// Unlike MinionLog's Hop, the jump heads along angle, the direction to the
					// target, not the facing.
					Vector2 target1 = Math.Point2OnCircle(angle, movementSpeed);
					dist = Mathf.Sqrt(xDiff*xDiff + zDiff*zDiff) - movementSpeed*0.3f;
					xI = target1.x;
					zI = target1.y;
				} 
			}
		} else {
			xI *= 1-t;
			zI *= 1-t;
			Debug.Log ("Jumping yI "+yI + " y "+y + "  xEuler "+xEuler);
			
			if (y <= yHeight) {
				Debug.Log ("Hit Ground "+ xEulerI + " xEuler "+xEuler);
				yI = 0;
				y = yHeight;
				xEulerI = 5;
			}
		}
	}
	
	protected override void AnimateAirTime() {
		// Acts only above yHeight; for example, yI 5 gives 35 degrees of pitch, and landing clamps
		// y back to yHeight.
		if (y > yHeight) {
			yI -= 40*t;
			y += yI*t;
			if (y <= yHeight) {
				yI = 0;
				y = yHeight;
			} else {
				xEuler = yI*7;
			}
		}
	}
	
}
