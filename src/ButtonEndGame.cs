/*
 * A button whose activation loads the platform's victory scene.
 */
using UnityEngine;

public class ButtonEndGame : ButtonSimple 
{
	
	public override void Activate()
	{
		Application.LoadLevel(Platform.VictoryScene);
	}
}
