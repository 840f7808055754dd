/*
 * Swaps a sprite between two atlas positions: the lower-left pixel it has at Awake, restored by
 * Unhilight, and hilightLowerLeftPixels, shown by Hilight.
 */
using UnityEngine;

/// <summary>
/// A sprite with hilight and unhilight picture behaviour
/// </summary>

[RequireComponent( typeof(Sprite) )]
public class SpriteControlFeedback : SpriteControl 
{
	public Vector2 hilightLowerLeftPixels;
	
	private Vector2 unhilightLowerLeftPixels;
	
	// ****************************************************************
	// Core
	
	protected override void Awake()
	{
		base.Awake();
		
		// The sprite is looked up again if the base Awake left it null.
		if( sprite == null )
		{
			sprite = GetComponent<Sprite>();
		}

		unhilightLowerLeftPixels = sprite.lowerLeftPixel;
	}

	// ****************************************************************
	// Methods
	
	public void Hilight()
	{
		sprite.SetLowerLeftPixel( hilightLowerLeftPixels );
	}
	
	public void Unhilight()
	{
		sprite.SetLowerLeftPixel( unhilightLowerLeftPixels );
	}
}
