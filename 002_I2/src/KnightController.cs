/*
 * Abstract base for player knights built on CharacterController. It sets stats from progression
 * and equipment data and registers enter, update and exit handlers for each knight state, then
 * drives movement, combo melee attacks, charge attacks, power casting, hurt, KO and resurrection
 * through them. Each unpaused frame, Update follows the stored target: it walks toward it until
 * the attack collision touches it, then starts a normal attack, and melee hit callbacks deal the
 * damage and chain the combo. Transitions requested through ChangeState are gated by crowd-control
 * and KO rules. The base Start runs only through InitKnightController, because the Unity Start
 * override is empty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using FrimaEngine;


public abstract class KnightController : CharacterController
{
    //Constant
    protected const string WAIT_UNTIL_CHARGE_ATTACK_HIT_ID = "WaitUntilChargeAttackHit";

    /// <summary>
    /// Seconds the knight may stay in CHARGE_ATTACK before OnUpdateChargeAttack forces it back to
    /// IDLE.
    /// </summary>
    private const float CHARGEATTACKFAILSAFEDURATION = 1.5f;


    /// <summary>
    /// Base stats before equipment bonuses; progression data overwrites them in InitCharacterStats
    /// only when this knight type is unlocked.
    /// </summary>
    [SerializeField] private CharacterStats m_KnightBaseStats = new CharacterStats();

    //Callbacks
    public event Action<KnightController> OnGoKo;
    /// <summary>
    /// Raised instead of OnGoKo when GoKO is called while the can-die lock is held, so listeners
    /// learn of the lethal hit without a KO.
    /// </summary>
    public event Action<KnightController> OnGoKoNotification;
    /// <summary>
    /// Receives every enemy hit by one swing and the single crit roll shared by all of them.
    /// </summary>
    public event Action<List<GameObject>, bool> OnHitEnemies;
    /// <summary>
    /// Raised once per damaged enemy, with the damage computed for that enemy.
    /// </summary>
    public event Action<GameObject, int> OnHitEnemy;
    /// <summary>
    /// Raised before defense is subtracted, so listeners see the incoming damage.
    /// </summary>
    public event Action<HitData> OnReceiveHit;
    public event Action<Vector3> OnMoveTo;
    public event Action OnWalkStep;
    public event Action OnChargeReady;
    public event Action OnChargeAttackReleased;
    public event Action OnAttack;

    //Var
    protected int mCurrentState = -1;
    /// <summary>
    /// Index of the last combo step the player has queued; -1 when no attack chain is running. It
    /// is raised in DoNormalAttack and never exceeds mMaxComboCount.
    /// </summary>
    protected int mComboCount = -1;
    /// <summary>
    /// Index of the combo step whose animation was last triggered; -1 outside ATTACK.
    /// UpdateNextCombo plays another step whenever mComboCount is ahead of it.
    /// </summary>
    protected int mCurrentCombo = -1;
    /// <summary>
    /// Overwritten from KnightData.ComboCount in InitCharacterStats; reaching it makes the next
    /// step the big finishing attack.
    /// </summary>
    protected int mMaxComboCount = 4;
    protected CharacterStatusValue m_CritChance = new CharacterStatusValue(0, 0, 1);
    protected CharacterStatusValue m_CritDamageModifier = new CharacterStatusValue(1, 1, 2);
    protected float mChargeTime;
    protected bool m_IsCharged = false;
    protected GameObject mWeaponFX;

    /// <summary>
    /// Damage modifiers keyed by the id returned from AddPowerColorModifierDamage; every melee hit
    /// carries all of them. Created in InitKnightController.
    /// </summary>
    protected Dictionary<int, HitData.PowerColorDamageModifier> mPowerDamageModifier;

    //Melee Specific
    protected int mMinDamage;
    /// <summary>
    /// Width of the random damage roll; InitCharacterStats sets it to twice a tenth of attack
    /// power, so rolls span the minimum plus zero to this value.
    /// </summary>
    protected int mDamageRange;

    //Speed
    protected float mChargeReductionPerHit = 1;
    /// <summary>
    /// Set by a melee hit and cleared when the next step fires; while true, OnUpdateAttack counts
    /// down the chain window every frame.
    /// </summary>
    protected bool mCanChainNextCombo;
    /// <summary>
    /// Seconds left to queue another step after a hit; reset to 1 when a step fires, and reaching
    /// zero ends the combo.
    /// </summary>
    protected float mNextComboExpirationTimer;

    /// <summary>
    /// Enemy that Update chases and attacks; cleared by new commands such as moving, charging or
    /// casting, and by DoNormalAttack itself.
    /// </summary>
    private Transform mCurrentTarget;
    /// <summary>
    /// Next handle for a damage modifier; it only grows, so handles are not reused within this
    /// knight's lifetime.
    /// </summary>
    private int mNextPowerModifierId;

    /// <summary>
    /// Set to false by InitKnightController; stays false until something sets IsListeningInput.
    /// </summary>
    private bool m_IsListeningInput = true;

    public int CurrentCombo { get { return mCurrentCombo; } }

    private Vector3 m_LookatVector;
    /// <summary>
    /// Fraction of MaxHP restored on resurrection; 1 after init, replaced by the value passed to
    /// Resurect.
    /// </summary>
    private float m_ResurectHealthPerc;

    private KnightVisualController m_VisualController;
    private KnightVisualReference m_VisualReference;

    /// <summary>
    /// Result of the last UpdateNextCombo call: BIG when it triggered the finishing step, else
    /// NONE. OnMeleeHit reads it to apply the combo-final multiplier.
    /// </summary>
    private KNIGHT_ATTACK_TYPE mType;


    #region InheritedFunctions

    public abstract EKnightType GetKnightType();

    /// <summary>
    /// Required setup for a knight instance: the visual controller is initialised for this knight
    /// type before stats are computed, the weapon trail is hidden, and input stays off. The base
    /// Start is called last, after the modifier dictionary and the visual reference exist.
    /// </summary>
    public virtual void InitKnightController()
    {
        VisualController.InitVisualController(GetKnightType());

        InitCharacterStats();

        //turn off weapon trail effect
        if (KnightVisualRef.m_WeaponTrail != null)
        {
            KnightVisualRef.m_WeaponTrail.SetActive(false);
        }

        m_IsListeningInput = false;

        mPowerDamageModifier = new Dictionary<int, HitData.PowerColorDamageModifier>();
        m_VisualReference = VisualReference as KnightVisualReference;
        // The base Start is reached only from here; the Start override below keeps Unity from
        // running it before this setup.
        base.Start();

    }
    protected override void Start() { }

    /// <summary>
    /// With Progression System
    /// </summary>
    protected void InitCharacterStats()
    {
        // Equipment bonuses are read for this knight type whether or not it is unlocked; only the
        // progression update of the base stats depends on the unlock.
        KnightEquipmentProgressionManager equipmentProgManager = ProgressionManager.Instance.EquipmentProgression;
        int EquipmentAttackBonus = equipmentProgManager.GetEquipmentAttackPowerBonus(GetKnightType());
        float EquipmentCritChanceBonus = equipmentProgManager.GetEquipmentCritChanceBonus(GetKnightType());
        int EquipmentHitPointBonus = equipmentProgManager.GetEquipmentHitPointBonus(GetKnightType());
        int EquipmentDefenseBonus = equipmentProgManager.GetEquipmentDefenseBonus(GetKnightType());

        if (ProgressionManager.Instance.IsKnightTypeUnlocked(GetKnightType()))
        {
            ProgressionManager.Instance.KnightProgression.UpdateKnightStatsFromKnightProgressionData(m_KnightBaseStats, GetKnightType());
        }

        Stats.Level = m_KnightBaseStats.Level;
        Stats.CriticalChance = m_KnightBaseStats.CriticalChance + EquipmentCritChanceBonus;
        Stats.AttackPower = m_KnightBaseStats.AttackPower + EquipmentAttackBonus;
        mHitStrenghtResistance = GetKnightData().HitStrengthResistance;
        mMaxComboCount = GetKnightData().ComboCount;

        // Damage roll: for attack power 100, the range is 10, the minimum is 90, and the range
        // doubles to 20, so ComputeMeleeHitDamage rolls 90 to 110. With attack power 9, the cast
        // truncates the range to 0 and every roll is 9.
        m_CritChance = new CharacterStatusValue(Stats.CriticalChance, 0, 1);
        mDamageRange = (int)(Stats.AttackPower * 0.1f);
        mMinDamage = Stats.AttackPower - mDamageRange;
        mDamageRange *= 2;
        Stats.Defense = m_KnightBaseStats.Defense + EquipmentDefenseBonus;
        Stats.MaxHP = m_KnightBaseStats.MaxHP + EquipmentHitPointBonus;
        Stats.Speed = m_KnightBaseStats.Speed;
        mMoveSpeedMultiplier = new CharacterStatusValue(Stats.Speed, 0, 2);
        // Starts at full health with the equipment bonus included, and resets the resurrection
        // share to 100%.
        HP = Stats.MaxHP;
        m_ResurectHealthPerc = 1;
    }//InitCharacterStats

    #endregion

    #region Visual Control

    /// <summary>
    /// Looks up the KnightVisualController on this GameObject the first time it is read and caches
    /// it.
    /// </summary>
    public KnightVisualController VisualController
    {
        get
        {
            if (m_VisualController == null)
            {
                m_VisualController = gameObject.GetComponent<KnightVisualController>();
            }
            return m_VisualController;
        }
    }

    /// <summary>
    /// Casts the base VisualReference lazily; OnEnterPool clears the cache, so a pooled knight
    /// fetches it again on reuse.
    /// </summary>
    public KnightVisualReference KnightVisualRef
    {
        get
        {
            if (m_VisualReference == null)
            {
                m_VisualReference = VisualReference as KnightVisualReference;
            }
            return m_VisualReference;
        }
    }

    public Transform GetShieldBone()
    {
        return KnightVisualRef.ShieldBone;
    }

    public Transform GetWeaponBone()
    {
        return KnightVisualRef.WeaponBone;
    }

    public Transform GetRootBone()
    {
        return KnightVisualRef.RootBone;
    }

    public Transform GetSpineBone()
    {
        return KnightVisualRef.RootBone;
    }

    public Transform GetVisorBone()
    {
        return KnightVisualRef.VisorBone;
    }

    public Transform GetShieldTransform()
    {
        return KnightVisualRef.m_ShieldPart.transform;
    }

    public GameObject SelectedFX
    {
        get
        {
            return KnightVisualRef.m_SelectedFX;
        }
    }

    /// <summary>
    /// The visibility flag is stored before the null check, so a repeated call with the same value
    /// returns early even when no visual reference was ever set. The selection effect changes only
    /// when aSelectedVFX is true.
    /// </summary>
    public override void SetVisible(bool aValue, bool aSelectedVFX = false)
    {
        if (m_IsVisible == aValue) { return; }
        m_IsVisible = aValue;

        if (m_VisualReference == null) { return; }

        m_VisualReference.m_HelmetPart.enabled = aValue;
        m_VisualReference.m_BasePart.enabled = aValue;
        m_VisualReference.m_ChestPart.enabled = aValue;
        m_VisualReference.m_ShieldPart.enabled = aValue;
        m_VisualReference.m_WeaponPart.enabled = aValue;

        // Hiding with aSelectedVFX false leaves the selection effect in whatever state it had.
        if (aSelectedVFX)
        {
            m_VisualReference.m_SelectedFX.SetActive(aValue);
        }
    }

    /// <summary>
    /// Chooses the shader property to animate: _FullGlow for a full glow, _PermaFresnel otherwise.
    /// A Fresnel argument of -1 keeps that material's current value.
    /// </summary>
    public void AddGlowEffect(bool isFullGlow, float aDuration, Color aCol, float aFresnelPower = -1, float aFresnelStrength = -1)
    {
        if (isFullGlow)
        {
            StartCoroutine(ApplyGlow(aDuration, aCol, "_FullGlow", aFresnelPower, aFresnelStrength));
        }
        else
        {
            StartCoroutine(ApplyGlow(aDuration, aCol, "_PermaFresnel", aFresnelPower, aFresnelStrength));
        }
    }

    /// <summary>
    /// Drives the same glow on the helmet, chest and base materials. It fades the chosen property
    /// up to 1, holds it for aDuration seconds, then fades it back to 0, and finally restores the
    /// Fresnel power and strength read at the start. The glow colour is not restored.
    /// </summary>
    private IEnumerator ApplyGlow(float aDuration, Color aColor, string aGlowType, float aFresnelPower = -1, float aFresnelStrength = -1)
    {
        // With a step of 1, a property starting at 0 goes to full in one step and back in one
        // step.
        float rate = 1f;
        Material head = m_VisualReference.m_HelmetPart.GetComponent<SkinnedMeshRenderer>().material;
        Material chest = m_VisualReference.m_ChestPart.GetComponent<SkinnedMeshRenderer>().material;
        Material leg = m_VisualReference.m_BasePart.GetComponent<SkinnedMeshRenderer>().material;

        // Initial values are read from the helmet alone and later written back to all three parts.
        float initialFresnelPower = head.GetFloat("_FresnelPower");
        if (aFresnelPower != -1)
        {
            head.SetFloat("_FresnelPower", aFresnelPower);
            chest.SetFloat("_FresnelPower", aFresnelPower);
            leg.SetFloat("_FresnelPower", aFresnelPower);
        }
        float initialFresnelStrength = head.GetFloat("_FresnelStrength");

        if (aFresnelStrength != -1)
        {
            head.SetFloat("_FresnelStrength", aFresnelStrength);
            chest.SetFloat("_FresnelStrength", aFresnelStrength);
            leg.SetFloat("_FresnelStrength", aFresnelStrength);
        }
        head.SetColor("_GlowColor", aColor);
        chest.SetColor("_GlowColor", aColor);
        leg.SetColor("_GlowColor", aColor);

        //Gradual appearence
        while (head.GetFloat(aGlowType) < 1)
        {
            head.SetFloat(aGlowType, head.GetFloat(aGlowType) + rate);
            chest.SetFloat(aGlowType, chest.GetFloat(aGlowType) + rate);
            leg.SetFloat(aGlowType, leg.GetFloat(aGlowType) + rate);
            yield return new WaitForSeconds(Time.unscaledDeltaTime);
        }

        // Hold phase at full glow.
        yield return new WaitForSeconds(aDuration);

        //Gradual disappearence
        while (head.GetFloat(aGlowType) > 0)
        {
            head.SetFloat(aGlowType, head.GetFloat(aGlowType) - rate);
            chest.SetFloat(aGlowType, chest.GetFloat(aGlowType) - rate);
            leg.SetFloat(aGlowType, leg.GetFloat(aGlowType) - rate);
            yield return new WaitForSeconds(Time.unscaledDeltaTime);
        }

        head.SetFloat("_FresnelPower", initialFresnelPower);
        chest.SetFloat("_FresnelPower", initialFresnelPower);
        leg.SetFloat("_FresnelPower", initialFresnelPower);

        head.SetFloat("_FresnelStrength", initialFresnelStrength);
        chest.SetFloat("_FresnelStrength", initialFresnelStrength);
        leg.SetFloat("_FresnelStrength", initialFresnelStrength);
    }

    #endregion

    #region Main Loop

    /// <summary>
    /// Nothing runs while paused, neither target chasing nor the base update.
    /// </summary>
    protected override void Update()
    {
        if (IsPaused) { return; }

        // Runs before base.Update, so a move or attack started for the target is already in place
        // when the base update runs.
        UpdateAttackTarget();

        base.Update();
    }
	
    #endregion

    #region StateMachine

    /// <summary>
    /// Registers the handlers of every knight state. CROWD_CONTROLLED has only an update handler
    /// and RESURECT only an enter handler. The starting state is then chosen: a stored state other
    /// than -1, else CROWD_CONTROLLED if crowd control is active, else IDLE.
    /// </summary>
    protected override void InitStateMachine()
    {

        mStateMachine.AddState(KNIGHT_STATE.IDLE, StateMachineGame.TypeActionState.OnEnter, OnEnterIdle);
        mStateMachine.AddState(KNIGHT_STATE.IDLE, StateMachineGame.TypeActionState.Update, OnUpdateIdle);
        
        mStateMachine.AddState(KNIGHT_STATE.MOVING, StateMachineGame.TypeActionState.OnEnter, OnEnterMoving);
        mStateMachine.AddState(KNIGHT_STATE.MOVING, StateMachineGame.TypeActionState.OnExit, OnExitMoving);

        mStateMachine.AddState(KNIGHT_STATE.ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterAttack);
        mStateMachine.AddState(KNIGHT_STATE.ATTACK, StateMachineGame.TypeActionState.Update, OnUpdateAttack);
        mStateMachine.AddState(KNIGHT_STATE.ATTACK, StateMachineGame.TypeActionState.OnExit, OnExitAttack);
        
        mStateMachine.AddState(KNIGHT_STATE.HURT, StateMachineGame.TypeActionState.OnEnter, OnEnterHurt);
        mStateMachine.AddState(KNIGHT_STATE.HURT, StateMachineGame.TypeActionState.Update, OnUpdateHurt);
        
        mStateMachine.AddState(KNIGHT_STATE.POWER_ACTIVATION, StateMachineGame.TypeActionState.OnEnter, OnEnterPowerActivate);
        mStateMachine.AddState(KNIGHT_STATE.POWER_ACTIVATION, StateMachineGame.TypeActionState.Update, OnUpdatePowerActivation);
        mStateMachine.AddState(KNIGHT_STATE.POWER_ACTIVATION, StateMachineGame.TypeActionState.OnExit, OnExitPowerActivation);

        mStateMachine.AddState(KNIGHT_STATE.CROWD_CONTROLLED, StateMachineGame.TypeActionState.Update, OnUpdateCrowdControlled);

        mStateMachine.AddState(KNIGHT_STATE.CHARGING, StateMachineGame.TypeActionState.OnEnter, OnEnterCharging);
        mStateMachine.AddState(KNIGHT_STATE.CHARGING, StateMachineGame.TypeActionState.Update, OnUpdateCharging);
        mStateMachine.AddState(KNIGHT_STATE.CHARGING, StateMachineGame.TypeActionState.OnExit, OnExitCharging);
        
        mStateMachine.AddState(KNIGHT_STATE.CHARGE_ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterChargeAttack);
        mStateMachine.AddState(KNIGHT_STATE.CHARGE_ATTACK, StateMachineGame.TypeActionState.Update, OnUpdateChargeAttack);
        mStateMachine.AddState(KNIGHT_STATE.CHARGE_ATTACK, StateMachineGame.TypeActionState.OnExit, OnExitChargeAttack);

        mStateMachine.AddState(KNIGHT_STATE.KO, StateMachineGame.TypeActionState.OnEnter, OnEnterKO);
        mStateMachine.AddState(KNIGHT_STATE.KO, StateMachineGame.TypeActionState.Update, OnUpdateKO);
        mStateMachine.AddState(KNIGHT_STATE.KO, StateMachineGame.TypeActionState.OnExit, OnExitKO);

        mStateMachine.AddState(KNIGHT_STATE.RESURECT, StateMachineGame.TypeActionState.OnEnter, OnEnterResurect);

        if (mCurrentState != -1)
        {
            // A stored MOVING state comes back as IDLE with the running animation cleared, since
            // no move coroutine is running to carry it on.
            if (mCurrentState == (int)KNIGHT_STATE.MOVING)
            {
                mAnimator.SetBool("IsRunning", false);
                mCurrentState = (int)KNIGHT_STATE.IDLE;
            }
            ChangeState((KNIGHT_STATE)mCurrentState);
        }
        else if (IsCrowdControlled())
        {
            ChangeState(KNIGHT_STATE.CROWD_CONTROLLED);
        }
        else
        {
            ChangeState(KNIGHT_STATE.IDLE);
        }
    }

    /// <summary>
    /// Lets other components hook extra callbacks onto a knight state; remove them with
    /// DetachFromStateMachine using the same delegate.
    /// </summary>
    public void AttachToStateMachine(KNIGHT_STATE aState, StateMachineGame.TypeActionState aTypeAction, Action aAction)
    {
        mStateMachine.AddState(aState, aTypeAction, aAction);
    }

    public void DetachFromStateMachine(KNIGHT_STATE aState, StateMachineGame.TypeActionState aTypeAction, Action aAction)
    {
        mStateMachine.RemoveState(aState, aTypeAction, aAction);
    }

    #region Idle

    private float m_WaitingTimeMinIdleBreaker = 10f;
    private float m_WaitingTimeMaxIdleBreaker = 20f;
    private float m_TimerIdleBreaker;
    private float m_TimeWaitingIdleBreaker;

    /// <summary>
    /// Picks a fresh random delay between 10 and 20 seconds on each entry. The timer itself is not
    /// reset here, so time spent idle earlier still counts.
    /// </summary>
    protected virtual void OnEnterIdle()
    {
        m_TimeWaitingIdleBreaker = UnityEngine.Random.Range(m_WaitingTimeMinIdleBreaker, m_WaitingTimeMaxIdleBreaker); 
    }

    /// <summary>
    /// When the accumulated idle time passes the delay, it fires the idle-breaker animation, resets
    /// the timer and draws a new delay.
    /// </summary>
    protected virtual void OnUpdateIdle()
    {
        m_TimerIdleBreaker += Time.deltaTime;
        if (m_TimerIdleBreaker > m_TimeWaitingIdleBreaker)
        {
            m_TimerIdleBreaker = 0;
            m_TimeWaitingIdleBreaker = UnityEngine.Random.Range(m_WaitingTimeMinIdleBreaker, m_WaitingTimeMaxIdleBreaker);
            mAnimator.SetTrigger("IdleBreaker1");
        }
    }

    public override void ChangeGlobalSpeed(float aSpeedMultiplier)
    {
        base.ChangeGlobalSpeed(aSpeedMultiplier);
        mMoveSpeedMultiplier.GetCappedValue();
        mMoveSpeedMultiplier.GetRealValue();
    }

    #endregion

    #region Moving
    /// <summary>
    /// Plays the footstep sound named after the knight type, then notifies OnWalkStep listeners.
    /// </summary>
    void PlayFootStep()
    {
        AudioManager.Instance.PlaySound(GetKnightType().ToString() + "_Run_FootStep_SFX", transform, 1, 0, 0);
        if (OnWalkStep != null)
        {
            OnWalkStep();
        }
    }

    protected virtual void OnEnterMoving()
    {
        mAnimator.SetBool("IsRunning", true);
    }

    /// <summary>
    /// Stops the move coroutine by name, which works because MoveTo starts it with the string
    /// overload. Rotation is frozen again because MoveToCoroutine unfreezes it.
    /// </summary>
    protected virtual void OnExitMoving()
    {
        FreezeRotationY(true);
        StopCoroutine("MoveToCoroutine");
        mAnimator.SetBool("IsRunning", false);
    }
    #endregion

    #region Attack
    protected virtual void OnEnterAttack()
    {
        AudioManager.Instance.PlaySound(GetKnightType().ToString() + "_Attack_SFX", transform, 1, 0, 0);
    }

    /// <summary>
    /// The chain window counts down only after a hit has allowed chaining. UpdateNextCombo runs
    /// every such frame, either to fire a queued step or to end the combo once the window runs out.
    /// </summary>
    protected virtual void OnUpdateAttack()
    {
        if (mCanChainNextCombo)
        {
            mNextComboExpirationTimer -= Time.deltaTime;
            UpdateNextCombo();
        }
    }

    /// <summary>
    /// Resets the chain window to one second and blocks further chaining until the next melee hit
    /// allows it again.
    /// </summary>
    private void ActivateNextCombo(string aTriggerName)
    {
        if (OnAttack != null)
        {
            OnAttack();
        }

        mNextComboExpirationTimer = 1;
        mCanChainNextCombo = false;
        mAnimator.SetTrigger(aTriggerName);
    }

    /// <summary>
    /// Runs when a hit lands and each frame after it while chaining is allowed. If the player has
    /// queued more steps than have played, it fires the next one; the step that reaches
    /// mMaxComboCount uses AttackOutBig and reports BIG. Otherwise the combo ends when the window
    /// expires or the final step has played, unless the knight is charging or casting a power.
    /// </summary>
    protected KNIGHT_ATTACK_TYPE UpdateNextCombo()
    {
        mType = KNIGHT_ATTACK_TYPE.NONE;
        
        // With a max of 4: steps 1 to 3 fire Attack and move mCurrentCombo to 1, 2, 3. When
        // mComboCount reaches 4 against mCurrentCombo 3, AttackOutBig fires and mCurrentCombo
        // becomes 4, which ends the combo on the following hit.
        if (mComboCount > mCurrentCombo)
        {
            if (mComboCount < mMaxComboCount)
            {
                ActivateNextCombo("Attack");
            }
            else
            {
                ActivateNextCombo("AttackOutBig");
                mType = KNIGHT_ATTACK_TYPE.BIG;
            }
            mCurrentCombo++;
        }
        else if (mNextComboExpirationTimer <= 0 || mCurrentCombo == mMaxComboCount)
        {
            // Leaving for IDLE here would cut a charge or power cast that began during the combo.
            if ((!mStateMachine.CompareState(KNIGHT_STATE.CHARGING)) && (!mStateMachine.CompareState(KNIGHT_STATE.POWER_ACTIVATION)))
            {
                ChangeState(KNIGHT_STATE.IDLE);
            }
        }
        return (mType);
    }

    protected KNIGHT_ATTACK_TYPE GetComboAttackType()
    {
        return (mType);
    }

    /// <summary>
    /// Both counters return to -1, so the next DoNormalAttack starts again at the first step.
    /// </summary>
    protected virtual void OnExitAttack()
    {
        mCurrentCombo = -1;
        mComboCount = -1;

        //turn off weapon trail effect

        if (KnightVisualRef.m_WeaponTrail != null)
        {
            KnightVisualRef.m_WeaponTrail.SetActive(false);
        }
    }

    #endregion

    #region Hurt
    protected virtual void OnEnterHurt()
    {
        mAnimator.SetTrigger("Hurt");
    }

    /// <summary>
    /// Fallback exit: after 2 seconds in HURT the knight returns to IDLE even if nothing called
    /// HurtDone.
    /// </summary>
    protected virtual void OnUpdateHurt()
    {
        if (mStateMachine.StateTimer > 2)
        {
            ChangeState(KNIGHT_STATE.IDLE);
        }
    }

    #endregion

    #region Charge

    /// <summary>
    /// Ignored until the charge attack is unlocked. It drops the chase target so Update does not
    /// pull the knight out of charging.
    /// </summary>
    public void Charge()
    {
        if (ProgressionManager.Instance.IsChargeAttackUnlocked)
        {
            mCurrentTarget = null;
            ChangeState(KNIGHT_STATE.CHARGING);
        }
    }

    /// <summary>
    /// In the instant mode, the charge is skipped and the knight moves straight into CHARGE_ATTACK
    /// from inside this enter handler. Otherwise the charge timer and ready flag restart and the
    /// charging animation is held.
    /// </summary>
    protected virtual void OnEnterCharging()
    {
        if (PowerActivationManager.Instance.IsInstantChargingAttack)
        {
            mAnimator.SetTrigger("InstantChargingAttack");
            ChangeState(KNIGHT_STATE.CHARGE_ATTACK);
        }
        else
        {
            AudioManager.Instance.PlaySound("ChargingUp_SFX", transform, 1, 0, 0);
            mChargeTime = 0;
            m_IsCharged = false;
            mAnimator.SetBool("ChargingAttack", true);
        }
    }

    /// <summary>
    /// OnChargeReady fires once per charge, on the first frame where the held time exceeds the
    /// knight's ready delay.
    /// </summary>
    protected virtual void OnUpdateCharging()
    {
        mChargeTime += Time.deltaTime;
        if (!m_IsCharged && mChargeTime > GetKnightData().m_ChargeReadyDelay)
        {
            m_IsCharged = true;
            ChargeReady();
        }
    }

    protected virtual void ChargeReady()
    {
        if (OnChargeReady != null)
        {
            OnChargeReady();
        }
        AudioManager.Instance.PlaySound("PowerCharged_SFX", transform, 1, 0, 0);
    }

    /// <summary>
    /// Called on release. A charge held past the ready delay fires the charge attack; a shorter one
    /// returns to IDLE if the knight is still charging. OnExitCharging zeroes the timer, so a
    /// release after the state was left counts as short.
    /// </summary>
    public void StopCharging()
    {
        if (mChargeTime > GetKnightData().m_ChargeReadyDelay)
        {
            if (OnChargeAttackReleased != null)
            {
                OnChargeAttackReleased();
            }
            mAnimator.SetBool("DoChargeAttack", true);
            ChangeState(KNIGHT_STATE.CHARGE_ATTACK);
        }
        else if (mStateMachine.CompareState(KNIGHT_STATE.CHARGING))
        {
            ChangeState(KNIGHT_STATE.IDLE);
        }
        mAnimator.SetBool("ChargingAttack", false);
    }

    /// <summary>
    /// For knights whose charged hit is timed by a coroutine, any pending timer is stopped by name,
    /// so at most one runs. The timer is then started again only when the next state is
    /// CHARGE_ATTACK.
    /// </summary>
    protected virtual void OnExitCharging()
    {
        if (m_IsCharged && GetKnightData().m_IsUsingChargeAttackCoroutine)
        {
            StopCoroutine(WAIT_UNTIL_CHARGE_ATTACK_HIT_ID);

            // The timed hit is restarted only when leaving for CHARGE_ATTACK, unless the instant
            // charge hits on entering it. Any pending one is stopped first, so at most one runs.
            if (mStateMachine.NextState == (int)KNIGHT_STATE.CHARGE_ATTACK && !PowerActivationManager.Instance.IsInstantChargingAttack)
            {
                StartCoroutine(WAIT_UNTIL_CHARGE_ATTACK_HIT_ID);
            }
        }

        AudioManager.Instance.StopSound("ChargingUp_SFX");

        mChargeTime = 0;
        mAnimator.SetBool("ChargingAttack", false);
    }

    /// <summary>
    /// Waits the knight's charge-attack hit delay in scaled frame time, then deals the charged hit
    /// through ChargeAttackHit.
    /// </summary>
    private IEnumerator WaitUntilChargeAttackHit()
    {
        float time = 0f;
        float neededTime = GetKnightData().m_ChargeAttackHitDelay;
        while (time < neededTime)
        {
            time += Time.deltaTime;
            yield return 0;
        }
        ChargeAttackHit();
    }

    /// <summary>
    /// The instant mode sets up the instant charge and, for coroutine-timed knights, hits at once
    /// because no charging exit will start the timer. The normal mode locks the power buttons until
    /// OnExitChargeAttack.
    /// </summary>
    protected virtual void OnEnterChargeAttack()
    {
        AudioManager.Instance.PlaySound(GetKnightType().ToString() + "_ChargedAttack_SFX", transform, 1, 0, 0);
        AnalyticsManager.BattleAnalytics.OnChargeAttackDone();
        if (PowerActivationManager.Instance.IsInstantChargingAttack)
        {
            InitInstantCharging();
            if (GetKnightData().m_IsUsingChargeAttackCoroutine)
            {
                ChargeAttackHit();
            }
        }
        else
        {
            CombatManager.Instance.CombatHUD.PowerHUD.SetPowerButtonsLocked(true);
        }
    }


    /// <summary>
    /// Failsafe calling SetState directly, so the crowd-control and KO gates of ChangeState do not
    /// apply to this forced return.
    /// </summary>
    private void OnUpdateChargeAttack()
    {
        if (mStateMachine.StateTimer > CHARGEATTACKFAILSAFEDURATION)
        {
            mStateMachine.SetState(KNIGHT_STATE.IDLE);
        }
    }

    /// <summary>
    /// Undoes the normal-mode lock. If a power is active, only the lock flag is cleared and
    /// SetPowerButtonsLocked is not called.
    /// </summary>
    protected virtual void OnExitChargeAttack()
    {
        mAnimator.SetBool("DoChargeAttack", false);
        if (!PowerActivationManager.Instance.IsInstantChargingAttack)
        {
 
            if (!PowerActivationManager.Instance.m_PowerCurrentlyActive)
            {
                CombatManager.Instance.CombatHUD.PowerHUD.SetPowerButtonsLocked(false);
            }
            else
            {
                CombatManager.Instance.CombatHUD.PowerHUD.m_PowerButtonsLocked = false;
            }
        }
    }

    #endregion

    #region KO
    /// <summary>
    /// Physics is turned off, the pause button is re-enabled on the combat HUD, and every power and
    /// status effect is ended.
    /// </summary>
    protected virtual void OnEnterKO()
    {
        AudioManager.Instance.PlaySound(GetKnightType().ToString() + "_KO_SFX", transform.position, null, 1, 0, 0);

        DisablePhysics();


        ((ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.CombatHUD].m_Screen) as CombatHUD)).EnablePauseButton();

        RemovePowerAndStatusEffects();
    }

    public void RemovePowerAndStatusEffects()
    {
        EndAllPowers();
        EndAllStatusEffect();
    }

    protected virtual void OnUpdateKO()
    {
    }

    protected virtual void OnExitKO()
    {
    }
    #endregion

    /// <summary>
    /// The single gate for transitions. A change to the current state is ignored. While
    /// crowd-controlled, only a dead knight whose can-die lock is free may change. A dead knight
    /// already in KO may only go to RESURECT. Values are compared as integers because aState
    /// arrives as a boxed Enum.
    /// </summary>
    protected override void ChangeState(Enum aState)
    {
        if (mStateMachine != null && !mStateMachine.CompareState(aState))
        {
            if (!IsCrowdControlled() || (IsDead() && !mCanDieLock.IsLocked()))
            {
                if (!IsDead() || !mStateMachine.CompareState(KNIGHT_STATE.KO) || Convert.ToInt32(aState) == Convert.ToInt32(KNIGHT_STATE.RESURECT))
                {
                    mStateMachine.SetState(aState);
                }
            }
        }
    }
   
    #endregion
	
    #region Power

    /// <summary>
    /// While the last power is still active, the hit callback runs at once and nothing is cast.
    /// Otherwise the knight becomes invincible and immune to status effects, drops its target and
    /// enters POWER_ACTIVATION. A PowerActivation component then runs the cast and calls back
    /// PowerActivationDone.
    /// </summary>
    public virtual void CastPower(EPower aPower, Action aPowerHitCallback, Action aPowerActivatedCallback = null)
    {
        if (PowerActivationManager.Instance.IsLastPowerActive && aPowerHitCallback != null)
        {
            aPowerHitCallback();
            return;
        }

        IsInvincible = true;
        IsImmuneToStatusEffect = true;
        mCurrentTarget = null;
        PowerActivationManager.Instance.StartPowerCast(aPower);
        ChangeState(KNIGHT_STATE.POWER_ACTIVATION);
        // Unscaled update mode keeps the cast animation playing at normal speed even when
        // Time.timeScale changes.
        mAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;

        PowerActivation pa = gameObject.AddComponent<PowerActivation>();
        pa.Init(aPower, this, aPowerHitCallback, aPowerActivatedCallback);
        pa.OnPowerActivationDone += PowerActivationDone;
    }

    /// <summary>
    /// Unsubscribes from the PowerActivation found on this GameObject and restores normal animator
    /// timing. It returns to IDLE only if no other state has already replaced POWER_ACTIVATION.
    /// </summary>
    private void PowerActivationDone()
    {
        ((ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.CombatHUD].m_Screen) as CombatHUD)).EnablePauseButton();

        PowerActivation pa = gameObject.GetComponent<PowerActivation>();
        pa.OnPowerActivationDone -= PowerActivationDone;

        mAnimator.updateMode = AnimatorUpdateMode.Normal;
        if (mStateMachine.CompareState(KNIGHT_STATE.POWER_ACTIVATION))
        {
            ChangeState(KNIGHT_STATE.IDLE);
        }
    }

    protected virtual void OnPowerActivate()
    {
    }

    protected virtual void OnEnterPowerActivate()
    {
    }

    protected virtual void OnUpdatePowerActivation()
    {
    }

    /// <summary>
    /// Leaving POWER_ACTIVATION for any reason ends the running PowerActivation component, if there
    /// is one.
    /// </summary>
    protected virtual void OnExitPowerActivation()
    {
        EndPowerCasting();
    }
    #endregion

    #region Resurect

    private void OnEnterResurect()
    {
        // The health share is rounded to whole points: MaxHP 250 at 0.3 gives 75 HP.
        HP = Mathf.RoundToInt(MaxHP * m_ResurectHealthPerc);
        EnablePhysics();
        ChangeState(KNIGHT_STATE.IDLE);
    }
    #endregion
    private void EndPowerCasting()
    {
        PowerActivation pa = GetComponent<PowerActivation>();
        if (pa != null)
        {
            pa.EndPowerActivation();
        }
    }

    protected void OnPowerHit()
    {
    }

    /// <summary>
    /// Returns to IDLE after a hurt reaction unless crowd control, a power cast or KO has taken
    /// over.
    /// </summary>
    protected virtual void HurtDone()
    {
        if (!mStateMachine.CompareState(KNIGHT_STATE.CROWD_CONTROLLED) && !mStateMachine.CompareState(KNIGHT_STATE.POWER_ACTIVATION) && !mStateMachine.CompareState(KNIGHT_STATE.KO))
        {
            ChangeState(KNIGHT_STATE.IDLE);
        }
    }

    #region Movement

    /// <summary>
    /// Refused while paused or crowd-controlled. Target chasing passes aLoseTarget false so the
    /// stored enemy survives the move. If the knight is already MOVING, the state change is a no-op
    /// and only the coroutine restarts toward the new point.
    /// </summary>
    public virtual void MoveTo(Vector3 aPos, bool aLoseTarget = true)
    {
        if(IsPaused || IsCrowdControlled()){return;}
        if (aLoseTarget)
        {
            mCurrentTarget = null;
        }
        if (OnMoveTo != null)
        {
            OnMoveTo(aPos);
        }
        ChangeState(KNIGHT_STATE.MOVING);
        StopCoroutine("MoveToCoroutine");
        StartCoroutine("MoveToCoroutine", aPos);
    }

    /// <summary>
    /// Each physics step, it turns the knight toward the destination on the horizontal plane and
    /// sets the velocity from MoveForce, move speed and fixedDeltaTime. It stops within 0.5 units
    /// of the destination, zeroes the velocity, reports arrival and goes IDLE.
    /// </summary>
    protected virtual IEnumerator MoveToCoroutine(Vector3 aDestination)
    {
        FreezeRotationY(false);
        Rigidbody rb = GetComponent<Rigidbody>();

        while (Vector3.Distance(gameObject.transform.position, aDestination) > 0.5f)
        {
            yield return new WaitForFixedUpdate();
            //look at target
            m_LookatVector.Set(aDestination.x, transform.position.y, aDestination.z);
            transform.LookAt(m_LookatVector);

            //movement
            Vector3 dir = aDestination - gameObject.transform.position;
            dir.Normalize();

            VisualReference.m_VisualParent.forward.Set(dir.x, 0, dir.z);

            Vector3 newVel = dir * GetKnightData().MoveForce* GetMoveSpeed() * Time.fixedDeltaTime;
            // Vertical velocity is kept from the rigidbody so gravity and falling are not
            // overwritten by the horizontal push.
            newVel.y = rb.velocity.y;
            rb.velocity = newVel;
        }

        FreezeRotationY(true);
        rb.velocity = Vector3.zero;
        DestinationReached();
        ChangeState(KNIGHT_STATE.IDLE);
    }

    #endregion

    #region Enemy Attack
    
    /// <summary>
    /// A target is in range while the knight's attack collision touches its GameObject.
    /// </summary>
    protected virtual bool IsTargetInRange(Transform aTarget)
    {
        return KnightVisualRef.m_CanAttackCollision.IsCollidingWith(aTarget.gameObject);
    }

    /// <summary>
    /// While the stored target is out of range, MoveTo is issued again every frame with the
    /// target's current position, so the move follows an enemy that is moving.
    /// </summary>
    private void UpdateAttackTarget()
    {
        if (!SetTarget(mCurrentTarget))
        {
            return;
        }
        if (!IsTargetInRange(mCurrentTarget))
        {
            MoveTo(mCurrentTarget.position, false);
        }
        else
        {
            DoNormalAttack(mCurrentTarget);
        }
    }

    /// <summary>
    /// A false result for range still leaves the target stored, so the next Update walks toward it
    /// and attacks on arrival.
    /// </summary>
    public bool AttackTarget(Transform aTarget)
    {
        if (!SetTarget(aTarget))
        {
            return false;
        }
        if (!IsTargetInRange(aTarget))
        {
            return false;
        }

        DoNormalAttack(aTarget);
        return true;
    }

    /// <summary>
    /// A null target returns false without clearing the stored one. A target without an
    /// EnemyController, or one that cannot be targeted, clears it.
    /// </summary>
    private bool SetTarget(Transform aTarget)
    {
        if (aTarget == null)
        {
            return false;
        }
        EnemyController ec = aTarget.GetComponent<EnemyController>();
        if (ec == null || !ec.IsTargetable())
        {
            mCurrentTarget = null;
            return false;
        }
        mCurrentTarget = aTarget;
        return true;
    }

    protected virtual void OnAttackDone()
    {
    }

    /// <summary>
    /// Clears the target first; otherwise UpdateAttackTarget would call this again every frame. The
    /// first attack fires step 0 immediately. Later calls only queue one more step when the queued
    /// step equals the played one, so taps during a swing queue at most one step, up to
    /// mMaxComboCount.
    /// </summary>
    protected virtual KNIGHT_ATTACK_TYPE DoNormalAttack(Transform aTarget)
    {
        mCurrentTarget = null;
        KNIGHT_ATTACK_TYPE type = KNIGHT_ATTACK_TYPE.NONE;

        //turn on weapon trail effect
        if (KnightVisualRef.m_WeaponTrail != null)
        {
            KnightVisualRef.m_WeaponTrail.SetActive(true);
        }

        transform.LookAt(aTarget.position, Vector3.up);

        ChangeState(KNIGHT_STATE.ATTACK);
        if (mCurrentCombo == -1)
        {
            ActivateNextCombo("Attack");
            mCurrentCombo = 0;
            mComboCount = 0;
        }
        else if (mComboCount == mCurrentCombo)
        {
            if (mComboCount < mMaxComboCount)
            {
                mComboCount++;
            }
        }
        return type;
    }

    /// <summary>
    /// The trail turns off and, unless crowd control interrupted the swing, every enemy in the hit
    /// collision is damaged. A mType of BIG from the previous UpdateNextCombo marks the finishing
    /// hit. Chaining is then allowed and the combo is updated at once.
    /// </summary>
    protected virtual void OnMeleeHit()
    {
        if (KnightVisualRef.m_WeaponTrail != null)
        {
            KnightVisualRef.m_WeaponTrail.SetActive(false);
        }
        if (!mStateMachine.CompareState(KNIGHT_STATE.CROWD_CONTROLLED))
        {
            bool isBigCombo = mType == KNIGHT_ATTACK_TYPE.BIG;
            HitEnemies(KnightVisualRef.m_HitEnemiesCollision.GetCollisions(LayerMaskConstants.ENEMY), false, isBigCombo);
            mCanChainNextCombo = true;
            UpdateNextCombo();
        }
    }

    protected virtual void ChargeAttackHit()
    {
    }
    #endregion

    #region Receive hit
    /// <summary>
    /// Hits are ignored in KO. Direct hits lose the knight's defense but deal at least 1: damage 5
    /// against defense 8 becomes 1. A hit that knocks the knight into KO is logged for analytics.
    /// </summary>
    public override void ReceiveHit(HitData aHitData)
    {
        if (CompareState(KNIGHT_STATE.KO))
        {
            return;
        }

        if (OnReceiveHit != null)
        {
            OnReceiveHit(aHitData);
        }

        if (aHitData.IsDirect)
        {
            aHitData.Damage -= Stats.Defense;
            aHitData.Damage = Mathf.Max(1, aHitData.Damage);
        }
        GameAudioManager.Instance.Play2DSound("Knight_Hit_SFX", 1f);
        base.ReceiveHit(aHitData);
        if (CompareState(KNIGHT_STATE.KO))
            AnalyticsManager.BattleAnalytics.LogPlayerKilled(GetKnightType(), aHitData);
    }

    protected void ChargeAttackOutDone()
    {
        ChangeState(KNIGHT_STATE.IDLE);
    }

    /// <summary>
    /// Crit is rolled once for the whole swing. Power charge grows by the enemy count times the
    /// charged or normal gain, so three enemies give three gains. Damage is then computed per enemy
    /// against that enemy's own defense.
    /// </summary>
    protected virtual void HitEnemies(List<GameObject> aEnemyList, bool aIsChargeAttack = false, bool aIsComboFinalHit = false)
    {
        bool critical = UnityEngine.Random.value < m_CritChance.GetCappedValue();
        if (OnHitEnemies != null)
        {
            OnHitEnemies(aEnemyList, critical);
        }

        PowerActivationManager.Instance.ChargePower(aEnemyList.Count * (aIsChargeAttack ? GetKnightData().ChargedAttackPowerGain : mNormalAttackGain.GetRealValue()));
        foreach (GameObject go in aEnemyList)
        {
            HitableObject enemy = go.GetComponent<HitableObject>();
            EnemyController enemyEc = go.GetComponent<EnemyController>();
            if (enemy != null)
            {
                Vector3 dir = enemy.transform.position - transform.position;
                // Hit effects play at the enemy's hit FX parent when it has an EnemyController,
                // else at its position.
                Vector3 fxPos = (enemyEc != null) ? enemyEc.VisualReference.HitFXParent.transform.position : enemy.transform.position;
                FXManager.Instance.PlayFX(GetKnightData().m_SpecificHitFX, fxPos, dir, 2,"CombatSpecific");

                int targetDef = (enemyEc == null) ? 0 : enemyEc.Stats.Defense;
                int damage = ComputeMeleeHitDamage(critical, aIsChargeAttack, aIsComboFinalHit, targetDef);
                HitData hitdata = CreateNewMeleeHitData(damage, EHitStrength.MEDIUM, critical);
                enemy.ReceiveHit(hitdata);

                if (OnHitEnemy != null)
                {
                    OnHitEnemy(enemy.gameObject, damage);
                }
            }
        }
    }

    /// <summary>
    /// Melee hits may miss, have no power colour, use the weapon hit effect and its pool, and carry
    /// every registered power-colour modifier.
    /// </summary>
    protected HitData CreateNewMeleeHitData(int aDamage, EHitStrength aHitStrength, bool isCriticalHit)
    {
        HitData hitdata = new HitData(aDamage, this, EPowerColor.NONE);
        hitdata.CanMiss = true;
        hitdata.IsCrit = isCriticalHit;
        hitdata.HitStrength = aHitStrength;
        hitdata.HitFX = m_WeaponHitPowerFX;
        hitdata.FxPoolName = m_WeaponHitPowerFXPoolName;
        AddPowerColorDamageModifierToHit(hitdata);

        return hitdata;
    }

    public void HackMinDamage()
    {
        if (CheatManagerNex.IsCheatActive)
        {
            mMinDamage = Int32.MaxValue;
        }
    }

    /// <summary>
    /// Worked case: minimum 90 plus roll 10 is 100, minus enemy defense 20 gives 80. A combo-final
    /// multiplier of 1.5 truncates to 120, and a crit with multipliers 2 and 1 gives 240.
    /// mFlatDamage is added last. Charge attacks ignore crits and use the charge multiplier and
    /// per-hit reduction instead.
    /// </summary>
    public int ComputeMeleeHitDamage(bool aIsCritical, bool aIsChargeAttack, bool aIsComboFinalHit, int aEnemyDefense)
    {
        // Random.Range with integers excludes its maximum, hence the +1 to include the top of the
        // range.
        int damage = mMinDamage + UnityEngine.Random.Range(0, mDamageRange + 1);
        int enemyDef = aEnemyDefense;
        damage -= enemyDef;
        int shieldDef = 0;
        damage -= shieldDef;      
        if (aIsComboFinalHit)
        {
            damage = (int)(damage * GetKnightData().ComboLastHitAttackMultiplier);
        }
        if (aIsCritical && !aIsChargeAttack)
        {
            damage = (int)(damage * GetKnightData().CriticalMultiplier * m_CritDamageModifier.GetCappedValue());
        }
        else if (aIsChargeAttack)
        {
            damage *= GetKnightData().ChargeAttackMultiplier;
            damage = (int)(damage * mChargeReductionPerHit);
        }
        damage += mFlatDamage;
        return damage;
    }

    protected void AddPowerColorDamageModifierToHit(HitData aHitData)
    {
        foreach (KeyValuePair<int, HitData.PowerColorDamageModifier> entry in mPowerDamageModifier)
        {
            aHitData.AddPowerColorDamageModifier(entry.Value);
        }
    }

    #endregion

    #region accessors

    public override void GoIdle()
    {
        ChangeState(KNIGHT_STATE.IDLE);

    }

    /// <summary>
    /// Logs a breadcrumb naming the knight type. KO happens only if not already in KO and the
    /// can-die lock is free. A held lock only sends the notification, if there is a listener.
    /// base.GoKO runs in every case.
    /// </summary>
    public override void GoKO()
    {
        CrittercismManager.Instance.LoggingBreadcrumbs(CrittercismManager.Instance.m_KnightDeadBC + GetKnightType().ToString());
        if ((!mStateMachine.CompareState(KNIGHT_STATE.KO)) && (!mCanDieLock.IsLocked()))
        {
            ChangeState(KNIGHT_STATE.KO);
            if (OnGoKo != null)
            {
                OnGoKo(this);
            }
        }
        else if ((mCanDieLock.IsLocked()) && (OnGoKoNotification != null))
        {
            OnGoKoNotification(this);
        }
        base.GoKO();
    }
    public void AddCritChance(float aCritModifier)
    {
        m_CritChance.AddValue(aCritModifier);
    }

    public void AddCritDamage(float a_CritDamageModifier)
    {
        m_CritDamageModifier.AddValue(a_CritDamageModifier);
    }

    public override void GetHurt()
    {
        ChangeState(KNIGHT_STATE.HURT);
    }

    /// <summary>
    /// Stores the health share used by OnEnterResurect. ChangeState lets RESURECT through even from
    /// KO.
    /// </summary>
    public override void Resurect(float aHealthPerc)
    {
        m_ResurectHealthPerc = aHealthPerc;
        ChangeState(KNIGHT_STATE.RESURECT);
    }

    /// <summary>
    /// Wraps the stun in a crowd-control entry named Stun with STUNNED priority; RemoveStun
    /// releases it by that name. Always returns true.
    /// </summary>
    public override bool GoStun(float aStunDuration)
    {
        GetCrowdControlled(new CrowdControlledInfo("Stun", typeof(StunBehavior), ECrowdControlPriority.STUNNED, new object[] { aStunDuration }));
        return true;
    }

    public override void RemoveStun()
    {
        if (!IsCrowdControlled()) { return; }
        ReleaseCrowdControl("Stun");
    }

    /// <summary>
    /// Any running shield effect is ended before a new one is added and bound to this power and the
    /// visual controller.
    /// </summary>
    public void ShowPowerOnShield(float aDuration, EPower aPower)
    {
        RemovePowerOnShield();
        ShieldPower shieldEffect = this.AddStatusEffect<ShieldPower>(true);
        if (shieldEffect != null)
        {
            shieldEffect.Init(aPower, VisualController);
        }
    }

    public void RemovePowerOnShield()
    {
        ShieldPower shieldEffect = gameObject.GetComponent<ShieldPower>();
        if (shieldEffect != null)
        {
            shieldEffect.EndEffect();
        }
    }

    /// <summary>
    /// A previous weapon effect is returned to the Power pool before the new one is attached. The
    /// new one is parented to the weapon bone with zero local offset and rotation.
    /// </summary>
    public void AddWeaponFX(GameObject aWeaponFX)
    {
        Transform Bone = KnightVisualRef.WeaponBone;
        if (mWeaponFX != null)
        {
            RemoveWeaponFX();
        }
        mWeaponFX = aWeaponFX;
        aWeaponFX.transform.parent = Bone;
        aWeaponFX.transform.localPosition = Vector3.zero;
        aWeaponFX.transform.localRotation = Quaternion.identity;
    }

    public void RemoveWeaponFX()
    {
        if (mWeaponFX != null)
        {
            FXManager.Instance.AddToPool(mWeaponFX, "Power");
            mWeaponFX = null;
        }
    }

    /// <summary>
    /// Returns the handle needed to remove this modifier later: the first call returns 0, the next
    /// 1, and so on.
    /// </summary>
    public int AddPowerColorModifierDamage(EPowerColor aPowerColor, int aDamage)
    {
        int modifierId = mNextPowerModifierId++;
        HitData.PowerColorDamageModifier modifier = new HitData.PowerColorDamageModifier(aPowerColor, aDamage);
        mPowerDamageModifier.Add(modifierId, modifier);
        return modifierId;
    }

    /// <summary>
    /// Returns false for an unknown or already removed handle, with no other effect.
    /// </summary>
    public bool RemovePowerColorModifierDamage(int aModifierId)
    {
        bool result = mPowerDamageModifier.ContainsKey(aModifierId);
        if (result)
        {
            mPowerDamageModifier.Remove(aModifierId);
        }
        return result;
    }
    #endregion

    public bool CompareState(KNIGHT_STATE aState)
    {
        return mStateMachine.CompareState(aState);
    }

    /// <summary>
    /// Ends effects and drops the cached visual reference before pooling, so a reused instance
    /// picks up its visual reference again.
    /// </summary>
    public override void OnEnterPool()
    {
        RemovePowerAndStatusEffects();
        m_VisualReference = null;
        base.OnEnterPool();
    }

    protected override void OnDestroy()
    {
        RemovePowerAndStatusEffects();
        if (mPowerDamageModifier != null)
        {
            mPowerDamageModifier.Clear();
        }
        base.OnDestroy();
    }

    #region Abstract functions implementation when used

    protected virtual void InitInstantCharging()
    {

    }

    /// <summary>
    /// Clears the instant-charge mode, which makes later charges go through the normal charging
    /// path.
    /// </summary>
    public virtual void InstantChargingAttackFinished()
    {
        PowerActivationManager.Instance.IsInstantChargingAttack = false;
    }
    #endregion

    #region Power Functions

    /// <summary>
    /// Adds an invincibility status effect with the given duration. The glow, Fresnel power 2 and
    /// strength 20 in the knight's colour, is applied only when a visual reference exists, since
    /// ApplyGlow reads its parts.
    /// </summary>
    public void SetInvulnerable(float aDuration)
    {
        StatusEffect invul = this.AddStatusEffect<InvincibilityEffect>(false);
        if (invul != null)
        {
            StatusEffectData data = new HasteEffectData();
            data.m_Duration = aDuration;
            data.m_StatusClass = typeof(InvincibilityEffect);
            invul.Init(data);
        }

        if (m_VisualReference != null)
        {
            AddGlowEffect(false, aDuration, GetKnightData().m_Color, 2, 20);
        }
    }

    #endregion

    #region Data and accessor for knight's part
    /// <summary>
    /// Fetches this knight type's data on first use and caches it in m_HitableObjectData.
    /// </summary>
    public KnightData GetKnightData()
    {
        if (m_HitableObjectData == null)
        {
            m_HitableObjectData = EKnightMap.GetKnightData(GetKnightType());
        }
        return m_HitableObjectData as KnightData;
    }
    #endregion

    public override void SetPaused(bool aValue)
    {
        // Pausing stops any move and forces IDLE before the base pause; unpausing leaves the state
        // as it is.
        if (aValue)
        {
            StopCoroutine("MoveToCoroutine");
            ChangeState(KNIGHT_STATE.IDLE);
        }
        base.SetPaused(aValue);
    }

    public override bool IsKnight() { return true; }

    public override KnightController GetKnightController() { return this; }

    public override EnemyController GetEnemyController() { return null; }

    public bool IsListeningInput
    {
        get { return m_IsListeningInput; }

        set
        {
            m_IsListeningInput = value;
        }
    }
}
