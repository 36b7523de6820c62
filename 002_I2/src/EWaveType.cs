/*
 * Wave spawning mode: fixed spawn points or around the player.
 */
using UnityEngine;

public enum EWaveType
{
    USE_SPAWN_POINTS,
    SPAWN_AROUND_PLAYER,
}
