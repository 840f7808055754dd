/*
 * Names shrine kinds, with None at 0 as the default and Energy and Life as the others.
 */
using UnityEngine;

[AddComponentMenu("Usable Objects/Shrine")]
public enum ShrineType
{
	None = 0,
	Energy = 1,
	Life = 2,
}
