/*
 * Per-enemy pools of audio clips, grouped by situation and assigned in the inspector. Each array
 * defaults to empty, so an unassigned pool has length zero rather than being null.
 */
using UnityEngine;

[AddComponentMenu("Sound/Enemy Sounds")]
public class EnemySound : MonoBehaviour
{
	public AudioClip[] greetings = new AudioClip[0];
	public AudioClip[] attacks = new AudioClip[0];
	public AudioClip[] panics = new AudioClip[0];
	public AudioClip[] idles = new AudioClip[0];
	public AudioClip[] hurts = new AudioClip[0];
	public AudioClip[] moves = new AudioClip[0];
	public AudioClip[] deaths = new AudioClip[0];
	public AudioClip[] special1 = new AudioClip[0];
	public AudioClip[] special2 = new AudioClip[0];
	public AudioClip[] special3 = new AudioClip[0];
	public AudioClip[] speech = new AudioClip[0];
}
