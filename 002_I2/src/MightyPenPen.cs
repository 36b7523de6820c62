/*
 * Runs one pen. Init resets its state, shows the spawn-in effect and starts three timelines:
 * spawn-out near the end of the white-colour duration, revealing the pen after 1.5 s, and a search
 * loop that launches attacks. An attack detaches the pen, moves it to the closest enemy's overhead
 * point and plays the attack animation. It then debuffs BIG targets or knocks out the rest, and
 * flags a return. Update enables attacking once the holder has finished moving, and starts the
 * return to the pen's holder.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MightyPenPen : MonoBehaviour 
{
    #region Fields

    public GameObject m_SpawnIn;
    public GameObject m_SpawnOut;
    public GameObject m_Pen;
    public GameObject m_Trail;
    public MightyPenParent m_Container;
    public Transform m_Parent;

    private MightyPenData m_Data;
    private EnemyController m_Target;
    private Animator m_Animator;
    private Vector3 m_TargetPosition;
    private float m_PowerTime;
    private bool m_IsAttacking;
    private bool m_IsReturning;
    private bool m_CanAttack;
    /// <summary>
    /// Set once spawn-out begins; it stops Update from turning m_CanAttack back on.
    /// </summary>
    private bool m_PowerFinished;

    #endregion

    #region UnityMethods

    private void Start()
    {
        m_Pen.gameObject.SetActive(false);
    }

    #endregion

    #region Public

    public void Init(MightyPenData aData)
    {
        m_Data = aData;
        m_IsAttacking = false;
        m_IsReturning = false;
        m_CanAttack = false;
        m_PowerFinished = false;
        // Worked example: with a white duration of 12 s and a fade wait of 2 s, spawn-out starts
        // at 10 s and the trail hides at 13 s.
        m_PowerTime = PowerUtil.GetDuration(m_Data.Duration, EPowerColor.WHITE);

        SpawnIn();
        StartCoroutine(WaitAndSpawnOut());
        StartCoroutine(WaitAndShowPen());
        StartCoroutine(SearchAndAttack());
    }

    private void Update()
    {

        // SetIdle reads m_Animator, which WaitAndShowPen fetches after 1.5 s. The holder reports
        // done only after its own 1.5 s wait plus several move frames.
        if(m_Container.IsMovementDone && !m_IsAttacking && !m_PowerFinished)
        { 
            m_CanAttack = true;
            SetIdle();
        }

        // GoBackToRotationPosition clears m_IsReturning on its first step, so one return is
        // started per finished attack.
        if(m_IsReturning)
        {
            StopCoroutine(GoBackToRotationPosition());
            StartCoroutine(GoBackToRotationPosition());
        }
        Debug.Log(m_PowerFinished);
    }

    #endregion

    #region Private

    #region Helpers

    private void SetIdle()
    {
        if(m_Animator.GetBool("IsStill"))
        {
            m_Animator.SetBool("IsStill", false);
        }
    }

    private void AttackScribe()
    {
        m_IsAttacking = true;
        m_Animator.SetBool("IsStill", true);
        m_Animator.SetTrigger("Attack");
    }

    private void KillEnemy()
    {
        if(m_Target != null)
        {
            // The explosion is only spawned when the enemy has no death effect yet, so an existing
            // one is kept.
            if(m_Target.GetEnemyController().m_EnemyDeathFX == null)
            {
                m_Target.GetEnemyController().m_EnemyDeathFX = FXManager.Instance.PlayFX(m_Data.m_ExplosionFX, 0, "Power", -1f, false).gameObject;
            }
            m_Target.GoKO();
        }
    }

    private void ApplyElementalResistReduction()
    {
        // AddStatusEffect can return null; then no debuff is applied.
        ReceivedDamageModifierEffect effect = m_Target.AddStatusEffect<ReceivedDamageModifierEffect>(false);

        if(effect != null)
        {
            ReceivedDamageModifierEffectData effectData = new ReceivedDamageModifierEffectData();
            effectData.m_Caster = m_Data.m_Caster.gameObject;
            effectData.m_Duration = PowerUtil.GetDuration(m_Data.m_DebuffDuration, EPowerColor.WHITE);
            // Duration and strength both pass through the WHITE colour rules before going into the
            // debuff.
            effectData.DamageReduction = PowerUtil.GetEffect(m_Data.m_ColorResistanceReductionPercent, EPowerColor.WHITE);
            effectData.PoolName = "Power";
            effectData.VulnerabilityFX = m_Data.m_VulnerabilityEffectFX;
            effect.Init(effectData);
        }
    }

    private void GetTarget()
    {        
        m_Target = CombatEnemyUtil.GetClosestEnemyInRange(transform.position, m_Data.m_EnemyDetectionRange, null) as EnemyController;

        if(m_Target != null)
        { 
            // The pen aims at the enemy's overhead point, not its root position.
            m_TargetPosition = m_Target.VisualReference.OverheadTransform.position;
        }
    }

    private void SpawnIn()
    {
        m_Pen.SetActive(false);
        m_SpawnOut.SetActive(false);
        m_SpawnIn.SetActive(true);
    }

    public void SpawnOut()
    {
        m_Pen.SetActive(false);
        m_SpawnIn.SetActive(false);
        m_SpawnOut.SetActive(true);
        
    }

    private void ShowPen()
    {
        m_Pen.gameObject.SetActive(true);
    }

    #endregion

    #region Coroutines

    private IEnumerator GoBackToRotationPosition()
    {
        m_IsReturning = false;
        float distance = Vector3.Distance(transform.position, m_Parent.position);

        while (Vector3.Distance(transform.position, m_Parent.position) > 0.5f) 
        {
            m_IsAttacking = false;
            // The Lerp factor is the remaining distance over the starting distance, clamped by
            // Lerp to 0..1.
            transform.position = Vector3.Lerp(transform.position, m_Parent.position, Vector3.Distance(transform.position, m_Parent.position) / distance);
            yield return null;
        }
        // Reattaching to the holder puts the pen back into the holder's orbit.
        transform.parent = m_Parent;        
    }

    private IEnumerator MoveToTarget()
    {
        GameAudioManager.Instance.Play3DSoundWithParent(m_Data.m_AttackSound, m_Target.transform, 1.0f, 500.0f, 1.0f);
        // Unparented so the holder's rotation stops carrying the pen while it flies.
        transform.parent = null;
        float distance = Vector3.Distance(transform.position, m_Target.transform.position);

        while (Vector3.Distance(transform.position, m_TargetPosition) > 0.5f) 
        {
            // The factor starts near 1, so the first frames cover most of the way.
            transform.position = Vector3.Lerp(transform.position, m_TargetPosition, Vector3.Distance(transform.position, m_TargetPosition) / distance);
            yield return null;
        }

        AttackScribe();

        //Wait for the attack animation to reach the delivery distance
        yield return new WaitForSeconds(0.5f);

        // BIG targets survive and get the resistance debuff; any other target is knocked out.
        if (m_Target.GetData().TargetType == ETargetType.BIG)
        {
            ApplyElementalResistReduction();
        }
        else
        {
            KillEnemy();
        }

        m_IsAttacking = false;
        m_IsReturning = true;
    }

    private IEnumerator SearchAndAttack()
    {
        while (true)
        {
            if(m_CanAttack)
            {
                GetTarget();
                if(m_Target != null)
                {
                    StartCoroutine(MoveToTarget());
                }
            }
            // The cooldown wait runs whether or not an attack was launched.
            yield return new WaitForSeconds(m_Data.m_AttackCooldown);
        }
    }

    private IEnumerator WaitAndShowPen()
    {
        yield return new WaitForSeconds(1.5f);
        ShowPen();
        m_Animator = GetComponentInChildren<Animator>();
    }

    private IEnumerator WaitAndSpawnOut()
    {
        yield return new WaitForSeconds(m_PowerTime - m_Data.m_WaitingTimeFadeParticules);
        m_PowerFinished = true;
        m_CanAttack = false;
        SpawnOut();
        yield return new WaitForSeconds(m_Data.m_WaitingTimeFadeParticules);
        yield return new WaitForSeconds(1.0f);
        m_Trail.SetActive(false);
    }
    #endregion
    #endregion
}
