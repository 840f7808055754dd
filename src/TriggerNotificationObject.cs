/*
 * Passes activation on to a NotificationObject and returns that object's Use result, or true when
 * none is set.
 */
using UnityEngine;

public class TriggerNotificationObject: Trigger {
	public NotificationObject notificationObject;
	
	public TriggerNotificationObject(NotificationObject objectToUse){
		notificationObject = objectToUse;
	}
	public override bool Activate(Director director){
		if (notificationObject != null){
			return notificationObject.Use();
		} else {
			return true;
		}
	}
	public NotificationObject GetNotificationObject(){
		return notificationObject;
	}
}
