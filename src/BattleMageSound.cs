/*
 * Adds a charge-up clip list, empty by default, to the hero sound set.
 */
using UnityEngine;

[AddComponentMenu("Sound/Battle Mage Sounds")]
public class BattleMageSound : HeroSound {
	
	public AudioClip[] ChargeUp = new AudioClip[0];

}
