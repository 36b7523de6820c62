/*
 * Power categories; NONE at 0 is the default for unset fields.
 */
using UnityEngine;

public enum EPowerType
{
    NONE,
    DAMAGE,
    UTILITY,
    CONTROL,
    SUMMON,
}
