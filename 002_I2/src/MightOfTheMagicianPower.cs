/*
 * Casts through the caster and, on unleash, attaches a status effect whose duration, hit
 * frequency, damage and effect reference come from the power data. The power then reports done at
 * once, leaving the effect to run by itself.
 */
using UnityEngine;

public class MightOfTheMagicianPower : Power 
{
    #region Public

    public override void Cast() 
    {
        MightOfTheMagicianData data = PowerUtil.GetPowerData(EPower.MIGHT_OF_THE_MAGICIAN) as MightOfTheMagicianData;
        SetPowerData(data);
        mCaster.CastPower(EPower.MIGHT_OF_THE_MAGICIAN, this.UnleashPower, null);
    }

    public override void UnleashPower()
    {
        MightOfTheMagicianData data = PowerUtil.GetPowerData(EPower.MIGHT_OF_THE_MAGICIAN) as MightOfTheMagicianData;
        MightOfTheMagicianEffect effect = mCaster.AddStatusEffect<MightOfTheMagicianEffect>(false);

        // AddStatusEffect can return null; then no effect is configured, but the power still
        // finishes.
        if( effect != null )
        {
            MightOfTheMagicianEffectData effectData  = new MightOfTheMagicianEffectData();
            effectData.m_Duration = GetDuration();
            effectData.m_MightOfMagicianFX = data.m_MightOfMagicianFX;
            effectData.m_StatusClass = typeof(MightOfTheMagicianEffect);
            effectData.m_HitFrequency = GetNegatifEffect(data.HitFrequency);
            effectData.m_Damage = this.GetDamage(data.m_FlatBaseDamage, data.m_AttackPowerPercent);
            
            effect.Init(effectData);
        }
        OnPowerDone();
    }
    #endregion
}
