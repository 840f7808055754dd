/*
 * Keeps one static reference to each main scene object so any code can reach it without searching.
 * Awake fills the cache with FindObjectOfType. Each getter searches again whenever its field is
 * null, so a getter returns null when no such object exists and retries on its next call. Clear
 * and DestroySelf null cached references, so later getters search the scene currently loaded.
 */
using UnityEngine;

public class SingletonLoader : MonoBehaviour {
	/// <summary>
	/// These fields are static, so they outlive this component and scene loads. Unity's overloaded
	/// null check treats a destroyed object as null, which sends the matching getter back to
	/// FindObjectOfType.
	/// </summary>
	private static Hero hero;
	private static Map map;
	private static Director director;
	private static SceneController sceneController;
	private static LevelGenerator levelGenerator;
	private static EffectsController effectsController;
	private static StoryController storyController;
	private static Sound sound;
	private static ContentController contentController;
	private static ProjectileController projectileController;
	private static CameraController cameraController;
    /// <summary>
    /// Neither Awake nor Clear touches this field. It holds whatever RegisterTextSheet last stored,
    /// including null.
    /// </summary>
    private static TextSheet textSheet;

	// Use this for initialization
	void Awake () {
		// Only objects present when this loader wakes are cached here. Objects created later are
		// found by the getters when first requested.
		hero = FindObjectOfType(typeof(Hero)) as Hero;
		map = FindObjectOfType(typeof(Map)) as Map;
		director = FindObjectOfType(typeof(Director)) as Director;
		sceneController = FindObjectOfType(typeof(SceneController)) as SceneController;
		levelGenerator = FindObjectOfType(typeof(LevelGenerator)) as LevelGenerator;
		effectsController = FindObjectOfType(typeof(EffectsController)) as EffectsController;
		storyController = FindObjectOfType(typeof(StoryController)) as StoryController;
		sound = FindObjectOfType(typeof(Sound)) as Sound;
		contentController = FindObjectOfType(typeof(ContentController)) as ContentController;
		projectileController = FindObjectOfType(typeof(ProjectileController)) as ProjectileController;
		cameraController = FindObjectOfType(typeof(CameraController)) as CameraController;
	}

	/// <summary>
	/// Drops every cached reference except the text sheet, without destroying any object.
	/// </summary>
	public static void Clear() {
		hero = null;
		map = null;
		director = null;
		sceneController = null;
		levelGenerator = null;
		effectsController = null;
		storyController = null;
		sound = null;
		contentController = null;
		projectileController = null;
		cameraController = null;
	}

    public static void RegisterTextSheet(TextSheet sheet) {
        textSheet = sheet;
    }

    public static TextSheet GetTextSheet() {
        return textSheet;
    }

	/// <summary>
	/// FindObjectOfType scans the loaded objects, so a getter pays that cost whenever its cache is
	/// empty, and on every call while the object is missing.
	/// </summary>
	public static Hero GetHero() {
		if(hero == null) {
			hero = FindObjectOfType(typeof(Hero)) as Hero;
		}
		return hero;
	}
	
	
	public static Director GetDirector() {
		if(director == null) {
			director = FindObjectOfType(typeof(Director)) as Director;
		}
		return director;
	}
	
	
	public static Map GetMap() {
		if(map == null) {
			map = FindObjectOfType(typeof(Map)) as Map;
		}
		return map;
	}
	
	
	public static SceneController GetSceneController() {
		if(sceneController == null) {
			sceneController = FindObjectOfType(typeof(SceneController)) as SceneController;
		}
		return sceneController;
	}
	
	
	public static LevelGenerator GetLevelGenerator() {
		if(levelGenerator == null) {
			levelGenerator = FindObjectOfType(typeof(LevelGenerator)) as LevelGenerator;
		}
		return levelGenerator;
	}
	
	
	public static EffectsController GetEffectsController() {
		if(effectsController == null) {
			effectsController = FindObjectOfType(typeof(EffectsController)) as EffectsController;
		}
		return effectsController;
	}
	
	
	public static StoryController GetStoryController() {
		if(storyController == null) {
			storyController = FindObjectOfType(typeof(StoryController)) as StoryController;
		}
		return storyController;
	}

	public static Sound GetSound(){
		if(sound == null) {
			sound = FindObjectOfType(typeof(Sound)) as Sound;
		}
		return sound;
	}
	
	public static ContentController GetContentController() {
		if(contentController == null) {
			contentController = FindObjectOfType(typeof(ContentController)) as ContentController;
		}
		return contentController;
	}

	public static ProjectileController GetProjectileController() {
		if(projectileController == null) {
			projectileController = FindObjectOfType(typeof(ProjectileController)) as ProjectileController;
		}
		return projectileController;
	}

	public static CameraController GetCameraController() {
		if(cameraController == null) {
			cameraController = FindObjectOfType(typeof(CameraController)) as CameraController;
		}
		return cameraController;
	}

	/// <summary>
	/// Clears cached references before destroying this object, because the static fields outlive
	/// it.
	/// </summary>
	public void DestroySelf() {

		hero = null;
		map = null;
		sceneController = null;
		director = null;
		levelGenerator = null;
		effectsController = null;
		storyController = null;
		sound = null;
		contentController = null;
		projectileController = null;

		GameObject.Destroy(gameObject);
	}

}
