/*
 * Pairs an ItemSource with a slot number; as a struct it is copied on assignment.
 */
using UnityEngine;

public struct SlotLink
{
	public ItemSource Source;
	public int Slot;
}
