/*
 * Records one hit on the hero: the element type, the damage amount and the hero's health at that
 * moment, stamped with Time.time.
 */
using UnityEngine;

public struct HurtObject
{
    public float time;
    public ElementType type;
    public float health;
    int damage;

    public HurtObject(ElementType elementType, int damageAmount, float heroHealth)
    {
        time = Time.time;
        health = heroHealth;
        type = elementType;
        damage = damageAmount;
    }
}
