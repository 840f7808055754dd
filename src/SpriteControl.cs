/*
 * Base for controls drawn by a Sprite component on the same object: Awake fetches the sprite and
 * its MeshRenderer, and alpha and visibility changes are pushed onto them. Clip shrinks the sprite
 * and shifts its atlas lower-left pixel so the part kept sits on the anchored edge; ClearClipping
 * restores the values saved by the first Clip. SetLowerLeftPixel and SetPixelDimensions also
 * overwrite those saved values, so later clips measure from them.
 */
using UnityEngine;

/// <summary>
/// SpriteControl
/// Base type for all sprite based controls.
/// </summary>

[RequireComponent( typeof(Sprite) )]
public class SpriteControl : Control 
{
	[HideInInspector]
	public Sprite sprite;						//automatically gets in Awake()
	private MeshRenderer _renderer;						//automatically gets in Awake()
	
	private Vector2 _originalPixelDimensions;
	protected Vector2 _originalLowerLeftPixel;
	
	private bool _isClipping = false;
	private Vector2 _clipSize;
	
	// ********************
	// Core

	protected override void Awake()
	{
		base.Awake();
		
		sprite = GetComponent<Sprite>();	
		_renderer = GetComponent<MeshRenderer>();
	}
	
	
	public override void RebuildSprite()
	{
		base.RebuildSprite();
		
		sprite.Setup();
	}
	
	// ********************
	// Layout
	
	public override void DoLayout( Rect availableArea )
	{
	}
	
	/// <summary>
	/// Example: a 200 by 100 area with MIDDLE_CENTER gives offset (100, -50); CUSTOM matches no
	/// case and leaves the offset at zero.
	/// </summary>
	private void OffsetSpriteForAnchor( Rect availableArea )
	{
		
		Vector2 offset = Vector2.zero;
		
		switch( sprite.anchor )
		{
		// *** Top
		case SpriteRoot.ANCHOR_METHOD.UPPER_LEFT:
			offset.x = 0.0f;
			offset.y = 0.0f;
			break;
		case SpriteRoot.ANCHOR_METHOD.UPPER_CENTER:
			offset.x = availableArea.width / 2.0f;
			offset.y = 0.0f;
			break;
		case SpriteRoot.ANCHOR_METHOD.UPPER_RIGHT:
			offset.x = availableArea.width;
			offset.y = 0.0f;
			break;
		
		// *** Middle
		case SpriteRoot.ANCHOR_METHOD.MIDDLE_LEFT:
			offset.x = 0.0f;
			offset.y = -(availableArea.height / 2.0f);
			break;
		case SpriteRoot.ANCHOR_METHOD.MIDDLE_CENTER:
			offset.x = availableArea.width / 2.0f;
			offset.y = -(availableArea.height / 2.0f);
			break;
		case SpriteRoot.ANCHOR_METHOD.MIDDLE_RIGHT:
			offset.x = availableArea.width;
			offset.y = -(availableArea.height / 2.0f);
			break;
			
		// *** Bottom			
		case SpriteRoot.ANCHOR_METHOD.LOWER_LEFT:
			offset.x = 0.0f;
			offset.y = -availableArea.height;
			break;
		case SpriteRoot.ANCHOR_METHOD.LOWER_CENTER:
			offset.x = availableArea.width / 2.0f;
			offset.y = -availableArea.height;
			break;
		case SpriteRoot.ANCHOR_METHOD.LOWER_RIGHT:
			offset.x = availableArea.width;
			offset.y = -availableArea.height;
			break;
		}
			
		sprite.SetOffset( new Vector3( offset.x, offset.y, 0.0f ) );
	}
	
	// ********************
	// Methods
	
	public void SetLowerLeftPixel( Vector2 lowerLeftPixel )
	{
		_originalLowerLeftPixel = lowerLeftPixel;
		
		if( sprite != null )
		{
			sprite.SetLowerLeftPixel( lowerLeftPixel );
		}
	}
	
	public void SetPixelDimensions( Vector2 dimensions )
	{
		_originalPixelDimensions = dimensions;
		
		if( sprite != null )
		{
			sprite.SetPixelDimensions( dimensions );
		}
	}
	
