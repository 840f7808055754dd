/*
 * Wraps a SpriteText component on the same object as a control: Awake fetches it and the
 * MeshRenderer, and Alpha, IsVisible and Text are passed straight to it. Base layout is ignored.
 */
using UnityEngine;

/// <summary>
/// SpriteTextControl
/// 
/// Text that displays as image characters in a texture atlas.
/// </summary>

[RequireComponent( typeof(SpriteText) )]
public class SpriteTextControl : Control 
{
	[HideInInspector]
	public SpriteText spriteText;	//automatically gets in Awake()
	private MeshRenderer _renderer;						//automatically gets in Awake()
	
	// ****************************************************************
	// Core
	
	protected override void Awake()
	{
		base.Awake();
		
		spriteText = GetComponent<SpriteText>();	
		_renderer = GetComponent<MeshRenderer>();	
	}
	
	// Ignore base layout
	public override void DoLayout( Rect availableArea )
	{
	}
	
	/// <summary>
	/// Moves the transform by the offset for the current alignment, e.g. a 200 by 100 area with
	/// BottomRight adds (200, -100); the shift adds to the current position, so each call moves the
	/// text again.
	/// </summary>
	private void OffsetTextForAlignment( Rect availableArea )
	{
		
		Vector2 offset = Vector2.zero;		
		
		switch( spriteText.Alignment )
		{
		// *** Top
		case Alignment.TopLeft:
			offset.x = 0.0f;
			offset.y = 0.0f;
			break;
		case Alignment.TopCenter:
			offset.x = availableArea.width / 2.0f;
			offset.y = 0.0f;
			break;
		case Alignment.TopRight:
			offset.x = availableArea.width;
			offset.y = 0.0f;
			break;
		
		// *** Middle
		case Alignment.MiddleLeft:
			offset.x = 0.0f;
			offset.y = -(availableArea.height / 2.0f);
			break;
		case Alignment.MiddleCenter:
			offset.x = availableArea.width / 2.0f;
			offset.y = -(availableArea.height / 2.0f);
			break;
		case Alignment.MiddleRight:
			offset.x = availableArea.width;
			offset.y = -(availableArea.height / 2.0f);
			break;
			
		// *** Bottom			
		case Alignment.BottomLeft:
			offset.x = 0.0f;
			offset.y = -availableArea.height;
			break;
		case Alignment.BottomCenter:
			offset.x = availableArea.width / 2.0f;
			offset.y = -availableArea.height;
			break;
		case Alignment.BottomRight:
			offset.x = availableArea.width;
			offset.y = -availableArea.height;
			break;
		}
			
		transform.position = new Vector3( transform.position.x + offset.x,
								transform.position.y + offset.y,
								transform.position.z );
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
					
				// The SpriteText receives the value only when it differs from the stored alpha.
				spriteText.Alpha = base.Alpha;
			}
		}
	}
	
	/// ** Override ** Whether the control and it's children are visible
	
	public override bool IsVisible 
	{
		get { return base.IsVisible; }
		set
		{
			if( base.IsVisible != value )
			{
				base.IsVisible = value;
				
				// While spriteText is still null, the component is fetched here and Setup is
				// called on it before its visibility is set.
				if( spriteText != null )
				{
					spriteText.IsVisible = base.IsVisible;
				}
				else
				{
					spriteText = GetComponent<SpriteText>();
					spriteText.Setup();
					spriteText.IsVisible = base.IsVisible;					
				}
			}
		}
	}
	
	/// <summary>
	/// Reads and writes go straight to spriteText with no null check, so it must already have been
	/// filled by Awake or the IsVisible setter.
	/// </summary>
	public string Text { 
		get { return spriteText.Text; } 
		set {
			spriteText.Text = value;
		
		}
	}
}
