using UnityEngine;

/// <summary>
/// Adds no fields or behaviour to Minion.
/// </summary>
public class TotemLog : Minion
{
}
