/*
 * Swaps the main texture of each listed interface material for the one matching Platform.language,
 * once from Start. Matching is by name: the material's current mainTexture must share its name
 * with a texture in the chosen language array. Languages other than EN, KO and JA leave every
 * material as it is.
 */
using UnityEngine;

public class LocalizeInterfaceTextures: MonoBehaviour {
	
	public Material[] interfaceMaterials;
	public Texture[] interfaceTexturesEnglish;
	public Texture[] interfaceTexturesKorean;
	public Texture[] interfaceTexturesJapanese;
	
	private void Start(){
		ReplaceTextures();
	}
	
	/// <summary>
	/// Setting mainTexture on a Material changes it for every renderer using that material. A
	/// material with no name match keeps its texture, and the result of TryReplaceTexture is not
	/// used.
	/// </summary>
	public void ReplaceTextures(){
		for (int i = 0; i < interfaceMaterials.Length; i++){
			if (Platform.language == LanguageCode.EN){
				TryReplaceTexture(ref interfaceMaterials[i], interfaceMaterials[i].mainTexture, interfaceTexturesEnglish);
			} else if (Platform.language == LanguageCode.KO){
				TryReplaceTexture(ref interfaceMaterials[i], interfaceMaterials[i].mainTexture, interfaceTexturesKorean);
			} else if (Platform.language == LanguageCode.JA){
				TryReplaceTexture(ref interfaceMaterials[i], interfaceMaterials[i].mainTexture, interfaceTexturesJapanese);
			}
		}
	}
	/// <summary>
	/// Returns true on the first name match and false for a null tex. The ref only reaches the
	/// material in the array slot; the slot itself is never reassigned.
	/// </summary>
	protected bool TryReplaceTexture(ref Material sharedMaterial, Texture tex, Texture[] otherTextures){
		for (int i = 0; i < otherTextures.Length; i++){
			if (tex != null && otherTextures[i].name == tex.name){
				sharedMaterial.mainTexture = otherTextures[i];
				return true;
			}
		}
		
		return false;
	}
	
	private void Update(){
	}
	
}
