/*
 * Flags enum with one bit per size, so SMALL | BIG gives 5.
 */
using UnityEngine;

[System.Flags]
public enum ETargetType
{
    SMALL   = 1,
    MEDIUM  = 2,
    BIG     = 4,
}
