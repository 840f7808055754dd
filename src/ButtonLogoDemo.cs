/*
 * Demo-only logo button: full builds force it inactive from Awake, OnEnable, Start and Disappear,
 * and skip its Appear animation.
 */
using UnityEngine;

public class ButtonLogoDemo : ButtonSimple {
	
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
        // After the disappear animation the object stays active only in demo builds.
        gameObject.SetActiveRecursively(Platform.isDemo);
	}
	
	void Start () {
		gameObject.SetActiveRecursively(Platform.isDemo);		
	}
	
	
	public override void Activate() {
		
	}
}
