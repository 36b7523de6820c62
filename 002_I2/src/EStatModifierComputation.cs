/*
 * Whether a stat modifier is added or applied as a multiplier.
 */
using UnityEngine;

public enum EStatModifierComputation
{
    Additif,
    Multiplier,
}
