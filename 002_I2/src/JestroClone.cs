/*
 * Controls a boss clone that keeps its target within range, flees when the knight comes within 6
 * units, and throws a fireball each time its shoot timer runs out. Update ticks that timer only in
 * IDLE or FLEE before running the base update. The clone is dead once its hit counter reaches
 * zero. Its stats come from Init, and SetupEnemy also writes the hit count.
 */
using UnityEngine;
using FrimaEngine;

public class JestroClone : EnemyController 
{
    private const string POOL_NAME = FXManager.COMBAT_SPECIFIC_POOL_GROUP_NAME;
    private int     mHitToVanish;
    /// <summary>
    /// Cooldown and timer default to 3 s until Init supplies a cooldown.
    /// </summary>
    private float   mShootCooldown    = 3.0f;
    private float   mProjectileSpeed;
    private float   mRange;

    private float   mShootTimeLeft    = 3.0f;
    private int     mCloneDamage      = 3;

    private JestroPhase            mCurrentPhase;
    private Vector3                mDir;
    private Vector3                m_ProjectileDirection;
    private JestroFireProjectile   m_FireBall;

    public void Init(float aShootCooldown, int aHitToVanish, int aCloneDamage, float aProjectileSpeed, float aRange)
    {
        mShootCooldown = aShootCooldown;
        mHitToVanish   = aHitToVanish;
        mCloneDamage   = aCloneDamage;
        mRange         = aRange;

        mProjectileSpeed = aProjectileSpeed;
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        // Forces a single hit to vanish. Init also writes mHitToVanish, so whichever call runs
        // later decides the value.
        mHitToVanish = 1;
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
    }
    
    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();
        LookAtTarget();

        KnightController lKnight = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
        // Unlike the boss, the clone has no flee cooldown and flees whenever the knight is within
        // 6 units.
        if (Vector3.Distance(lKnight.transform.position, transform.position) <= 6.0f)
        {
            ChangeState(ENEMY_STATE.FLEE);
        }
    }

    protected override void OnUpdateMoving()
    {
        base.OnUpdateMoving();
        LookAtTarget();

        float lProjectileDist = Vector3.Distance(transform.position, mTarget.transform.position);
        if (lProjectileDist <= mRange)
        {
            ChangeState(ENEMY_STATE.IDLE);
        }
        else
        {
            MoveTowards(mTarget.transform.position, false, true);
        }
    }

    protected override void Update()
    {
        // Leaving range sends the clone to MOVING, and otherwise an expired timer starts a throw.
        // For example, with a 3 s cooldown the clone throws after 3 s spent idling or fleeing in
        // range.
        if (CompareState(ENEMY_STATE.IDLE) || CompareState(ENEMY_STATE.FLEE))
        {
            if (!CompareState(ENEMY_STATE.KO))
            {
                mShootTimeLeft -= Time.deltaTime;
                float lProjectileDist = Vector3.Distance(transform.position, mTarget.transform.position);

                if (lProjectileDist > mRange)
                {
                    ChangeState(ENEMY_STATE.MOVING);
                }
                else if (mShootTimeLeft <= 0.0f)
                {
                    ChangeState(JESTRO_STATE.THROW_FIRE);
                }
            }
        }

        base.Update();
    }

    protected override void InitStateMachine()
    {
        mStateMachine.AddState(JESTRO_STATE.THROW_FIRE, StateMachineGame.TypeActionState.OnEnter, OnEnterThrowFire);
        mStateMachine.AddState(JESTRO_STATE.THROW_FIRE, StateMachineGame.TypeActionState.Update, OnUpdateThrowFire);
        mStateMachine.AddState(JESTRO_STATE.THROW_FIRE, StateMachineGame.TypeActionState.OnExit, OnExitThrowFire);
        base.InitStateMachine();
    }

    protected virtual void OnEnterThrowFire()
    {
        LookAtTarget();
        mAnimator.SetTrigger("ShootProjectile");
        // The fireball is spawned at the clone's book with zero burn tick, duration and frequency.
        m_FireBall = CreateProjectile(FXToRDataMapper.Value[EFX.JESTRO_FIRE_PROJECTILE]).GetComponent<JestroFireProjectile>();
        m_FireBall.Init(false, mCloneDamage, 0, 0.0f, 0.0f, this);
    }

    protected virtual void OnUpdateThrowFire()
    {
        // The clone aims only for the first 2 seconds of the throw, on the horizontal plane.
        if (mStateMachine.StateTimer < 2.0f)
        {
            LookAtTarget();
            m_ProjectileDirection = VisualReference.m_VisualParent.forward;
            m_ProjectileDirection.y = 0.0f;
        }
    }

    protected virtual void OnExitThrowFire()
    {
        if (!m_FireBall.HasBeenShot)
        {
            m_FireBall.Kill();
        }
    }

    private GameObject CreateProjectile(RData aData)
    {
        Transform bookTransform = (VisualReference as JestroVisualReference).BookTransform;
        Vector3 projectilePos = bookTransform.position;
        GameObject lProjectile = MonoSingleton<FXManager>.Instance.PlayFX(aData, projectilePos, Vector3.zero, 0.0f, POOL_NAME).gameObject;
        lProjectile.transform.parent = transform;
        return lProjectile;
    }

    public virtual void OnThrowProjectile()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound("Jestro_Fireball_SFX", transform);	
        // Shoots the held fireball along the last aim direction at the speed set by Init.
        m_FireBall.Shoot(m_ProjectileDirection, mProjectileSpeed);
    }

    protected override void OnEnterIdle()
    {
        // The timer is refilled only after it has expired. Returning to idle from MOVING keeps
        // whatever time was left.
        if (mShootTimeLeft <= 0.0f)
        {
            mShootTimeLeft = mShootCooldown;
        }
        base.OnEnterIdle();
    }

    // clone vanishes in one hit, so we need to cancel their super armor logic
    public override void ReceiveHit(HitData aHitData)
    {
        // Every hit counts, even under crowd control, and base.ReceiveHit is not called. For
        // example, with 2 hits to vanish the first hit leaves 1 and may hurt the clone, and the
        // second reaches 0 and KOs it if it is not crowd-controlled.
        mHitToVanish--;
        if (!IsCrowdControlled())
        {
            if (IsDead())
            {
                MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Hit_SFX", transform);
                GoKO();
            }
            else if (aHitData.HitStrength > mHitStrenghtResistance)
            {
                MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Hit_SFX", transform);
                GetHurt();
            }
        }

    }

    public virtual void OnThrowProjectileDone()
    {
        ChangeState(ENEMY_STATE.IDLE);
    }

    public override bool IsDead()
    {
        // Death depends only on the hit counter, not on HP.
        return mHitToVanish <= 0;
    }

    /// <summary>
    /// Empty override, so no base attack cancelling runs for clones.
    /// </summary>
    public override void CancelAllAtacks() {}
}
