/*
 * Implements the knight-summon power as a Power. Cast loads the data and asks the caster to cast,
 * passing UnleashPower as the callback. UnleashPower starts a loop sound, spawns the summon effect
 * whose OrderOfKnight component runs the knights and buffs, attaches a colored glow to the weapon,
 * and adds a melee-hit visual effect. ManagePowerDone stops the sound, notifies OrderOfKnight and
 * then calls OnPowerDone. OrderOfKnight and EachKnightScript read TypedPowerData and Caster, so
 * Cast must have set mTypedPowerData before they run.
 */
using System;
using UnityEngine;
using FrimaEngine;

public class OrderOfTheKnightsCodePower : Power
{
    OrderOfTheKnightsCodeData mTypedPowerData;
    GameObject mOrderOfKnightFX;

    OrderOfKnight mOrderOfKnight;
    EFX m_CurrentWeaponFX;
    ParticleSystem[] m_ParticleSystems;

    GameObject m_WeaponFXGO;

    public OrderOfTheKnightsCodeData TypedPowerData
    {
        get { return mTypedPowerData; }
    }
    /// <summary>
    /// Exposes the base mCaster so the helper components can position effects and add status
    /// effects.
    /// </summary>
    public CharacterController Caster
    {
        get { return mCaster; }
    }
    public override void Cast()
    {
        mTypedPowerData = PowerUtil.GetPowerData(EPower.ORDER_OF_THE_KNIGHTS_CODE) as OrderOfTheKnightsCodeData;
        SetPowerData(mTypedPowerData);

        mCaster.CastPower(EPower.ORDER_OF_THE_KNIGHTS_CODE, UnleashPower);
    }
    public override void UnleashPower()
    {
        base.UnleashPower();

        MonoSingleton<AudioManager>.Instance.PlaySound("MagicLoop02", 1.0f);

        // The summon effect lasts the power duration plus the fade wait. Its prefab must carry an
        // OrderOfKnight component, because Init is called on it directly.
        mOrderOfKnightFX = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_OrderOfTheKnight,
                                                                     mCaster.transform.position, Vector3.forward,
                                                                     GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules,
                                                                     "Power", GetDuration()).gameObject;
        mOrderOfKnight = mOrderOfKnightFX.GetComponent<OrderOfKnight>();
        // Passes this power so the helper can read TypedPowerData and Caster.
        mOrderOfKnight.Init(this);

        // InitWeapon must run before SetWeaponFX, which plays the effect InitWeapon selects.
        InitWeapon();
        SetWeaponFX();

        AddEffect();
    }
    void AddEffect()
    {
        // Adds a melee-hit visual status for the power duration that uses the "Power" pool.
        MeleeHitVisualModifier t_Effect = mCaster.AddStatusEffect<MeleeHitVisualModifier>(false);
        MeleeHitVisualModifierEffectData t_Data = new MeleeHitVisualModifierEffectData();
        t_Data.m_Caster = mCaster.gameObject;
        t_Data.m_Duration = GetDuration();
        t_Data.PoolName = "Power";

        t_Data.m_StatusClass = typeof(MeleeHitVisualModifier);
        t_Effect.Init(t_Data);
    }
    void SetWeaponFX()
    {
        Vector3 t_Pos = mCaster.GetWeaponBone().position;
        Single t_Duration = GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules;
        // The glow lives for the power duration plus the fade wait. It is spawned at the weapon
        // bone, then reparented and given zero local position and rotation so it sits exactly on
        // the bone.
        m_WeaponFXGO = MonoSingleton<FXManager>.Instance.PlayFX(m_CurrentWeaponFX, t_Pos, Vector3.zero, t_Duration, "Power", GetDuration(), mTypedPowerData.m_WantDissolveSpawnIn).gameObject;
        m_WeaponFXGO.transform.parent = mCaster.GetWeaponBone().transform;
        m_WeaponFXGO.transform.localPosition = Vector3.zero;
        m_WeaponFXGO.transform.localEulerAngles = Vector3.zero;

        MeleeWeaponTrail t_Trail = m_WeaponFXGO.GetComponent<MeleeWeaponTrail>();
        if (t_Trail != null)
        {
            t_Trail.enabled = true;
        }
        SetWeaponFXColor();
    }
    void InitWeapon()
    {
        // A knight type with no case leaves m_CurrentWeaponFX at the value it already had.
        switch (mCaster.GetKnightType())
        {
            case (EKnightType.Clay):              m_CurrentWeaponFX = EFX.CLAY_YELLOW_WEAPON_GLOW;              break;
            case (EKnightType.Macy):              m_CurrentWeaponFX = EFX.MACY_YELLOW_WEAPON_GLOW;              break;
            case (EKnightType.Aaron):             m_CurrentWeaponFX = EFX.AARON_YELLOW_WEAPON_GLOW;             break;
            case (EKnightType.Lance):             m_CurrentWeaponFX = EFX.LANCE_YELLOW_WEAPON_GLOW;             break;
            case (EKnightType.Axl):               m_CurrentWeaponFX = EFX.AXL_YELLOW_WEAPON_GLOW;               break;
        }
    }
    /// <summary>
    /// Recoloring happens only when the effect has a MeleeWeaponTrail, and the particles are tinted
    /// inside that branch too. An effect with no trail therefore keeps its particle colors.
    /// </summary>
    void SetWeaponFXColor()
    {
        m_ParticleSystems = m_WeaponFXGO.GetComponentsInChildren<ParticleSystem>();

        Color[] t_Colors;
        MeleeWeaponTrail t_Trail = m_WeaponFXGO.GetComponent<MeleeWeaponTrail>();
        if (t_Trail != null)
        {
            // Overwrites every trail color in the array, then assigns the array back to the trail.
            t_Colors = t_Trail._colors;
            for (Int32 i = 0; i < t_Colors.Length; ++i)
            {
                t_Colors[i] = mTypedPowerData.m_WeaponFXColor;
            }
            t_Trail._colors = t_Colors;

            for (Int32 i = 0; i < m_ParticleSystems.Length; ++i)
            {
                m_ParticleSystems[i].startColor = mTypedPowerData.m_WeaponFXColor;
            }
        }
    }
    protected override void ManagePowerDone(Boolean a_IsPowerCanceled)
    {
        // Base handling runs first, then the sound stops, the knights are notified, and
        // OnPowerDone runs last.
        base.ManagePowerDone(a_IsPowerCanceled);

        MonoSingleton<AudioManager>.Instance.StopSound("MagicLoop02");
        mOrderOfKnight.OnPowerDeactivated();

        OnPowerDone();
    }
}
