/*
 * Names the particle kinds Fire, Magic, Ice and Electricity, with None at 0 as default.
 */
using UnityEngine;

public enum ParticleType
{
	None = 0,
	Fire = 1,
	Magic = 2,
	Ice = 3,
	Electricity = 4,
}
