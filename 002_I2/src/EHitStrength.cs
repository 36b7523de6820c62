/*
 * Five ordered hit strength levels, MIN through MAX, valued 0 to 4.
 */
using UnityEngine;

public enum EHitStrength
{
    MIN,
    WEAK,
    MEDIUM,
    STRONG,
    MAX,
}
