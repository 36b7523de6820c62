/*
 * Grows the caster for a time: Cast looks up the power data and hands UnleashPower to the caster,
 * which starts ActivateGrowth to play a sound and FX, add a GiantGrowthEffect, and after 0.8
 * seconds configure that effect from the multipliers below. The power then forces itself done, and
 * ManagePowerDone finishes it at once, while the status effect is given its own duration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FrimaEngine;

public class GiantGrowthData : PowerData
{
    public RData m_GrowthFX;
    /// <summary>
    /// Raw values; each is passed through GetEffect before reaching the status effect, so these are
    /// not the final multipliers.
    /// </summary>
    public float m_MoveSpeedMultiplier = 0.35f;
    public float m_DamageMultiplier = 2.0f;
    public float m_DefenseMultiplier = 2.0f;
    public float m_ScaleMultiplier = 2.0f;

    public GiantGrowthData()
    {
    }
}

public class GiantGrowthPower : Power 
{
    private GiantGrowthData m_TypedPowerData;

    public GiantGrowthPower()
    {
    }
    
    // CAST
    public override void Cast()
    {
        m_TypedPowerData = PowerUtil.GetPowerData(EPower.GIANT_GROWTH) as GiantGrowthData;
        SetPowerData(m_TypedPowerData);
        mCaster.CastPower(EPower.GIANT_GROWTH, UnleashPower);
    }

    // UNLEASH
    public override void UnleashPower()
    {
        base.UnleashPower();

        StartCoroutine(ActivateGrowth());
    }

    IEnumerator ActivateGrowth()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound("Power_GiantGrowth");

        GiantGrowthEffect effect = mCaster.AddStatusEffect<GiantGrowthEffect>();

        GameObject fx = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_GrowthFX, mCaster.transform.position, Vector3.zero, 1f, "Power").gameObject;
        // The FX is parented to the caster so it moves with it.
        fx.transform.parent = mCaster.transform;

        yield return new WaitForSeconds(0.8f);

        // The effect is added before the wait but only initialised after it; if adding failed,
        // nothing is configured, yet the power is still forced done below.
        if (effect != null)
        {
            GiantGrowthEffectData Data = new GiantGrowthEffectData();
            Data.m_Duration = GetDuration();
            Data.m_StatusClass = typeof(GiantGrowthEffect);
            Data.m_SpeedMultiplier = GetEffect(m_TypedPowerData.m_MoveSpeedMultiplier);
            Data.m_DamageMultiplier = GetEffect(m_TypedPowerData.m_DamageMultiplier);
            Data.m_DefenseMultiplier = GetEffect(m_TypedPowerData.m_DefenseMultiplier);
            Data.m_ScaleMultiplier = GetEffect(m_TypedPowerData.m_ScaleMultiplier);
            Data.m_Target = mCaster;

            effect.Init(Data);
        }

        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(m_TypedPowerData.PowerID);
    }

    // DONE
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);
        OnPowerDone();
    }
} // Class
