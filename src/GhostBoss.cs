/*
 * A ghost boss that starts inactive. On Start it faces its target (the hero if none is set),
 * enters a ten-second Speech action with a cutscene, and cannot be hurt. Retreat, Idle and
 * CheckPosition do nothing.
 */
using UnityEngine;

public class GhostBoss : Ghost {

    protected override void Awake () {
        base.Awake ();
        gameObject.SetActiveRecursively (false);
    }
    public override void Retreat () {
    }
    public override void Idle (float time) {
    }
    protected override void Start () {
        base.Start ();
        if (targetUnit == null) {
            targetUnit = hero;
        }
        xDiff = targetUnit.x - x;
        zDiff = targetUnit.z - z;
        yEuler = (Math.GetAngle (-xDiff, zDiff) / Mathf.PI) * 180 - 90f;
        transform.eulerAngles = new Vector3 (0, yEuler, 0);
        actionType = ActionType.Speech;
        xI = zI = 0;
        actionCounter = 10;
        targetingUnit = true;
        sceneController = SingletonLoader.GetSceneController ();
        sceneController.StartCutscene (10, 4, swarm.transform);
        // Speech speed is random between 6 and 14.
        speechSpeed = 6 + Random.value * 8;
        counter = 2.5f;
        invulnerable = true;
    }
    protected override void CheckPosition () {
    }
}
