/*
 * Per-touch state: the Touch, a moved flag, start point, colliders.
 */
using System.Collections.Generic;
using UnityEngine;

public class Finger {
	public Touch touch;
	public bool moved;
	public Vector3 startPosition = Vector3.zero;
	public List<Collider> colliders = new List<Collider>();
}
