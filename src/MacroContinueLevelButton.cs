/// <summary>
/// A button that calls the map controller's Continue when pressed, entering with a fade-in over
/// 0.4.
/// </summary>
public class MacroContinueLevelButton: ButtonSimple {
	
	public MacroMapController mapController;
	
	public void Awake(){
		ActivationMethod += Pressed;
		base.Awake();
	}
	
	protected override void Setup(){
		fadeIn = true;
		moveIn = false;
		entering = false;
		enterCounter = 0.01f;
		enterTime = 0.4f;
	}
	
	private void Pressed(){
		// mapController has to be assigned, or pressing throws a NullReferenceException.
		mapController.Continue();
	}
}
