/*
 * Toggles damage texts on finger release and saves the choice. The button is highlighted while
 * texts are off, and a press previews the opposite look until it ends or is cancelled.
 */
using UnityEngine;

public class ButtonDamageText : ButtonSimple
{
	bool isOn;
	
	protected override void Setup ()
	{
		base.Setup ();
		
		isOn = OptionsController.GetDamageTextsOn();
		
		if (!isOn)
			Hilight();
	}
		
	public override void FingerBegin ()
	{
		if (!isOn) 
			Unhilight();
		else Hilight();
	}
	
	public override void FingerEnd ()
	{
		isOn = !isOn;
		OptionsController.SetDamageTextsOn( isOn );
		sound.PlaySoundEffect(soundClick, 0.5f);
		
		if (isOn) 
			Unhilight();
		else Hilight();
	}
	
	public override void FingerCancel ()
	{
		if (isOn) 
			Unhilight();
		else Hilight();
	}
	
}
