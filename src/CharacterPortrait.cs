/*
 * A portrait that registers with the end-of-adventure controller if one exists and slides in from
 * 100 units to the right while fading in. On Fade it stops child particle emitters, fades out
 * quickly and then deactivates.
 */
using UnityEngine;

public class CharacterPortrait : MonoBehaviour {
	
	private bool fading;
	private float fadeCounter;
	private Vector3 startPos;
	private Sprite sprite;
	void Awake(){
		startPos = transform.position;
		sprite = GetComponent<Sprite>();
		EndAdventureController endVictoryC = FindObjectOfType(typeof(EndAdventureController)) as EndAdventureController;
		if (endVictoryC != null) {
			endVictoryC.RegisterCharacterPortrait(this);
		}
	}
	
	void Update () {
		if (!fading){
			if(fadeCounter<1){
				// Fading in takes about 0.67 s; fading out at speed 10 takes about 0.1 s.
				fadeCounter += Time.deltaTime*1.5f;
				if(fadeCounter>= 1){
					fadeCounter = 1;
				}
				sprite.SetColor(new Color(1,1,1,fadeCounter));
				transform.position = startPos + Vector3.right*(1-fadeCounter)*100;
			}
		}else{
			if(fadeCounter>0){
				fadeCounter -= Time.deltaTime*10;
				if(fadeCounter<= 0){
					fadeCounter = 0;
					gameObject.active = false;
				}else{
					sprite.SetColor(new Color(1,1,1,fadeCounter));
				}
			}
		}
		
	}
	
	
	public void Fade(){
		for(int i =0; i< transform.childCount; i++){
			if(transform.GetChild(i).particleEmitter!=  null){
				transform.GetChild(i).particleEmitter.emit = false;
			}
		}
		fading = true;
		// With nothing faded in yet, the fading branch in Update never deactivates the object, so
		// it is done here.
		if(fadeCounter == 0){
			gameObject.active = false;
		}
	}
	
	public void SetPosition(Vector3 pos){
		transform.position = pos;
		startPos = pos;
	}
}
