/*
 * Default value 0 is Axl, not None; None sits last at 5.
 */
using UnityEngine;

public enum EKnightType
{
    Axl,
    Clay,
    Aaron,
    Lance,
    Macy,
    None,
}
