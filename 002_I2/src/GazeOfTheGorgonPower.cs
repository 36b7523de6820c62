/*
 * Runs a petrifying power on the caster: once UnleashPower runs, an aura effect and two sounds
 * start and the WaitAuraFx coroutine locks the caster, fires the shoot animation, then adds a
 * shield effect and finally a hitzone, each after its own delay from the power data. The hitzone's
 * collision event feeds OnCollisionStart, which marks each enemy once per cast with an impact
 * effect and a petrified status. ManagePowerDone tears this down, unlocks the caster and either
 * pools the effects at once or lets their particles fade first. Every later step reads the power
 * data fetched in Cast, so Cast must run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

/// <summary>
/// See the Doc for the power formula(s).
/// </summary>
public class GazeOfTheGorgonPower : Power
{
    //Multi-step consts
    private const string WAIT_UNTIL_DONE        = "WaitUntilDone";
    /// <summary>
    /// These names are passed to the string forms of StartCoroutine and StopCoroutine, so each must
    /// match its method name exactly or the coroutine will not start.
    /// </summary>
    private const string WAIT_AURA_FX           = "WaitAuraFx";
    private const string MOVE_HITZONE           = "MoveHitzone";
    /// <summary>
    /// Animator trigger names fired together in WaitAuraFx to start the shield shoot animation.
    /// </summary>
    private const string IDLE_BREAKER_TRIGGER   = "IdleBreaker1";
    private const string START_POWER_TRIGGER    = "StartPower";
    private const string POWER_SHIELD_SHOOT_TRIGGER = "PowerShieldShoot";

    private GazeOfTheGorgonData m_TypedPowerData;

    private PlayingFX m_AuraFx;
    private PlayingFX m_ShieldFx;

    private GazeOfTheGorgonHitzone m_Hitzone;
    /// <summary>
    /// Enemies already hit during this cast; it is created in UnleashPower and cleared in
    /// ManagePowerDone, so each enemy is petrified at most once per cast.
    /// </summary>
    private List<EnemyController> m_EnemyControllerList;

    private AudioSource m_LoopingSfx;
    private AudioSource m_AttackSfx;

    /// <summary>
    /// True while WaitAuraFx has the caster's controller disabled; ManagePowerDone checks it so it
    /// only re-enables a controller this power disabled.
    /// </summary>
    private bool m_IsCasterLocked;


    public GazeOfTheGorgonPower(){}

    // Cast power
    public override void Cast()
    {
        m_TypedPowerData = PowerUtil.GetPowerData(EPower.GAZE_OF_THE_GORGON) as GazeOfTheGorgonData;
        SetPowerData(m_TypedPowerData);
        // UnleashPower is handed to the caster as a callback, so the effects it starts are not
        // created here.
        mCaster.CastPower(EPower.GAZE_OF_THE_GORGON, UnleashPower);
    }

    // Use power
    public override void UnleashPower()
    {
        base.UnleashPower();

        m_EnemyControllerList = new List<EnemyController>();
        m_IsCasterLocked = false;

        m_AuraFx = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_AuraFx, mCaster.transform.position, Vector3.forward);
        // Passing true keeps the aura's world position while it becomes a child of the caster, so
        // it then follows the caster from where it spawned.
        m_AuraFx.transform.SetParent(mCaster.transform, true);

        m_LoopingSfx = MonoSingleton<GameAudioManager>.Instance.Play2DPowerSfx(m_TypedPowerData.m_ShieldSfxLinkage);
        m_AttackSfx = MonoSingleton<GameAudioManager>.Instance.Play2DPowerSfx(m_TypedPowerData.m_AuraSfxLinkage);

        // Stopping first means a second unleash restarts the sequence instead of running two
        // timers side by side.
        StopCoroutine(WAIT_AURA_FX);
        StartCoroutine(WAIT_AURA_FX);
    }

    private IEnumerator WaitAuraFx()
    {
        // The caster is locked before any delay, so player control stays off for the whole aura,
        // shield and hitzone sequence and until ManagePowerDone unlocks it.
        IsCasterLocked(true);
        // Handle with animations
        // Wait m_AuraFxDelay to cast shield

        float time = 0;
        // The three waits run one after another, so the hitzone appears after the sum of the
        // delays; for example delays of 0.5, 0.3 and 0.2 seconds put the shield at 0.8 s and the
        // hitzone at 1.0 s.
        while (time < m_TypedPowerData.m_AuraFxDelay)
        {
            time += Time.deltaTime;
            yield return 0;
        }

        Animator casterAnimator = mCaster.GetAnimator();
        casterAnimator.SetTrigger(IDLE_BREAKER_TRIGGER);
        casterAnimator.SetTrigger(START_POWER_TRIGGER);
        casterAnimator.SetTrigger(POWER_SHIELD_SHOOT_TRIGGER);

        time = 0f;
        while (time < m_TypedPowerData.m_ShieldCreationDelay)
        {
            time += Time.deltaTime;
            yield return 0;
        }
        InitShieldFx();
        time = 0f;
        while (time < m_TypedPowerData.m_HitzoneCreationDelay)
        {
            time += Time.deltaTime;
            yield return 0;
        }
        InitHitzone();
    }

    private void IsCasterLocked(bool a_IsLocked)
    {
        m_IsCasterLocked = a_IsLocked;
        // The player controller is optional; without it only the selected-marker FX is toggled.
        PlayerKnightController casterController = mCaster.gameObject.GetComponent<PlayerKnightController>();
        if (casterController != null)
        {
            casterController.enabled = !a_IsLocked;
        }
        mCaster.KnightVisualRef.m_SelectedFX.SetActive(!a_IsLocked);

    }

    private void InitShieldFx()
    {
        m_ShieldFx = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_ShieldFx);
        // Passing false keeps the FX's local values, which are then reset so the shield sits at
        // the origin of the knight's visual parent, turned by the same rotation the hitzone later
        // uses.
        m_ShieldFx.transform.SetParent(mCaster.KnightVisualRef.m_VisualParent, false);
        m_ShieldFx.transform.localPosition = Vector3.zero;
        m_ShieldFx.transform.localRotation = Quaternion.Euler(m_TypedPowerData.m_HitzoneLocalRotation);
    }

    private void InitHitzone()
    {
        // The hitzone comes from the Power pool and is returned there in ManagePowerDone.
        m_Hitzone = MonoSingleton<FXManager>.Instance.GetFromPool(m_TypedPowerData.m_Hitzone, "Power").gameObject.GetComponent<GazeOfTheGorgonHitzone>();
        m_Hitzone.transform.SetParent(mCaster.KnightVisualRef.m_VisualParent, false);
        m_Hitzone.transform.localPosition = Vector3.zero;
        m_Hitzone.transform.localRotation = Quaternion.Euler(m_TypedPowerData.m_HitzoneLocalRotation);
        // The handler is attached before Init and GetCollisions run, so any collision those calls
        // report already reaches OnCollisionStart.
        m_Hitzone.m_CollisionSampler.OnCollisionStart += OnCollisionStart;
        m_Hitzone.Init();
        m_Hitzone.m_CollisionSampler.GetCollisions(65536);
    }

    private void OnCollisionStart(GameObject a_Enemy)
    {
        EnemyController enemyController = a_Enemy.GetComponent<EnemyController>();

        // Objects without an EnemyController and enemies already in the list are ignored, so
        // repeated collision starts on the same enemy add no second impact or effect.
        if (enemyController != null && !m_EnemyControllerList.Contains(enemyController))
        {
            GameObject fxImpact = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_ImpactFx, m_TypedPowerData.m_HitFxDuration).gameObject;
            // The impact is disabled while it is moved under the enemy's visual parent and reset
            // to its local origin, and enabled only once it is in place.
            fxImpact.SetActive(false);
            fxImpact.transform.SetParent(enemyController.VisualReference.m_VisualParent, false);
            fxImpact.transform.localPosition = Vector3.zero;
            fxImpact.SetActive(true);

            m_EnemyControllerList.Add(enemyController);

            AddPetrifiedEffect(enemyController);
        }

    }

    private void AddPetrifiedEffect(CharacterController a_CharacterController)
    {
        PetrifiedEffect petrifiedEffect = a_CharacterController.GetComponent<PetrifiedEffect>();

        // An existing petrified effect from this same caster is only reset and keeps its settings;
        // one from another caster, or none at all, leads to adding a new effect.
        if (petrifiedEffect != null && petrifiedEffect.Caster == mCaster)
        {
            petrifiedEffect.Reset();
            return;
        }
        else
        {
            petrifiedEffect = a_CharacterController.AddStatusEffect<PetrifiedEffect>();
        }

        if (petrifiedEffect != null)
        {
            PetrifiedEffectData Data = new PetrifiedEffectData();
            Data.m_StatusClass = typeof(PetrifiedEffect);
            // The duration is scaled by the power's color through PowerUtil.GetEffect rather than
            // used raw.
            Data.m_Duration = PowerUtil.GetEffect(m_TypedPowerData.m_PetrifiedEffectDuration, m_TypedPowerData.PowerColor);
            Data.m_PowerMaterial = m_TypedPowerData.m_PetrifiedMaterial;
            Data.m_StoneStunSmallExplodeFX = m_TypedPowerData.m_SmallExplodeFx;
            Data.m_InSfxLinkage = m_TypedPowerData.m_PetrifiedInSfxLinkage;
            Data.m_OutSfxLinkage = m_TypedPowerData.m_PetrifiedOutSfxLinkage;

            petrifiedEffect.Init(Data);
        }
        else if (a_CharacterController.IsDead() == false)
        {
            // When no status effect could be added, a living target is still crowd controlled,
            // with no info passed; dead targets are skipped.
            a_CharacterController.GetCrowdControlled(null);
        }
    }

    protected override string[] CreateSfxLinkageList()
    {
        // Lists the two sound linkages this power plays.
        return new string[] { m_TypedPowerData.m_AuraSfxLinkage, m_TypedPowerData.m_ShieldSfxLinkage };
    }

    // Ask the power to kill itself
    protected override void ManagePowerDone(bool a_IsEndPower)
    {
        base.ManagePowerDone(a_IsEndPower);
        // Stops a pending WaitAuraFx so no shield or hitzone is created after the power ends; it
        // runs before WaitUntilDone is started below, which it would otherwise cancel.
        StopAllCoroutines();

        if (m_Hitzone != null)
        {
            // Unsubscribing before pooling keeps a reused hitzone from calling back into this
            // power.
            m_Hitzone.m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
            MonoSingleton<FXManager>.Instance.AddToPool(m_Hitzone.gameObject, "Power");
            m_Hitzone = null;
        }
        if (m_EnemyControllerList != null)
        {
            m_EnemyControllerList.Clear();
            m_EnemyControllerList = null;
        }

        if (m_IsCasterLocked)
        {
            IsCasterLocked(false);
        }

        StopSfx();

        // True pools the aura and shield at once; false stops their emitters and lets
        // WaitUntilDone wait m_WaitingTimeFadeParticules before pooling and reporting done.
        if (a_IsEndPower == true)
        {
            FxAddToPool();
            OnPowerDone();
        }
        else
        {
            if (m_AuraFx != null)
                MonoSingleton<FXManager>.Instance.StopParticleEmitters(m_AuraFx.gameObject);
            if (m_ShieldFx != null)
                MonoSingleton<FXManager>.Instance.StopParticleEmitters(m_ShieldFx.gameObject);
            StopCoroutine(WAIT_UNTIL_DONE);
            StartCoroutine(WAIT_UNTIL_DONE);
        }
    }

    private IEnumerator WaitUntilDone()
    {
        float time = 0f;
        // OnPowerDone is delayed until the fade time has passed.
        while (time < m_TypedPowerData.m_WaitingTimeFadeParticules)
        {
            time += Time.deltaTime;
            yield return 0;
        }
        FxAddToPool();
        OnPowerDone();
    }

    private void StopSfx()
    {
        if (m_LoopingSfx != null)
        {
            m_LoopingSfx.Stop();
            m_LoopingSfx = null;
        }

        if (m_AttackSfx != null)
        {
            m_AttackSfx.Stop();
            m_AttackSfx = null;
        }
    }

    private void FxAddToPool()
    {
        if (m_AuraFx != null)
        {
            // Fields are nulled after pooling so a second call does not pool the same object
            // again.
            m_AuraFx.AddToPool();
            m_AuraFx = null;
        }

        if (m_ShieldFx != null)
        {
            m_ShieldFx.AddToPool();
            m_ShieldFx = null;
        }
    }
}
