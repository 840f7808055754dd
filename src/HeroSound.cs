/*
 * Holds lists of audio clips for a hero's events, such as greetings, item reactions, hurt, death,
 * shield and respawn. The lists are assigned as public component fields. Each list starts as an
 * empty array rather than null, so an event left unassigned simply has no clips.
 */
using UnityEngine;

[AddComponentMenu("Sound/Hero Sounds")]
public class HeroSound : MonoBehaviour {
	public AudioClip[] greeting = new AudioClip[0];
	public AudioClip[] niceItem = new AudioClip[0];
	public AudioClip[] worried = new AudioClip[0];
	public AudioClip[] bigBadguy = new AudioClip[0];
	public AudioClip[] bored = new AudioClip[0];
	public AudioClip[] levelUp = new AudioClip[0];
	public AudioClip[] hurt = new AudioClip[0];
	public AudioClip[] death = new AudioClip[0];
	public AudioClip[] dodge = new AudioClip[0];
	public AudioClip[] footsteps = new AudioClip[0];
	public AudioClip[] energySuck = new AudioClip[0];
	public AudioClip[] shield = new AudioClip[0];
	public AudioClip[] reflect = new AudioClip[0];
	public AudioClip[] respawn = new AudioClip[0];
	public AudioClip[] energyWave = new AudioClip[0];


}
