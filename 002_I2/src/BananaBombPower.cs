/*
 * Casts Banana Bomb. On unleash it plays a sky glow parented to the caster and drops the giant
 * banana at a random zone target near the caster, initialized with the data and caster. When the
 * power ends it pools the explosion effect and finishes.
 */
using FrimaEngine;
using UnityEngine;

public class BananaBombPower : Power
{
    private const string BANANA_DROP_SOUND = "Falling_SFX";

    private BananaBomb m_BananaBomb;

    private BananaBombData mTypedPowerData;

    public override void Cast()
    {
        mTypedPowerData = PowerUtil.GetPowerData(EPower.BANANA_BOMB) as BananaBombData;
        SetPowerData(mTypedPowerData);
        mCaster.CastPower(EPower.BANANA_BOMB, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        // The glow is kept for its duration plus the particle fade time, so it can fade out before
        // it is pooled.
        GameObject l_SkyGlow = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_SkyGlow,mCaster.transform.position + Vector3.up * 10, Vector3.forward, mTypedPowerData.m_SkyGlowDuration + mTypedPowerData.m_WaitingTimeFadeParticules, "Power", mTypedPowerData.m_SkyGlowDuration).gameObject;
        l_SkyGlow.transform.SetParent(mCaster.transform);
        GameObject l_GiantBanana = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_GiantBanana, CombatEnemyUtil.GetRandomZoneTarget(mCaster, 5f, 65536, 10f), Vector3.zero, 0, "Power").gameObject;
        m_BananaBomb = l_GiantBanana.GetComponent<BananaBomb>();
        m_BananaBomb.Init(mTypedPowerData, mCaster, GetDuration(), l_GiantBanana);
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(BANANA_DROP_SOUND, mCaster.transform);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);
        
        // This runs on both canceled and normal endings and needs UnleashPower to have set
        // m_BananaBomb.
        m_BananaBomb.OnPowerDone();
        OnPowerDone();
    }
}
