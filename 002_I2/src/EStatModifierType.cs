/*
 * Stat kinds; None is -1, so Attack takes 0 and Speed takes 4.
 */
using UnityEngine;

public enum EStatModifierType
{
    None = -1,
    Attack,
    Defense,
    HitPoint,
    CriticalChance,
    Speed,
}
