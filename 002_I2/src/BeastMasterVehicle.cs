/*
 * Drives the vehicle boss as a state machine on top of the enemy base class. While idle,
 * UpdateCoolDowns advances a timer for each attack from the current phase's data and starts at
 * most one attack per frame. Each attack's enter, update and exit handlers run that attack and
 * then hand control back to idle. The phase (0 to 2) is chosen from the HP ratio, and each phase
 * row in BeastMasterVehicleData enables attacks and sets their delays and durations. The fire beam
 * chains charge, beam, overdrive, knockback, then idle, while fire breath chains charge, breath,
 * then idle.
 */
using UnityEngine;
using System.Collections.Generic;
using FrimaEngine;

public class BeastMasterVehicle : EnemyController
{

	/// <summary>
	/// Numbering starts at 9, and these states are registered with the same state machine that also
	/// receives ENEMY_STATE values such as IDLE.
	/// </summary>
	public enum BEASTMASTER_VEHICLE_STATE
	{
		BVS_CLAPPER_CLAW = 9,
		BVS_FIRE_BEAM_CHARGE,
		BVS_FIRE_BEAM,
		BVS_KNOCKBACK,
		BVS_OVERDRIVE,
		BVS_CATAPULT_ATTACK,
		BVS_FIRE_BREATH_CHARGE,
		BVS_FIRE_BREATH,
		BVS_X_BOMBS,
		BVS_PHASE_CHANGE,
	}

	/// <summary>
	/// Seconds of idle time between checks of the enemy count before a catapult launch; this
	/// interval does not depend on phase data.
	/// </summary>
	private const float CATAPULT_CHECK_DELAY = 2f;

	#region External variables

	public UnityEngine.Transform m_OffsetFromCenterToSpawnFrom;
	public CollisionSampler m_LeftClaw;
    public CollisionSampler m_RightClaw;
    public FireBeamAttack m_LeftFireBeam;
    public FireBeamAttack m_RightFireBeam;
    public FireBreathAttack m_LeftFireBreath;
    public FireBreathAttack m_RightFireBreath;
    public FireLinesAttack m_FireLineAttack;

    #endregion

    #region Internal variables

    private BeastMasterVehicleData m_Data;

    /// <summary>
    /// Per-attack accumulators in seconds, advanced only by UpdateCoolDowns during idle and
    /// compared with the current phase's delays.
    /// </summary>
    private float mClapperDelay = 0f;
    private float mFireBeamDelay;
    /// <summary>
    /// Counts down from the phase's beam duration once the charge begins, and is read only while in
    /// BVS_FIRE_BEAM.
    /// </summary>
    private float mFireBeamCurrentDuration;
    private float mCatapultDelay;
    private float mFireBreathDelay;
    private float mFireBreathCurrentDuration;
    private float mXBombDelay;

    /// <summary>
    /// Reset to 0 in OnEnable and only raised by SwitchPhase, so it indexes m_Data.m_Phases.
    /// </summary>
    private int mCurrentPhase; // 0,1 or 2
    private Vector3 mCurrentDestination;
    private Vector3 mCurrentDestinationOffset;

    private int mClapperDamage;
    private int mFireBeamDamage;
    private int mFireBreathDamage;
    private int mSummonGoblinDamage;
	/// <summary>
	/// Latest projectile taken from the FX pool, kept so KillAllEnemies can return it to the pool.
	/// </summary>
	private GameObject m_CatapultProjectile;
	private int mXBombDamage;
    private float m_OverdriveTimer;
    /// <summary>
    /// Alternates the catapult target side; false means the next launch lands on the +x side of
    /// screen center.
    /// </summary>
    private bool m_NextCatapultIsLeft;

	/// <summary>
	/// Cleared by beam charge, overdrive and KO so Update stops turning toward the target, and
	/// restored on leaving beam or overdrive.
	/// </summary>
	private bool m_IsLookingPlayer = true;
    #endregion

    #region Overrides

