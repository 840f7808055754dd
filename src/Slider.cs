/*
 * Links a drag handle to the music or effects volume. Start places the handle from the stored
 * volume and subscribes, and each reported 0..1 position becomes the new volume in both the
 * options and Sound.
 */
using UnityEngine;

public class Slider : MonoBehaviour
{
	public Camera cam;       
	public float minX;      
	public float maxX;
	
	public SliderType sliderType;
	public ButtonDrag dragButton;
	
	protected Sound sound; 
	
	void Start()
	{
		float posX = 0.0f;
		float range = maxX - minX;
		
		sound = FindObjectOfType( typeof(Sound) ) as Sound;
		
		switch ( sliderType ) {
			case SliderType.MusicSlider:
				// A volume of 0.25 with minX -1 and maxX 1 places the handle at -0.5. Other slider
				// types leave it at 0.
				posX = minX + OptionsController.musicVolume * range;
				break;
			case SliderType.EffectsSlider:
				posX = minX + OptionsController.effectsVolume * range;
				break;
		}
		
		dragButton.SetRange( minX, maxX );
		dragButton.cam = cam;
		
		dragButton.positionChanged += OnPositionChanged;
		
		dragButton.transform.localPosition = new Vector3(posX, dragButton.transform.localPosition.y, dragButton.transform.localPosition.z);
	}
	
	void OnPositionChanged(float val)
	{
		switch ( sliderType ) {
			case SliderType.MusicSlider:
				OptionsController.musicVolume = val;
				sound.SetMusicVolume( val );
				Debug.Log("music volume: " + Sound.volumeMusic);
				break;
				
			case SliderType.EffectsSlider:
				OptionsController.effectsVolume = val;
				sound.SetEffectsVolume( val );
				Debug.Log("effects volume: " + Sound.volumeEffects);
				break;
		}
		
	}
}
