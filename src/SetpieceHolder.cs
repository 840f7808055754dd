/*
 * Carries a LevelSetpiece in the scene. In play mode, Awake hands it to the level generator and
 * removes the holder. In edit mode, Update renames the object to "* " plus the setpiece name.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class SetpieceHolder: MonoBehaviour {
	
	public LevelSetpiece setpiece;
	
	void Awake() {
		if (Application.isPlaying){
			LevelGenerator levelGenerator = SingletonLoader.GetLevelGenerator();
			if (levelGenerator != null){
				levelGenerator.PlaceSetpiece(setpiece);
			} else {
				Debug.LogError("There is no levelgenerator... This cannot be!!");
			}
			// The reference is cleared and the object destroyed even when no generator was found.
			setpiece = null;
			Destroy(gameObject);
   			Destroy(this);
		}
	 }

	void Update() {
 		if (!Application.isPlaying && setpiece != null && gameObject.name != "* " + setpiece.name){
   			gameObject.name = "* " + setpiece.name;
   		}
	}
}
