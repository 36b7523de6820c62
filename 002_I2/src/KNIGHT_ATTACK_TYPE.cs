/*
 * Knight attack kinds: NONE at 0 by default, then NORMAL and BIG.
 */
using UnityEngine;

public enum KNIGHT_ATTACK_TYPE
{
    NONE,
    NORMAL,
    BIG
}
