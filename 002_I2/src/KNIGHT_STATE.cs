/*
 * Knight states, IDLE at 0 through RESURECT at 9, in declaration order.
 */
using UnityEngine;

public enum KNIGHT_STATE
{
    IDLE,
    MOVING,
    ATTACK,
    HURT,
    POWER_ACTIVATION,
    CROWD_CONTROLLED,
    CHARGING,
    CHARGE_ATTACK,
    KO,
    RESURECT
}
