/*
 * Holds sound clips for each category, set in the inspector and found under Sound/NPC Sounds. It
 * has no behaviour of its own.
 */
using UnityEngine;

[AddComponentMenu("Sound/NPC Sounds")]
public class NPCSounds : MonoBehaviour
{
	public AudioClip[] greetings; 
	public AudioClip[] antics;
	public AudioClip[] annoyed;
	public AudioClip[] freeing;
	public AudioClip[] unavailable;
	public AudioClip[] activateEffect;
}
