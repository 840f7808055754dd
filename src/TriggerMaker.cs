/*
 * In Start, registers a level-end or notification trigger of triggerSize on the map at the
 * truncated position, and can also set the hero's start there. It then destroys its object on the
 * second frame. Level end takes precedence over notification, and startPosition works alongside
 * either.
 */
using UnityEngine;

[AddComponentMenu("Level Generation/Trigger Maker")]
public class TriggerMaker: MonoBehaviour {
	
	public bool isNotification;
	public bool isLevelEnd;
	public bool startPosition;

	public int triggerSize = 6;
	public string notificationText = string.Empty;
	public string notificationCode = string.Empty;
	public DoorType doorType;
	
	private int frame = 0;
	
	private void Start(){
		Map map = SingletonLoader.GetMap();
		if (map != null){
			int x = (int)transform.position.x;
			int z = (int)transform.position.z;
			if (isLevelEnd){
				SceneController sceneController = SingletonLoader.GetSceneController();
				map.AddTrigger(x, z, new TriggerEndLevel(doorType, sceneController), triggerSize);
				// Each level-end marker also records its door type in Scoring.
				Scoring.RegisterDoorSpawn(doorType);
			} else if (isNotification){
				// The text is localized only when the code has more than one character; otherwise
				// an error is logged and the typed text is used.
				if (notificationCode.Length > 1){
					notificationText = Language.Get(notificationCode);
				map.AddTrigger(x, z, new TriggerNotification(notificationText), triggerSize);
				} else {
					Debug.LogError("There is no notification code!");
				map.AddTrigger(x, z, new TriggerNotification(notificationText), triggerSize);
				}
				
			}
			if (startPosition){
				// Height is set to 0, and the marker's yaw becomes the starting facing.
				map.SetHeroStartPosition(new Vector3(transform.position.x, 0, transform.position.z), transform.eulerAngles.y, true);
			}
			
		}
	}
	
	private void Update(){
		frame++;
		if (frame == 2){
			Destroy(gameObject);
		}
	}
}
