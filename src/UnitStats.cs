/*
 * Asset holding one unit type's cost, fpt, moves per turn, defense, attack and view distance,
 * created from the Custom menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitStats", menuName = "Custom/UnitStats")]
public class UnitStats : ScriptableObject
{
    public int cost = 1;

    [Space]
    public int fpt;

    public int movesPerTurn = 1;

    public float defense;

    public float attack;

    public int viewDistance = 2;
}
