/*
 * Names device platforms, with iPad at 0 as the default and Unknown last at 5.
 */
using UnityEngine;

public enum PlatformType
{
	iPad = 0,
	iPhone = 1,
	XperiaPlay = 2,
	AndroidPhone = 3,
	OUYA = 4,
	Unknown = 5
}
