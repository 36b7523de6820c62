/*
 * Enemy state values; COUNT, last at 9, equals the number of states before it.
 */
using UnityEngine;

public enum ENEMY_STATE
{
    VORTEXSPAWNING,
    SPAWNING,
    IDLE,
    MOVING,
    HURT,
    CROWD_CONTROLLED,
    KO,
    FLEE,
    FALL,
    COUNT,
}
