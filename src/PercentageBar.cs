/*
 * Shows a value from 0 to 1 by clipping its sprite to that fraction of its full size, vertically
 * or horizontally. Value starts an animated change that Process advances each frame; DirectValue
 * jumps to the new value at once.
 */
using UnityEngine;

/// <summary>
/// PercentageBar.cs
/// 
/// A control that represents a simple linear percentage bar that can be transitioned from one value to
/// another smoothly.
/// </summary>

public class PercentageBar : SpriteControl 
{
	private bool _isTransitioning = false;
	
	public bool isVertical = true;
	public float valueTransitionSpeed = 1.0f;
	
	private float _currentValue = 1.0f;
	private float _value = 1.0f;
	
	// ****************************************************************
	// Core
	
	protected override void Awake()
	{
		base.Awake ();
		
		// The full size is taken from the sprite's pixel dimensions at Awake, and every later
		// fraction is of these.
		position.width = sprite.pixelDimensions.x;
		position.height = sprite.pixelDimensions.y;
		
		UpdateBarSize( 1.0f );
	}
	
	// Ignore layout
	//
	public override void PerformLayout( Rect availableSpace, float availableDepth, float parentDepth, Vector2 parentTopLeft )
	{
	}
	
	// ****************************************************************
	// Logic
	
	public override void Process (InterfaceRoot root)
	{
		base.Process (root);

		if( _isTransitioning == true )
		{
			if( _value > _currentValue )
			{
				// Moves at valueTransitionSpeed units per second and is capped at the target; e.g.
				// speed 1 going from 1.0 to 0.5 at 0.02 seconds per frame takes 25 frames.
				_currentValue += (valueTransitionSpeed * Time.deltaTime);
				_currentValue = Mathf.Min( _currentValue, _value );
				
				UpdateBarSize( _currentValue );
			}
			else if( _value < _currentValue )
			{
				_currentValue -= (valueTransitionSpeed * Time.deltaTime);
				_currentValue = Mathf.Max( _currentValue, _value );
				
				UpdateBarSize( _currentValue );
			}
			
			if( _value == _currentValue )
			{
				_isTransitioning = false;
			}
		}
	}
	
	private void UpdateBarSize( float value )
	{
		if( isVertical )
		{
			Clip( new Vector2(position.width, position.height * value) );
		}
		else
		{
			Clip( new Vector2(position.width * value, position.height ) );
		}
	}
	
	// ****************************************************************
	// Properties
	
	public float Value 
	{ 
		get { return _value; }
		set 
		{
			value = Mathf.Clamp( value, 0.0f, 1.0f );
			
			if( _value != value )
			{
				_value = value;
				_isTransitioning = true;
			}
		}
	}
	
	public float DirectValue 
	{ 
		get { return _value; }
		set
		{
			value = Mathf.Min( value, 1.0f );
			value = Mathf.Max( value, 0.0f );
			
			// If the new value equals _value nothing happens, even while a transition toward it is
			// still under way.
			if( _value != value )
			{
				_value = value;
				_currentValue = value;
				_isTransitioning = false;
				
				UpdateBarSize( value );
			}
		}
	}
}
