/*
 * Holds clip arrays for the blade master's actions. Each starts empty, so an unassigned slot is an
 * empty array rather than null.
 */
using UnityEngine;

[AddComponentMenu("Sound/Blade Master Sounds")]
public class BladeMasterSound : HeroSound
{
	public AudioClip[] whirlwind = new AudioClip[0];

	public AudioClip[] jump = new AudioClip[0];

	public AudioClip[] charge = new AudioClip[0];

	public AudioClip[] powerAttack = new AudioClip[0];

	public AudioClip[] swipesSlow = new AudioClip[0];

	public AudioClip[] swipesNormal = new AudioClip[0];

	public AudioClip[] swipesFast = new AudioClip[0];

	public AudioClip[] groundSlam = new AudioClip[0];
}
