/*
 * Lets a hardware key drive a ButtonSimple or Button on the same object. Key down simulates a
 * finger press and key up a release, and a tip for the key is shown while the button is visible.
 */
using UnityEngine;

public class XperiaButtonController : MonoBehaviour
{	
	public XperiaButton shortcutKey = XperiaButton.NullButton; 
	public bool keepInvisible;
	public string tipMessage;
	
	private bool isPressed = false;
	
	ButtonSimple buttonSimple;
	Button button;
	
	void Awake()
	{
		buttonSimple = GetComponent<ButtonSimple>();
		button = GetComponent<Button>();
	}
	
	void OnEnable()
	{
		if (tipMessage != string.Empty && shortcutKey != XperiaButton.NullButton && XperiaControlTips.instance)
			XperiaControlTips.instance.ShowTip( shortcutKey, tipMessage );
	}
	
	void OnDisable()
	{
		if (tipMessage != string.Empty && shortcutKey != XperiaButton.NullButton && XperiaControlTips.instance)
			XperiaControlTips.instance.HideTip( shortcutKey, tipMessage );
		
		if (isPressed) PressCancel();
	}
	
	void PressDown()
	{
		if (buttonSimple != null && buttonSimple.visible)
			buttonSimple.FingerBegin();
				
		if (button != null && button.IsEnabled && button.IsVisible)
			button.SimulatePress(true);
		
		isPressed = true;
	}
	
	void PressUp()
	{
		if (buttonSimple != null && buttonSimple.visible)
			buttonSimple.FingerEnd();
				
		if (button != null && button.IsEnabled && button.IsVisible)
			button.SimulatePress(false);
		
		isPressed = false;
	}
	
	void PressCancel()
	{
		if (buttonSimple != null && buttonSimple.visible)
			buttonSimple.FingerCancel();
		
		isPressed = false;
	}
	
	void Update()
	{
		if (buttonSimple != null) {
			// Calling OnEnable or OnDisable every frame tracks the button's visibility. It shows
			// or hides the tip and cancels a held press once the button turns invisible.
			if (buttonSimple.visible)
				OnEnable();
			else OnDisable();
		}
		
		if (shortcutKey != XperiaButton.NullButton) {
			if (Input.GetKeyDown( XperiaPlay.AsKeyCode(shortcutKey) ) ) 
				PressDown();
			
			// A release is acted on only after a press, so a key lifted without a recorded press
			// does nothing.
			if (isPressed && Input.GetKeyUp( XperiaPlay.AsKeyCode(shortcutKey) ) ) {
				PressUp();
				
			}
		}
	}
	
	void OnPreRender()
	{
		// With keepInvisible set, the renderer is switched off here.
		if (keepInvisible)
			GetComponent<Renderer>().enabled = false;
	}
}
