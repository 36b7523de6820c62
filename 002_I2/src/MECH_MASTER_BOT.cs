/*
 * SPAWN is 1, so SEEK is 4; WAIT resets to 6, and NONE is 8.
 */
using UnityEngine;

public enum MECH_MASTER_BOT
{
    SPAWN = 1,
    ATTACK,
    IDLE,
    SEEK,
    WAIT = 6,
    DISSAPEAR,
    NONE
}
