/*
 * Power UI states, from DISABLE at 0 through READY at 4.
 */
using UnityEngine;

public enum POWER_UI_STATE
{
    DISABLE,
    ACTIVE,
    ACTIVATION,
    CHARGING,
    READY
}
