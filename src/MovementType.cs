/*
 * Names movement directions, with None at 0 as the default value.
 */
using UnityEngine;

public enum MovementType
{
	None = 0,
	Forwards = 1,
	Backgrounds = 2,
	StrafeLeft = 3,
	StrafeRight = 4,
}
