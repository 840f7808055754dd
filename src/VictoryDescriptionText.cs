/*
 * Shows a string on a SpriteText, using this object's own one if none was assigned.
 */
using UnityEngine;
 
public class VictoryDescriptionText : MonoBehaviour
{

	public SpriteText spriteText;
	
	public void SetText(string description)
	{
		spriteText.Text = description;
	}
	
	// Use this for initialization
	void Start () {
		if(spriteText == null)
		{
			spriteText = GetComponent<SpriteText>();
		}
	}
	
}
