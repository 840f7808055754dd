/*
 * A control that does nothing in PerformLayout, so layout passes never move or resize it.
 */
using UnityEngine;

public class Panel : Control 
{
	public Panel()
	{
	}		
	
	// ****************************************************************
	// LAYOUT
	// ===========================================================

	public override void PerformLayout( Rect availableSpace, float availableDepth, float parentDepth, Vector2 parentTopLeft)
	{
	}
}
