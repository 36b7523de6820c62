/*
 * Condition for starting the next wave: all enemies killed, or a delay.
 */
using UnityEngine;

public enum ENextWaveCondition
{
    KILL_ALL_ENEMIES,
    DELAY,
}
