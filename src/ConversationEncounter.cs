using UnityEngine;

[AddComponentMenu("Level Generation/NPC Conversation Encounter")]
public class ConversationEncounter : NotificationObject {
	/// <summary>
	/// State names must match animation clip names on this object for CrossFade to find them.
	/// </summary>
	protected string talkStateId = "Talk";
	protected string idleStateId = "Idle";
	
	protected override void Start()
	{
		base.Start();
		animation.CrossFade(idleStateId, 0.2f);
	}

	protected override void ActivateObject()
	{
		enabled = true;
		base.ActivateObject();
		animation.CrossFade(talkStateId, 0.2f);
	}

	/// <summary>
	/// Left empty so deactivation does not cut off the talk animation; Update returns to idle
	/// instead.
	/// </summary>
	protected override void DeactivateObject() {
		// Let the reached here code end the fade
	}

	protected override void RunObject()
	{

	}
	
	
	// if our useDelay has expired, stop running the fsm
	protected override void Update()
	{
		base.Update();
		// Once useDelay runs out, the NPC blends back to idle and stops updating until activated
		// again.
		if (useDelay <= 0f) {
			animation.CrossFade(idleStateId, 0.3f);
			enabled = false;
		}
	}

}
