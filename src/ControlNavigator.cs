/*
 * Moves a single selection among a fixed set of ControlHighlighters using the D-pad. Start hides
 * every entry and selects the default if it is usable. Each frame, Update replaces a selection
 * that is missing, unusable or no longer visible, and otherwise steps to the nearest usable entry
 * lying in the pressed direction. Select keeps at most one highlighter shown.
 */
using UnityEngine;

public class ControlNavigator : MonoBehaviour {
	public ControlHighlighter[] selectables;
	public ControlHighlighter defaultSelection;
	
	private ControlHighlighter currentSelection;
	
	// Use this for initialization
	void Start () {
		foreach (ControlHighlighter highlighter in selectables) {
			highlighter.Hide();
		}
		
		if (defaultSelection != null && defaultSelection.selectable) {
			Select (defaultSelection);
		}
	}
	
	void Select (ControlHighlighter toSelect) {
		if (currentSelection != null) {
			currentSelection.Hide ();
		}
		if (toSelect) {
			Debug.Log ("Made new selection");
			toSelect.Show ();
		}

		currentSelection = toSelect;
	}
	
	/// <summary>
	/// Returns the first usable entry, but a later usable entry that is already visible replaces
	/// one that is not; null when none is usable.
	/// </summary>
	ControlHighlighter FindBestSelection () {
		ControlHighlighter result = null;
		
		foreach (ControlHighlighter selectable in selectables) {
			if (selectable.selectable) {
				if (result == null) {
					result = selectable;
				} else {
					if (selectable.visible && !result.visible) {
						result = selectable;
					}
				}
			}
		}
		
		return result;
	}
	
	// Update is called once per frame
	void Update () {
		if (currentSelection) {
			if (!currentSelection.selectable || !currentSelection.visible) {
				Debug.Log("Current selection is not selectable, finding another");
				Select(FindBestSelection ());
			} else {
				Vector2 direction = XperiaPlay.GetDPadDown();

				if (direction != Vector2.zero) {
					// A horizontal press on a slider is left to the slider's own Update, so only
					// vertical presses move away from it.
					if (!currentSelection.usesHorizontalMovement || direction.y != 0) {
						ControlHighlighter bestMatch = null;
						float matchDistance = 0;
						
						foreach (ControlHighlighter newSelection in selectables) {
							if (newSelection != null && newSelection != currentSelection && newSelection.selectable) {
								Vector3 newDir = newSelection.transform.position - currentSelection.transform.position;
								// A dot product above 0.5 keeps candidates within 60 degrees of a
								// unit direction; among those, the closest wins.
								if (Vector3.Dot (newDir.normalized, direction) > 0.5f) {
									float newDist = newDir.magnitude;
								
									if (bestMatch == null || newDist < matchDistance) {
										bestMatch = newSelection;
										matchDistance = newDist;
									}
								}
							}
						}
						
						if (bestMatch != null) {
							Select (bestMatch);
						}
					}
				}
			}
		} else {
			Select (FindBestSelection());
		}
	}
}
