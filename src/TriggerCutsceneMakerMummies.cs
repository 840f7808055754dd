/*
 * Breaks a set of Destroyable objects one at a time at random intervals, with or without the
 * cutscene. CallBack counts the destroyables and sets used, which Update waits for. Update then
 * waits out the inherited one-second delay and breaks objects until cutsceneLength + 1.5 seconds
 * have passed (7.5 with the default length).
 */
using UnityEngine;

[AddComponentMenu("Level Generation/Trigger Maker Cutscene- Mummies")]
public class TriggerCutsceneMakerMummies: TriggerCutsceneMaker {
	
	public Destroyable[] destroyables;
	public bool doCutscene = true;
	
	protected float breakCounter;
	protected float breakRate = 0.33f;
	
	protected int destroyablesLeft = 1;
	
	
	protected override void Update(){
		if (used){
			t = Mathf.Clamp(Time.deltaTime, 0, 0.0334f);
			if (delay > 0){
				delay -= t;
				// This Director check runs only once, as the delay reaches zero. If neither
				// mummies nor maggots can appear, the component stops before breaking anything.
				if (delay <= 0 && Director.GetMummyChance() <= 0 && Director.GetMaggotChance() <= 0){
					enabled = false;
				}
			} else {
				counter += t;
				if (counter < cutsceneLength+1.5f){
					breakCounter += t;
					if (breakCounter >= breakRate){
						// Subtracting between 0.6 and 1.6 times breakRate leaves a random gap of
						// about 0.2 to 0.53 s before the next break.
						breakCounter-= breakRate*0.6f+breakRate*Random.value;
						int destroyablesToUse = destroyablesLeft;
						bool done = true;
						// Makes up to destroyablesLeft random picks per break, and an empty slot
						// wastes a pick. A filled slot is always removed and counted, but only one
						// that can hold a mummy or maggot is used, which ends the loop. So each
						// break uses at most one object.
						while(destroyablesToUse>0 && done){
							destroyablesToUse--;
							int chosenIndex = Random.Range(0, destroyables.Length); 
							if (destroyables[chosenIndex] != null){
								if (destroyables[chosenIndex].canHaveMummy || destroyables[chosenIndex].canHaveMaggot){
									destroyables[chosenIndex].Use();
									done = false;
								}
								
								destroyablesLeft--;
								destroyables[chosenIndex] = null;
							}
						}
					}
				} else {
					enabled = false;
				}
			}
		}
	}
	
	public override bool CallBack(){
		// An empty array gives zero here, so Update never picks anything.
		destroyablesLeft = destroyables.Length;
		if (doCutscene){
			return base.CallBack();
		} else {
			enabled = true;
			used = true;
			return true;
		}
	}
}
