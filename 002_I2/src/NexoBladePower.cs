/*
 * Lightning power that repeatedly chains damage from a random nearby enemy to the closest enemies
 * not yet touched. UnleashPower plays the power sound and a lightning FX on the caster. After 1.5
 * s it picks the weapon circuit FX for the caster's knight type, attaches it to the weapon bone,
 * and starts ChainLightningAttack. Each attack round strikes up to m_MaxChainCount enemies. Each
 * strike spawns an electrode FX on its target and deals damage 1.5 s later, with lower multipliers
 * for later links. ManagePowerDone sets m_IsFinished, which ends the attack loop, and stops the
 * sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NexoBladeData : PowerData
{
    public float m_AttackFrenquence = 2f;
    public int m_MaxChainCount = 3;
    public float m_GateFXDuration = 3f;
    public float m_GateFXFadeAt = 2f;
    public float m_Range = 3f;
    public int m_TargetFlatBaseDamage = 50;

    public float m_AttackPercent1 = 2.5f;
    public float m_AttackPercent2 = 2f;
    public float m_AttackPercent3 = 1.5f;

    public FrimaEngine.RData m_Lightning_FX;
    public FrimaEngine.RData m_Trail_FX;
    public FrimaEngine.RData m_Electrocute_FX;
    public FrimaEngine.RData m_Weapon_Glow_FX;
    public FrimaEngine.RData m_AaronCrossbowCircuits_2x;
    public FrimaEngine.RData m_LanceLanceCircuits_2x;
    public FrimaEngine.RData m_AxlAxeCircuits_2X;
    public FrimaEngine.RData m_ClaySwordCircuits_2x;
    public FrimaEngine.RData m_MacyMace_2x;
}

/// <summary>
/// Wraps one electrocution FX instance, spawned at the target and parented to it so it follows the
/// target.
/// </summary>
public class NexoBladeElectrode
{
    public GameObject m_Electrode;

    public NexoBladeElectrode(FrimaEngine.RData aElectrode, CharacterController aTarget)
    {
        m_Electrode = FXManager.Instance.PlayFX(aElectrode, aTarget.transform.position , Vector3.forward + Vector3.up, 2f, "Power", -1f).gameObject;
        m_Electrode.transform.SetParent(aTarget.transform);
    }

}

public class NexoBladePower : Power
{
    List<NexoBladeElectrode> m_Electrodes = new List<NexoBladeElectrode>();
    NexoBladeData mTypedPowerData;
    FrimaEngine.RData m_CurrentWeaponFX;
    GameObject m_WeaponFXGO;
    List<CharacterController> m_EnemiesAlreadyTouched;
    /// <summary>
    /// Chain state shared between ChainLightningAttack and Electrocute. m_PreviousEnemyTargeting is
    /// the origin of the next hop and is advanced by Electrocute; m_CurrentEnemyTargeting is the
    /// enemy just chosen.
    /// </summary>
    CharacterController m_PreviousEnemyTargeting;
    CharacterController m_CurrentEnemyTargeting;
    /// <summary>
    /// Set by ManagePowerDone. The attack loop checks it only after each wait, so the loop stops up
    /// to one m_AttackFrenquence later.
    /// </summary>
    bool m_IsFinished;

    public override void Cast()
    {
        mTypedPowerData = PowerUtil.GetPowerData(EPower.NEXO_BLADE) as NexoBladeData;
        SetPowerData(mTypedPowerData);
        mCaster.CastPower(EPower.NEXO_BLADE, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        
        FrimaEngine.AudioManager.Instance.PlaySound("Power_NexoBlade", 1, 0, 0);
        
        m_EnemiesAlreadyTouched = new List<CharacterController>();

        m_IsFinished = false;
        GameObject _LightningFX = FXManager.Instance.PlayFX(mTypedPowerData.m_Lightning_FX, mCaster.transform.position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, "Power", GetDuration()).gameObject;
        
        _LightningFX.transform.SetParent(mCaster.transform);

        StartCoroutine(CreepNexoBlade());
    }

    private IEnumerator CreepNexoBlade()
    {
        yield return new WaitForSeconds(1.5f);
        SetCurrentKnightFX();
        AddWeaponFX();

        StartCoroutine(ChainLightningAttack());
    }

    void AddWeaponFX()
    {
        // The glow FX is placed at the weapon bone but not parented. The circuit FX below is
        // parented with zeroed local position and rotation, so it moves with the weapon.
        FXManager.Instance.PlayFX(mTypedPowerData.m_Weapon_Glow_FX, mCaster.GetWeaponBone().position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, "Power", GetDuration());

        m_WeaponFXGO = FXManager.Instance.PlayFX(m_CurrentWeaponFX, mCaster.GetWeaponBone().position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, "Power", GetDuration()).gameObject;
        m_WeaponFXGO.transform.parent = mCaster.GetWeaponBone().transform;
        m_WeaponFXGO.transform.localPosition = Vector3.zero;
        m_WeaponFXGO.transform.localEulerAngles = Vector3.zero;
        

        // The trail component is enabled only when the circuit FX carries a MeleeWeaponTrail.
        if (m_WeaponFXGO.GetComponent<MeleeWeaponTrail>() != null)
        {
            m_WeaponFXGO.GetComponent<MeleeWeaponTrail>().enabled = true;
        }
    }

    private IEnumerator ChainLightningAttack()
    {
        bool toAttack = true;
        while(!m_IsFinished)
        {
            if (toAttack)
            {
                int _Index = 0;
                toAttack = false;
                // The list is cleared each round, so an enemy hit in the previous round can be hit
                // again.
                m_EnemiesAlreadyTouched.Clear();
                CharacterController _Target = CombatEnemyUtil.GetRandomCharacterInRange(mCaster.transform.position, mTypedPowerData.m_Range, 65536, null);

                if (_Target != null)
                {
                    m_CurrentEnemyTargeting = _Target;
                    m_EnemiesAlreadyTouched.Add(m_CurrentEnemyTargeting);
                    
                    // StartCoroutine runs Electrocute up to its first yield at once. So
                    // m_PreviousEnemyTargeting already equals this target before the next hop is
                    // looked up.
                    StartCoroutine(Electrocute(_Index++));

                    if (CombatEnemyUtil.GetTargetableEnemyList().Count > 1)
                    {
                        // A null result is still added to the list, so it counts toward the cap
                        // and the loop ends even when no further enemy is found. With
                        // m_MaxChainCount 3, a round makes at most three strikes, with indices 0,
                        // 1 and 2.
                        while (m_EnemiesAlreadyTouched.Count < mTypedPowerData.m_MaxChainCount)
                        {
                            m_CurrentEnemyTargeting = CombatEnemyUtil.GetClosestEnemyInChainStrike(m_PreviousEnemyTargeting, m_EnemiesAlreadyTouched);
                            m_EnemiesAlreadyTouched.Add(m_CurrentEnemyTargeting);

                            if (m_CurrentEnemyTargeting != null)
                            {
                                StartCoroutine(OrientedChainLight(m_PreviousEnemyTargeting.gameObject, m_CurrentEnemyTargeting.gameObject));
                                StartCoroutine(Electrocute(_Index++));
                            }
                        }
                    }
                }
            }
            yield return new WaitForSeconds(mTypedPowerData.m_AttackFrenquence);
            toAttack = true;
        }
    }

    private IEnumerator OrientedChainLight(GameObject aOrigin, GameObject aTarget)
    {
        FrimaEngine.AudioManager.Instance.PlaySound("NexoBladeHit", 1, 0, 0);
        GameObject _ChainLight = FXManager.Instance.PlayFX(mTypedPowerData.m_Trail_FX, 2f, "Power", 1.8f).gameObject;
        _ChainLight.GetComponent<NexoBladeTargetingLightning>().Init(aOrigin, aTarget);
        yield return 0;
    }

    private IEnumerator Electrocute(int aIndex)
    {
        if(m_CurrentEnemyTargeting != null)
            m_PreviousEnemyTargeting = m_CurrentEnemyTargeting;

        m_Electrodes.Add(new NexoBladeElectrode(mTypedPowerData.m_Electrocute_FX, m_PreviousEnemyTargeting));
        // The target is captured before the wait, so later hops that change
        // m_PreviousEnemyTargeting do not redirect this strike's damage.
        CharacterController _Target = m_PreviousEnemyTargeting;

        yield return new WaitForSeconds(1.5f);
          
        // The multiplier depends on the strike's position in the chain. With the defaults, index 0
        // uses 2.5, index 1 uses 2, and index 2 or later uses 1.5, each passed with
        // m_TargetFlatBaseDamage 50 to GetDamage.
        float _Percent;
        if (aIndex == 0)
        {
            _Percent = mTypedPowerData.m_AttackPercent1;
        }
        else if (aIndex == 1)
        {
            _Percent = mTypedPowerData.m_AttackPercent2;
        }
        else
        {
            _Percent = mTypedPowerData.m_AttackPercent3;
        }

        int _DammageAmount = GetDamage(mTypedPowerData.m_TargetFlatBaseDamage, _Percent);

        HitData _HitData = new HitData(_DammageAmount, null, mTypedPowerData.PowerColor);
        _HitData.HitStrength = EHitStrength.WEAK;
        _Target.ReceiveHit(_HitData);
    }

    private void SetCurrentKnightFX()
    {
        // A knight type with no case leaves m_CurrentWeaponFX as it was, which is null if it was
        // never set.
        switch (mCaster.GetKnightType())
        {
            case EKnightType.Clay:
                m_CurrentWeaponFX = mTypedPowerData.m_ClaySwordCircuits_2x;
                break;
            case EKnightType.Macy:
                m_CurrentWeaponFX = mTypedPowerData.m_MacyMace_2x;
                break;
            case EKnightType.Aaron:
                m_CurrentWeaponFX = mTypedPowerData.m_AaronCrossbowCircuits_2x;
                break;
            case EKnightType.Lance:
                m_CurrentWeaponFX = mTypedPowerData.m_LanceLanceCircuits_2x;
                break;
            case EKnightType.Axl:
                m_CurrentWeaponFX = mTypedPowerData.m_AxlAxeCircuits_2X;
                break;
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);
        m_IsFinished = true;
        FrimaEngine.AudioManager.Instance.StopSound("Power_NexoBlade");
        OnPowerDone();
    }
}
