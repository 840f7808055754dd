/*
 * Adds WaveObject to the Effect menu as Wave Object Ice, with no added members.
 */
using UnityEngine;

[AddComponentMenu("Effect/Wave Object Ice")]
public class WaveObjectIce : WaveObject {
}
