/*
 * Temporarily boosts the caster's damage and shows it. UnleashPower adds a dealt-damage multiplier
 * and flat attack power, attaches a per-knight weapon glow recoloured to the configured colour,
 * and parents an aura to the caster. ManagePowerDone subtracts the same two amounts, so the boost
 * and its removal must stay symmetric.
 */
using UnityEngine;
using FrimaEngine;

public class MightinessPower : Power 
{
    #region Fields

    private ParticleSystem[] m_ParticleSystems;
    private MightinessData m_PowerData;
    private GameObject m_Aura;
    private GameObject m_WeaponFXGO;

    /// <summary>
    /// Set by SetCurrentKnightFX. A knight type outside its switch keeps the previous value.
    /// </summary>
    private EFX m_CurrentWeapFX;

    #endregion

    #region Public    
    public override void Cast() 
    {
        m_PowerData = PowerUtil.GetPowerData(EPower.MIGHTINESS) as MightinessData;
        SetPowerData(m_PowerData);
        mCaster.CastPower(EPower.MIGHTINESS, this.UnleashPower, null);
    }

    public override void UnleashPower()
    {        
        base.UnleashPower();

        // Must run before the PlayFX call below, which uses the chosen weapon effect.
        SetCurrentKnightFX();

        GameAudioManager.Instance.Play2DSound("Power_Mightiness", 1f);
        mCaster.AddDealtDamageMultiplier(GetEffect(m_PowerData.m_ImproveDamageAttackPowerPercent));
        mCaster.Stats.AttackPower += m_PowerData.m_ImproveDamageFlatBaseDamage;

        // Given a lifetime of the power duration plus the particle fade wait, with the plain
        // duration passed separately.
        m_WeaponFXGO = FXManager.Instance.PlayFX(m_CurrentWeapFX, mCaster.GetWeaponBone().position, Vector3.zero, GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, "Power", GetDuration(), m_PowerData.m_WantDissolveSpawnIn).gameObject;
        // Parented to the weapon bone and zeroed locally so the glow sits on the weapon and
        // follows it.
        m_WeaponFXGO.transform.parent = mCaster.GetWeaponBone().transform;
		m_WeaponFXGO.transform.localPosition = Vector3.zero;
		m_WeaponFXGO.transform.localEulerAngles = Vector3.zero;

        // Aaron's weapon effect is handled without a MeleeWeaponTrail. Every other knight's trail
        // is turned on here and off again in ManagePowerDone.
        if(mCaster.GetKnightType() != EKnightType.Aaron)
        { 
            m_WeaponFXGO.GetComponent<MeleeWeaponTrail>().enabled = true; 
        }

        SetWeaponFXColor();

        m_Aura = FXManager.Instance.PlayFX(m_PowerData.m_FXAura, mCaster.transform.position, Vector3.zero, GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, "Power", GetDuration(), false).gameObject;
        m_Aura.transform.SetParent(mCaster.transform);
    }

    #endregion

    #region Private

    #region Helpers

    private void SetCurrentKnightFX()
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

        if(mCaster.GetKnightType() != EKnightType.Aaron)
        { 
            MeleeWeaponTrail trail = m_WeaponFXGO.GetComponent<MeleeWeaponTrail>();
            // Every trail colour is overwritten with the configured colour, and the array is then
            // assigned back to _colors.
            Color[] colors = trail._colors;
            for( int i = 0; i < colors.Length; ++i )
            {
                colors[i] = m_PowerData.m_WeaponFXColor;
            }
            trail._colors = colors;
        }

        for(int i = 0; i < m_ParticleSystems.Length; ++i)
        {
            // Each child particle system's start colour is set, so the glow matches the trail.
            m_ParticleSystems[i].startColor = m_PowerData.m_WeaponFXColor;
        }
    }
    #endregion

    #region OverridePrivate
    protected override void ManagePowerDone(bool a_IsPowerCanceled) 
    {
        base.ManagePowerDone(a_IsPowerCanceled);
        AudioManager.Instance.StopSound("Power_Mightiness");
        
        // The stat rollback is skipped when there is no caster.
        if(mCaster != null)
        {
            // The negated values undo exactly what UnleashPower added: +10 attack power there
            // becomes -10 here.
            mCaster.AddDealtDamageMultiplier(-GetEffect(m_PowerData.m_ImproveDamageAttackPowerPercent));
            mCaster.Stats.AttackPower -= m_PowerData.m_ImproveDamageFlatBaseDamage;

            if(mCaster.GetKnightType() != EKnightType.Aaron)
            { 
                m_WeaponFXGO.GetComponent<MeleeWeaponTrail>().enabled = false; 
            }
        }

        OnPowerDone();
    }

    #endregion
    #endregion
}
