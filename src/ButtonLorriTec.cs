/*
 * Publisher-specific button, destroyed at Awake in every other build, that opens the publisher's
 * web page before running the base activation.
 */
using UnityEngine;

public class ButtonLorriTec : ButtonSimple {
	
	public override void Awake() {
		base.Awake();
		// This button exists only in LorriTec-published builds.
		if (Platform.publisher != Platform.Publisher.LorriTec)
			Destroy(this.gameObject);
	}
	
	public override void Activate() {
		Application.OpenURL("http://publisher.example/wordpress/other-games/");
		base.Activate();
	}
}
