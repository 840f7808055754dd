/*
 * Keyboard test hook: releasing key 1, 2, 3 or 4 posts one sample notification, of achievement,
 * alert, loot or story type, through Interface.ShowNotification.
 */
using UnityEngine;

public class TestNotifications : MonoBehaviour 
{
	// Update is called once per frame
	void Update () 
	{
	    // The else-if chain posts at most one notification per frame, even if several keys are
	    // released in the same frame.
	    if (Input.GetKeyUp(KeyCode.Alpha1))
		{
			Interface.ShowNotification(NotificationType.Achievement, "Achievement unlocked: Tested notification bar!");
		}
		else if (Input.GetKeyUp(KeyCode.Alpha2))
		{
			Interface.ShowNotification(NotificationType.Alert, "0123456789 ?!,./-+:\'", true);		
		}
		else if (Input.GetKeyUp(KeyCode.Alpha3))
		{
			Interface.ShowNotification(NotificationType.Loot, "+2 Night-light of Tight Sleep");		
		}
		else if (Input.GetKeyUp(KeyCode.Alpha4))
		{
			string story = "Once upon a time in a faraway land there was a beautiful princess, " +
						   "the fairest in all the land.";
			Interface.ShowNotification(NotificationType.Story, story, 20f);		
		}
	}
}
