/*
 * Sound categories: NONE at 0, then MUSIC, SFX and VO.
 */
using UnityEngine;

public enum SoundCategory
{
    NONE,
    MUSIC,
    SFX,
    VO,
}