	public void Clip( Vector2 size )
	{
		// Store original?
		if( _isClipping == false )
		{
			// Saved only on the first Clip, so repeated clips are each measured from the unclipped
			// sprite rather than from the previous clip.
			_originalPixelDimensions = sprite.pixelDimensions;
			_originalLowerLeftPixel = sprite.lowerLeftPixel;
			
			_isClipping = true;
		}
		
		_clipSize = size;
		
		// *** Set sprite dimensions to the clip dimensions
		sprite.SetPixelDimensions( size );
		
		// *** Work out new LLX and LLY based upon current anchor position
		Vector2 lowerLeftPixel = Vector2.zero;
		
		// Top anchors lower y by the whole lost height and middle anchors by half of it; e.g.
		// lower-left (0, 256) and height 64 clipped to 32 gives y 224 for UPPER_LEFT, 240 for
		// MIDDLE_LEFT and 256 for LOWER_LEFT.
		switch( sprite.anchor )
		{
		case SpriteRoot.ANCHOR_METHOD.UPPER_LEFT:
		case SpriteRoot.ANCHOR_METHOD.UPPER_CENTER:
		case SpriteRoot.ANCHOR_METHOD.UPPER_RIGHT:
		case SpriteRoot.ANCHOR_METHOD.CUSTOM:
			lowerLeftPixel.y = _originalLowerLeftPixel.y - (_originalPixelDimensions.y - size.y);
			break;
			
		case SpriteRoot.ANCHOR_METHOD.MIDDLE_LEFT:
		case SpriteRoot.ANCHOR_METHOD.MIDDLE_CENTER:
		case SpriteRoot.ANCHOR_METHOD.MIDDLE_RIGHT:
			lowerLeftPixel.y = _originalLowerLeftPixel.y - ((_originalPixelDimensions.y - size.y) / 2.0f);
			break;
						
		case SpriteRoot.ANCHOR_METHOD.LOWER_LEFT:
		case SpriteRoot.ANCHOR_METHOD.LOWER_CENTER:
		case SpriteRoot.ANCHOR_METHOD.LOWER_RIGHT:
			lowerLeftPixel.y = _originalLowerLeftPixel.y;
			break;
		}
		
		// Left and CUSTOM anchors keep x; centre anchors add half the lost width and right anchors
		// all of it, e.g. width 128 clipped to 96 adds 16 or 32.
		switch( sprite.anchor )
		{
		case SpriteRoot.ANCHOR_METHOD.UPPER_LEFT:
		case SpriteRoot.ANCHOR_METHOD.MIDDLE_LEFT:
		case SpriteRoot.ANCHOR_METHOD.LOWER_LEFT:
		case SpriteRoot.ANCHOR_METHOD.CUSTOM:
			lowerLeftPixel.x = _originalLowerLeftPixel.x;
			break;
			
		case SpriteRoot.ANCHOR_METHOD.UPPER_CENTER:
		case SpriteRoot.ANCHOR_METHOD.MIDDLE_CENTER:
		case SpriteRoot.ANCHOR_METHOD.LOWER_CENTER:
			lowerLeftPixel.x = _originalLowerLeftPixel.x + ((_originalPixelDimensions.x - size.x) / 2.0f);
			break;
			
		case SpriteRoot.ANCHOR_METHOD.UPPER_RIGHT:
		case SpriteRoot.ANCHOR_METHOD.MIDDLE_RIGHT:
		case SpriteRoot.ANCHOR_METHOD.LOWER_RIGHT:
			lowerLeftPixel.x = _originalLowerLeftPixel.x + (_originalPixelDimensions.x - size.x);
			break;
		}
		
		sprite.SetLowerLeftPixel( lowerLeftPixel );
		
		//*** Clip the sprite mesh itself
		sprite.SetSize( size.x, size.y );
		sprite.UpdateUVs();
	}
	
	public void ClearClipping()
	{
		// With no earlier Clip this does nothing; the mesh size is restored from position, not
		// from the saved pixel dimensions.
		if( _isClipping == true )
		{
			// Restore original values
			sprite.SetPixelDimensions( _originalPixelDimensions );
			sprite.SetLowerLeftPixel( _originalLowerLeftPixel );
			
			// Restore mesh
			sprite.SetSize( position.width, position.height );
			sprite.UpdateUVs();
			
			_isClipping = false;
		}
	}
	
	// ********************
	// Properties

	/// **Override** The Alpha Value
	
	public override float Alpha 							//**Override**
	{
		get { return base.Alpha; }
		set
		{
			if( base.Alpha != value )
			{
				base.Alpha = value;
					
				if( sprite != null )
				{
					// Only the alpha channel changes; the sprite's current red, green and blue are
					// kept.
					sprite.SetColor( new Color( sprite.color.r,
						sprite.color.g,
						sprite.color.b,
						base.Alpha ) );
				}
			}
		}
	}
	
	/// ***Override** Whether the control and it's children are visible
	
	public override bool IsVisible 
	{
		get { return base.IsVisible; }
		set
		{
			if( base.IsVisible != value )
			{
				base.IsVisible = value;
				if( _renderer != null )
				{
					// Hiding disables just this object's MeshRenderer.
					_renderer.enabled = base.IsVisible;
				}
			}
		}
	}
}
