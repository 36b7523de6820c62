/*
 * Swaps the controller's weapon hit FX and pool name for those in the data. The previous pair is
 * kept so EffectDone can restore it through the same AddWeaponHitPowerFX call.
 */
using UnityEngine;
using FrimaEngine;

public class MeleeHitVisualModifier : StatusEffect
{
    RData m_OldVisualFX;
    string m_OldPoolName;

    public MeleeHitVisualModifier()
    {
    }

    public override void Init(StatusEffectData aData)
    {
        base.Init(aData);
        MeleeHitVisualModifierEffectData lTypedData = aData as MeleeHitVisualModifierEffectData;
        m_OldVisualFX = m_Controller.WeaponHitPowerFX;
        m_OldPoolName = m_Controller.WeaponHitPowerFXPoolName;
        m_Controller.AddWeaponHitPowerFX(lTypedData.VisualFX, lTypedData.PoolName);
    }

    protected override void EffectDone()
    {
        m_Controller.AddWeaponHitPowerFX(m_OldVisualFX, m_OldPoolName);
        base.EffectDone();
    }
}
