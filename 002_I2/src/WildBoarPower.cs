/*
 * UnleashPower starts a coroutine that attaches an aura FX and two sounds to the caster and
 * schedules the loop sound's fade. One second later it adds a glow and chooses a weapon glow FX by
 * knight type. That FX is attached to the weapon bone, tinted with m_WeaponFXColor, and a
 * WildBoarEffect carrying the scaled multipliers is added. ManagePowerDone stops nothing itself;
 * the aura, weapon FX, glow and effect are each given durations based on GetDuration().
 */
using FrimaEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WildBoarPower : Power
{
    private WildBoarData mTypedPowerData;
    private GameObject m_WeaponFXGO;
    private EFX m_CurrentWeapFX;
    private ParticleSystem[] m_ParticleSystems;
    private AudioSource m_AudioSource;
    override public void Cast()
    {
        mTypedPowerData = PowerUtil.GetPowerData(EPower.WILD_BOAR) as WildBoarData;
        SetPowerData(mTypedPowerData);
        mCaster.CastPower(EPower.WILD_BOAR, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        StartCoroutine(ActivatePowerAura());
    }

    private IEnumerator ActivatePowerAura()
    {
        GameObject aura = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_ActivationFX, GetDuration(), "Power").gameObject;
        aura.transform.parent = mCaster.transform;
        aura.transform.localPosition = Vector3.zero;

        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("Power_WildBoar", mCaster.transform, 1.0f, 500.0f, 1.0f);
        // Only the loop sound is kept, because WaitAndFadeSound lowers its volume.
        m_AudioSource = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("WildBoar_Loop_SFX", mCaster.transform, 1.0f, 500.0f, 1.0f);
        StartCoroutine(WaitAndFadeSound());

        // Everything after this starts 1 s after unleash, which is why the effect duration
        // subtracts 1.
        yield return new WaitForSeconds(1.0f);
        mCaster.AddGlowEffect(false, GetDuration(), Color.white);
        InitWeapon();
        SetWeaponFX();
        AddWildBoarEffect();
    }

    private void AddWildBoarEffect()
    {       
        var aWildBoarEffect = mCaster.AddStatusEffect<WildBoarEffect>();

        WildBoarEffectData aData = new WildBoarEffectData();

        aData.m_StatusClass = typeof(WildBoarEffect);
        // For a 10 s power the effect runs from 1 s to 10 s after unleash, so it ends with the
        // power.
        aData.m_Duration = GetDuration() -1.0f;
        aData.m_AttackDamageMultiplier = GetEffect(mTypedPowerData.m_AttackDamageMultiplier);
        aData.m_FlatBaseDamage = mTypedPowerData.m_FlatBaseDamage;
        aData.m_SpeedMultiplier = GetEffect(mTypedPowerData.m_SpeedMultiplier);
        aData.m_CriticalDamageMultiplier = GetEffect(mTypedPowerData.m_CriticalDamageMultiplier);       
        aData.m_Knight = mCaster;      
        aData.m_LeftHitFX = mTypedPowerData.m_LeftHitFX;
        aData.m_RightHitFX = mTypedPowerData.m_RightHitFX;
        aData.m_LefttProjectiletFX = mTypedPowerData.m_LefttProjectiletFX;
        aData.m_RightProjectiletFX = mTypedPowerData.m_RightProjectiletFX;

        aWildBoarEffect.Init(aData);
    }

    private void SetWeaponFX()
    {
        Vector3 pos = mCaster.GetWeaponBone().position;
        // The FX lives past the power by the particle fade time, for example 10 + fade;
        // GetDuration() is also passed separately.
        float FXDuration = GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules;
        m_WeaponFXGO = MonoSingleton<FXManager>.Instance.PlayFX(m_CurrentWeapFX, pos, Vector3.zero, FXDuration, "Power", GetDuration(), mTypedPowerData.m_WantDissolveSpawnIn).gameObject;
        m_WeaponFXGO.transform.parent = mCaster.GetWeaponBone().transform;
        m_WeaponFXGO.transform.localPosition = Vector3.zero;
        m_WeaponFXGO.transform.localEulerAngles = Vector3.zero;
        // SetWeaponFXColor below reads this MeleeWeaponTrail, so the prefab must have one.
        m_WeaponFXGO.GetComponent<MeleeWeaponTrail>().enabled = true;

        SetWeaponFXColor();
    }

    private void InitWeapon()
    {
        // Knight types without a case keep m_CurrentWeapFX's earlier value, or the enum's default
        // on the first cast.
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
        MeleeWeaponTrail l_Trail = m_WeaponFXGO.GetComponent<MeleeWeaponTrail>();
        // The trail's color array is changed in place and then assigned back.
        Color[] l_CurentColors = l_Trail._colors;
        for (int i = 0; i < l_CurentColors.Length; i++)
        {
            l_CurentColors[i] = mTypedPowerData.m_WeaponFXColor;
        }
        l_Trail._colors = l_CurentColors;

        for (int i = 0; i < m_ParticleSystems.Length; i++)
        {
            m_ParticleSystems[i].startColor = mTypedPowerData.m_WeaponFXColor;
        }
    }

    IEnumerator WaitAndFadeSound()
    {
        // The coroutine starts at unleash, so for a 10 s duration and 1 s fade the fade begins 9 s
        // after unleash.
        yield return new WaitForSeconds(GetDuration() - mTypedPowerData.m_SoundFadeTime);
        float timer = 0.0f;
        float dt;
        // The loop continues until the volume has reached zero and the fade time has passed;
        // volume drops by 1 per second, so a source at full volume goes silent in about 1 s.
        while((m_AudioSource.volume > 0.0f) || (timer < mTypedPowerData.m_SoundFadeTime))
        {
            dt = Time.deltaTime;
            timer += dt;
            m_AudioSource.volume -= dt;
            yield return null;
        }
    }

    override protected void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);
        OnPowerDone();
        
    }
    
}
