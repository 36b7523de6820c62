/*
 * Runs a multi-phase boss enemy. A phase component is attached to the GameObject when the spawn
 * manager reports a new battle zone, and it is replaced as HP falls to 70% and then 40% after each
 * hit. InitStateMachine adds states for projectiles, summons, the slow zone, clones, the fire nova
 * and phase changes to the base state machine. Most enter handlers only set animator triggers, and
 * public callbacks such as OnThrowProjectile, OnSummon and OnClonePose do the work and then return
 * to IDLE. Projectiles are pooled FX held under the boss until they are shot. JestroActionData
 * keeps a per-state cooldown that condition lists gate.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

[RequireComponent(typeof(JestroAnimEventInvoker))]
public class Jestro : EnemyController
{
    /// <summary>
    /// Pool group used for every FX, projectile and icon this boss spawns or returns.
    /// </summary>
    private const string POOL_NAME = FXManager.COMBAT_SPECIFIC_POOL_GROUP_NAME;
    /// <summary>
    /// Lifetime in seconds for one-shot effects. The calls that create projectiles, the charging
    /// nova and the clone FX pass 0 instead.
    /// </summary>
    private const float POOL_TIMEOUT = 3f;
    /// <summary>
    /// Set when clones are summoned during JestroPhase3 and cleared when the fire nova starts.
    /// Outside code reads it through CanCastFireNova.
    /// </summary>
    private bool        mCanCastFireNova = false;

    public bool         CanCastFireNova {
        get { return mCanCastFireNova; }
    }

    /// <summary>
    /// Stays null until OnReachedBattleZone adds JestroPhase1. UpdatePhase destroys it and swaps in
    /// the next phase component.
    /// </summary>
    protected JestroPhase        mCurrentPhase;
    protected int                mCloneToSummon = 4;
    /// <summary>
    /// Filled by SpawnCloneAt and emptied by OnCloneDisabled. SpawnCloneAt refuses to add a fifth
    /// clone.
    /// </summary>
    protected List<JestroClone>  mCloneList = new List<JestroClone>();

    protected JestroShield              mShield;
    protected JestroData                mJestroData;
    /// <summary>
    /// Created in a throw state's enter handler and held here, so OnThrowProjectile can shoot it
    /// later and the exit handler can kill it if it never left.
    /// </summary>
    private JestroLifeLeechProjectile   m_DarkEnergyBall;
    private JestroFireProjectile        m_FireBall;
    /// <summary>
    /// Flattened facing direction. It is refreshed during the first 2 seconds of a throw state and
    /// used when OnThrowProjectile fires.
    /// </summary>
    private Vector3                     m_ProjectileDirection;
    private JestroVisualReference       m_VisualReference;

    /// <summary>
    /// Counts down only while idle. Fleeing is allowed once it is below zero, and OnExitFlee
    /// reloads it from data.
    /// </summary>
    private float                       m_FleeCooldown;

    /// <summary>
    /// Raised on every IDLE entry, before the base idle handler runs.
    /// </summary>
    public event Action EnterIdle;
    
    /// <summary>
    /// Compares the combat enemy count with 6. For example, 5 enemies gives true and 6 gives false.
    /// </summary>
    public bool IsEnemyCountLow {
        get { return CombatEnemyUtil.GetEnemyCount() < 6; }
    }

    protected override void Start () 
    {
        // Data is fetched and the flee cooldown is seeded before base.Start runs.
        mJestroData = GetData() as JestroData;
        MonoSingleton<EnemySpawnManager>.Instance.ReachNewBattleZone += OnReachedBattleZone;
        EnablePhysics();

        m_VisualReference = VisualReference as JestroVisualReference;
        m_FleeCooldown = mJestroData.m_FleeCooldown;
        base.Start ();
    }

    /// <summary>
    /// Phase 1 starts only if the collider is enabled. The handler then unsubscribes, so later
    /// zones never add a second phase. With a disabled collider it stays subscribed and tries again
    /// at the next zone.
    /// </summary>
    protected virtual void OnReachedBattleZone(int aTileIndex)
    {
        if(GetComponent<Collider>().enabled)
        {
            mCurrentPhase = gameObject.AddComponent<JestroPhase1>();
            mCurrentPhase.Init(this);
            MonoSingleton<EnemySpawnManager>.Instance.ReachNewBattleZone -= OnReachedBattleZone;
        }
    }

    protected override void OnDestroy () 
    {
        // The manager instance is checked for null before unsubscribing, because it can already be
        // gone during teardown.
        if (MonoSingleton<EnemySpawnManager>.Instance != null)
        {
            MonoSingleton<EnemySpawnManager>.Instance.ReachNewBattleZone -= OnReachedBattleZone;
        }

        base.OnDestroy ();
    }

    protected override void OnUpdateMoving()
    {
        base.OnUpdateMoving ();
        LookAtTarget();

        // Moving ends as soon as the target is within projectile range. Until then the boss keeps
        // closing in.
        float lProjectileDist = Vector3.Distance(transform.position, mTarget.transform.position);
        if (lProjectileDist <= mJestroData.m_ProjectileRange)
        {
            ChangeState(ENEMY_STATE.IDLE);
        }
        else
        {
            MoveTowards(mTarget.transform.position, false, true);
        }
    }

    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();
        LookAtTarget();

        KnightController lKnight = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
        // The countdown runs every idle frame. A flee needs both the knight within 6 units and the
        // timer below zero. For example, with a cooldown of 3 the boss must idle for more than 3
        // seconds before it can flee.
        m_FleeCooldown -= Time.deltaTime;
        if (Vector3.Distance(lKnight.transform.position, transform.position) <= 6.0f && m_FleeCooldown < 0.0f)
        {
            ChangeState(ENEMY_STATE.FLEE);
        }
    }

    protected override void OnExitFlee()
    {
        m_FleeCooldown = mJestroData.m_FleeCooldown;
        base.OnExitFlee();
    }

    /// <summary>
    /// Both throw states share OnUpdateProjectileLaunch for aiming. The boss-specific states are
    /// registered before base.InitStateMachine.
    /// </summary>
    protected override void InitStateMachine() 
    {
        mStateMachine.AddState(JESTRO_STATE.THROW_LIFE_LEECH, StateMachineGame.TypeActionState.OnEnter, OnEnterLifeLeech);
        mStateMachine.AddState(JESTRO_STATE.THROW_LIFE_LEECH, StateMachineGame.TypeActionState.Update, OnUpdateProjectileLaunch);
        mStateMachine.AddState(JESTRO_STATE.THROW_LIFE_LEECH, StateMachineGame.TypeActionState.OnExit, OnExitLifeLeech);
        
        mStateMachine.AddState(JESTRO_STATE.SUMMON_ENEMIES, StateMachineGame.TypeActionState.OnEnter, OnEnterSummonEnemies);
        
        mStateMachine.AddState(JESTRO_STATE.CHANGE_PHASE, StateMachineGame.TypeActionState.OnEnter, OnEnterChangePhase);
                
        mStateMachine.AddState(JESTRO_STATE.THROW_FIRE, StateMachineGame.TypeActionState.OnEnter, OnEnterThrowFire);
        mStateMachine.AddState(JESTRO_STATE.THROW_FIRE, StateMachineGame.TypeActionState.Update, OnUpdateProjectileLaunch);
        mStateMachine.AddState(JESTRO_STATE.THROW_FIRE, StateMachineGame.TypeActionState.OnExit, OnExitThrowFire);
                
        mStateMachine.AddState(JESTRO_STATE.CAST_SLOW_ZONE, StateMachineGame.TypeActionState.OnEnter, OnEnterCastSlowZone);
        mStateMachine.AddState(JESTRO_STATE.SUMMON_CLONES, StateMachineGame.TypeActionState.OnEnter, OnEnterSummonClones);
        mStateMachine.AddState(JESTRO_STATE.FIRE_NOVA, StateMachineGame.TypeActionState.OnEnter, OnEnterFireNova);
        base.InitStateMachine();
    }

    protected override void OnEnterKO()
    {
        // When the boss is knocked out, every other enemy in the CombatManager list is sent to KO.
        // The phase component is then removed so it stops driving behavior.
        for (int i = 0; i < MonoSingleton<CombatManager>.Instance.GetEnemyList().Count; i++)
        {
            if (MonoSingleton<CombatManager>.Instance.GetEnemyList()[i] != this)
            {
                MonoSingleton<CombatManager>.Instance.GetEnemyList()[i].GoKO();
            }
        }

        Destroy(mCurrentPhase);
        base.OnEnterKO();
    }

    protected virtual void OnEnterSummonClones()
    {
        // Summoning clones in phase 3 arms the fire nova. Random.Range with ints excludes its
        // upper bound, so ClonePos is 0, 1 or 2.
        if (mCurrentPhase is JestroPhase3)
            mCanCastFireNova = true;

        mAnimator.SetInteger("ClonePos", UnityEngine.Random.Range(0, 3));
        mAnimator.SetTrigger("Clone");
    }

    protected virtual void OnEnterFireNova()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound("Jestro_FireNova_SFX", transform.position);
        // The flag is cleared on entry, so one clone summon allows one nova.
        mCanCastFireNova = false;
        StartCoroutine(Teleport());
    }

    /// <summary>
    /// Hides every child renderer, then moves the boss to where the viewport center meets the
    /// ground plane, clamped into the arena. It reappears after 0.25 s with the UltimateAttack
    /// trigger. If the raycast misses the plane, the boss reappears where it was.
    /// </summary>
    IEnumerator Teleport()
    {
        MonoSingleton<FXManager>.Instance.PlayFX(mJestroData.m_DarkSmokePuffFX, transform.position, Vector3.forward, POOL_TIMEOUT, POOL_NAME);

        Renderer[] lRenderers = GetComponentsInChildren<Renderer>();
        for (int i = lRenderers.Length-1; i >= 0; i--)
        {
            lRenderers[i].enabled = false;
        }

        var viewportCenter = new Vector3(0.5f, 0.5f, 0);
        var ray = Camera.main.ViewportPointToRay(viewportCenter);
        // A plane facing up through the origin, meaning ground height y = 0.
        var plane = new Plane(Vector3.up, 0);

        float dist;
        if (plane.Raycast(ray, out dist))
        {
            var hitPos = ray.origin + ray.direction * dist;
            hitPos = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(GetComponent<Collider>(), hitPos, 0.0f);
            transform.position = hitPos;
        }

        yield return new WaitForSeconds(0.25f);
        MonoSingleton<FXManager>.Instance.PlayFX(mJestroData.m_DarkSmokePuffFX, transform.position, Vector3.forward, POOL_TIMEOUT, POOL_NAME);

        for (int i = lRenderers.Length-1; i >= 0; i--)
        {
            lRenderers[i].enabled = true;
        }

        mAnimator.SetTrigger("UltimateAttack");
    }

    // Called from Jestro_Staff_Hit clip.
    private void OnStaffHitGround()
    {
        // The impact plays at the staff tip, and then the nova charge coroutine starts by name.
        MonoSingleton<FXManager>.Instance.PlayFX(mJestroData.m_HitGroundImpact, m_VisualReference.StaffTransform.position, Vector3.zero, POOL_TIMEOUT, POOL_NAME);
        StartCoroutine("ChargeNova");
    }

    /// <summary>
    /// Charges while tracking HP loss. For example, with HP 1000 and FireNovaDmaAmountToStop 100,
    /// the loop ends once HP is 900 or less, after 8.5 s, or on death. Ending before 8.5 s takes
    /// the stun branch, death included. Only a full-length charge explodes.
    /// </summary>
    IEnumerator ChargeNova()
    {
        // A lifetime of 0 is passed because this coroutine returns the effect to the pool itself.
        GameObject chargingNovaFX = MonoSingleton<FXManager>.Instance.PlayFX(mJestroData.m_ChargingNovaFX, m_VisualReference.StaffTransform.position, Vector3.zero, 0, POOL_NAME).gameObject;
        chargingNovaFX.transform.parent = m_VisualReference.StaffTransform;
        chargingNovaFX.transform.localRotation = Quaternion.identity;

        float lNovaTimer = 0.0f;
        int lInitialHP = HP;
        float lNovaDuration = 8.5f;
        while(HP > (lInitialHP - mJestroData.Phase3Data.FireNovaDmaAmountToStop) && lNovaTimer < lNovaDuration && !IsDead())
        {
            lNovaTimer += Time.deltaTime;
            yield return null;
        }

        // The effect is unparented before pooling so it does not stay attached to the staff.
        chargingNovaFX.transform.parent = null;
        MonoSingleton<FXManager>.Instance.AddToPool(chargingNovaFX, POOL_NAME);

        if(lNovaTimer < lNovaDuration)
        {
            AddIcon(EFX.STUNNED_FX, POOL_NAME);
            mAnimator.SetBool("Stunned", true);
            StartCoroutine("Stunned");
        }
        else
        {
            ExplodeNova();
        }
    }

    /// <summary>
    /// Fires the charge-done trigger, sound and nova FX, then hits the controlled knight directly
    /// with a STRONG hit built from mFireNovaDamage before returning to IDLE.
    /// </summary>
    private void ExplodeNova()
    {
        mAnimator.SetTrigger("UltimateAttackChargeDone");
        MonoSingleton<AudioManager>.Instance.PlaySound("Jestro_FireNova_Explode_SFX", transform.position);
        MonoSingleton<FXManager>.Instance.PlayFX(mJestroData.m_NovaFX, transform.position, Vector3.forward, POOL_TIMEOUT, POOL_NAME);

        HitData lHitData = new HitData(mFireNovaDamage, this);
        lHitData.HitStrength = EHitStrength.STRONG;
        Attack(MonoSingleton<CombatManager>.Instance.GetControlledKnight(), lHitData);
        ChangeState(ENEMY_STATE.IDLE);
    }

    // Called from Jestro_Difficulty2_PowerUp
    public void SpawnPowerUpFX()
    {
        MonoSingleton<FXManager>.Instance.PlayFX(mJestroData.m_ChangePhaseFX, transform.position, Vector3.forward, POOL_TIMEOUT, POOL_NAME);
    }

    IEnumerator Stunned()
    {
        // The stun length comes from Phase3Data. After it, the icon and the Stunned bool set in
        // ChargeNova are undone and the boss idles.
        yield return new WaitForSeconds(mJestroData.Phase3Data.FireNovaFailedStunTime);
        RemoveIcon(EFX.STUNNED_FX, POOL_NAME);
        mAnimator.SetBool("Stunned", false);
        ChangeState(ENEMY_STATE.IDLE);
    }

    public void OnClonePose()
    {
        // Clones are placed right away. CloneOut and the return to IDLE follow one second later.
        SpawnClones();
        MonoSingleton<AudioManager>.Instance.PlaySound("Jestro_SplitPersonality_SFX", transform.position);
        StartCoroutine(WaitAndGoIdle(1.0f));
    }

    private IEnumerator WaitAndGoIdle(float aWaitTime)
    {
        yield return new WaitForSeconds(aWaitTime);
        mAnimator.SetTrigger("CloneOut");
        ChangeState(ENEMY_STATE.IDLE);
    }

    /// <summary>
    /// Builds four points on a circle of radius 5 around the boss. The angle starts at 3π/2 and
    /// steps by -π/2, giving x,z offsets of (-5,0), (0,-5), (5,0) and (0,5). Each point is clamped
    /// into the arena using the boss collider. The list and this boss are handed to
    /// JestroCloneFX.Init.
    /// </summary>
    private void SpawnClones()
    {
        float lRadius = 5.0f;
        float lAngle = 3.0f * Mathf.PI / 2.0f;
        List<Vector3> lCloneSpawnPositions = new List<Vector3>();

        for (int i = 0; i < 4; i++)
        {
            Vector3 lPos = transform.position;
            lPos.x = transform.position.x + Mathf.Sin(lAngle) * lRadius;
            lPos.z = transform.position.z + Mathf.Cos(lAngle) * lRadius;
            lPos = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(GetComponent<Collider>(), lPos, 0);

            lCloneSpawnPositions.Add(lPos);
            lAngle -= Mathf.PI / 2.0f;
        }

        Vector3 lFxPos = transform.position;
        // The effect sits at y = 0.1, just above the ground.
        lFxPos.y = 0.1f;
        JestroCloneFX lCloneFX = MonoSingleton<FXManager>.Instance.PlayFX(mJestroData.m_CloneFX, lFxPos, Vector3.forward, 0.0f, POOL_NAME).GetComponent<JestroCloneFX>();
        lCloneFX.Init(lCloneSpawnPositions, this);
    }

    //spawns a single clone
    public void SpawnCloneAt(Vector3 aSpawnPos)
    {
        // Clone stats come from Phase2Data when the current phase is JestroPhase2, and from
        // Phase3Data in every other case.
        int lCloneDmg = 0;
        float lProjectileSpeed = 0.0f;
        int lHitToVanish = 0;
        float lShootCooldown = 0f;
        if (mCurrentPhase is JestroPhase2)
        {
            lCloneDmg = mPhase2CloneDamage;
            lProjectileSpeed = mJestroData.Phase2Data.CloneProjectileSpeed;
            lHitToVanish = mJestroData.Phase2Data.CloneHitToVanish;
            lShootCooldown = mJestroData.Phase2Data.CloneShootCooldown;
        }
        else
        {
            lCloneDmg = mPhase3CloneDamage;
            lProjectileSpeed = mJestroData.Phase3Data.CloneProjectileSpeed;
            lHitToVanish = mJestroData.Phase3Data.CloneHitToVanish;
            lShootCooldown = mJestroData.Phase3Data.CloneShootCooldown;
        }

        // Requests beyond four live clones are silently ignored.
        if (mCloneList.Count < 4)
        {
            JestroClone lClone = MonoSingleton<EnemySpawnManager>.Instance.CreateEnemy(EEnemy.JESTRO_CLONE, aSpawnPos) as JestroClone;
            lClone.Init(lShootCooldown, lHitToVanish, lCloneDmg, lProjectileSpeed, mJestroData.m_ProjectileRange);
            // The subscription lets the list shrink when a clone is disabled, which frees a slot
            // under the cap.
            lClone.OnDisabled += OnCloneDisabled;

            mCloneList.Add(lClone);
        }
    }

    //Feedback from Clone on disable.
    public void OnCloneDisabled(GameObject aClone)
    {
        // The handler unsubscribes before removing the clone, so a clone that is reused later does
        // not report back to this boss twice.
        JestroClone lClone = aClone.GetComponent<JestroClone>();
        lClone.OnDisabled -= OnCloneDisabled;
        mCloneList.Remove(lClone);
    }

    protected virtual void OnEnterSummonEnemies()
    {
        // Summoning is refused when 11 or more enemies exist. For example, a list of 11 sends the
        // boss straight back to IDLE without the portal animation.
        if (MonoSingleton<CombatManager>.Instance.GetEnemyList().Count >= 11)
        {
            ChangeState(ENEMY_STATE.IDLE);
        }
        else
        {
            mAnimator.SetTrigger("SummonPortal");
        }
    }

    protected virtual void OnEnterCastSlowZone()
    {
        mAnimator.SetTrigger("SummonSlowZone");
    }

    /// <summary>
    /// The vortex spawns under the boss at y = 0.1 and lasts Phase2Data.VortexDuration. Its spawner
    /// gets the boss and knight positions, the phase 2 data and the vortex damage.
    /// </summary>
    public void OnSummonSlowZone()
    {
        LookAtTarget();
        Vector3 lDarknessVortexPos = transform.position;
        lDarknessVortexPos.y = 0.1f;
        JestroSlowZoneSpawner lSlowZone = MonoSingleton<FXManager>.Instance.PlayFX(mJestroData.m_SlowVortex, lDarknessVortexPos, Vector3.forward, mJestroData.Phase2Data.VortexDuration, POOL_NAME).gameObject.GetComponent<JestroSlowZoneSpawner>();
        MonoSingleton<AudioManager>.Instance.PlaySound("Jestro_SummonVortex_SFX", transform.position);
        lSlowZone.Init(transform.position, MonoSingleton<CombatManager>.Instance.GetControlledKnight().transform.position, mJestroData.Phase2Data, mVortexDamage);
    }

    public void OnSlowZoneCastDone()
    {
        ChangeState(ENEMY_STATE.IDLE);
    }

    public virtual void OnSummon()
    {
        // The book glows, and the current phase component decides what to summon from the book
        // position.
        MonoSingleton<FXManager>.Instance.PlayFX(mJestroData.m_BookGlowFX, m_VisualReference.BookTransform.position, Vector3.forward, POOL_TIMEOUT, POOL_NAME);
        mCurrentPhase.SummonEnemies(m_VisualReference.BookTransform.position);
    }

    public virtual void OnSummonDone()
    {
        ChangeState(ENEMY_STATE.IDLE);
    }

    protected virtual void OnEnterChangePhase()
    {
        // The boss cannot be staggered during the phase animation. OnChangePhaseDone restores this
        // and returns to IDLE.
        mAnimator.SetTrigger("ChangePhase");
        SetUnStaggerable();
    }

    public virtual void OnChangePhaseDone()
    {
        SetStaggerable();
        SetState(ENEMY_STATE.IDLE);
    }

    private GameObject CreateProjectile(RData aData)
    {
        // Spawns the projectile at the book and parents it to the boss so it follows until
        // OnThrowProjectile detaches it.
        Transform bookTransform = m_VisualReference.BookTransform;
        Vector3 projectilePos = bookTransform.position;
        GameObject lProjectile = MonoSingleton<FXManager>.Instance.PlayFX(aData, projectilePos, Vector3.zero, 0.0f, POOL_NAME).gameObject;
        lProjectile.transform.parent = transform;
        return lProjectile;
    }

    protected virtual void OnEnterThrowFire()
    {
        LookAtTarget();

        // If the target moved out of range, the boss switches to MOVING and creates no fireball.
        float lDist = Vector3.Distance(transform.position, mTarget.transform.position);
        if (lDist > mJestroData.m_ProjectileRange)
        {
            mStateMachine.SetState(ENEMY_STATE.MOVING);
            return;
        }

        m_FireBall = CreateProjectile(FXToRDataMapper.Value[EFX.JESTRO_FIRE_PROJECTILE]).GetComponent<JestroFireProjectile>();
        // Burn duration and frequency come from Phase1Data in phase 1 and from Phase3Data in any
        // other phase.
        if (mCurrentPhase is JestroPhase1)
        {
            m_FireBall.Init(true, mFireProjectileDamage, mFireProjectileBurnDamageTick, mJestroData.Phase1Data.FireProjectileBurnDuration, mJestroData.Phase1Data.FireProjectileBurnFrequency, this);
        }
        else
        {
            m_FireBall.Init(true, mFireProjectileDamage, mFireProjectileBurnDamageTick, mJestroData.Phase3Data.FireProjectileBurnDuration, mJestroData.Phase3Data.FireProjectileBurnFrequency, this);
        }
        mAnimator.SetTrigger("ShootProjectile");
    }

    private void OnExitThrowFire()
    {
        // A fireball still held when the state ends is killed. One already shot is left to fly.
        if( m_FireBall != null && !m_FireBall.HasBeenShot)
        {
            m_FireBall.Kill();
        }
    }

    protected virtual void OnEnterLifeLeech()
    {
        LookAtTarget();

        float lDist = Vector3.Distance(transform.position, mTarget.transform.position);
        if (lDist > mJestroData.m_ProjectileRange)
        {
            mStateMachine.SetState(ENEMY_STATE.MOVING);
            return;
        }

        m_DarkEnergyBall = CreateProjectile(mJestroData.m_DarkProjectileFX).GetComponent<JestroLifeLeechProjectile>();
        m_DarkEnergyBall.Init(this, mDarkEnergyBallDamage);

        mAnimator.SetTrigger("ShootProjectile");
    }

    private void OnExitLifeLeech()
    {
        // Same rule as the fireball: an unshot dark energy ball is killed when the state ends.
        if(m_DarkEnergyBall != null && !m_DarkEnergyBall.HasBeenShot)
        {
            m_DarkEnergyBall.Kill();
        }
    }

    private void OnUpdateProjectileLaunch()
    {
        // Aim tracks the target only during the first 2 seconds in the state. The direction is
        // flattened to the horizontal plane.
        if (mStateMachine.StateTimer < 2.0f)
        {
            LookAtTarget();
            m_ProjectileDirection = VisualReference.m_VisualParent.forward;
            m_ProjectileDirection.y = 0.0f;
        }
    }

    // Called by the animator.
    public virtual void OnThrowProjectile()
    {
        // The current state decides which held projectile fires. The life leech speed comes from
        // Phase2Data, and the fireball speed from Phase1Data or Phase3Data. Each projectile is
        // unparented after shooting so it travels on its own.
        if (mStateMachine.CompareState(JESTRO_STATE.THROW_LIFE_LEECH))
        {
            MonoSingleton<AudioManager>.Instance.PlaySound("Jestro_DarkEnergyBall_SFX", transform.position);
            m_DarkEnergyBall.Shoot(m_ProjectileDirection, mJestroData.Phase2Data.LifeLeechProjectileSpeed);
            m_DarkEnergyBall.transform.parent = null;
        }
        else if (mStateMachine.CompareState(JESTRO_STATE.THROW_FIRE))
        {
            MonoSingleton<AudioManager>.Instance.PlaySound("Jestro_Fireball_SFX", transform.position);
            if (mCurrentPhase is JestroPhase1)
            {
                m_FireBall.Shoot(m_ProjectileDirection, mJestroData.Phase1Data.FireProjectileSpeed);
            }
            else
            {
                m_FireBall.Shoot(m_ProjectileDirection, mJestroData.Phase3Data.FireProjectileSpeed);
            }
            m_FireBall.transform.parent = null;
        }
    }

    public override void ReceiveHit(HitData aHitData)
    {
        base.ReceiveHit(aHitData);
        // Phase thresholds are checked after every hit the base class processes.
        UpdatePhase();
    }

    protected virtual void UpdatePhase()
    {
        // Both checks run in one call. For example, with MaxHP 1000, a hit from 800 to 350 moves
        // phase 1 to phase 2 and then on to phase 3, entering CHANGE_PHASE each time. With no
        // phase yet, neither check matches.
        if ((float)mHP / (float)MaxHP <= 0.7f && mCurrentPhase is JestroPhase1)
        {
            Destroy(mCurrentPhase);
            mCurrentPhase = gameObject.AddComponent<JestroPhase2>();
            mCurrentPhase.Init(this);
            ChangeState((ENEMY_STATE)JESTRO_STATE.CHANGE_PHASE);
        }
        if ((float)mHP / (float)MaxHP <= 0.4f && mCurrentPhase is JestroPhase2)
        {
            Destroy(mCurrentPhase);
            mCurrentPhase = gameObject.AddComponent<JestroPhase3>();
            mCurrentPhase.Init(this);
            ChangeState((ENEMY_STATE)JESTRO_STATE.CHANGE_PHASE);
        }
    }

    public virtual void OnThrowProjectileDone()
    {
        ChangeState(ENEMY_STATE.IDLE);
    }
  
    protected override void OnEnterIdle()
    {
        if(EnterIdle != null)
        {
            EnterIdle();
        }

        base.OnEnterIdle();
    }

    /// <summary>
    /// Public wrapper so phase components and callbacks can call the protected ChangeState.
    /// </summary>
    public virtual void SetState(ENEMY_STATE aState)
    {
        ChangeState(aState);
    }

    public List<JestroClone> GetCloneList()
    {
        return mCloneList;
    }


    #region Stats
    // Damages
    private int     mDarkEnergyBallDamage, mVortexDamage, mPhase2CloneDamage, mFireProjectileDamage, mFireProjectileBurnDamageTick, mFireNovaDamage, mPhase3CloneDamage ;

    /// <summary>
    /// Damage values are read by key from the progression table row for this Level. Phase 3 clones
    /// reuse the phase 2 clone damage.
    /// </summary>
    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();

        EnemyProgressionTable   lStatsTable = GetEnemyData().ProgressionTable;
        EnemyLevelProgression   lLevel = lStatsTable[Level];

        mDarkEnergyBallDamage           = lLevel["Dark_Energy_Ball_Damage"];
        mVortexDamage                   = lLevel["Vortex_Darkness_Damage"];
        mPhase2CloneDamage              = lLevel["Jestro_Clones_Damage"];
        mFireProjectileDamage           = lLevel["Fireball_Damage"];
        mFireProjectileBurnDamageTick   = lLevel["Fireball_Burning_Damage_Tick"];
        mFireNovaDamage                 = lLevel["Fire_Nova_Damage"];
        mPhase3CloneDamage              = mPhase2CloneDamage;
    }
    #endregion

    /// <summary>
    /// Overridden with an empty body, so the base cancel logic does not run for this boss.
    /// </summary>
    public override void CancelAllAtacks()
    {
    }
}

/// <summary>
/// A cooldown for one boss state. TimeLeft starts full and is lowered by RunCooldown.
/// </summary>
public class JestroActionData
{
    public JESTRO_STATE State;
    public float Cooldown;
    public float TimeLeft;
    /// <summary>
    /// When true, a list passes if any condition passes. When false, every condition must pass.
    /// </summary>
    public bool ConditionsAreOR = true;

    public List<ActionCondition> CooldownConditionList = new List<ActionCondition>();
    public List<ActionCondition> DoActionConditionList = new List<ActionCondition>();

    public JestroActionData(JESTRO_STATE aState, float aCooldown)
    {
        State = aState;
        Cooldown = aCooldown;
        TimeLeft = aCooldown;
    }

    /// <summary>
    /// The timer ticks only while the cooldown conditions pass, and an empty list always passes. If
    /// do-action conditions exist and pass, the timer jumps to 0. Nothing clamps it, so it can go
    /// below zero.
    /// </summary>
    public void RunCooldown()
    {
        if (ProcessConditionList(CooldownConditionList))
        {
            TimeLeft -= Time.deltaTime;
        }

        if (DoActionConditionList.Count > 0)
        {
            if (ProcessConditionList(DoActionConditionList))
            {
                TimeLeft = 0.0f;
            }
        }

    }

    /// <summary>
    /// An empty list returns true. Conditions are tested last to first and stop at the first
    /// deciding result, so later-tested ones may never run.
    /// </summary>
    public bool ProcessConditionList(List<ActionCondition> aConditionList)
    {
        if(aConditionList.Count == 0)
        {
            return true;
        }

        // The OR mode starts false and waits for one true. The AND mode starts true and waits for
        // one false.
        bool lConditionMet = ConditionsAreOR ? false : true;
        for (int i = aConditionList.Count - 1; i >= 0; i--)
        {
            bool lCondition = aConditionList[i].TestCondition();

            // If OR, break if condition is true
            if (lCondition && ConditionsAreOR)
            {
                lConditionMet = true;
                break;
            }
            // If AND, break if condition is false
            else if (!lCondition && !ConditionsAreOR)
            {
                lConditionMet = false;
                break;
            }
        }

        return lConditionMet;
    }

    public void AddCooldownCondition(ActionCondition aCondition)
    {
        CooldownConditionList.Add(aCondition);
    }

    public void AddDoActionCondition(ActionCondition aCondition)
    {
        DoActionConditionList.Add(aCondition);
    }
}
