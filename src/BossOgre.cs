/*
 * Ogre boss that stays in place, ignores requests to retreat or idle, and opens with a speech. It
 * adds a minion timer to its attack decisions that calls more minions while the swarm has room.
 */
using Pathfinding;
using UnityEngine;

[AddComponentMenu("Enemies/Boss Ogre")]
public class BossOgre : Ogre
{
    protected float minionsCounter = 1f;

    protected override void AdjustAnimations()
    {
        base.AdjustAnimations();
        animationSpeech.speed = 0.22f;
    }

    protected override void Awake()
    {
        base.Awake();
        // The object starts inactive, so Unity runs neither its Start nor its Update until
        // something activates it.
        gameObject.SetActiveRecursively(false);
    }

    public override void Retreat()
    {
    }

    public override void Idle(float time)
    {
    }

    protected override void Start()
    {
        base.Start();
        StartSpeech();
    }

    protected override void CheckPosition()
    {
    }

    protected override void ConsiderAttacking()
    {
        base.ConsiderAttacking();
        // The first call comes about 1 s in. After that it repeats every 6 s while minions fit, or
        // retries every 3 s when the swarm is full. Every reset is positive, so the cycle never
        // stops.
        if (minionsCounter > 0f)
        {
            minionsCounter -= t;
            if (minionsCounter <= 0f)
            {
                if (swarm.HasRoomForMinions())
                {
                    CallMoreMinions();
                    minionsCounter = 6f;
                }
                else
                {
                    minionsCounter = 3f;
                }
            }
        }
    }

    protected override void RestoreHealth()
    {
        maxDeathHealth = Mathf.Min(maxDeathHealth, health / 2 + maxHealth / 4 + maxDeathHealth / 4);
        health = maxDeathHealth;
    }
}
