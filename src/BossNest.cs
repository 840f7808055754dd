/*
 * Boss version of Nest that opens with a speech. It faces the hero, starts a cutscene on the swarm
 * and stays invulnerable. Nest.Update shows the boss text once counter runs out after 2.2 s and
 * ends talking after 4.5 s.
 */
using Pathfinding;
using UnityEngine;

[AddComponentMenu("Enemies/Nest")]
public class BossNest : Nest
{
    protected override void Start()
    {
        base.Start();
        if (targetUnit == null)
        {
            targetUnit = hero;
        }
        xDiff = targetUnit.x - x;
        zDiff = targetUnit.z - z;
        actionType = ActionType.Speech;
        xI = (zI = 0f);
        actionCounter = 4.5f;
        talking = true;
        if (sceneController == null)
        {
            sceneController = SingletonLoader.GetSceneController();
        }
        sceneController.StartCutscene(6f, 3.2f, swarm.transform);
        counter = 2.2f;
        invulnerable = true;
    }

    protected override void CheckPosition()
    {
    }

    protected override void RestoreHealth()
    {
        // With health 40, maxHealth 200 and maxDeathHealth 200 the sum is 20 + 50 + 50 = 120.
        // Health rises to 120 and the cap drops to 120.
        maxDeathHealth = Mathf.Min(maxDeathHealth, health / 2 + maxHealth / 4 + maxDeathHealth / 4);
        health = maxDeathHealth;
    }
}
