/*
 * Power colors: NONE at 0, then red, green, blue, white and yellow.
 */
using UnityEngine;

public enum EPowerColor
{
    NONE,
    RED,
    GREEN,
    BLUE,
    WHITE,
    YELLOW,
}
