/*
 * Adds no behaviour to Minion and is listed under Enemies/Slime.
 */
using UnityEngine;

[AddComponentMenu("Enemies/Slime")]
public class Slime : Minion
{

}
