/*
 * Defines the fire tornado's data and the power that launches it. UnleashPower spawns the tornado
 * effect m_SapwnDistance ahead of the power's transform, hands the caster's forward direction and
 * the caster to its FireTornado script, and then forces the power done at once. The tornado then
 * runs on its own for the effect's lifetime and ends itself through the power events it subscribes
 * to.
 */
using UnityEngine;
using FrimaEngine;

public class FireTornadoData : PowerData
{
    public RData m_TornadoFX;
    /// <summary>
    /// Seconds between periodic hits on untrapped enemies, also passed through GetEffect as the
    /// trapped-enemy crowd-control value.
    /// </summary>
    public float m_HitFrequency = 0.2f;
    public int m_HitFlatBaseDamage = 10;
    public float m_HitAttackPowerPercent = 2.0f;
    public float m_MoveSpeed = 3.0f;
    public float m_SapwnDistance = 3.0f;
}


public class FireTornadoPower : Power
{

    public override void Cast()
    {
        FireTornadoData powerData = PowerUtil.GetPowerData(EPower.FIRE_TORNADO) as FireTornadoData;
        SetPowerData(powerData);
        mCaster.CastPower(EPower.FIRE_TORNADO, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        FireTornadoData powerData = PowerUtil.GetPowerData(EPower.FIRE_TORNADO) as FireTornadoData;
        MonoSingleton<AudioManager>.Instance.PlaySound("Power_FireTornado");
        // The effect lasts the power duration plus the particle fade time.
        GameObject goFX = MonoSingleton<FXManager>.Instance.PlayFX(powerData.m_TornadoFX, this.transform.position + this.transform.forward * powerData.m_SapwnDistance, Vector3.forward, GetDuration() + mPowerData.m_WaitingTimeFadeParticules, "Power", GetDuration()).gameObject;
        FireTornado script = goFX.GetComponentInChildren<FireTornado>();
        script.Init(mCaster.transform.forward, mCaster);
        // The power finishes as soon as the tornado is launched; the tornado keeps acting
        // afterwards.
        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);
        OnPowerDone();
    }
}
