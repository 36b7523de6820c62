/*
 * Drives a pooled combat enemy through a state machine, from spawn to death and back into the
 * pool. SetupEnemy loads stats and dissolve materials, then enters either VORTEXSPAWNING or
 * SPAWNING. VORTEXSPAWNING shows a telegraph FX, hides the enemy, makes it kinematic and waits
 * m_SpawningWaitingTime. Combat starts through StartCombat, which sets IDLE and picks a target.
 * GoKO either launches an outro cutscene, whose end callback leads into KO, or enters KO at once.
 * KO runs PlayDeathBurnFX, which dissolves the materials, unregisters the enemy after 0.5 s and
 * returns it to the pool 2.5 s later. Units flagged m_isCreatedByPower register as allies and
 * target random enemies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FrimaEngine;
using UnityEngine;

/// <summary>
/// Subclasses supply CancelAllAtacks and may override the virtual state handlers; the state
/// callbacks registered in InitStateMachine are the entry points for their behaviour.
/// </summary>
public abstract class EnemyController : CharacterController
{
    /// <summary>
    /// Float shader property that SetupEnemy sets to 1 and the death burn drives down to -1.
    /// </summary>
    private const string DISSOLVE_MATERIAL_PROPERTY_NAME = "_Dissolve";

    /// <summary>
    /// Written only through the IsElite setter, which also applies the elite stat and scale
    /// changes; cleared again in OnEnterPool.
    /// </summary>
    private bool m_IsElite;
    /// <summary>
    /// When true, the enemy registers in the ally lists, picks random enemies as targets,
    /// melee-hits the enemy layer and skips the direct loot drop in GoKO. Reset in OnEnterPool.
    /// </summary>
    public bool m_isCreatedByPower;
    /// <summary>
    /// Elite bonuses are multipliers, so 1.5 means +50%; EliteSizeBonusPercent is applied directly
    /// as the uniform scale of the visual parent and of the elite FX.
    /// </summary>
    public float EliteHealthBonusPercent;
    public float EliteAttackBonusPercent;
    public float EliteSizeBonusPercent;
    public float HawkAttackCooldown;
    /// <summary>
    /// Pooled burn FX; null means it has not been spawned for this life yet, which selects the full
    /// dissolve path in PlayDeathBurnFX.
    /// </summary>
    public GameObject m_EnemyDeathFX;

    /// <summary>
    /// May be a decoy, an ally, the controlled knight or, for power-created units, a random enemy;
    /// see UpdateTarget and Update.
    /// </summary>
    protected HitableObject mTarget;
    protected EEnemy mEnemyType;
    protected bool mIsMoving;
    /// <summary>
    /// Set in SetupEnemy; together with m_KOTime it gives the fight duration used for the boss
    /// score.
    /// </summary>
    protected DateTime m_ActivationTime;
    protected DateTime m_KOTime;

    /// <summary>
    /// Offset added to the current position to make the MoveTowards destination while fleeing; it
    /// has length 5 when set by AvoidTargetAndWalls or the wall slide.
    /// </summary>
    protected Vector3 mFleeDirection;
    /// <summary>
    /// While positive, the flee direction is not recomputed and knight collision stays ignored; it
    /// is set to 3 s when the wall slide is also blocked.
    /// </summary>
    protected float mIgnoreKnightCountdown;
    protected float mAvoidingObstacleCountdown;
    protected float mAvoidanceDir;
    /// <summary>
    /// Forces the wall-slide side in CheckArenaLimitCollisions; any other value lets the dot
    /// product pick the side closer to the current flee direction.
    /// </summary>
    protected EFleeDirection m_FleeDirection;
    /// <summary>
    /// Saved so that SetStaggerable can restore the resistance that was in place before
    /// SetUnStaggerable raised it to MAX.
    /// </summary>
    private EHitStrength m_InitialHitStrenghtResistance;
    private float m_FleeCurrentTimer;

    protected bool mUseHurtState = true;

    /// <summary>
    /// Dissolve units per second; going from 1 to -1 at 1.5 takes about 1.33 s. A value of 0 skips
    /// the dissolve loop entirely.
    /// </summary>
    protected float m_DissolveSpeed = 1.5f;
    protected List<Material> m_DissolveMaterials = new List<Material>();

    /// <summary>
    /// Fleeing stops once the target is at least this far away or m_FleeMaxDuration seconds have
    /// passed.
    /// </summary>
    protected float m_FleeRange = 7.5f;
    protected float m_FleeMaxDuration = 3.0f;

    /// <summary>
    /// Used as the sphere-cast radius when checking the flee path against the arena limits.
    /// </summary>
    protected float m_ColliderWidth = 0.6f;

    protected GameObject mEliteFX;

    /// <summary>
    /// Captured when the enemy is made elite and written back to the visual parent's scale in
    /// OnEnterPool.
    /// </summary>
    private Vector3 mOriginalScale;

    /// <summary>
    /// Scale factors for the spawn telegraph FX, chosen by enemy size in GetSize.
    /// </summary>
    private const float BIG_ENEMY_VORTEX_SPAWNING_SIZE = 2f;
    private const float MEDIUM_ENEMY_VORTEX_SPAWNING_SIZE = 1.5f;
    private const float NORMAL_ENEMY_VORTEX_SPAWNING_SIZE = 1f;

    /// <summary>
    /// OnEnterSpawning calls StartCombat only when this is true; the direct SPAWNING path does not
    /// start combat there.
    /// </summary>
    private bool m_VortexSpawned;

    /// <summary>
    /// Last hit sound, kept so that a new hit stops the one still playing instead of stacking them.
    /// </summary>
    private AudioSource m_HitSFX;

    /// <summary>
    /// Prevents a repeated GoKO from relaunching the outro cutscene or resending the kill
    /// analytics.
    /// </summary>
    private bool m_OutroPlaying;
    private BossCutsceneController m_CombatOutroCutScene;

    /// <summary>
    /// Ensures GoKO drops loot at most once per life; reset in SetupEnemy.
    /// </summary>
    private bool m_LootDropped;

    private GameObject m_SpawnFx;

    public int mDamage;

    public EEnemy EnemyType
    {
        get { return mEnemyType; }
    }

    /// <summary>
    /// Registers the enter, update and exit handlers for each enemy state. MOVING, FLEE and FALL
    /// run on FixedUpdate because they drive Rigidbody velocity or check grounding. The two
    /// spawning states are also added without actions first.
    /// </summary>
    protected override void InitStateMachine()
    {
        mStateMachine.AddState(ENEMY_STATE.VORTEXSPAWNING);
        mStateMachine.AddState(ENEMY_STATE.VORTEXSPAWNING, StateMachineGame.TypeActionState.OnEnter, OnEnterVortexSpawning);
        mStateMachine.AddState(ENEMY_STATE.VORTEXSPAWNING, StateMachineGame.TypeActionState.Update, OnUpdateVortexSpawning);
        mStateMachine.AddState(ENEMY_STATE.VORTEXSPAWNING, StateMachineGame.TypeActionState.OnExit, OnExitVortexSpawning);

        mStateMachine.AddState(ENEMY_STATE.SPAWNING);
        mStateMachine.AddState(ENEMY_STATE.SPAWNING, StateMachineGame.TypeActionState.OnEnter, OnEnterSpawning);
        mStateMachine.AddState(ENEMY_STATE.SPAWNING, StateMachineGame.TypeActionState.OnExit, OnExitSpawning);

        mStateMachine.AddState(ENEMY_STATE.IDLE, StateMachineGame.TypeActionState.OnEnter, OnEnterIdle);
        mStateMachine.AddState(ENEMY_STATE.IDLE, StateMachineGame.TypeActionState.Update, OnUpdateIdle);
        mStateMachine.AddState(ENEMY_STATE.IDLE, StateMachineGame.TypeActionState.OnExit, OnExitIdle);

        mStateMachine.AddState(ENEMY_STATE.MOVING, StateMachineGame.TypeActionState.OnEnter, OnEnterMoving);
        mStateMachine.AddState(ENEMY_STATE.MOVING, StateMachineGame.TypeActionState.FixedUpdate, OnUpdateMoving);
        mStateMachine.AddState(ENEMY_STATE.MOVING, StateMachineGame.TypeActionState.OnExit, OnExitMoving);

        mStateMachine.AddState(ENEMY_STATE.HURT, StateMachineGame.TypeActionState.OnEnter, OnEnterHurt);
        mStateMachine.AddState(ENEMY_STATE.HURT, StateMachineGame.TypeActionState.Update, OnUpdateHurt);
        mStateMachine.AddState(ENEMY_STATE.HURT, StateMachineGame.TypeActionState.OnExit, OnExitHurt);

        mStateMachine.AddState(ENEMY_STATE.CROWD_CONTROLLED, StateMachineGame.TypeActionState.Update, OnUpdateCrowdControlled);

        mStateMachine.AddState(ENEMY_STATE.KO, StateMachineGame.TypeActionState.OnEnter, OnEnterKO);
        mStateMachine.AddState(ENEMY_STATE.KO, StateMachineGame.TypeActionState.Update, OnUpdateKO);
        mStateMachine.AddState(ENEMY_STATE.KO, StateMachineGame.TypeActionState.OnExit, OnExitKO);

        //IS USED TO MOVE AWAY FOR THE KIGHT
        mStateMachine.AddState(ENEMY_STATE.FLEE, StateMachineGame.TypeActionState.OnEnter, OnEnterFlee);
        mStateMachine.AddState(ENEMY_STATE.FLEE, StateMachineGame.TypeActionState.FixedUpdate, OnUpdateFlee);
        mStateMachine.AddState(ENEMY_STATE.FLEE, StateMachineGame.TypeActionState.OnExit, OnExitFlee);

        mStateMachine.AddState(ENEMY_STATE.FALL, StateMachineGame.TypeActionState.FixedUpdate, OnUpdateFall);
    }

    /// <summary>
    /// Retargets when the current target's GameObject has been deactivated. Power-created units
    /// instead choose a random enemy whenever they have no target or their target is dead. The base
    /// update runs afterwards, so it sees the new target.
    /// </summary>
    protected override void Update()
    {

        if (mTarget != null && mTarget.gameObject.activeSelf == false && m_isCreatedByPower == false)
        {
            UpdateTarget();
        }
        else if (m_isCreatedByPower)
        {
            if (mTarget == null || mTarget.IsDead())
            {
                mTarget = CombatEnemyUtil.GetRandomEnemy(null);
            }
        }

        base.Update();
    }

    public override void SetVisible(bool aValue, bool aSelectedVFX = false)
    {
        // Returns early when nothing changes, so repeated calls do not walk the renderers again.
        if (m_IsVisible == aValue)
        {
            return;
        }

        m_IsVisible = aValue;

        // Get all renderers from character visual component
        Renderer[] tRenderers = GetComponentsInChildren<Renderer>();
        for (int tIndex = tRenderers.Length - 1; tIndex >= 0; tIndex--)
        {
            tRenderers[tIndex].enabled = aValue;
        }
    }

    /// <summary>
    /// NORMAL maps to 1, MEDIUM to 1.5 and BIG to 2. An unknown size logs an error and returns 0.
    /// </summary>
    private float GetSize()
    {
        switch (GetEnemyData().m_EnemySize)
        {
            case EEnemySize.NORMAL:
                return NORMAL_ENEMY_VORTEX_SPAWNING_SIZE;
            case EEnemySize.MEDIUM:
                return MEDIUM_ENEMY_VORTEX_SPAWNING_SIZE;
            case EEnemySize.BIG:
                return BIG_ENEMY_VORTEX_SPAWNING_SIZE;
            default:
                Debug.LogError("Wrong EnemySize!");
                return 0f;
        }
    }

    /// <summary>
    /// Makes the body kinematic so physics does not move it while it is hidden, and registers it
    /// with the combat manager. It then spawns the size-scaled telegraph FX and hides the
    /// renderers. Pooling of the FX is scheduled on its own timer.
    /// </summary>
    protected void OnEnterVortexSpawning()
    {
        Rigidbody rigidbody = GetComponent<Rigidbody>();
        rigidbody.isKinematic = true;

        if (m_isCreatedByPower)
        {
            CombatManager.Instance.RegisterEnemyAsAlly(this);
        }
        else
        {
            CombatManager.Instance.RegisterEnemy(this);
        }

        m_SpawnFx = MonoSingleton<FXManager>.Instance.PlayFX(EFX.SPAWN_TELEGRAPH, transform.position, Vector3.zero, 0f, "CombatGeneric").gameObject;
        MonoSingleton<FXManager>.Instance.ScaleParticlesFX(m_SpawnFx, GetSize());

        MonoSingleton<GameAudioManager>.Instance.Play3DSound(GetEnemyData().Name + "_Spawning_SFX", transform.position);

        SetVisible(false);

        StartCoroutine(PoolSpawnFXWithDelay());
    }

    /// <summary>
    /// After 2.5 s, undoes the size scaling before pooling the FX (BIG: scaled by 2, then by 1/2),
    /// so the pooled FX returns to its base size. This runs on a fixed timer, independent of
    /// m_SpawningWaitingTime.
    /// </summary>
    private IEnumerator PoolSpawnFXWithDelay()
    {
        yield return new WaitForSeconds(2.5f);
        MonoSingleton<FXManager>.Instance.ScaleParticlesFX(m_SpawnFx, 1f / GetSize());
        MonoSingleton<FXManager>.Instance.AddToPool(m_SpawnFx, "CombatGeneric");
    }

    /// <summary>
    /// Stays in vortex spawning until the state timer reaches the enemy data's
    /// m_SpawningWaitingTime, then moves to SPAWNING.
    /// </summary>
    protected void OnUpdateVortexSpawning()
    {
        if (mStateMachine.StateTimer < GetEnemyData().m_SpawningWaitingTime)
        {
            return;
        }
        mStateMachine.SetState(ENEMY_STATE.SPAWNING);
    }

    /// <summary>
    /// Undoes what OnEnterVortexSpawning did: re-enables physics and shows the renderers.
    /// </summary>
    protected void OnExitVortexSpawning()
    {
        Rigidbody rigidbody = GetComponent<Rigidbody>();
        rigidbody.isKinematic = false;
        SetVisible(true);
    }


    /// <summary>
    /// Logs a breadcrumb with the enemy type. If the battle is already paused, the new enemy is
    /// paused as well.
    /// </summary>
    private void OnEnterSpawning()
    {
        MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs(
            MonoSingleton<CrittercismManager>.Instance.m_EnemySpawnBC +
            mEnemyType.ToString());

        if (MonoSingleton<CombatManager>.Instance.IsBattlePaused())
        {
            SetPaused(true);
        }

        if (m_VortexSpawned)
        {
            StartCombat();
        }
    }

    /// <summary>
    /// Registers as an ally or as an enemy according to m_isCreatedByPower, mirroring the
    /// registration in OnEnterVortexSpawning.
    /// </summary>
    protected virtual void OnExitSpawning()
    {
        if (m_isCreatedByPower)
        {
            CombatManager.Instance.RegisterEnemyAsAlly(this);

        }
        else
        {
            CombatManager.Instance.RegisterEnemy(this);
        }
    }

    protected virtual void OnEnterIdle()
    {
    }

    /// <summary>
    /// Idle only checks whether the ground has gone from under the enemy; CheckFall may switch to
    /// FALL.
    /// </summary>
    protected virtual void OnUpdateIdle()
    {
        CheckFall();
    }

    protected virtual void OnExitIdle()
    {
    }

    /// <summary>
    /// Frees Y rotation while moving; OnExitMoving freezes it again and clears IsRunning.
    /// </summary>
    protected virtual void OnEnterMoving()
    {
        FreezeRotationY(false);
        mAnimator.SetBool("IsRunning", true);
    }

    protected virtual void OnUpdateMoving()
    {
        CheckFall();
    }

    protected virtual void OnExitMoving()
    {
        FreezeRotationY(true);
        mAnimator.SetBool("IsRunning", false);
    }

    protected virtual void OnEnterHurt()
    {
        mAnimator.SetTrigger("Hurt");
    }

    /// <summary>
    /// Returns to IDLE through ChangeState, so crowd control or a KO state can block the
    /// transition.
    /// </summary>
    protected virtual void HurtDone()
    {
        ChangeState(ENEMY_STATE.IDLE);
    }

    protected virtual void OnUpdateHurt()
    {
    }

    protected virtual void OnExitHurt()
    {
    }

    /// <summary>
    /// Hits are ignored once in KO. Any still-playing hit sound is stopped before a new one is
    /// played, and the base class then applies the hit.
    /// </summary>
    public override void ReceiveHit(HitData aHitData)
    {
        if (CompareState(ENEMY_STATE.KO))
        {
            return;
        }

        if (m_HitSFX != null && m_HitSFX.isPlaying)
        {
            m_HitSFX.Stop();
        }

        m_HitSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSound(GetEnemyData().Name + "_Hit_SFX", transform.position);

        base.ReceiveHit(aHitData);
    }

    /// <summary>
    /// Resets the animator speed to 1 before playing KO, then starts the burn coroutine. It removes
    /// stun, physics, crowd controls and status effects so that nothing acts on the dying enemy.
    /// </summary>
    protected virtual void OnEnterKO()
    { 
        mAnimator.speed = 1f;
        mAnimator.Play("KO");

        StartCoroutine(PlayDeathBurnFX());

        if (m_isCreatedByPower)
        {
            MonoSingleton<AudioManager>.Instance.PlaySound("PowerTime_Finish_SFX");
        }
        else
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Death_SFX", transform);
        }

        RemoveStun();
        DisablePhysics();
        ReleaseAllCrowdControls();
        EndAllStatusEffect();

        MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs(
            MonoSingleton<CrittercismManager>.Instance.m_EnemyDeadBC +
            mEnemyType.ToString());
    }

    /// <summary>
    /// On the first call it spawns the death FX under BurnFXParent and lowers the dissolve value
    /// from 1 by deltaTime times m_DissolveSpeed each frame until it reaches -1 or below. At 60 fps
    /// and speed 1.5 that is about 0.025 per frame, roughly 80 frames. If the FX already exists,
    /// the materials snap straight to -1. Either way, unregistering and pooling follow on fixed
    /// delays.
    /// </summary>
    protected IEnumerator PlayDeathBurnFX(bool aInstant = false)
    {
        EnemyVisualReference visualRef = VisualReference as EnemyVisualReference;

        if (mEliteFX != null)
        {
            MonoSingleton<FXManager>.Instance.AddToPool(mEliteFX, "CombatGeneric");
            mEliteFX = null;
        }

        if (m_EnemyDeathFX == null)
        {
            m_EnemyDeathFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.ENEMY_DEATH, Vector3.zero, Vector3.up, 0f, "CombatGeneric").gameObject;
            m_EnemyDeathFX.SetActive(false);
            m_EnemyDeathFX.transform.parent = visualRef.BurnFXParent;
            m_EnemyDeathFX.transform.localPosition = Vector3.zero;
            m_EnemyDeathFX.SetActive(true);

            if (m_DissolveSpeed != 0)
            {
                float tDissolveValue = 1f;

                while (tDissolveValue > -1)
                {
                    tDissolveValue -= Time.deltaTime * m_DissolveSpeed;
                    for (int i = 0; i < m_DissolveMaterials.Count; i++)
                    {
                        m_DissolveMaterials[i].SetFloat(DISSOLVE_MATERIAL_PROPERTY_NAME, tDissolveValue);
                    }

                    // With aInstant, the loop never yields and the whole dissolve completes in a
                    // single frame.
                    if (!aInstant)
                    {
                        yield return null;
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < m_DissolveMaterials.Count; i++)
            {
                m_DissolveMaterials[i].SetFloat(DISSOLVE_MATERIAL_PROPERTY_NAME, -1f);
            }

            m_EnemyDeathFX.transform.parent = visualRef.BurnFXParent;
            m_EnemyDeathFX.transform.localPosition = Vector3.zero;
            m_EnemyDeathFX.SetActive(true);
        }

        // Waits 0.5 s, then unregisters from the combat manager.
        yield return new WaitForSeconds(0.5f);

        // Enemy should be removed from combat manager when death animation is finished
        RemoveFromCombatManager();

        // Pooled with false because the enemy was already unregistered above.
        yield return new WaitForSeconds(2.5f);
        ReturnToPool(false);
        
    }

    /// <summary>
    /// Does nothing when no CombatManager instance exists. Otherwise it uses the ally or enemy list
    /// that matches the registration.
    /// </summary>
    protected void RemoveFromCombatManager()
    {
        if (CombatManager.IsInstantiated)
        {
            if (m_isCreatedByPower)
            {
                CombatManager.Instance.UnregisterEnemyAsAlly(this);
            }
            else
            {
                CombatManager.Instance.UnregisterEnemy(this);
            }
        }
    }

    /// <summary>
    /// Pass false when the enemy has already been unregistered. The death FX, which is parented
    /// under the enemy's visual, is handed back to its own pool before the enemy object goes to the
    /// CombatSpecific pool.
    /// </summary>
    public void ReturnToPool(bool aIsInCombatManager = true)
    {
        if (aIsInCombatManager)
        {
            RemoveFromCombatManager();
        }

        if (m_EnemyDeathFX != null)
        {
            MonoSingleton<FXManager>.Instance.AddToPool(m_EnemyDeathFX, "CombatGeneric");
            m_EnemyDeathFX = null;
        }

        MonoSingleton<FXManager>.Instance.AddToPool(gameObject, "CombatSpecific");
    }

    protected virtual void OnUpdateKO()
    {
    }

    protected virtual void OnExitKO()
    {
    }

    public override void GoIdle()
    {
        ChangeState(ENEMY_STATE.IDLE);
    }

    /// <summary>
    /// Runs base.GoKO first, then acts only if the enemy is not already in KO and the die lock is
    /// open. Loot drops here only when there is no outro cutscene. With a cutscene, the battle
    /// pauses, the knight becomes invincible and loses powers and effects, and KO is deferred to
    /// OutroDialogCutSceneEnded. For bosses, the score posted is the fight time in milliseconds.
    /// </summary>
    public override void GoKO()
    {
        base.GoKO();

        if (!mStateMachine.CompareState(ENEMY_STATE.KO) && !mCanDieLock.IsLocked())
        {
            m_KOTime = UnbiasedTime.Instance.Now();

            CancelAllAtacks();

            // Loot is skipped here when an outro cutscene exists, because the cutscene-end
            // callback drops it instead.
            if (!m_isCreatedByPower && !m_LootDropped && RData.IsNullOrEmpty(GetEnemyData().m_OutroCutScene))
            {
                m_LootDropped = true;
                MonoSingleton<LootManager>.Instance.SpawnEnemyDropedMemoryBits(GetEnemyData(), m_IsElite, transform.position);
            }

            if (!m_OutroPlaying)
            {
                AnalyticsManager.BattleAnalytics.OnEnemyKilled(mEnemyType);
                if (!RData.IsNullOrEmpty(GetEnemyData().m_OutroCutScene))
                {
                    m_OutroPlaying = true;

                    MonoSingleton<CombatManager>.Instance.PauseBattle(false);

                    MonoSingleton<CombatManager>.Instance.GetControlledKnight().IsInvincible = true;

                    MonoSingleton<CombatManager>.Instance.GetControlledKnight().RemovePowerAndStatusEffects();

                    // The cutscene is spawned at the current combat zone's center, and its end
                    // event is hooked to continue the KO.
                    m_CombatOutroCutScene = MonoSingleton<FXManager>.Instance.PlayFX(GetEnemyData().m_OutroCutScene, MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.transform.position, Vector3.zero, 0f, "CombatSpecific").GetComponent<BossCutsceneController>();
                    m_CombatOutroCutScene.m_OnCutsceneEnd += OutroDialogCutSceneEnded;

                    MonoSingleton<CombatManager>.Instance.PauseBattle(false);
                    if (m_CombatOutroCutScene.IsHidingCharacters)
                    {
                        MonoSingleton<CombatManager>.Instance.SetCharactersVisible(false, false);
                    }
                }
                else
                {
                    ChangeState(ENEMY_STATE.KO);
                }
            }

            if (IsBoss)
            {
                // m_KOTime is refreshed just before the fight time is read for the boss score.
                m_KOTime = UnbiasedTime.Instance.Now();
                MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.RegisterBeatenBoss(mEnemyType);

                CloudServices.Instance.PostScore(MonoSingleton<LegoIdManager>.Instance.Token, 0, new ScoreEntry() { m_Score = (int)GetCurrentFightTime().TotalMilliseconds, m_Powers = MonoSingleton<InventoryManager>.Instance.GetEquippedPowers().ToArray() });
            }
        }
    }

    /// <summary>
    /// Unloads and pools the cutscene, resumes the battle and makes the knight vulnerable again.
    /// Character visibility follows the cutscene's reappear flags. All enemies are then sent back
    /// to the pool, loot is dropped at this enemy's position, and only then does the enemy enter
    /// KO.
    /// </summary>
    private void OutroDialogCutSceneEnded()
    {
        m_CombatOutroCutScene.UnloadSoundBank();
        MonoSingleton<FXManager>.Instance.AddToPool(m_CombatOutroCutScene.gameObject, "CombatSpecific");

        MonoSingleton<CombatManager>.Instance.ResumeBattle();

        MonoSingleton<CombatManager>.Instance.GetControlledKnight().IsInvincible = false;

        MonoSingleton<CombatManager>.Instance.SetCharactersVisible(m_CombatOutroCutScene.IsReapearingBoss, m_CombatOutroCutScene.IsReapearingKnight);

        MonoSingleton<CombatManager>.Instance.ReturnEnemiesToPool();
        MonoSingleton<LootManager>.Instance.SpawnEnemyDropedMemoryBits(GetEnemyData(), m_IsElite, transform.position);

        ChangeState(ENEMY_STATE.KO);
    }

    /// <summary>
    /// For a dead enemy this is the KO time minus the activation time; otherwise it runs up to now.
    /// Activated at t = 10 s and KO'd at t = 105.3 s, it returns 95.3 s, which becomes a score of
    /// 95300.
    /// </summary>
    public TimeSpan GetCurrentFightTime()
    {
        if (IsDead())
        {
            return m_KOTime - m_ActivationTime;
        }

        return UnbiasedTime.Instance.Now() - m_ActivationTime;
    }

    /// <summary>
    /// Restores the elite scale before m_IsElite is cleared, because the check depends on that
    /// flag. It then unregisters globally, resets the layer, the flags and the elite bonuses, and
    /// pools any leftover death FX.
    /// </summary>
    public override void OnEnterPool()
    {
        if (m_IsElite)
        {
            EnemyVisualReference visualReference = VisualReference as EnemyVisualReference;
            visualReference.m_VisualParent.transform.localScale = mOriginalScale;
        }

        MonoSingleton<CombatManager>.Instance.UnregisterGlobalEnemy(this);

        gameObject.layer = LayerConstants.ENEMY;
        m_IsElite = false;
        m_isCreatedByPower = false;
        EliteHealthBonusPercent = 0;
        EliteAttackBonusPercent = 0;
        EliteSizeBonusPercent = 0;
        if(m_EnemyDeathFX != null)
        {
            MonoSingleton<FXManager>.Instance.AddToPool(m_EnemyDeathFX, "CombatGeneric");
            m_EnemyDeathFX = null;
        }

        base.OnEnterPool();
    }

    /// <summary>
    /// Registers globally and re-enables the physics that KO disabled. It picks a target before the
    /// base class finishes the pool exit.
    /// </summary>
    public override void OnExitPool()
    {
        MonoSingleton<CombatManager>.Instance.RegisterGlobalEnemy(this);
        EnablePhysics();
        UpdateTarget();
        base.OnExitPool();
    }

    /// <summary>
    /// Starts the fall-out watchdog every time the object is enabled, including on reuse from the
    /// pool.
    /// </summary>
    void OnEnable()
    {
        StartCoroutine(KillY());
    }

    protected override void OnDisable()
    {
        base.StopCoroutine(KillY());
        base.OnDisable();
    }

    /// <summary>
    /// After a 1 s delay, it checks once per second whether the enemy has dropped below the player
    /// spawn height minus 5. With a spawn y of 0, the threshold is -5. Once below it, the enemy is
    /// pooled and unregistered.
    /// </summary>
    IEnumerator KillY()
    {
        yield return new WaitForSeconds(1);
        float KillThreshold = MonoSingleton<CombatManager>.Instance.GetPlayerSpawnPoint().y - 5;
        while (transform.position.y > KillThreshold)
        {
            yield return new WaitForSeconds(1);
        }
        Debug.LogError("Enemy Disposed by KillY hack!!");
        ReturnToPool(true);
    }

    /// <summary>
    /// Decoys take priority over allies, and allies over the controlled knight. Within a list, the
    /// target is picked uniformly at random; Random.Range with int arguments excludes the upper
    /// bound, so the index stays valid.
    /// </summary>
    public void UpdateTarget()
    {
        // Checking 'Distractor' Targets first
        List<HitableObject> tDecoyList = CombatManager.Instance.GetDecoyList();
        List<CharacterController> tAllyList = CombatManager.Instance.GetAllyList();

        if (tDecoyList.Count > 0)
        {
            mTarget = tDecoyList[UnityEngine.Random.Range(0, tDecoyList.Count)];
        }
        else if (tAllyList.Count > 0)
        {
            mTarget = tAllyList[UnityEngine.Random.Range(0, tAllyList.Count)];
        }
        else
        {
            mTarget = CombatManager.Instance.GetControlledKnight();
        }
    }

    /// <summary>
    /// Reset point for every reuse from the pool. The enemy data and animator are looked up only
    /// when no data is loaded yet. HP is set from MaxHP after InitEnemyStats, so IsElite must be
    /// set after this call, or its boosted HP is overwritten. Bosses become immune to status
    /// effects and get the red circle FX.
    /// </summary>
    public virtual void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        m_LootDropped = false;
        m_OutroPlaying = false;
        if (GetEnemyData() == null)
        {
            m_HitableObjectData = EEnemyMap.GetValue(aEnemyToSpawn).target as CharacterData;
            mAnimator = VisualReference.gameObject.GetComponent<Animator>();
        }

        InitEnemyStats();
        mEnemyType = aEnemyToSpawn;
        mHitStrenghtResistance = GetData().HitStrengthResistance;
        mHP = Stats.MaxHP;
        IsBoss = (m_HitableObjectData as EnemyData).m_IsBoss;
        IsImmuneToStatusEffect = IsBoss;

        // Renderer.materials returns per-renderer instances, so dissolving one enemy does not
        // affect others. Each dissolve value is reset to 1 so that a reused enemy is visible
        // again.
        m_DissolveMaterials = new List<Material>();

        EnemyVisualReference tVisualReference = VisualReference as EnemyVisualReference;
        for (int i = 0; i < tVisualReference.RendererList.Count; i++)
        {
            for (int j = 0; j < tVisualReference.RendererList[i].materials.Length; j++)
            {
                if (tVisualReference.RendererList[i].materials[j].HasProperty(DISSOLVE_MATERIAL_PROPERTY_NAME))
                {
                    m_DissolveMaterials.Add(tVisualReference.RendererList[i].materials[j]);
                    tVisualReference.RendererList[i].materials[j].SetFloat(DISSOLVE_MATERIAL_PROPERTY_NAME, 1f);
                }
            }
        }

        m_InitialHitStrenghtResistance = mHitStrenghtResistance;

        if (IsBoss)
        {
            AddRedCircleVFX();
        }

        m_ActivationTime = UnbiasedTime.Instance.Now();

        m_VortexSpawned = aVortexSpawning;
        // The chosen spawn path also decides, through m_VortexSpawned, whether OnEnterSpawning
        // starts combat.
        if (aVortexSpawning)
        {
            mStateMachine.SetState(ENEMY_STATE.VORTEXSPAWNING);
        }
        else
        {
            mStateMachine.SetState(ENEMY_STATE.SPAWNING);
        }
    }

    /// <summary>
    /// Returns true once within 0.5 units of aPos. Otherwise it sets a horizontal velocity of the
    /// flattened direction times MoveForce times GetMoveSpeed times fixedDeltaTime, keeping the
    /// current y velocity so gravity still applies. MoveForce 300, speed 1 and a step of 0.02 give
    /// 6 units/s. On arrival, DestinationReached fires only if the enemy was moving, and horizontal
    /// velocity is zeroed.
    /// </summary>
    public virtual bool MoveTowards(Vector3 aPos, bool aSteer = false, bool aLookAtDirection = true)
    {
        Rigidbody tRigidbody = GetComponent<Rigidbody>();

        if (Input.GetKeyDown(KeyCode.I))
        {
            tRigidbody.AddForce(Vector3.up * 50f, ForceMode.VelocityChange);
        }

        float tDist = Vector3.Distance(gameObject.transform.position, aPos);

        if (tDist > 0.5f)
        {
            mIsMoving = true;

            Vector3 tDirVector = aPos - transform.position;
            // Steering turns at most 0.087 radians from the current facing per call. Vector3.Angle
            // never exceeds 180, so only an exactly opposite direction skips the turn.
            if (aSteer)
            {
                float tAngle = Vector3.Angle(VisualReference.m_VisualParent.forward, tDirVector);
                if (tAngle < 180)
                {
                    tDirVector = Vector3.RotateTowards(VisualReference.m_VisualParent.forward, tDirVector, 0.087f, 1f);
                }
            }

            tDirVector.y = 0;
            tDirVector.Normalize();

            if (aLookAtDirection)
            {
                VisualReference.m_VisualParent.forward = tDirVector;
            }

            Vector3 tVelocity = tDirVector * GetEnemyData().MoveForce * GetMoveSpeed() * Time.fixedDeltaTime;
            tVelocity.y = tRigidbody.velocity.y;

            GetComponent<Rigidbody>().velocity = tVelocity;

            return false;
        }
        else
        {
            if (mIsMoving)
            {
                DestinationReached();
            }

            Vector3 tSlidingVelocity = tRigidbody.velocity;
            tSlidingVelocity.x = 0;
            tSlidingVelocity.z = 0;
            GetComponent<Rigidbody>().velocity = tSlidingVelocity;
            mIsMoving = false;

            return true;
        }
    }

    /// <summary>
    /// Both countdowns start at zero so that the first update computes a flee direction
    /// immediately. OnFleeDone is subscribed here and removed in both OnExitFlee and OnFleeDone, so
    /// it is never added twice.
    /// </summary>
    protected virtual void OnEnterFlee()
    {
        mAnimator.SetBool("IsRunning", true);
        mAvoidingObstacleCountdown = 0;
        mIgnoreKnightCountdown = 0;

        m_FleeCurrentTimer = m_FleeMaxDuration;

        OnDestinationReached += OnFleeDone;
        FreezeRotationY(false);
    }

    /// <summary>
    /// Stops when the target is out of m_FleeRange or the timer has run out. Reaching within 1 unit
    /// of the screen center ends the ignore-knight phase early. The direction is recomputed only
    /// when both countdowns have expired, so a wall slide holds for 0.8 s and a dash to the center
    /// for 3 s.
    /// </summary>
    protected virtual void OnUpdateFlee()
    {
        if (Vector3.Distance(mTarget.transform.position, transform.position) >= m_FleeRange || m_FleeCurrentTimer < 0)
        {
            StopFleeing();
            return;
        }

        m_FleeCurrentTimer -= Time.deltaTime;
        mIgnoreKnightCountdown -= Time.deltaTime;
        mAvoidingObstacleCountdown -= Time.deltaTime;

        if (mIgnoreKnightCountdown > 0f && Vector3.Distance(transform.position, GetScreenCenterPos()) < 1f)
        {
            mIgnoreKnightCountdown = 0;
        }

        if (mIgnoreKnightCountdown <= 0f && mAvoidingObstacleCountdown <= 0f)
        {
            AvoidTargetAndWalls();
        }

        MoveTowards(transform.position + mFleeDirection, false, true);
    }

    protected virtual void StopFleeing()
    {
        ChangeState(ENEMY_STATE.IDLE);
    }

    /// <summary>
    /// Points directly away from the target with length 5. For example, self at (3,0,4) and target
    /// at the origin gives (3,0,4).
    /// </summary>
    private void AvoidTargetAndWalls()
    {
        mFleeDirection = (transform.position - mTarget.transform.position);
        mFleeDirection.Normalize();
        mFleeDirection *= 5f;

        CheckArenaLimitCollisions();
    }

    /// <summary>
    /// Sphere-casts 7 units along the flee direction from 1 unit above the feet, on layer 20 only.
    /// On a hit, the cross of the hit normal with down gives a tangent along the surface. A normal
    /// of (0,0,-1) gives (-5,0,0) after scaling. The side is taken from m_FleeDirection or the
    /// larger dot product.
    /// </summary>
    private void CheckArenaLimitCollisions()
    {
        RaycastHit tHit;
        Ray tWallRayCast = new Ray(transform.position + Vector3.up, mFleeDirection);
        int tLayerMask = (1 << 20);
        bool tIsHittingWall = Physics.SphereCast(tWallRayCast, m_ColliderWidth, out tHit, 7f, tLayerMask);

        if (tIsHittingWall)
        {
            var tRight = Vector3.Cross(tHit.normal, -Vector3.up) * 5f;

            if (m_FleeDirection == EFleeDirection.CLOCKWISE)
            {
                mFleeDirection = -tRight;
            }
            else if (m_FleeDirection == EFleeDirection.COUNTER_CLOCKWISE)
            {
                mFleeDirection = tRight;
            }
            else if (Vector3.Dot(mFleeDirection, tRight) > Vector3.Dot(mFleeDirection, -tRight))
            {
                mFleeDirection = tRight;
            }
            else
            {
                mFleeDirection = -tRight;
            }
            mAvoidingObstacleCountdown = 0.8f;
        }

        // special case where the new direction also collide with the wall
        if (tIsHittingWall && Physics.SphereCast(new Ray(transform.position + Vector3.up, mFleeDirection), m_ColliderWidth, 4f, tLayerMask))
        {
            KnightController tKnight = CombatManager.Instance.GetControlledKnight();
            Physics.IgnoreCollision(GetComponent<Collider>(), tKnight.GetComponent<Collider>(), true);
            mIgnoreKnightCountdown = 3.0f;
            mFleeDirection = GetScreenCenterPos() - transform.position;
        }
    }

    /// <summary>
    /// Restores collision with the knight, freezes Y rotation again and drops the arrival callback.
    /// </summary>
    protected virtual void OnExitFlee()
    {
        KnightController tKnight = CombatManager.Instance.GetControlledKnight();
        Physics.IgnoreCollision(GetComponent<Collider>(), tKnight.GetComponent<Collider>(), false);
        FreezeRotationY(true);
        OnDestinationReached -= OnFleeDone;
        mAnimator.SetBool("IsRunning", false);
    }

    protected virtual void OnFleeDone()
    {
        OnDestinationReached -= OnFleeDone;
        ChangeState(ENEMY_STATE.IDLE);
    }

    protected virtual void OnUpdateFall()
    {
        if (IsGrounded())
        {
            mStateMachine.SetState(ENEMY_STATE.IDLE);
        }
    }

    /// <summary>
    /// Ignores requests when there is no state machine or the state would not change. A
    /// crowd-controlled enemy changes state only when it is dead and the die lock is open, and a
    /// dead enemy already in KO never leaves it. Calls to mStateMachine.SetState bypass these
    /// checks.
    /// </summary>
    protected override void ChangeState(Enum aState)
    {
        if (mStateMachine == null || mStateMachine.CompareState(aState))
        {
            return;
        }

        if (IsCrowdControlled())
        {
            if (!IsDead() || mCanDieLock.IsLocked())
            {
                return;
            }
        }

        if (IsDead() && mStateMachine.CompareState(ENEMY_STATE.KO))
        {
            return;
        }

        mStateMachine.SetState(aState);
    }

    protected void Attack(HitableObject aObjectToAttack, HitData aHitData)
    {
        aObjectToAttack.ReceiveHit(aHitData);
    }

    /// <summary>
    /// With mUseHurtState false, the enemy stays in its current state and only plays the Hurt
    /// trigger and hit sound.
    /// </summary>
    public override void GetHurt()
    {
        if (mUseHurtState)
        {
            ChangeState(ENEMY_STATE.HURT);
        }
        else
        {
            mAnimator.SetTrigger("Hurt");
            MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Hit_SFX", transform);
        }
    }

    /// <summary>
    /// No-op for enemies.
    /// </summary>
    public override void Resurect(float aHealthPerc)
    {
    }

    /// <summary>
    /// Dead enemies cannot be stunned. The stun is applied as a crowd control under the key "Stun",
    /// which RemoveStun releases.
    /// </summary>
    public override bool GoStun(float aStunDuration)
    {
        if (IsDead())
        {
            return false;
        }

        GetCrowdControlled(new CrowdControlledInfo("Stun", typeof(StunBehavior), ECrowdControlPriority.STUNNED, aStunDuration));
        return true;
    }

    public override void RemoveStun()
    {
        if (!IsCrowdControlled())
        {
            return;
        }

        ReleaseCrowdControl("Stun");
    }

    public override void GetCrowdControlled(CrowdControlledInfo aInfo)
    {
        base.GetCrowdControlled(aInfo);
    }

    /// <summary>
    /// Flattens the direction so that the facing stays horizontal.
    /// </summary>
    protected void LookAtTarget()
    {
        if (mTarget != null)
        {
            Vector3 tDirVector = mTarget.transform.position - transform.position;
            tDirVector.y = 0;
            VisualReference.m_VisualParent.forward = tDirVector;
        }
    }

    /// <summary>
    /// Reads the progression row for Stats.Level. mDamage mirrors the row's Damage so that IsElite
    /// can later scale it.
    /// </summary>
    protected virtual void InitEnemyStats()
    {
        EnemyProgressionTable tEnemyProgressionInfo = GetEnemyData().ProgressionTable;
        EnemyLevelProgression tEnemyLevelProgression = tEnemyProgressionInfo[Level];

        Stats.MaxHP = tEnemyLevelProgression.HP;
        Stats.AttackPower = tEnemyLevelProgression.Damage;
        Stats.Defense = tEnemyLevelProgression.Defense;
        mDamage = tEnemyLevelProgression.Damage;
    }

    /// <summary>
    /// Power-created units hit the enemy layer and others hit knights. A fresh HitData, which can
    /// miss and carries the weapon hit FX, is built for each collided object.
    /// </summary>
    protected void MeleeHit(CollisionSampler aCollisionSampler, int aDamage, bool aCreateByPower = false)
    {
        List<GameObject> tCollisions = aCreateByPower ? aCollisionSampler.GetCollisions(LayerMaskConstants.ENEMY) : aCollisionSampler.GetCollisions(LayerMaskConstants.KNIGHT);

        foreach (GameObject tCollision in tCollisions)
        {
            var tHitableObject = tCollision.GetComponent<HitableObject>();
            var tHitData = new HitData(aDamage, this, EPowerColor.NONE);
            tHitData.HitFX = m_WeaponHitPowerFX;
            tHitData.FxPoolName = m_WeaponHitPowerFXPoolName;
            tHitData.CanMiss = true;
            tHitData.Hitter = this;
            Attack(tHitableObject, tHitData);
        }
    }

    protected int Damage
    {
        get { return mDamage; }
    }

    /// <summary>
    /// Setting true applies the bonuses from the progression row. With Damage 20 and
    /// EliteAttackBonusPercent 1.5, damage becomes 20 + (int)(20*0.5) = 30. With HP 100 and health
    /// bonus 2, HP becomes 200; a bonus of 0 leaves HP unchanged. The elite can no longer be
    /// staggered and is immune to status effects. Setting false only clears the flag.
    /// </summary>
    public bool IsElite
    {
        get
        {
            return m_IsElite;
        }

        set
        {
            if (value)
            {
                mOriginalScale = transform.localScale;
                VisualReference.m_VisualParent.transform.localScale = new Vector3(EliteSizeBonusPercent, EliteSizeBonusPercent, EliteSizeBonusPercent);
                mHitStrenghtResistance = EHitStrength.MAX; //Elite enemies can not be staggered
                m_InitialHitStrenghtResistance = EHitStrength.MAX; //Elite enemies can not be staggered
                EnemyProgressionTable tEnemyProgressionInfo = GetEnemyData().ProgressionTable;
                EnemyLevelProgression tEnemyLevelProgression = tEnemyProgressionInfo[Level];
                IsImmuneToStatusEffect = true;
                mDamage = tEnemyLevelProgression.Damage + (int)(tEnemyLevelProgression.Damage * (EliteAttackBonusPercent - 1f));
                Stats.MaxHP = tEnemyLevelProgression.HP + (EliteHealthBonusPercent > 0 ?  (int)(tEnemyLevelProgression.HP * (EliteHealthBonusPercent - 1f)): 0 );
                mHP = Stats.MaxHP;

                AddRedCircleVFX();

                MonoSingleton<CombatManager>.Instance.DisplayBossHUD(this);
            }
            m_IsElite = value;
        }
    }

    /// <summary>
    /// Parented without keeping the world position, turned 90 degrees about X, lifted 0.1 units and
    /// scaled by EliteSizeBonusPercent.
    /// </summary>
    private void AddRedCircleVFX()
    {
        mEliteFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.ELITE_FX, 0f, "CombatGeneric").gameObject;
        mEliteFX.transform.SetParent(this.transform,false);
        mEliteFX.transform.Rotate(Vector3.right, 90f);
        mEliteFX.transform.localPosition = new Vector3(0f, 0.1f, 0f);
        mEliteFX.transform.localScale = new Vector3(EliteSizeBonusPercent, EliteSizeBonusPercent, EliteSizeBonusPercent);
    }

    /// <summary>
    /// Sets IDLE directly, bypassing ChangeState, then picks a target. Elites and bosses get the
    /// boss HUD.
    /// </summary>
    public virtual void StartCombat()
    {
        mStateMachine.SetState(ENEMY_STATE.IDLE);
        UpdateTarget();

        if (m_IsElite || IsBoss)
        {
            MonoSingleton<CombatManager>.Instance.DisplayBossHUD(this);
        }
    }

    public bool IsSpawning()
    {
        return mStateMachine.CompareState(ENEMY_STATE.SPAWNING);
    }

    public void SetTarget(HitableObject aCurrentTarget)
    {
        mTarget = aCurrentTarget;
    }

    protected void SetUnStaggerable()
    {
        // Returns early at MAX so that a second call does not overwrite the saved resistance with
        // MAX.
        if (mHitStrenghtResistance == EHitStrength.MAX)
        {
            return;
        }

        m_InitialHitStrenghtResistance = mHitStrenghtResistance;
        mHitStrenghtResistance = EHitStrength.MAX;
    }

    protected void SetStaggerable()
    {
        mHitStrenghtResistance = m_InitialHitStrenghtResistance;
    }

    /// <summary>
    /// Does nothing while crowd controlled or grounded. Otherwise it switches to FALL and returns
    /// true; OnUpdateFall returns to IDLE once grounded.
    /// </summary>
    protected bool CheckFall()
    {
        if (IsCrowdControlled())
        {
            return false;
        }

        if (IsGrounded())
        {
            return false;
        }

        mStateMachine.SetState(ENEMY_STATE.FALL);
        return true;
    }

    /// <summary>
    /// Ignored during vortex spawning. Unpausing re-shows the boss HUD for elites and bosses, and
    /// pausing requests IDLE before the base class applies the pause.
    /// </summary>
    public override void SetPaused(bool aValue)
    {
        if (mStateMachine.CompareState(ENEMY_STATE.VORTEXSPAWNING))
        {
            return;
        }

        if (!aValue)
        {
            if (IsElite || IsBoss)
            {
                MonoSingleton<CombatManager>.Instance.DisplayBossHUD(this);
            }
        }

        if (aValue)
        {
            ChangeState(ENEMY_STATE.IDLE);
        }

        base.SetPaused(aValue);
    }

    public bool IsBoss { get; set; }
    /// <summary>
    /// Enemies in either spawning state cannot be targeted.
    /// </summary>
    public override bool IsTargetable()
    {
        if (mStateMachine.CompareState(ENEMY_STATE.VORTEXSPAWNING) || mStateMachine.CompareState(ENEMY_STATE.SPAWNING))
        {
            return false;
        }

        return base.IsTargetable();
    }

    public int Level
    {
        get { return Stats.Level; }
    }

    public override bool IsKnight()
    {
        return false;
    }

    public override KnightController GetKnightController()
    {
        return null;
    }

    public override EnemyController GetEnemyController()
    {
        return this;
    }

    /// <summary>
    /// Implemented by each enemy type; GoKO calls it before loot and cutscene handling.
    /// </summary>
    public abstract void CancelAllAtacks();
}
