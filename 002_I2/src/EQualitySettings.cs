/*
 * Quality levels ordered from Fastest at 0 up to High at 3.
 */
using UnityEngine;

public enum EQualitySettings
{
    Fastest,
    Low,
    Mid,
    High,
}
