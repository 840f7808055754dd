/*
 * Resume button shown only in full builds with saved progress; otherwise it is kept inactive and,
 * from Awake, parked off screen.
 */
using UnityEngine;

public class ButtonContinue : ButtonSimple {
	
	public CharacterCameraController characterCamera = null;
	
	/// <summary>
	/// Demo builds never show it, regardless of save data.
	/// </summary>
	private bool shouldShow { get { return Platform.isDemo?false:GameController.CheckSavedProgress(); } }

    override public void Awake() {
        base.Awake();
        if(!shouldShow){
          // Vector3.down * -10 is (0, 10, 0), ten units up.
          transform.position = Vector3.down * -10;
        }
		gameObject.SetActiveRecursively(shouldShow);
    }
	
	public override void Appear() {
		if(shouldShow){
		  base.Appear();
		}
    }
    public override void Disappear() {
        base.Disappear();
		gameObject.SetActiveRecursively(shouldShow);
    }
	
	void Start () {
		gameObject.SetActiveRecursively(shouldShow);
		
	}
	public override void Activate() {
	    characterCamera.GotoResume();
    }
}
