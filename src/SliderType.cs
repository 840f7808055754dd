using UnityEngine;

/// <summary>
/// Types of slider in the game
/// </summary>
public enum SliderType
{
	/// <summary>
	/// Zero is MusicSlider, so a default field refers to the music slider.
	/// </summary>
	MusicSlider = 0,
	EffectsSlider = 1,
}
