/*
 * Narrows the camera's viewport to the platform's design aspect ratio and centers it horizontally,
 * once in Awake.
 */
using UnityEngine;

public class ViewportCorrector : MonoBehaviour {
	
	void Awake() {
		if (camera != null) {
			float scaledWidth = (float)Screen.width / (float)Screen.height * Platform.screenHeight;
			float offset = (scaledWidth - Platform.screenWidth) / 2f;
			Rect rect = camera.rect;
			rect.width = rect.width * Platform.screenWidth / scaledWidth;
			rect.x = (rect.x * Platform.screenWidth + offset) / scaledWidth;
			camera.rect = rect;
		}
	}
}
