/*
 * Adds WaveObject to the Effect menu as Wave Object Fire, with no added members.
 */
using UnityEngine;

[AddComponentMenu("Effect/Wave Object Fire")]
public class WaveObjectFire : WaveObject {
}
