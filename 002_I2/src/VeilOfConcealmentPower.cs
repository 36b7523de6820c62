/*
 * Hides the caster, confuses enemies, boosts the caster's next strike, and then reveals the
 * caster. UnleashPower starts the loop sound and the concealment sequence, then runs InvisDuration
 * by name. After 2 s, InvisDuration confuses living enemies and adds a damage buff tied to
 * OnHitEnemy. The first hit (OnAttack) or the end of m_InvisibilityDuration ends the buff and
 * starts PlayerVisible, which plays the out sequence and forces the power to end 2 s later.
 * ManagePowerDone unsubscribes and stops the loop sound.
 */
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;

public class VeilOfConcealmentData : PowerData
{
    public RData m_ConcealmentFX;
    public RData m_DamageFX;

    public float m_InvisibilityDuration = 5.0f;
    public float m_DamageModifier = 25;
}

public class VeilOfConcealmentPower : Power
{
    GameObject m_InvisibilityFXGO;
    GameObject m_DamageFXGO;

    AudioSource m_LoopingSFX;

    const string LOOPING_SOUND = "Power_VeilOfConcealment";
    const string STRIKE_SOUND = "VeilOfConcealment_Impact";

    VeilOfConcealmentSequence m_VeilOfConcealmentSequence;
    List<CharacterController> m_EnemyList;

    VeilOfConcealmentData mTypedPowerData;
    DamageDealtModifier m_BonusDamage;
    /// <summary>
    /// Set by OnAttack or by the timeout, so the timeout doesn't end the buff a second time.
    /// </summary>
    bool m_IsAttackFinished;

    /*-------------------------------------------------------------
	 * POWER BEHAVIOR
     -------------------------------------------------------------*/

    public override void Cast()
    {
        mTypedPowerData = PowerUtil.GetPowerData(EPower.VEIL_OF_CONCEALMENT) as VeilOfConcealmentData;
        SetPowerData(mTypedPowerData);
        mCaster.CastPower(EPower.VEIL_OF_CONCEALMENT, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_LoopingSFX = GameAudioManager.Instance.Play3DSoundWithParent(LOOPING_SOUND, mCaster.transform);
        // Lives GetDuration plus the fade time, fades at GetDuration, and is parented to the
        // caster.
        m_InvisibilityFXGO = FXManager.Instance.PlayFX(mTypedPowerData.m_ConcealmentFX, mCaster.transform.position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, "Power", GetDuration()).gameObject;
        m_InvisibilityFXGO.transform.parent = mCaster.transform;

        m_VeilOfConcealmentSequence = m_InvisibilityFXGO.GetComponent<VeilOfConcealmentSequence>();
        m_VeilOfConcealmentSequence.Init(mCaster);

        // Started by name so PlayerVisible can stop it by name.
        StartCoroutine("InvisDuration");
    }

    private void ConfuseEnemies()
    {
        m_EnemyList = CombatManager.Instance.GetEnemyList();
        for (int i = 0; i < m_EnemyList.Count; i++)
        {
            if (!m_EnemyList[i].IsDead())
            {
                // Confusion lasts m_InvisibilityDuration under BLIND priority. Dead enemies are
                // skipped.
                m_EnemyList[i].GetCrowdControlled(new CrowdControlledInfo("Confused", typeof(ConfusedBehaviour), ECrowdControlPriority.BLIND, mTypedPowerData.m_InvisibilityDuration, EFX.CONFUSED_ICON));
            }
        }
    }

    private void ApplyDamageBuff()
    {
        mCaster.OnHitEnemy += OnAttack;
        m_IsAttackFinished = false;
        m_BonusDamage = mCaster.AddStatusEffect<DamageDealtModifier>();

        if (m_BonusDamage != null)
        {
            DamageDealtModifierEffectData damageBuff = new DamageDealtModifierEffectData();
            // m_DamageModifier is used as the multiplier directly, 25 by default, without
            // GetEffect.
            damageBuff.DamageMultiplier = mTypedPowerData.m_DamageModifier;
            damageBuff.m_StatusClass = typeof(DamageDealtModifier);
            damageBuff.m_Caster = mCaster.gameObject;

            m_BonusDamage.Init(damageBuff);
        }
    }

    void OnAttack(GameObject a_HitableObject, int a_Int)
    {
        // The FX copies the struck object's position and rotation and lives 1.5 s.
        m_DamageFXGO = FXManager.Instance.PlayFX(mTypedPowerData.m_DamageFX, a_HitableObject.transform.position, Vector3.zero, 1.5f, "Power", GetDuration()).gameObject;
        m_DamageFXGO.transform.eulerAngles = a_HitableObject.transform.eulerAngles;

        GameAudioManager.Instance.Play3DSoundWithParent(STRIKE_SOUND, a_HitableObject.transform);
        // Unsubscribing here makes only the first hit react.
        mCaster.OnHitEnemy -= OnAttack;
        if (m_BonusDamage != null)
            m_BonusDamage.EndEffect();
        m_IsAttackFinished = true;

        // end confused state
        m_EnemyList = CombatEnemyUtil.GetTargetableEnemyList();

        // Release walks GetTargetableEnemyList rather than the list confused earlier, and only
        // enemies that still carry crowd-control info.
        for (int i = 0; i < m_EnemyList.Count; i++)
        {
            if (!m_EnemyList[i].IsDead() && m_EnemyList[i].CrowdControlledInfo != null)
            {
                m_EnemyList[i].ReleaseCrowdControl("Confused");
            }
        }

        m_LoopingSFX.Stop();

        // PlayerVisible stops InvisDuration, so the timeout branch doesn't also run.
        StartCoroutine(PlayerVisible());
    }

    IEnumerator InvisDuration()
    {
        // With the default 5 s, confusion and the buff start at 2 s and the timeout fires at 7 s,
        // so the power ends at 9 s. A hit at 4 s instead ends it at 6 s.
        yield return new WaitForSeconds(2f);
        ConfuseEnemies();
        ApplyDamageBuff();

        yield return new WaitForSeconds(mTypedPowerData.m_InvisibilityDuration);

        if (!m_IsAttackFinished)
        {
            if (m_BonusDamage != null)
                m_BonusDamage.EndEffect();
            m_IsAttackFinished = true;
        }

        StartCoroutine(PlayerVisible());
    }

    IEnumerator PlayerVisible()
    {
        StopCoroutine("InvisDuration");

        // The out sequence gets 2 s before the forced end.
        m_VeilOfConcealmentSequence.PlayOutSequence();
        yield return new WaitForSeconds(2f);

        // call done
        PowerActivationManager.Instance.ForcePowerDone(mTypedPowerData.PowerID);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);
        // Covers an end that comes before any hit.
        mCaster.OnHitEnemy -= OnAttack;
        m_LoopingSFX.Stop();
        OnPowerDone();
    }
}
