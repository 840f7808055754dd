/*
 * Shows one entry of lowerLeftPixels as the sprite's atlas position, chosen by Index, and stays
 * hidden until an index is set or while IsVisible has been set false.
 */
using UnityEngine;

/// <summary>
/// A sprite control who's texture positions are selected from a list
/// </summary>

public class SpriteSelector : SpriteControl 
{
	public Vector2[] lowerLeftPixels;
	
	private int _index = -1;
	private bool _visible = true;
	
	// ****************************************************************
	// Core
	
	protected override void Awake()
	{
		base.Awake();
		
		SelectSprite( _index );
	}
	
	// ***************************
	
	/// ** Override** Visibility
	
	public override bool IsVisible 
	{
		get { return base.IsVisible; }
		set
		{
			_visible = value;
			UpdateVisibility();
		}
	}
	
	private void UpdateVisibility()
	{
		// Starts hidden because _index is -1; the Index setter clamps to at least 0, so once set
		// the selector never returns to -1.
		base.IsVisible = _visible && _index != -1;
	}
	
	// ***************************
	
	private void SelectSprite( int index )
	{
		if( _index != -1 )
		{
			if( lowerLeftPixels != null && lowerLeftPixels.Length > 0 )
			{
				SetLowerLeftPixel( lowerLeftPixels[index] );
			}
		}
		
		UpdateVisibility();
	}
	
	public int Index 
	{ 
		get { return _index; }
		set 
		{
			value = Mathf.Min( value, lowerLeftPixels.Length - 1);
			value = Mathf.Max( value, 0 );
			
			if( _index != value )
			{
				_index = value;
				SelectSprite( _index );
			}
		}
	}
}
