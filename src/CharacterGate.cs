/*
 * Moves the gate downward once Open is called and plays its open sound; calls made while it is
 * already descending are ignored.
 */
using UnityEngine;

public class CharacterGate : MonoBehaviour {
	
	protected bool decending;
	protected float yI;
	public AudioClip openSound;
	public AudioClip closeSound;
	protected Sound sound;
	
	private void Awake() {
		sound = FindObjectOfType(typeof(Sound)) as Sound;
	}
	
	public void Open() {
		if (!decending) {
			yI = -1.6f;
			decending = true;
			sound.PlaySoundEffect(openSound, 0.2f);
		}
	}
	
	private void Update () {
		if (decending) {
			// Eases the speed from -1.6 toward 8 units per second at a rate of 2 per second, so
			// the gate rises briefly and then sinks ever faster.
			yI = yI*(1f-Time.deltaTime*2f) + 8f*Time.deltaTime*2f;
			transform.position = transform.position - Vector3.up*yI*Time.deltaTime;
		}
	}
	
}
