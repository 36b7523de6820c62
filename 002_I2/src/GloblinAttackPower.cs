/*
 * Casts the globlin attack power. Cast loads GloblinAttackData from PowerUtil, stores it both here
 * and in the base class, then hands UnleashPower to the caster as the callback. UnleashPower plays
 * the stem FX at the caster for the data's Duration, starts the "Launcher_Spin" sound, and
 * initialises the GloblinAttack component found on that FX with the data. ManagePowerDone stops
 * the spin sound before reporting completion.
 */
using UnityEngine;
using FrimaEngine;

public class GloblinAttackData : PowerData
{
    public RData m_FXGloblinStem;
    public RData m_GlowEffect;
    public RData m_LaunchEffect;
    public RData m_SpawnEffect;
    public RData m_DieEffect;
    public int m_SpawnCount = 3;
    public float m_SpawnRate = 1.0f;
    public float m_DurationGoblin = 20.0f;
    public float m_PercentStatsUpgraded = 2f;
    public float m_PercentDefenseUpgraded = 0.5f;
    public float m_PercentSpeedUpgraded = 100f;
    public float m_SpawnRange = 3f;
    public float m_MaxSpawnHeight = 4f;
    public int m_LevelUpgraded = 10;
}

public class GloblinAttackPower : Power
{
    private GloblinAttackData m_TypedPowerData;
    private GloblinAttack m_GloblinAttack;

    public override void Cast()
    {
        m_TypedPowerData = PowerUtil.GetPowerData(EPower.GLOBLIN_ATTACK) as GloblinAttackData;
        base.SetPowerData(m_TypedPowerData);
        mCaster.CastPower(EPower.GLOBLIN_ATTACK, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        GameObject lLaunchingFX = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_FXGloblinStem, mCaster.transform.position, Vector3.zero, m_TypedPowerData.Duration, "Power", -1f, false).gameObject;
        MonoSingleton<AudioManager>.Instance.PlaySound("Launcher_Spin", mCaster.transform.position, null, 1f, 0, 0);
        // The stem FX prefab must carry a GloblinAttack component; if it does not, GetComponent
        // returns null and the Init call below throws.
        m_GloblinAttack = lLaunchingFX.GetComponent<GloblinAttack>();
        m_GloblinAttack.Init(m_TypedPowerData, gameObject);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);
        // The spin sound is stopped by name, so this runs on both normal completion and
        // cancellation.
        MonoSingleton<AudioManager>.Instance.StopSound("Launcher_Spin");
        base.OnPowerDone();
    }

}
