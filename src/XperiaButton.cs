/*
 * Numbers controller buttons 0 to 7, with NullButton at -1 below that range.
 */
using UnityEngine;

public enum XperiaButton
{
	NullButton = -1,
	Start = 0,
	Select = 1,
	Cross = 2,
	Square = 3,
	Triangle = 4,
	LeftShoulder = 5,
	RightShoulder = 6,
	Circle = 7,
}
