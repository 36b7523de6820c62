/*
 * States start at 9, so SUMMON_ENEMIES is 11 and FIRE_NOVA is 15.
 */
using UnityEngine;

public enum JESTRO_STATE
{
    THROW_LIFE_LEECH = 9,
    THROW_FIRE,
    SUMMON_ENEMIES,
    CHANGE_PHASE,
    CAST_SLOW_ZONE,
    SUMMON_CLONES,
    FIRE_NOVA
}