	/// <summary>
	/// Registers the boss-specific handlers before the base registration; states with no OnExit
	/// here have nothing to undo when left.
	/// </summary>
	protected override void InitStateMachine()
    {
        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_CLAPPER_CLAW, StateMachineGame.TypeActionState.OnEnter, OnEnterClapperClaw);
        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_CLAPPER_CLAW, StateMachineGame.TypeActionState.OnExit, OnExitClapperClaw);
        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_FIRE_BEAM_CHARGE, StateMachineGame.TypeActionState.OnEnter, OnEnterFireBeamCharge);
        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_FIRE_BEAM, StateMachineGame.TypeActionState.OnEnter, OnEnterFireBeam);
        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_FIRE_BEAM, StateMachineGame.TypeActionState.Update, OnUpdateFireBeam);
        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_FIRE_BEAM, StateMachineGame.TypeActionState.OnExit, OnExitFireBeam);
        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_FIRE_BREATH_CHARGE, StateMachineGame.TypeActionState.OnEnter, OnEnterFireBreathCharge);
        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_FIRE_BREATH, StateMachineGame.TypeActionState.OnEnter, OnEnterFireBreath);
        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_FIRE_BREATH, StateMachineGame.TypeActionState.Update, OnUpdateFireBreath);
        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_KNOCKBACK, StateMachineGame.TypeActionState.OnEnter, OnEnterKnockback);
        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_KNOCKBACK, StateMachineGame.TypeActionState.Update, OnUpdateKnockback);
        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_OVERDRIVE, StateMachineGame.TypeActionState.OnEnter, OnEnterOverdrive);
        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_OVERDRIVE, StateMachineGame.TypeActionState.Update, OnUpdateOverdrive);
        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_OVERDRIVE, StateMachineGame.TypeActionState.OnExit, OnExitOverdrive);
        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_CATAPULT_ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterCatapultAttack);
        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_X_BOMBS, StateMachineGame.TypeActionState.OnEnter, OnEnterXBombs);
        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_PHASE_CHANGE, StateMachineGame.TypeActionState.OnEnter, OnPhaseChangeEnter);

        base.InitStateMachine();
    }

    /// <summary>
    /// Resets per-activation state and sends hits from all four fire components to this class's
    /// damage handlers; the boss also stops colliding with the combat wall collider.
    /// </summary>
    void OnEnable()
    {

        MonoSingleton<AudioManager>.Instance.PlaySound("BeastMasterVehicle_Idle", transform);


        mCurrentPhase = 0;
        m_LeftFireBeam.SetHitCallback(OnFireBeamHitKnight);
        m_RightFireBeam.SetHitCallback(OnFireBeamHitKnight);
        m_LeftFireBreath.SetHitCallback(OnFireBreathHitKnight);
        m_RightFireBreath.SetHitCallback(OnFireBreathHitKnight);
		m_NextCatapultIsLeft = false;
		Physics.IgnoreCollision(GetComponent<Collider>(), MonoSingleton<CombatManager>.Instance.m_WallCollider.GetComponent<Collider>(), true);

    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

        m_Data = GetEnemyData() as BeastMasterVehicleData;

        mEliteFX.transform.localScale = new Vector3(6f, 6f, 6f);

		// Starting at 1 makes the first enemy-count check come after 1 second of idle instead of
		// CATAPULT_CHECK_DELAY.
		mCatapultDelay = 1f;
    }

    protected override void OnDisable()
    {
        MonoSingleton<AudioManager>.Instance.StopSound("BeastMasterVehicle_Idle");

        base.OnDisable();
    }

    public override void StartCombat()
    {
        base.StartCombat();
        ChangeState(ENEMY_STATE.IDLE);
    } 

    protected override void ChangeState(System.Enum aState)
    {
        base.ChangeState(aState);
    }
    #endregion

    protected override void Update()
    {
 
        base.Update();

        // Turning runs every frame in any state, unless the game is paused, there is no target, or
        // m_IsLookingPlayer is cleared.
        if (m_IsLookingPlayer && mTarget != null && !IsPaused)
        {
            RotateTowardsTarget();
        }
    }

    /// <summary>
    /// Runs each idle frame. A pending phase change wins over everything; otherwise the checks run
    /// in fixed priority (clapper, beam, catapult, breath, bombs), and the first that fires changes
    /// state and returns, so later timers do not advance that frame.
    /// </summary>
    private void UpdateCoolDowns()
    {
        int phaseUp = TestSwitchPhase();

        if (phaseUp != -1)
        {
            SwitchPhase(phaseUp);
            return;
        }

        BeastMasterVehicleData.BeastMasterVehiclePhase phase = m_Data.m_Phases[mCurrentPhase];

        if (phase.m_EnableClapperAttack)
        {
            mClapperDelay += Time.deltaTime;
			
			// Once the delay is reached the timer keeps growing until a knight overlaps either
			// claw, so the clap starts on the first frame of contact.
			if (mClapperDelay >= phase.m_ClapperDelay)
            {
				if (m_RightClaw.GetCollisions(LayerMaskConstants.KNIGHT).Count > 0 || m_LeftClaw.GetCollisions(LayerMaskConstants.KNIGHT).Count > 0)
	            {
	                mClapperDelay = 0f;
					ChangeState(BEASTMASTER_VEHICLE_STATE.BVS_CLAPPER_CLAW);
					return;
				}
            }
        }
        if (phase.m_EnableFireBeam)
        {
            mFireBeamDelay += Time.deltaTime;
            if (mFireBeamDelay >= phase.m_FireBeamDelay)
            {
                mFireBeamDelay = 0f;
                ChangeState(BEASTMASTER_VEHICLE_STATE.BVS_FIRE_BEAM_CHARGE);
                return;
            }

        }
 
        if (phase.m_EnableCatapultAttack)
        {
            mCatapultDelay += Time.deltaTime;
            if (mCatapultDelay >= CATAPULT_CHECK_DELAY)
            {
                mCatapultDelay = 0f;
                // The count comes from the combat manager's enemy list, which can include this
                // boss, since KillAllEnemies skips it there. The method returns even when the
                // field is full, so breath and bomb timers miss that frame and the next check
                // comes 2 seconds later.
                if (MonoSingleton<CombatManager>.Instance.GetEnemyList().Count < phase.m_MaxNbEnemiesOnField)
                {
                    ChangeState(BEASTMASTER_VEHICLE_STATE.BVS_CATAPULT_ATTACK);
                }
                return;
            }

        }

        if (phase.m_EnableFireBreath)
        {
            mFireBreathDelay += Time.deltaTime;
            if (mFireBreathDelay >= phase.m_FireBreathDelay)
            {
                mFireBreathDelay = 0f;
                ChangeState(BEASTMASTER_VEHICLE_STATE.BVS_FIRE_BREATH_CHARGE);
                return;
            }

        }
        if (phase.m_EnableXBombs)
        {
            mXBombDelay += Time.deltaTime;
            if (mXBombDelay >= phase.m_XBombsDelay)
            {
				mXBombDelay = 0;
                ChangeState(BEASTMASTER_VEHICLE_STATE.BVS_X_BOMBS);
                return;
            }

        }
    }
	

    private void RotateTowardsTarget()
    {
		if (mTarget!=null)
		{
	        Quaternion lookRotation = Quaternion.LookRotation(mTarget.transform.position - transform.position);

	        // Turns at most 45 degrees per second (0.75 degrees per frame at 60 fps), then
	        // flattens forward onto the horizontal plane so the boss never pitches.
	        transform.rotation = Quaternion.RotateTowards(transform.rotation, lookRotation, 45f * Time.deltaTime);
			transform.forward = new Vector3(transform.forward.x, 0f, transform.forward.z);
		}
        
    }

    /// <summary>
    /// Returns the next phase index when HP divided by MaxHP falls below that phase's m_MaxHP, else
    /// -1, moving one step per call. Example: in phase 0 at 30% HP with thresholds 0.6 and 0.35, it
    /// returns 1, and the next idle frame returns 2.
    /// </summary>
    private int TestSwitchPhase()
    {
        int phaseUp = -1;
        float percentageHealth = (float)mHP / (float)MaxHP;
        if (mCurrentPhase == 0 && percentageHealth < m_Data.m_Phases[1].m_MaxHP)
        {
            phaseUp = 1;
        }
        else if (mCurrentPhase == 1 && percentageHealth < m_Data.m_Phases[2].m_MaxHP)
        {
            phaseUp = 2;
        }
        return phaseUp;
    }

    private void SwitchPhase(int aPhaseNumber)
    {
        mCurrentPhase = aPhaseNumber;
        mClapperDelay = 0f;
        ChangeState(BEASTMASTER_VEHICLE_STATE.BVS_PHASE_CHANGE);
        // Setting these timers to their full delays makes breath and bombs due on the first idle
        // frame after the phase change, unless a higher-priority check fires first. The clapper
        // restarts from zero, while beam and catapult keep their progress.
        mXBombDelay = m_Data.m_Phases[mCurrentPhase].m_XBombsDelay;
        mFireBreathDelay = m_Data.m_Phases[mCurrentPhase].m_FireBreathDelay;
    }

    /// <summary>
    /// Stops any running fire attack as the phase-change animation starts.
    /// </summary>
    private void OnPhaseChangeEnter()
    {
        mAnimator.SetTrigger("PhaseChange");
        StopFireBeam();
        StopFireBreath();
    }

    /// <summary>
    /// Replaces the base KO handling rather than calling it, repeating its stun, physics,
    /// crowd-control and status cleanup; it also removes other enemies and hides the second
    /// renderer.
    /// </summary>
    protected override void OnEnterKO()
    {
        StopFireBeam();
        StopFireBreath();
        KillAllEnemies();

        m_IsLookingPlayer = false;

        MonoSingleton<AudioManager>.Instance.StopSound("BeastMasterVehicle_Idle", 2f);

        StartCoroutine(PlayDeathBurnFX(true));

        BeastMasterVehicleVisualReference reference = VisualReference as BeastMasterVehicleVisualReference;
        reference.RendererList[1].gameObject.SetActive(false);

        //----------------------------------------------------
        // Borrowed from base OnEnterKO
        RemoveStun();
        DisablePhysics();

        ReleaseAllCrowdControls();
        EndAllStatusEffect();

        //----------------------------------------------------
        //Crittercism logging
        MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs(
            MonoSingleton<CrittercismManager>.Instance.m_EnemyDeadBC + mEnemyType.ToString());
    }


    /// <summary>
    /// Deals each other listed enemy a hit equal to its current HP, then returns an active catapult
    /// projectile to the pool.
    /// </summary>
    private void KillAllEnemies()
    {
        if (MonoSingleton<CombatManager>.Instance != null)
        {
            List<CharacterController> enemies = MonoSingleton<CombatManager>.Instance.GetEnemyList();
            foreach (CharacterController enemy in enemies)
            {
                if (enemy != this)
                {
                    HitData lHitData = new HitData(enemy.HP, null, EPowerColor.NONE);
                    enemy.ReceiveHit(lHitData);
                }
            }
        }
        if (m_CatapultProjectile != null && m_CatapultProjectile.activeSelf)
        {
            MonoSingleton<FXManager>.Instance.AddToPool(m_CatapultProjectile, "CombatSpecific");
            m_CatapultProjectile = null;
        }
    }

    protected override void OnEnterIdle()
    {
        base.OnEnterIdle();
    }

    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();

        UpdateCoolDowns();

    }

    /// <summary>
    /// Picks the left or right clap with equal chance and speeds up the whole animator by
    /// m_ClapperAttackSpeedMult; OnExitClapperClaw restores speed 1 however the state is left.
    /// </summary>
    private void OnEnterClapperClaw()
    {
        if (Random.Range(0f, 1f) < 0.5f)
        {
            mAnimator.SetTrigger("ClapperAttackLeft");
        }
        else
        {
            mAnimator.SetTrigger("ClapperAttackRight");
        }
        mAnimator.speed = m_Data.m_ClapperAttackSpeedMult;


    }

    /// <summary>
    /// Applies clapper damage to whatever the right claw sampler overlaps, with sound and an impact
    /// FX placed at the claw.
    /// </summary>
    private void OnRightClawAttack()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound("BeastMasterVehicle_Attack_SFX", transform);
        MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_ClawImpact, m_RightClaw.transform.position, m_RightClaw.transform.forward, 4f, "CombatSpecific", -1f, false);
        MeleeHit(m_RightClaw, mClapperDamage);
    }

    private void OnLeftClawAttack()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound("BeastMasterVehicle_Attack_SFX", transform);
        MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_ClawImpact, m_LeftClaw.transform.position, m_LeftClaw.transform.forward, 4f, "CombatSpecific", -1f, false);
        MeleeHit(m_LeftClaw, mClapperDamage);

    }

    private void OnExitClapperClaw()
    {
        mAnimator.speed = 1;
    }



    private void OnEnterFireBeamCharge()
    {

		// Turning stays off through charge and beam, and is restored only when BVS_FIRE_BEAM is
		// exited.
		m_IsLookingPlayer = false;
        mAnimator.SetBool("FireBreathing", true);
        m_RightFireBeam.StartCharge(m_Data.m_FireBeamCharge);
        m_LeftFireBeam.StartCharge(m_Data.m_FireBeamCharge);
        mFireBeamCurrentDuration = m_Data.m_Phases[mCurrentPhase].m_FireBeamDuration;
    }

    private void OnEnterFireBeam()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound("BeastMasterVehicle_Attack03_SFX", transform);
    }

    private void OnUpdateFireBeam()
    {
        mFireBeamCurrentDuration -= Time.deltaTime;
        // When the timer runs out the beams stop, but the state remains until OnFireAttackFinished
        // moves it to overdrive.
        if (mFireBeamCurrentDuration <= 0f)
        {
            StopFireBeam();
        }
    }

    private void OnExitFireBeam()
    {
        m_IsLookingPlayer = true;
    }

    private void StopFireBeam()
    {
        m_RightFireBeam.StopAttack();
        m_LeftFireBeam.StopAttack();
        mAnimator.SetBool("FireBreathing", false);
    }

    public void OnFireBeamHitKnight(CharacterController aCharacController)
    {
        HitData lHitData = new HitData(mFireBeamDamage, this);
        aCharacController.ReceiveHit(lHitData);
    }



    /// <summary>
    /// Counts down m_OverdriveDuration and adds a damage-modifier status for the same duration,
    /// using the phase multiplier and an orange tint of (1, 0.47, 0).
    /// </summary>
    private void OnEnterOverdrive()
    {
        m_IsLookingPlayer = false;
        MonoSingleton<AudioManager>.Instance.PlaySound("BeastMasterVehicle_Attack06_SFX", transform);

        BeastMasterVehicleData.BeastMasterVehiclePhase currentPhaseData = m_Data.m_Phases[mCurrentPhase];
        m_OverdriveTimer = currentPhaseData.m_OverdriveDuration;

        ReceivedDamageModifierEffect mudSlow = AddStatusEffect<ReceivedDamageModifierEffect>();
        if (mudSlow != null)
        {
            ReceivedDamageModifierEffectData lModData = new ReceivedDamageModifierEffectData();
            lModData.DamageReduction = currentPhaseData.m_OverdriveDmgMultiplier;
            lModData.m_Duration = currentPhaseData.m_OverdriveDuration;
            lModData.m_Caster = gameObject;
            lModData.m_Color = new Color(255f / 255f, 0.47f, 0f / 255f);
            lModData.m_StatusClass = typeof(ReceivedDamageModifierEffect);
            mudSlow.Init(lModData);
        }
    }

    private void OnUpdateOverdrive()
    {
        m_OverdriveTimer -= Time.deltaTime;

        if (m_OverdriveTimer <= 0f)
        {
            // Knockback follows as soon as the overdrive timer ends.
            ChangeState(BEASTMASTER_VEHICLE_STATE.BVS_KNOCKBACK);
        }
    }

    private void OnExitOverdrive()
    {
		m_IsLookingPlayer = true;
    }

    private void OnEnterKnockback()
    {
        MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_KnockbackFX, transform.position, Vector3.zero, 3f, "CombatSpecific", -1f, false);
        MonoSingleton<AudioManager>.Instance.PlaySound("BeastMasterVehicle_Attack06_V2_SFX", transform);

        int layermask = 98304;
        Vector3 enemyPos = transform.position;
        float vortexRadius = 30f;
        List<CharacterController> charController;
        List<CharacterController> ListToIgnore = new List<CharacterController>();
        ListToIgnore.Add(this);
        // Collects characters within 30 units of the boss, excluding the boss itself.
        charController = CombatEnemyUtil.GetCharactersInRange(enemyPos, vortexRadius, layermask, ListToIgnore);

        for (int i = 0; i < charController.Count; ++i)
        {
            // The push direction is measured from a point 30 units back along world z from the
            // boss, not from the boss itself; each target is pushed with force 60 and stunned for
            // 2 seconds.
            Vector3 lDirection = charController[i].transform.position - new Vector3(transform.position.x, transform.position.y, transform.position.z - 30);
            charController[i].KnockBack(lDirection, 60);
            charController[i].GoStun(2f);
        }

    }

    /// <summary>
    /// Keeps turning toward the target and returns to idle on the first frame the forward vector
    /// does not change, which also happens at once if there is no target.
    /// </summary>
    private void OnUpdateKnockback()
    {
        Vector3 forwardPreUpdate = transform.forward;
        RotateTowardsTarget();
        if (forwardPreUpdate == transform.forward)
        {
            ChangeState(ENEMY_STATE.IDLE);
        }
    }

    /// <summary>
    /// Unlike the beam, breath leaves turning toward the target enabled.
    /// </summary>
    private void OnEnterFireBreathCharge()
    {

        mAnimator.SetBool("FireBreathing", true);
        m_LeftFireBreath.StartCharge(m_Data.m_FireBreathCharge);
        m_RightFireBreath.StartCharge(m_Data.m_FireBreathCharge);
        mFireBreathCurrentDuration = m_Data.m_Phases[mCurrentPhase].m_FireBreathDuration;
    }

    private void OnEnterFireBreath()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound("BeastMasterVehicle_Attack03_SFX", transform);
    }

    private void OnUpdateFireBreath()
    {
        mFireBreathCurrentDuration -= Time.deltaTime;
        if (mFireBreathCurrentDuration <= 0f)
        {
            StopFireBreath();
        }
    }

    private void StopFireBreath()
    {
        mAnimator.SetBool("FireBreathing", false);
        m_RightFireBreath.StopAttack();
        m_LeftFireBreath.StopAttack();
    }

    public void OnFireBreathHitKnight(CharacterController aCharacterController)
    {
        HitData lHitData = new HitData(mFireBreathDamage, this);
        aCharacterController.ReceiveHit(lHitData);
    }


    /// <summary>
    /// Moves whichever charge state is active into its firing state and starts both components; in
    /// any other state the call does nothing. The beam aims at mTarget's game object, so a target
    /// must be set.
    /// </summary>
    public void OnFireAttackChargeDone(CharacterController aCharacterController)
    {
        if (mStateMachine.CompareState(BEASTMASTER_VEHICLE_STATE.BVS_FIRE_BREATH_CHARGE))
        {
            ChangeState(BEASTMASTER_VEHICLE_STATE.BVS_FIRE_BREATH);
            m_LeftFireBreath.StartAttack(m_Data.m_FireBreathFire, m_Data.m_FireBreathHitFrequency);
            m_RightFireBreath.StartAttack(m_Data.m_FireBreathFire, m_Data.m_FireBreathHitFrequency);
        }
        else if (mStateMachine.CompareState(BEASTMASTER_VEHICLE_STATE.BVS_FIRE_BEAM_CHARGE))
        {
            ChangeState(BEASTMASTER_VEHICLE_STATE.BVS_FIRE_BEAM);
            m_RightFireBeam.StartAttack(mTarget.gameObject, m_Data.m_FireBeamBeam, m_Data.m_FireBeamHitFrequency);
            m_LeftFireBeam.StartAttack(mTarget.gameObject, m_Data.m_FireBeamBeam, m_Data.m_FireBeamHitFrequency);
        }
    }

    /// <summary>
    /// The beam ends in overdrive; breath goes straight back to idle.
    /// </summary>
    private void OnFireAttackFinished()
    {
        if (mStateMachine.CompareState(BEASTMASTER_VEHICLE_STATE.BVS_FIRE_BEAM))
        {
            ChangeState(BEASTMASTER_VEHICLE_STATE.BVS_OVERDRIVE);
        }
        else if (mStateMachine.CompareState(BEASTMASTER_VEHICLE_STATE.BVS_FIRE_BREATH))
        {
            ChangeState(ENEMY_STATE.IDLE);
        }
    }

    private void OnEnterCatapultAttack()
    {
        mAnimator.SetTrigger("Catapult");
        MonoSingleton<AudioManager>.Instance.PlaySound("BeastMasterVehicle_Attack02_SFX", transform);

        Transform lProjectileInitialPos = (VisualReference as BeastMasterVehicleVisualReference).m_ProjectileInitialPos;
        // Launches a pooled projectile from the visual reference's launch point and gives it the
        // current phase's spawn setup.
        m_CatapultProjectile = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_CatapultProjectile, lProjectileInitialPos.position, Vector3.zero, 0f, "CombatSpecific", -1f, false).gameObject;
        m_CatapultProjectile.GetComponent<RandomEnemySpawner>().m_SpawnSetup = m_Data.m_Phases[mCurrentPhase].m_CatapultSpawnSetup;
        // Example: with screen center (0,0,0) and m_CatapultDeltaX 5, the first target is (5,0,0),
        // the next (-5,0,0), then the two alternate.
        if (m_NextCatapultIsLeft)
            m_CatapultProjectile.GetComponent<CatapultProjectile>().Init(GetScreenCenterPos() + Vector3.left*m_Data.m_CatapultDeltaX, mSummonGoblinDamage);
        else
            m_CatapultProjectile.GetComponent<CatapultProjectile>().Init(GetScreenCenterPos() - Vector3.left * m_Data.m_CatapultDeltaX, mSummonGoblinDamage);
        m_NextCatapultIsLeft = !m_NextCatapultIsLeft;

    }
    /// <summary>
    /// Reuses the catapult animation and drops two bombs on a line through screen center, using the
    /// phase's range and the bomb damage.
    /// </summary>
    private void OnEnterXBombs()
    {
        mAnimator.SetTrigger("Catapult");
        MonoSingleton<AudioManager>.Instance.PlaySound("Falling_SFX", transform);
		m_FireLineAttack.LaunchTwoBombsOnLine(GetScreenCenterPos(),m_Data.m_Phases[mCurrentPhase].m_XBombsRange,mXBombDamage);
    }

    /// <summary>
    /// Returns to idle at the end of an animation, except during a phase change, which is not left
    /// through this handler.
    /// </summary>
    void OnAnimEnd()
    {
        if (mStateMachine.CompareState(BEASTMASTER_VEHICLE_STATE.BVS_PHASE_CHANGE)) return;
        ChangeState(ENEMY_STATE.IDLE);

    }

    #region AlphaOmega

    /// <summary>
    /// Reads per-level damage from the progression table by key; each key must match the table's
    /// spelling exactly.
    /// </summary>
    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();

        EnemyProgressionTable table = GetEnemyData().ProgressionTable;
        EnemyLevelProgression stats = table[Level];

        mClapperDamage = stats["Clapper_Claw"];
        mFireBeamDamage = stats["Fire_Beam"];
        mFireBreathDamage = stats["Fire_Breath"];
        mSummonGoblinDamage = stats["Summon_Globlin"];
        mXBombDamage = stats["X_Bombs"];
    }

    #endregion

    /// <summary>
    /// Halts everything in flight (bombs, both fire attacks, other enemies and the catapult
    /// projectile) without changing state.
    /// </summary>
    public override void CancelAllAtacks()
    {
        m_FireLineAttack.CancelBomb();
        StopFireBreath();
        StopFireBeam();
        KillAllEnemies();
    }
}
