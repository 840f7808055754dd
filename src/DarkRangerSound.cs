/*
 * Adds the Dark Ranger's arrow-drawing clips to the shared hero sounds; empty by default.
 */
using UnityEngine;

[AddComponentMenu("Sound/Dark Ranger Sounds")]
public class DarkRangerSound : HeroSound
{
	public AudioClip[] DrawArrow = new AudioClip[0];
}
