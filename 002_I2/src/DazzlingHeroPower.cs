/*
 * Defines and runs a power that raises the caster's critical chance for the power's duration,
 * shown by a body effect and a weapon glow. UnleashPower first picks the glow effect for the
 * knight type in InitWeapon. It then adds a CriticalModifierEffect status and plays an effect
 * parented to the caster, with particle lifetimes set to the duration. Last, it attaches the glow
 * to the weapon bone in SetWeaponFX. ManagePowerDone turns the weapon trail off, stops the sound
 * over one second, returns the body effect to the pool and reports completion.
 */
using UnityEngine;

public class DazzlingHeroData : PowerData
{
    public Color m_WeaponFXColor = Color.yellow;
    /// <summary>
    /// Passed through GetEffect before it is handed to the status effect.
    /// </summary>
    public float CriticalChanceBonus = 1f;
}

public class DazzlingHeroPower : Power 
{
    private DazzlingHeroData m_PowerData;

    private GameObject mDazzlingHeroFX;

    /// <summary>
    /// Set by InitWeapon. A knight type missing from its switch leaves the previous value, or the
    /// enum default on the first cast.
    /// </summary>
    private EFX m_CurrentWeapFX;
    private GameObject m_WeaponFXGO;

    private ParticleSystem[] m_ParticleSystems;

    public override void Cast()
    {
        m_PowerData = PowerUtil.GetPowerData(EPower.DAZZLING_HERO) as DazzlingHeroData;
        SetPowerData(m_PowerData);
        mCaster.CastPower(EPower.DAZZLING_HERO, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        // Must run before SetWeaponFX, which spawns m_CurrentWeapFX.
        InitWeapon();

        FrimaEngine.MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("Power_DazzlingHero");

        CriticalModifierEffect lCriticalModifierEffect = mCaster.AddStatusEffect<CriticalModifierEffect>();
        if (lCriticalModifierEffect != null)
        {
            CriticalModifierEffectData lInfo = new CriticalModifierEffectData();
            // Every value here is taken at unleash time and copied into the status data.
            lInfo.CriticalChanceBonus = GetEffect(m_PowerData.CriticalChanceBonus);
            lInfo.m_Duration = GetDuration();
            lInfo.m_StatusClass = typeof(CriticalModifierEffect);
            lInfo.m_Caster = mCaster.gameObject;
            
            lCriticalModifierEffect.Init(lInfo);
        }

        mDazzlingHeroFX = FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(EFX.DAZZLING_HERO_FX, mCaster.transform.position, Vector3.forward, 0, "Power").gameObject;
        mDazzlingHeroFX.transform.parent = mCaster.transform;
        ParticleSystem[] lParticleSystems = mDazzlingHeroFX.GetComponentsInChildren<ParticleSystem>();
        // Each particle system's start lifetime becomes the power duration. A 10 s duration gives
        // 10 s particles.
        for(int i = lParticleSystems.Length - 1; i >= 0 ; --i)
        {
            lParticleSystems[i].startLifetime = GetDuration();
        }

        SetWeaponFX();
    }

    private void SetWeaponFX()
    {
        Vector3 creationPositionFx = mCaster.GetWeaponBone().position;
        // The weapon glow outlives the power by m_WaitingTimeFadeParticules, so it can fade after
        // the power ends.
        float duration = GetDuration() + m_PowerData.m_WaitingTimeFadeParticules;

        m_WeaponFXGO = FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(m_CurrentWeapFX, creationPositionFx, Vector3.zero, duration, "Power", GetDuration(), m_PowerData.m_WantDissolveSpawnIn).gameObject;
        // The glow is parented to the weapon bone, then its local position and rotation are
        // zeroed, so it sits on the bone and follows it.
        m_WeaponFXGO.transform.parent = mCaster.GetWeaponBone().transform;
        m_WeaponFXGO.transform.localPosition = Vector3.zero;
        m_WeaponFXGO.transform.localEulerAngles = Vector3.zero;
        MeleeWeaponTrail weaponTrail = m_WeaponFXGO.GetComponent<MeleeWeaponTrail>();
        if (weaponTrail != null)
        {
            weaponTrail.enabled = true;
        }

        // Every knight type except the one named in this check has its glow recolored to
        // m_WeaponFXColor.
        if (mCaster.GetKnightType() != EKnightType.Aaron)
        {
            SetWeaponFXColor();
        }
    }

    private void InitWeapon()
    {
        switch (mCaster.GetKnightType())
        {
            case EKnightType.Clay:
                m_CurrentWeapFX = EFX.CLAY_YELLOW_WEAPON_GLOW;
                break;
            case EKnightType.Macy:
                m_CurrentWeapFX = EFX.MACY_YELLOW_WEAPON_GLOW;
                break;
            case EKnightType.Aaron:
                m_CurrentWeapFX = EFX.AARON_YELLOW_WEAPON_GLOW;
                break;
            case EKnightType.Lance:
                m_CurrentWeapFX = EFX.LANCE_YELLOW_WEAPON_GLOW;
                break;
            case EKnightType.Axl:
                m_CurrentWeapFX = EFX.AXL_YELLOW_WEAPON_GLOW;
                break;
        }
    }

    private void SetWeaponFXColor()
    {
        m_ParticleSystems = m_WeaponFXGO.GetComponentsInChildren<ParticleSystem>();

        MeleeWeaponTrail weaponTrail = m_WeaponFXGO.GetComponent<MeleeWeaponTrail>();

        // This reads the trail on the glow object without checking that the trail exists.
        Color[] lColors = weaponTrail._colors;
        for (int i = 0; i < lColors.Length; i++)
        {
            lColors[i] = m_PowerData.m_WeaponFXColor;
        }
        // The edited array is assigned back to the property.
        weaponTrail._colors = lColors;

        for (int i = 0; i < m_ParticleSystems.Length; i++)
        {
            m_ParticleSystems[i].startColor = m_PowerData.m_WeaponFXColor;
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);

        // The weapon glow is not pooled here. It ends through the duration it was spawned with,
        // and only its trail is switched off.
        MeleeWeaponTrail weaponTrail = m_WeaponFXGO.GetComponent<MeleeWeaponTrail>();
        if (weaponTrail != null)
        {
            weaponTrail.enabled = false;
        }

        FrimaEngine.MonoSingleton<FrimaEngine.AudioManager>.Instance.StopSound("Power_DazzlingHero", 1f);

        // The body effect was played with no duration, so it is returned to the pool here.
        FrimaEngine.MonoSingleton<FXManager>.Instance.AddToPool(mDazzlingHeroFX, "Power");

        OnPowerDone();
    }
}
