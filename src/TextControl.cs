/*
 * A text control that wraps a TextMesh and its MeshRenderer. During layout it shifts its own
 * position so the text sits at the chosen anchor within the available rect. Its Alpha and
 * IsVisible overrides pass changes through to the renderer's material colour and enabled flag.
 * Text writes skip values that are unchanged.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
[RequireComponent(typeof(MeshRenderer))]
public class TextControl : Control
{
	[HideInInspector] 
	public TextMesh textMesh;
	
	public TextAnchor textAnchor;

	private MeshRenderer _renderer;

	private Vector2 _appliedAnchorOffset = Vector2.zero;
	
	protected override void Awake()
	{
		base.Awake();

		textMesh = GetComponent<TextMesh>();

		_renderer = GetComponent<MeshRenderer>();
	}

	public string Text
	{
		get { return textMesh.text; }
		set
		{
			// Assigning only on change avoids rebuilding the mesh when the same string is set
			// every frame.
			if (textMesh.text != value)
			{
				textMesh.text = value;
			}
		}
	}

	public override void DoLayout(Rect availableArea)
	{
		// Before Awake has found the TextMesh, layout does nothing.
		if (textMesh != null)
		{
			OffsetTextForAnchor(availableArea);
		}
	}
	
	/// <summary>
	/// The offset replaces the one applied by the previous call, so calling layout again with the
	/// same area leaves the text at the anchor instead of shifting it further.
	/// </summary>
	private void OffsetTextForAnchor(Rect availableArea)
	{
		Vector2 anchorOffset = Vector2.zero;
		// x grows toward the right edge and y is negative toward the top. For example,
		// MiddleCenter in a 4×2 area gives (2, -1).
		switch (textAnchor)
		{
			case TextAnchor.LowerLeft:
				anchorOffset.x = 0;
				anchorOffset.y = 0;
				break;
			case TextAnchor.LowerCenter:
				anchorOffset.x = availableArea.width / 2.0f;
				anchorOffset.y = 0;
				break;
			case TextAnchor.LowerRight:
				anchorOffset.x = availableArea.width;
				anchorOffset.y = 0;
				break;
			
			case TextAnchor.MiddleLeft:
				anchorOffset.x = 0;
				anchorOffset.y = -(availableArea.height / 2.0f);
				break;
			case TextAnchor.MiddleCenter:
				anchorOffset.x = availableArea.width / 2.0f;
				anchorOffset.y = -(availableArea.height / 2.0f);
				break;
			case TextAnchor.MiddleRight:
				anchorOffset.x = availableArea.width;
				anchorOffset.y = -(availableArea.height / 2.0f);
				break;
			
			case TextAnchor.UpperLeft:
				anchorOffset.x = 0;
				anchorOffset.y = -availableArea.height;
				break;
			case TextAnchor.UpperCenter:
				anchorOffset.x = availableArea.width / 2.0f;
				anchorOffset.y = -availableArea.height;
				break;
			case TextAnchor.UpperRight:
				anchorOffset.x = availableArea.width;
				anchorOffset.y = -availableArea.height;
				break;
		}

		// If (2, -1) was applied before and the anchor is now LowerLeft, the text moves by (-2,
		// +1) back to the base position.
		transform.position = new Vector3(transform.position.x - _appliedAnchorOffset.x + anchorOffset.x,
		                                 transform.position.y - _appliedAnchorOffset.y + anchorOffset.y,
		                                 transform.position.z);
		_appliedAnchorOffset = anchorOffset;
	}

	public override float Alpha
	{
		get { return base.Alpha; }
		set
		{
			if (base.Alpha != value)
			{
				base.Alpha = value;
				if (_renderer != null)
				{
					// Only alpha changes; the material's existing RGB is kept.
					_renderer.material.color = 
						new Color(_renderer.material.color.r, _renderer.material.color.g, _renderer.material.color.b, base.Alpha);
				}
			}
		}
	}

	public override bool IsVisible
	{
		get { return base.IsVisible; }
		set
		{
			if (base.IsVisible != value)
			{
				base.IsVisible = value;
				if (_renderer != null)
				{
					_renderer.enabled = base.IsVisible;
				}
			}
		}
	}
}
