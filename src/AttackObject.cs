using UnityEngine;

/* Represents attack object */
[System.Serializable]
public struct AttackObject
{
    public int id; //ID of attack (to identify the owner of it)
    /// <summary>
    /// The third constructor sets this to Time.time; the other two set it to -1.
    /// </summary>
    public float time; //buffer to attack
    public ElementType type; //type of element of the attack
    public int chains; //how many chains are activated in this attack
    public bool criticalStrike;
    /// <summary>
    /// -1 from every constructor; any other value has to be set by the caller.
    /// </summary>
    public float health; //enemy health
    public bool hasMoved; //for units: indicates if unit has moved this turn
    public bool retreating; //indicates if the unit is on RETREAT mode
    public BladeMasterAttackType bladeMasterAttackType;

    /* Initializer of class. */
    public AttackObject(int Id)
    {
        id = Id;
        time = -1;
        health = -1;
        type = ElementType.Physical;
        criticalStrike = false;
        chains = 0;
        hasMoved = false;
        retreating = false;
        bladeMasterAttackType = BladeMasterAttackType.Attack1;
    }

    /* Initializer of class. */
    public AttackObject(int Id, ElementType elementType)
    {
        id = Id;
        time = -1;
        health = -1;
        type = elementType;
        criticalStrike = false;
        chains = 0;
        hasMoved = false;
        retreating = false;
        bladeMasterAttackType = BladeMasterAttackType.Attack1;
    }

    /* Initializer of class. */
    public AttackObject(int Id, ElementType elementType, int chainsCount)
    {
        id = Id;
        // Stamped with the creation time, unlike the other constructors, which leave -1.
        time = Time.time;
        health = -1;
        type = elementType;
        criticalStrike = false;
        chains = chainsCount;
        hasMoved = false;
        retreating = false;
        bladeMasterAttackType = BladeMasterAttackType.Attack1;
    }

    /* Output contents. */
    public override string ToString()
    {
        return "AttackObject " + id + ", Type " + type + ", Chains " + chains + ", HasMoved " + hasMoved + ", Retreating " + retreating + ", Health " + health;
    }
}
