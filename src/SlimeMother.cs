/*
 * Adds no fields or behaviour to Minion.
 */
using UnityEngine;

public class SlimeMother : Minion {
}
