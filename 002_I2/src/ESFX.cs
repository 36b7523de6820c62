/*
 * Sound effect keys; None sits at 5, so the default 0 is ButtonClick.
 */
using UnityEngine;

public enum ESFX
{
    ButtonClick,
    Slider,
    Special,
    FightStart,
    NegationButtonClick,
    None,
    Loot,
    Upgrade_Equipment,
}
