/*
 * A trigger carrying a lighting setup that is applied each time it activates. The ambient, ground
 * and enemy light values go to Map.AlterAmbience. Only when changeHeroSkin is set do the hero
 * colours go to Map.AlterHeroLighting. TriggerLightingMaker builds instances from its inspector
 * fields.
 */
using UnityEngine;

public class TriggerLighting: Trigger {
	
	public Color ambientLightColor = Color.white;
	
	public float groundLightRange = -1;
	public float groundLightIntensity = -1;
	public Color groundLightColor = Color.black;
	
	public float enemiesLightRange = -1;
	public float enemiesLightIntensity = -1;
	public Color enemiesLightColor = Color.black;
	
	public bool changeHeroSkin;
	public Color heroEmissionColor = Color.black;
	public Color heroSkinColor = Color.black;
	
	private Map map;
	
	/// <summary>
	/// Ground and enemy values arrive as colour, intensity, range, although the fields are declared
	/// range first. heroSkinEmission fills heroEmissionColor and heroSkinC fills heroSkinColor.
	/// </summary>
	public TriggerLighting(Map map, Color ambientLightColor, Color groundLightColor, float groundLightIntensity, float groundLightRange, Color enemiesLightColor, float enemiesLightIntensity, float enemiesLightRange, bool changeHeroSkin, Color heroSkinEmission, Color heroSkinC){
		this.ambientLightColor = ambientLightColor;
		
		this.groundLightColor = groundLightColor;
		this.groundLightIntensity = groundLightIntensity;
		this.groundLightRange = groundLightRange;
		
		this.enemiesLightColor = enemiesLightColor;
		this.enemiesLightIntensity = enemiesLightIntensity;
		this.enemiesLightRange = enemiesLightRange;
		
		this.map = map;
		this.changeHeroSkin = changeHeroSkin;
		heroEmissionColor = heroSkinEmission;
		heroSkinColor = heroSkinC;
		Debug.Log("New Lighting "+changeHeroSkin+"    "+ heroEmissionColor +"       "+heroSkinColor+"   **************************************   ");
		
	}
	
	public override bool Activate(Director director){
		
		// Runs on every activation, not just once, and logs the hero settings each time; the
		// method always returns true.
		map.AlterAmbience(ambientLightColor, groundLightColor, groundLightIntensity, groundLightRange, enemiesLightColor, enemiesLightIntensity, enemiesLightRange);
		Debug.Log("Change Hero Skin "+changeHeroSkin+"    "+ heroEmissionColor +"       "+heroSkinColor+"   **************************************   ");
		if (changeHeroSkin){
			// Skin colour is passed before emission here, the reverse of the constructor's order.
			map.AlterHeroLighting(heroSkinColor, heroEmissionColor);
		}
		return true;
	}
	
public override void DestroySelf(){
base.DestroySelf();
map = null;
}
}
