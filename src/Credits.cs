/*
 * Fills the credits text on start and appends a demo marker and the version to the version label.
 * It then scrolls upward each frame until stopY and fades in the player thanks. OnEnable resets
 * the scroll and the thanks alpha each time the credits are shown.
 */
using UnityEngine;

public class Credits : MonoBehaviour
{
	public SpriteText developmentNames;
	public SpriteText developmentDescriptions;
	public SpriteText publisherTitle;
	public SpriteText publisherNames;
	public SpriteText specialThanksNames;
	public SpriteText playerThanks;
	public SpriteText version;
	
	public Vector3 startPos;
	/// <summary>
	/// Left at infinity, the text never stops scrolling and the thanks never fade in.
	/// </summary>
	public float stopY = float.PositiveInfinity;
	
	void Start ()
	{
		developmentNames.Text = "Alex Porter\n\nBrook Hale\n\nCasey Lund\n\n\nDana Frost\n\nEli Marsh\n\nFinn Rowe\n\nGale North\n\nHarper Quinn\n\nIvy Stone\n\n" + Platform.PortingCreditsName;
		developmentDescriptions.Text = "Programmer\n\nConcept artist\n\nLead Programmer,\nLead Game Design\n\nProgrammer\n\n3D artist, animator\n\nDirector, game design\n\nLead artist, game design\n\nProgrammer\n\nConcept artist\n\n" + Platform.PortingCreditsPosition;
		
		if (publisherNames != null) publisherNames.Text = "Example Publishing Studio";
		
		specialThanksNames.Text = "Jordan Vale\n\nKai Brennt\n\nLee Ashford\n\nMorgan Pike\n\nUniversity of Cape Town\n\nAll of our families and loved ones";
		
		if (Platform.isDemo) {
			version.Text += " LITE ";	
		}
		
		version.Text += " V" + Platform.version;
	
		if (publisherNames != null) {
			// This replaces the literal publisher text set above.
			publisherNames.Text = Platform.publisherString;	
		}
		
		transform.localPosition = startPos;
	}
	
	void Update ()
	{
		// Clamping frame time keeps one step to at most 0.02 units, at 0.3 units per second.
		float delta = Mathf.Clamp(Time.deltaTime, 0, 0.0667f );
		
		if (transform.localPosition.y < stopY) {
			transform.Translate(0, delta * 0.3f, 0);
		} else {
			if (playerThanks.Alpha < 1f)
				playerThanks.Alpha += delta;
		}
	}
	
	void OnEnable()
	{
		transform.localPosition = startPos;	
		playerThanks.Alpha = 0;
		
		if (!Platform.hasPublisher && publisherTitle != null)
			publisherTitle.gameObject.SetActiveRecursively(false);
	}
}
