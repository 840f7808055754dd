/*
 * Button that, after Jump is called, bounces its sprite along z for 1.5 seconds and then snaps
 * back to its stored position.
 */
using UnityEngine;
using System;

public class ButtonJump : ButtonSimple {

	private bool jump = false;
	private float jumpCounter = 0;
	private float zMax = 3f;
	
	protected override void Setup() {
		base.Setup();
		moveIn = false;
		enterTime = 0.2f;
	}
	
	protected override void Update()
    {
		base.Update();
		if (jump) {
			jumpCounter += Time.deltaTime;
			// Decaying bounce: |sin(4πt)| peaks every 0.25 s; at t = 0.125 with zMax 0.33, z =
			// 0.33 * e^-0.5 ≈ 0.2.
			float z = zMax * Mathf.Exp(-4f * jumpCounter) * Mathf.Abs((float)Math.Sin(4f * Mathf.PI * jumpCounter));
			if (jumpCounter >= 1.5f) {
				jump = false;
				transform.position = position;
			} else {
				transform.position = new Vector3(position.x, position.y, position.z - z);
			}
		}
	}
	
	public void Jump(float z) {
		jump = true;
		zMax = z;
		jumpCounter = 0;
	}
}
