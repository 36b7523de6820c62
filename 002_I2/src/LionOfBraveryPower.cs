/*
 * Casts a temporary buff on the caster with a lion FX and a glowing weapon. UnleashPower starts
 * two coroutines together. ActivatePower spawns the lion FX attached to the caster and starts its
 * sound. It then picks and colours a weapon glow, waits 1.2 s, adds a LionOfBraveryEffect lasting
 * GetDuration, and calls OnPowerDone. WaitAndFadeSound fades that sound out over the last
 * m_SoundFadeTime seconds. They share m_AudioSource: ActivatePower sets it before its first wait,
 * and WaitAndFadeSound reads it only after waiting.
 */
using System.Collections;
using UnityEngine;
using FrimaEngine;

public class LionOfBraveryPower : Power
{
    private LionOfBraveryData mTypedPowerData;
    private ParticleSystem[] m_ParticleSystems;
    private GameObject m_WeaponFXGO;
    private AudioSource m_AudioSource;
    
    private EFX m_CurrentWeapFX;

    public override void Cast()
    {
        mTypedPowerData = PowerUtil.GetPowerData(EPower.LION_OF_BRAVERY) as LionOfBraveryData;
        SetPowerData(mTypedPowerData);

        mCaster.CastPower(EPower.LION_OF_BRAVERY, UnleashPower);
    }
    public override void UnleashPower()
    {
        StartCoroutine(ActivatePower());
        StartCoroutine(WaitAndFadeSound());
    }

    private IEnumerator ActivatePower()
    {
        // The particles outlive the power by the fade time inherited from PowerData; for example,
        // a 10 s duration with a 2 s fade gives 12 s.
        float realDuration = GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules;
        GameObject lion = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_LionFX, mCaster.transform.position, Vector3.zero, realDuration, PowerUtil.c_PowerPoolName, GetDuration()).gameObject;
        m_AudioSource = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("Power_LionOfBravery", lion.transform);

        // Parenting makes the lion follow the caster.
        lion.transform.parent = mCaster.transform;

        // InitWeapon must run before SetWeaponFX, which spawns whatever m_CurrentWeapFX holds. A
        // knight type missing from the switch leaves that field at its previous value.
        InitWeapon();
        SetWeaponFX();

        yield return new WaitForSeconds(1.2f);

        // AddStatusEffect can return null; the buff is then skipped, but OnPowerDone still runs.
        LionOfBraveryEffect lionEffect = mCaster.AddStatusEffect<LionOfBraveryEffect>();
        if(lionEffect != null)
        {
            LionOfBraveryEffectData lionEffectData = new LionOfBraveryEffectData();

            lionEffectData.m_Duration = GetDuration();
            lionEffectData.m_StatusClass = typeof(LionOfBraveryEffect);

            lionEffectData.m_CriticalMultiplier = mTypedPowerData.m_CriticalMultiplier;
            lionEffectData.m_DamageMultiplier = mTypedPowerData.m_DamageMultiplier;
            lionEffectData.m_FlatBaseDamage = mTypedPowerData.m_FlatBaseDamage;
            lionEffectData.m_Target = mCaster;

            lionEffect.Init(lionEffectData);
        }

        // The power reports done once the buff is applied, not when the buff's duration ends.
        OnPowerDone();
    }

    private IEnumerator WaitAndFadeSound()
    {
        // The fade starts at duration minus fade time; for example, 10 s - 1 s starts it at 9 s.
        yield return new WaitForSeconds(GetDuration() - mTypedPowerData.m_SoundFadeTime);
        float timer = 0;
        // The loop runs for at least m_SoundFadeTime and continues until the volume reaches 0.
        // Volume drops by 1 per second, so full volume takes about 1 s to reach silence, and
        // AudioSource clamps it at 0.
        while(m_AudioSource.volume > 0 || timer < mTypedPowerData.m_SoundFadeTime)
        {
            float dt = Time.deltaTime;
            timer += dt;
            m_AudioSource.volume -= dt;
            yield return null;
        }
    }

    private void SetWeaponFX()
    {
        Vector3 position = mCaster.GetWeaponBone().position;
        float particleDuration = GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules;

        m_WeaponFXGO = MonoSingleton<FXManager>.Instance.PlayFX(m_CurrentWeapFX, position, Vector3.zero, particleDuration, PowerUtil.c_PowerPoolName, GetDuration()).gameObject;

        // Parenting to the weapon bone with zero local position and rotation keeps the glow on the
        // weapon as it moves.
        m_WeaponFXGO.transform.parent = mCaster.GetWeaponBone().transform;
        m_WeaponFXGO.transform.localPosition = Vector3.zero;
        m_WeaponFXGO.transform.localEulerAngles = Vector3.zero;

        MeleeWeaponTrail weaponTrail = m_WeaponFXGO.GetComponent<MeleeWeaponTrail>();
        if(weaponTrail != null)
        {
            weaponTrail.enabled = true;
        }

        SetWeaponFXColor();
    }

    private void InitWeapon()
    {
        switch (mCaster.GetKnightType())
        {
            case EKnightType.Clay: m_CurrentWeapFX = EFX.CLAY_YELLOW_WEAPON_GLOW; break;
            case EKnightType.Macy: m_CurrentWeapFX = EFX.MACY_YELLOW_WEAPON_GLOW; break;
            case EKnightType.Aaron: m_CurrentWeapFX = EFX.AARON_YELLOW_WEAPON_GLOW; break;
            case EKnightType.Lance: m_CurrentWeapFX = EFX.LANCE_YELLOW_WEAPON_GLOW; break;
            case EKnightType.Axl: m_CurrentWeapFX = EFX.AXL_YELLOW_WEAPON_GLOW; break;
        }
    }

    /// <summary>
    /// The particle systems are recoloured only inside the trail branch, so a weapon FX without a
    /// MeleeWeaponTrail keeps its own particle colours.
    /// </summary>
    private void SetWeaponFXColor()
    {
        m_ParticleSystems = m_WeaponFXGO.GetComponentsInChildren<ParticleSystem>();
        MeleeWeaponTrail trail = m_WeaponFXGO.GetComponent<MeleeWeaponTrail>();

        if(trail != null)
        {
            Color[] c = trail._colors;
            for (int i = 0; i < c.Length; ++i)
            {
                c[i] = mTypedPowerData.m_WeaponFXColor;
            }
            trail._colors = c;

            for (int k = 0; k < m_ParticleSystems.Length; ++k)
            {
                m_ParticleSystems[k].startColor = mTypedPowerData.m_WeaponFXColor;
            }
        }
    }
}
