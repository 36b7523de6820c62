/*
 * FX and pool name that MeleeHitVisualModifier installs on the weapon.
 */
using UnityEngine;
using FrimaEngine;

public class MeleeHitVisualModifierEffectData : StatusEffectData
{
    public RData VisualFX;
    public string PoolName;
}
