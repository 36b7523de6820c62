/*
 * A boss variant that adds Whip Strike and Venom Bite to Whiparella's state machine, using state
 * ids that continue after WHIPARELLA_STATE.COUNT. UpdateCooldowns chases the target, then ticks
 * the cooldowns for the current phase and sets m_PriorityState when an attack is ready. The whip
 * strike runs through OnEnterWhipStrike, DelayAnticipation, OnWhipStrikeHit and OnWhipStrikeDone.
 * The venom bite runs through OnEnterVenomBite, OnStartVenomBite and the VenomBite coroutine,
 * which calls GoIdle after its waves. CancelAllAtacks removes the shield effect and the venom
 * component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class WhiparellaSOA : Whiparella
{
    public enum WHIPARELLA_STATE_SOA
    {
        /// <summary>
        /// Starts at WHIPARELLA_STATE.COUNT so these ids don't collide with the base states;
        /// WHIP_STRIKE therefore equals COUNT, which is why WhipStrikeConditions assigns COUNT.
        /// </summary>
        WHIP_STRIKE = (int)WHIPARELLA_STATE.COUNT,
        VENOM_BITE,
    }

    private const string WHIP_STRIKE = "IsWhipStrike";
    private const string VENOM_BITE = "IsVenomBite";
    private const string VENOM_BITE_OVER = "IsVenomBiteOver";
    private const string SOA_WHIP_CRACK_SFX = "WhiparellaSOA_WhipCrack_SFX";

    //Cache
    private WhiparellaSOAVisualReference m_SOAVisualReference;
    private WhiparellaSOAData m_SOAData;

    //Stats
    private int m_WhipStrikeDamage;
    
    private int m_VenomBiteExplosionDamage;
    private int m_VenomBitePoisonDamage;

    //Cooldown
    private float m_WhipStrikeCooldown = 0;

    private float m_VenomBiteCooldown = 0;

    private GameObject m_WhipStrike;
    private GameObject m_WhipStrikeImpact;

    private VenomBite m_VenomBiteComponent;

    private GameObject m_ShieldOfAbsorbtion;
    

    /// <summary>
    /// Registers only an OnEnter handler for the whip strike, and enter, update and exit handlers
    /// for the venom bite, before the base registers its own states.
    /// </summary>
    protected override void InitStateMachine()
    {        
        mStateMachine.AddState(WHIPARELLA_STATE_SOA.WHIP_STRIKE, StateMachineGame.TypeActionState.OnEnter, OnEnterWhipStrike);

        mStateMachine.AddState(WHIPARELLA_STATE_SOA.VENOM_BITE, StateMachineGame.TypeActionState.OnEnter, OnEnterVenomBite);
        mStateMachine.AddState(WHIPARELLA_STATE_SOA.VENOM_BITE, StateMachineGame.TypeActionState.Update, UpdateVenomBite);
        mStateMachine.AddState(WHIPARELLA_STATE_SOA.VENOM_BITE, StateMachineGame.TypeActionState.OnExit, OnExitVenomBite);

        base.InitStateMachine();
    }

    /// <summary>
    /// Casts the visual reference and data after the base fetch fills them; each cast is null if
    /// the asset has another type.
    /// </summary>
    protected override void FetchComponents()
    {
        base.FetchComponents();

        m_SOAVisualReference = m_VisualReference as WhiparellaSOAVisualReference;
        m_SOAData = m_Data as WhiparellaSOAData;

        //Disable death FX for the SOA version
        m_ShowDeathFX = false;
    }

    /// <summary>
    /// Sets the base attack damages as well as the SOA ones, each read by key from the progression.
    /// </summary>
    protected override void SetStats(EnemyLevelProgression aProgression)
    {
        m_ToxicPerfumeDamage = aProgression["Toxic_Perfume"];
        m_WhipStrikeDamage = aProgression["Whip_Strike"];
        m_OrbsOfFearDamage = aProgression["Orbs_Of_Fear"];
        m_WallsOfFear_OrbDamage = aProgression["Walls_Of_Fear_Orb"];
        m_WallOfFearDamage = aProgression["Wall_Of_Fear_Damage"];
        m_FearStormArrowDamage = aProgression["Fear_Storm_Arrow"];
        m_FearStormEnergyBallDamage = aProgression["Fear_Storm_Energy_Ball"];
        m_VenomBiteExplosionDamage = aProgression["Venom_Bite_Explosion"];
        m_VenomBitePoisonDamage    = aProgression["Venom_Bite_Poison"];
    }

    //WhipStrike--------------------------------------------------------------------------------------
    private void ResetWhipStrikeCooldown()
    {
        m_WhipStrikeCooldown = m_SOAData.m_WhipStrikeCooldownTime;
    }

    /// <summary>
    /// While cooling down, only the timer drops. Once it reaches zero, the strike is queued only
    /// when the target is inside both the distance sampler and the whip sampler. The timer stays at
    /// or below zero until ResetWhipStrikeCooldown.
    /// </summary>
    private void WhipStrikeConditions()
    {
        if (m_WhipStrikeCooldown > 0f)
        {
            m_WhipStrikeCooldown -= Time.deltaTime;
        }
        else if (m_VisualReference.m_DistanceCollisionSampler.IsCollidingWith(mTarget.gameObject) && 
            m_SOAVisualReference.m_WhipStrikeCollisionSampler.IsCollidingWith(mTarget.gameObject))
        {
            m_PriorityState = WHIPARELLA_STATE.COUNT;
        }
    }

    /// <summary>
    /// The boss can't be staggered during the strike. The whip effect is parented to the whip joint
    /// so it follows the animation, and it is kept so OnWhipStrikeDone can pool it.
    /// </summary>
    private void OnEnterWhipStrike()
    {
        SetUnStaggerable();
        
        m_WhipStrike = MonoSingleton<FXManager>.Instance.PlayFX(m_SOAData.m_WhipStrike, m_SOAVisualReference.m_WhipJoint.position, Quaternion.identity.eulerAngles, 0, "CombatSpecific", -1, false).gameObject;
        m_WhipStrike.transform.SetParent(m_SOAVisualReference.m_WhipJoint);

        mAnimator.SetTrigger(WHIP_STRIKE);
    }

    protected virtual void DelayAnticipation()
    {
        MonoSingleton<FXManager>.Instance.PlayFX(m_SOAData.m_WhipStrikeAnticipation, m_SOAVisualReference.m_AnticipationSpawn.position, Quaternion.identity.eulerAngles, 10.0f, "CombatSpecific", -1, false).gameObject.transform.SetParent(transform);
        MonoSingleton<AudioManager>.Instance.PlaySound(SOA_WHIP_CRACK_SFX, transform, 1f, 0f, 0f);
    }

    /// <summary>
    /// Damage lands only if the target is still inside the whip sampler at this moment; the impact
    /// effect appears one unit above the target.
    /// </summary>
    protected virtual void OnWhipStrikeHit()
    {
        if(m_SOAVisualReference.m_WhipStrikeCollisionSampler.IsCollidingWith(mTarget.gameObject))
        {
            mTarget.ReceiveHit(new HitData(m_WhipStrikeDamage, this, EPowerColor.NONE));
            MonoSingleton<FXManager>.Instance.PlayFX(m_SOAData.m_WhipStrikeImpact, mTarget.transform.position + Vector3.up, Quaternion.identity.eulerAngles, m_SOAData.m_WhipStrikeFXDuration, "CombatSpecific", -1, false);
        }
    }

    /// <summary>
    /// The cooldown starts only after the strike ends, so the default 3 seconds count from the end
    /// of the attack, not its start.
    /// </summary>
    protected virtual void OnWhipStrikeDone()
    {
        SetStaggerable();
        MonoSingleton<FXManager>.Instance.AddToPool(m_WhipStrike, "CombatSpecific");
        ResetWhipStrikeCooldown();
        GoIdle();
    }

    //VenomBite---------------------------------------------------------------------------------------
    private void ResetVenomBiteCooldown()
    {
        m_VenomBiteCooldown = m_SOAData.m_VenomBiteCooldownTime;
    }

    /// <summary>
    /// Unlike the whip strike, there is no range check: the bite is queued as soon as the cooldown
    /// reaches zero.
    /// </summary>
    private void VenomBiteConditions()
    {
        if (m_VenomBiteCooldown > 0f)
        {
            m_VenomBiteCooldown -= Time.deltaTime;
        }
        else
        {
            m_PriorityState = (WHIPARELLA_STATE)WHIPARELLA_STATE_SOA.VENOM_BITE;
        }
    }

    /// <summary>
    /// The VenomBite component is added once and reused. Each entry re-inits it with the current
    /// target, the venom data, and the explosion and poison hits.
    /// </summary>
    private void OnEnterVenomBite()
    {
        SetUnStaggerable();

        mAnimator.SetTrigger(VENOM_BITE);

        if (m_VenomBiteComponent == null)
        {
            m_VenomBiteComponent = gameObject.AddComponent<VenomBite>();
        }

        m_VenomBiteComponent.Init(mTarget, m_SOAData.m_VenomBiteData, new HitData(m_VenomBiteExplosionDamage, this, EPowerColor.NONE), new HitData(m_VenomBitePoisonDamage, this, EPowerColor.NONE), this.gameObject);
    }

    /// <summary>
    /// Starts the wave coroutine and an 8 second shield effect parented to its spawn point; the
    /// shield is kept so CancelAllAtacks can kill it.
    /// </summary>
    protected virtual void OnStartVenomBite()
    {
        StartCoroutine(VenomBite());
        m_ShieldOfAbsorbtion = MonoSingleton<FXManager>.Instance.PlayFX(m_SOAData.m_ShieldOfAbsorbtionFX, m_SOAVisualReference.m_ShieldOfAbsorbtionFxSpawn.position, Quaternion.identity.eulerAngles, 8.0f, "CombatSpecific", -1, false).gameObject;
        m_ShieldOfAbsorbtion.transform.SetParent(m_SOAVisualReference.m_ShieldOfAbsorbtionFxSpawn);
        m_ShieldOfAbsorbtion.GetComponent<ShieldOfAbsorbtionFX>().Activate();
    }

    /// <summary>
    /// Fires m_VenomBallsPerWave balls per wave and waits m_DelayBetweenAttacks after every wave,
    /// the last included, before going idle. For example, 3 waves with a 1 second delay end about 3
    /// seconds after the start. Balls are skipped once CancelAllAtacks has cleared the component.
    /// </summary>
    private IEnumerator VenomBite()
    {
        int tPasses = 0;
        while(tPasses < m_SOAData.m_VenomBiteData.m_VenomBiteWaveCount)
        {
            for(int i = 0; i < m_SOAData.m_VenomBiteData.m_VenomBallsPerWave; ++i)
            {
                if(m_VenomBiteComponent != null)
                {
                    m_VenomBiteComponent.ShootVenomBall();
                }
            }

            yield return new WaitForSeconds(m_SOAData.m_VenomBiteData.m_DelayBetweenAttacks);
            ++tPasses;
        }

        GoIdle();
    }

    private void UpdateVenomBite()
    {
        LookAtTarget();
    }

    /// <summary>
    /// The cooldown restarts whenever the bite state is left, however it ends.
    /// </summary>
    private void OnExitVenomBite()
    {
        mAnimator.SetTrigger(VENOM_BITE_OVER);
        SetStaggerable();
        ResetVenomBiteCooldown();
    }

    protected override void StartFearStorm()
    {
        m_FearStormRoutine = StartCoroutine(FearStorm(true));
    }

    protected override void ResetAllCooldowns()
    {
        ResetWhipStrikeCooldown();
        ResetVenomBiteCooldown();

        base.ResetAllCooldowns();
    }

    /// <summary>
    /// Nothing is queued once the target is dead. Phase 0 checks whip, orbs and venom; phase 1
    /// whip, orbs and walls; phase 2 walls, orbs, venom and fear storm. If whip and venom are both
    /// ready in phase 0, venom is checked last and its assignment wins.
    /// </summary>
    protected override void UpdateCooldowns()
    {
        if(((KnightController)mTarget).IsDead())
            return;
        
        GoChase();

        switch (m_CurrentPhase)
        {
            case 0:
                WhipStrikeConditions();
                OrbOfFearConditions();
                VenomBiteConditions();
                break;
            
            case 1:
                WhipStrikeConditions();
                OrbOfFearConditions();
                WallOfFearConditions();
                break;

            case 2:
                WallOfFearConditions();
                OrbOfFearConditions();
                VenomBiteConditions();
                FearStormConditions();
                break;

            default:
                Debug.Log("This Shouldn't Happen Whiparella::UpdateCooldowns() Default Case Reached");
                break;
        }
    }
    
    /// <summary>
    /// Kills the shield and pools it, then kills and forgets the venom component, so the next bite
    /// adds a fresh one.
    /// </summary>
    public override void CancelAllAtacks()
    {
        base.CancelAllAtacks();
        StopCoroutine(VenomBite());

        if (m_ShieldOfAbsorbtion != null && m_ShieldOfAbsorbtion.activeSelf)
        {
            m_ShieldOfAbsorbtion.GetComponent<ShieldOfAbsorbtionFX>().Kill();
            MonoSingleton<FXManager>.Instance.AddToPool(m_ShieldOfAbsorbtion, "CombatGeneric");
        }

        if (m_VenomBiteComponent != null)
        {
            m_VenomBiteComponent.Kill();
            m_VenomBiteComponent = null;
        }
    }
}
