/*
 * Shows the two pillar sprites only while the interface is in inventory or shop mode. Until an
 * interface is found, it searches the scene every frame.
 */
using UnityEngine;
 
public class InventoryPillars : MonoBehaviour
{
	public Sprite left;
	public Sprite right;
	
	private PrpgInterface uiInterface = null;
	
	public void SetVisible( bool visible )
	{
		if ( left ) {
			left.renderer.enabled = visible;
		}
		
		if ( right ) {
			right.renderer.enabled = visible;
		}
	}
	
	public void Update()
	{
		if ( !uiInterface ) {
			uiInterface = FindObjectOfType( typeof(PrpgInterface) ) as PrpgInterface;
		}
		
		if ( uiInterface ) {
			SetVisible( uiInterface.mode == InterfaceMode.Inventory
				|| uiInterface.mode == InterfaceMode.Shop );
		}
	}
}
