/*
 * Summons a tornado ahead of the caster. UnleashPower plays a sound and an activation FX at a
 * point m_SapwnDistance in front. CreateTornado then waits CREATION_DELAY, spawns the tornado FX
 * at that point, waits DELAY more, and passes the caster's forward direction to
 * SpiritVortexTornado.Init. The power calls OnPowerDone right after Init, while the tornado FX
 * keeps playing for its own duration.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

/// <summary>
/// Extends FireTornadoData, so movement speed, hit frequency, hit damage and spawn distance come
/// from that base.
/// </summary>
public class SpiritVortexData : FireTornadoData
{
    public RData m_FX_SpiritVortexActivate;
    public RData m_FX_SpiritVortexTornado;
    public RData m_FX_SpiritVortexHealingParticules;
    public RData m_FX_MajesticBenevolence_Heal;
    public float m_HealPercentage = 0.20f;
    public int m_NbHealingParticules = 5;
}

public class SpiritVortexPower : Power
{
    private const float ACTIVATION_FX_DURATION = 5f;
    private const float CREATION_DELAY = 0.5f;
    private const float DELAY = 0.25f;
    private SpiritVortexData m_TypedPowerData;

    public SpiritVortexPower()
    {
    }

    public override void Cast()
    {
        m_TypedPowerData = PowerUtil.GetPowerData(EPower.SPIRIT_VORTEX) as SpiritVortexData;
        SetPowerData(m_TypedPowerData);
        mCaster.CastPower(EPower.SPIRIT_VORTEX, UnleashPower);
    }

    public override void UnleashPower()
    {
        MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("Power_SpiritVortex", 1, 0f, 0f);

        // Uses this component's transform, not the caster's, for both the position and the
        // direction.
        Vector3 spawnPos = transform.position + (transform.forward * m_TypedPowerData.m_SapwnDistance);

        MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_FX_SpiritVortexActivate, spawnPos, Vector3.forward,
            ACTIVATION_FX_DURATION + m_TypedPowerData.m_WaitingTimeFadeParticules, FXManager.POOL_NAME_POWER,
            ACTIVATION_FX_DURATION);

        StartCoroutine(CreateTornado(spawnPos));
    }

    protected IEnumerator CreateTornado(Vector3 aPos)
    {
        yield return new WaitForSeconds(CREATION_DELAY);
        // The tornado FX lives for the full power duration and starts fading
        // m_WaitingTimeFadeParticules seconds before the end.
        var tornado = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_FX_SpiritVortexTornado, aPos,
            Vector3.forward, GetDuration(), FXManager.POOL_NAME_POWER,
            GetDuration() - m_TypedPowerData.m_WaitingTimeFadeParticules).gameObject;

        yield return new WaitForSeconds(DELAY);

        tornado.GetComponentInChildren<SpiritVortexTornado>().Init(mCaster.transform.forward, mCaster);
        OnPowerDone();
    }
}
