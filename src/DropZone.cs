/*
 * Checks each frame whether a touch or mouse drag is over this control and, if the drop validation
 * passes, registers it with the root as the valid drop zone; the root later delivers the drop
 * through DoDrop.
 */
using UnityEngine;

public class DropZone : Control 
{
	/// <summary>
	/// Subscribers decide whether a dragged payload may land here; with no subscriber every payload
	/// is accepted.
	/// </summary>
	public delegate bool ValidateDropDelegate( object dropData );
	public event ValidateDropDelegate ValidateDrop;
	
	public delegate void HandleDropDelegate( object dropData );
	public event HandleDropDelegate HandleDrop;
	
	
	
	public DropZone()
	{
	}
	
		// ****************************************************************
	// Logic
	
	public override void Process (InterfaceRoot root)
	{
		base.Process (root);	
		
		if( IsEnabled == true && root.HasOtherValidDropZone( this ) == false )		// Don't do secondary checks if we have already found one
		{
			foreach( Touch touch in Input.touches )
			{
				// The first dragging touch found outside deregisters and returns before the mouse
				// is checked; a touch inside that fails validation lets the loop go on to the next
				// touch.
				if( root.IsDraggingTouch( touch.fingerId ) == true )
				{
					bool pointContained = ContainsPoint( root.GetTouchWorldPosition( touch ) );			
					
					if( pointContained == true )
					{
						if( OnValidateDrop( root.DragData ) == true )
						{
							root.RegisterValidDropZone( this );
							return;
						}
					}
					else
					{
						root.DeregisterDropZone( this );
						return;
					}
				}
			}
			
			if( root.CheckMouse == true && root.IsDraggingMouse == true )
			{
				bool pointContained = ContainsPoint( root.MouseWorldPosition );
				
				if( pointContained == true )
				{
					if( OnValidateDrop( root.DragData ) == true )
					{
						root.RegisterValidDropZone( this );
					}
				}
				else
				{
					root.DeregisterDropZone( this );
				}
			}
		}
		return;
	}
		
	// ***************

	public void DoDrop( object dragData )
	{
		OnHandleDrop( dragData );
	}
	
	// ***************

	private bool OnValidateDrop( object dropData )
	{
		if( ValidateDrop != null )
		{
			return ValidateDrop( dropData );
		}
		return true;
	}
	
	private void OnHandleDrop( object dropData )
	{
		if( HandleDrop != null )
		{
			HandleDrop( dropData );
		}
	}
}
