/*
 * How a mission is locked: not at all, by XP, or by another mission.
 */
using UnityEngine;

public enum EMissionLock
{
    NONE,
    XP,
    OTHER_MISSION,
}
