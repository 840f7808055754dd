/// <summary>
/// Button kinds: None as the zero default, plus advanced and standard controls.
/// </summary>
public enum ButtonType
{
	None,
	AdvancedControls,
	StandardControls
}
