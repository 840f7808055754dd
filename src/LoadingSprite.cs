/*
 * Drives a loading screen: a localized loading label, a progress bar drawn as a line, and a tip
 * line whose wrap width fits the game area. The tip counter is read from P31Prefs in Start and
 * written back in OnDisable.
 */
using UnityEngine;

public class LoadingSprite : MonoBehaviour {
	
	/// <summary>
	/// Reading advances the stored counter and returns one less, cycling 0 to 18: from 19 it wraps
	/// to 1 and returns 0.
	/// </summary>
	private int TipIndex {
		get {
			tipIndex = tipIndex + 1;
			if (tipIndex > 19) {
				tipIndex = 1;
			}
			return tipIndex - 1;
		}
		set {
			tipIndex = value;
		}
	}

	public SpriteText loadingText;
	public SpriteText tipText;
	public LineRenderer progressLine;
	public float maxX;
	public string[] tips;
	
	private int tipIndex;
	
	void Start () {
		// If this somehow got missed...
		if (Language.CurrentLanguage() == LanguageCode.NONE) {
			Language.SwitchLanguage(Platform.language);
		}
		
		loadingText.Text = Language.Get("LOADING");
		TipIndex = P31Prefs.GetInt("tipIndex", 0);
		
		if (tipText != null) {
			Camera GUIcamera = Camera.main;
		
			// Amount by which the screen's aspect exceeds the Platform size, scaled to Platform
			// height; half is cut from each side before the width is measured.
			float borderSize = (Screen.width / (float)Screen.height * Platform.screenHeight) - Platform.screenWidth;
		
			float x1 = GUIcamera.ScreenToWorldPoint(new Vector3(borderSize*0.5f, 10, 2)).x;
			float x2 = GUIcamera.ScreenToWorldPoint(new Vector3(Screen.width - borderSize*0.5f, 10, 2)).x;
			
			float gameWidth = x2 - x1;
		
			tipText.wrapWidth = gameWidth * 0.85f;
		
			NextTip();
			tipText.transform.localScale *= 0.81f;
		}
	}
	
	public void NextTip () {
		tipText.Text = Language.Get("TIP " + 2);
	}
	
	public void SetLoadingText (string text) {
		loadingText.Text = text;
	}
	
	public void SetProgress (float progress) {
		if (progress > 1) {
			progress = 1;
		}
		
		// A floor of 0.02 keeps a short bar visible at zero; for example, 0.5 with maxX 200 ends
		// the line at x 100.
		if (progress < 0.02f) {
			progress = 0.02f;
		}
		
		progressLine.SetPosition(1, new Vector3(progress * maxX, 0, -1));
	}
	
	void OnDisable () {
		P31Prefs.SetInt("tipIndex", tipIndex);
	}
}
