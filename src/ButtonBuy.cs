/*
 * Demo-only purchase button: in full builds Awake, OnEnable, Start and Disappear all force its
 * object inactive, and Appear does nothing.
 */
using UnityEngine;

public class ButtonBuy : ButtonSimple {
	
	override public void Awake() {
        base.Awake();
        
        if(!Platform.isDemo){
          gameObject.SetActiveRecursively(false);
        }
    }

    void OnEnable() {
        if(!Platform.isDemo){
          gameObject.SetActiveRecursively(false);
        }
    }
	
	public override void Appear() {
		if(Platform.isDemo){
          base.Appear();
        }
	}
	
	public override void Disappear() {
		base.Disappear();
        gameObject.SetActiveRecursively(Platform.isDemo);
	}
	
	void Start () {
		gameObject.SetActiveRecursively(Platform.isDemo);		
	}
	
	
	/// <summary>
	/// Records a checkpoint, opens the store page, then loads the platform's main menu scene.
	/// </summary>
	public override void Activate() {
		TestFlight.PassCheckpoint("Pressed buy button");
		Application.OpenURL(Platform.appStoreURL);
		Application.LoadLevel(Platform.MainMenuScene);
	}
}
