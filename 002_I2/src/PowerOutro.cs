/*
 * Four power outro kinds, valued 0 to 3 in declaration order.
 */
using UnityEngine;

public enum PowerOutro
{
    RAISE_SWORD,
    SHIELD_SHOOT,
    GOUND_POUND,
    DRAGON_STRIKE
}
