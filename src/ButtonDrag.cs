/*
 * A horizontal drag handle. While it is held, each frame converts pointer movement to world units,
 * moves the handle, clamps it to the range from SetRange and reports its position as a 0..1
 * fraction through positionChanged.
 */
using UnityEngine;

public class ButtonDrag : ButtonSimple
{
	public delegate void PositionChanged(float val);
	public PositionChanged positionChanged;
	
	public Camera cam;
	
	bool isHeld;
	Vector3 lastWorldPos;
	
	float minX;
	float maxX;
	float range;
	
	public override void FingerBegin ()
	{
		isHeld = true;
		// The pointer is projected at the handle's own depth, so later deltas are measured in the
		// handle's plane.
		lastWorldPos = cam.ScreenToWorldPoint( new Vector3(Input.mousePosition.x, Input.mousePosition.y, (transform.position.z - cam.transform.position.z)) );
	}
	
	public override void FingerEnd ()
	{
		isHeld = false;
	}
	
	public override void FingerCancel ()
	{
		Debug.Log("drag ended");
		isHeld = false;
	}
	
	protected override void Update ()
	{
		base.Update ();
		
		if (isHeld) {
			Vector3 cur = cam.ScreenToWorldPoint( new Vector3(Input.mousePosition.x, Input.mousePosition.y, (transform.position.z - cam.transform.position.z)) );
			float translateX = cur.x - lastWorldPos.x;
			
			ModifyValue( translateX );
			lastWorldPos = cur;
		}
	}
	
	public void ModifyValue( float diffX )
	{
		Vector3 before = transform.localPosition;
		transform.Translate( diffX, 0, 0 );
		
		Vector3 v = transform.localPosition;
		
		if (v.x > maxX) {
			transform.localPosition = new Vector3(maxX, v.y, v.z);
		} else if (v.x < minX) {
			transform.localPosition = new Vector3(minX, v.y, v.z);
		}
		
		// The value is read after clamping, so it stays within 0..1. With minX -1, maxX 1 and v.x 0,
		// the value is 0.5.
		v = transform.localPosition;
		// Nothing is reported when the handle did not move, as when dragging past a limit.
		if (before != v) {
			float finalVal = (v.x - minX) / range;
			positionChanged( finalVal );
		}
	}
	
	public void SetRange(float min, float max)
	{
		minX = min;
		maxX = max;
		// This must be set before dragging, since ModifyValue clamps to these bounds and divides
		// by range.
		range = maxX - minX;
	}
}
