/*
 * Adds WaveObject to the Effect menu as Wave Object Root, with no added members.
 */
using UnityEngine;

[AddComponentMenu("Effect/Wave Object Root")]
public class WaveObjectRoot : WaveObject {
}
