/*
 * A skill-count variant of the gold tally: it spawns skill sparkles and counts the amount down at
 * a fixed rate.
 */
using UnityEngine;

public class VictorySkillsText : VictoryGoldText {
	protected float loseDelay;
	
	protected override void RunLossEffects() {
		coinDelay -= Time.deltaTime;
		if (coinDelay < 0) {
			coinDelay = 0.045f;
			// The sparkle offset grows with the tenth root of the amount. For example, 1024 gives
			// power 2, placing sparkles 37 units left of the text.
			int power = (int)Mathf.Round(Mathf.Pow(goldAmount, 0.1f));
			effectsController.MakeSkillSparkles(transform.position - Vector3.right * (7 + power * 15) + Vector3.back * 53 + Vector3.up);
		}
	}
	
	protected override void LoseGold() {
		loseDelay += Mathf.Clamp(Time.deltaTime, 0, 0.03334f);
		// Counts down once every 0.0667 seconds of clamped time. Ceil makes each step at least 1
		// whenever diff is nonzero.
		if (loseDelay > 0.0667f) {
			loseDelay -= 0.0667f;
			
			goldAmount -= (int)Mathf.Ceil(Mathf.Abs(diff) * Time.deltaTime * 0.4f);
		}
	}
}
