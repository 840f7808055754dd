/*
 * Shows a notification when activated, as an Alert for text under 40 characters and as a Story
 * otherwise. With triggerOnce, only the first activation shows anything.
 */
using UnityEngine;

public class TriggerNotification: Trigger {
	
	public string notificationText = "Notification!";
	public string notificationCode = string.Empty;
	public bool triggerOnce = true;
	protected bool setText = false;
	
	public int triggerCount = 0;
	
	public TriggerNotification(string notification){
		notificationText = notification;
		triggerOnce = true;
		triggerCount = 0;
		// Since setText is already true here, Activate shows the given text without any Language
		// lookup.
		setText = true;
	}
	
	public override bool Activate(Director director){
		triggerCount++;
		// triggerCount keeps rising, so with triggerOnce every activation after the first is
		// skipped.
		if (!(triggerOnce && triggerCount > 1)) {
			if (!setText) {
				setText = true;
				if (notificationCode.Length > 1) {
					notificationText = Language.Get(notificationCode);
				} else {
					Debug.LogError("Doesn't have a notification code");
				}
			}
			// Text of 39 characters shows as an Alert and 40 as a Story; Activate returns false
			// either way.
			if (notificationText.Length < 40) {
				Interface.ShowNotification(NotificationType.Alert, notificationText);
			} else {
				Interface.ShowNotification(NotificationType.Story, notificationText);
			}
		}
		return false;
	}
}
