#define ENABLE_CRITTERCISM

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FrimaEngine;

public class BeastMaster : EnemyController, IArcher
{
	public enum BEASTMASTER_STATE
	{
        REGULAR_SHOOT_SINGLE = 9,
		SUMMONING,
		VORTEX,
		DYNAMITE,
		PHASE_CHANGE,
	}

    private const string DEPENDENCY_TAG = "BeastMasterDependency";

    public BeastMasterData.BeastMasterPhase[] m_Phases;
    private BeastMasterData m_Data;
    private float mShootDelay;
    private float mPillarDelay;
    private float mVortexDelay;
    private float mDynamiteDelay;
    private int mSpiritVortexDamage;
    private int mDynamightyBigDamage;
    private int mDynamightySmallDamage;
    private int mCurrentPhase;

    public GameObject m_Pillar;
    public GameObject[] m_ShotGuides;
    public GameObject m_SpiritVortexObject;
    private SpiritVortexAttack m_SpiritVortex;
    private bool mCanBeInterrupted = true;

    void OnEnable()
    {
        mUseHurtState = false;
        mCurrentPhase = 0;
        m_DissolveSpeed = 0.6f;
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        m_Data = GetEnemyData() as BeastMasterData;
        m_Phases = m_Data.m_Phases;
    }

    protected override void Update()
    {
        base.Update();

        if (mStateMachine.CompareState(ENEMY_STATE.SPAWNING) || mStateMachine.CompareState(ENEMY_STATE.VORTEXSPAWNING) || IsPaused)
        {
            return;
        }

        BeastMasterData.BeastMasterPhase tPhase = m_Phases[mCurrentPhase];

        if (mCanBeInterrupted)
        {
            if (tPhase.m_EnableShoot)
            {
                mShootDelay += Time.deltaTime;

                if (mShootDelay >= tPhase.m_ShootDelay)
                {
                    float tTargetDistance = Vector3.Distance(transform.position, mTarget.transform.position);
                    if (tTargetDistance > m_Data.m_ProjectileRange)
                    {
                        ChangeState(ENEMY_STATE.MOVING);
                    }
                    else
                    {
                        // Resets the shooting timer
                        mShootDelay = 0;
                        ChangeState(BEASTMASTER_STATE.REGULAR_SHOOT_SINGLE);
                    }
                }
            }

            if (tPhase.m_EnablePillar)
            {
                mPillarDelay += Time.deltaTime;

                if (mPillarDelay >= tPhase.m_PillarDelay)
                {
                    ChangeState(BEASTMASTER_STATE.SUMMONING);
                    mPillarDelay = 0;
                }
            }

            if (tPhase.m_EnableVortex)
            {
                mVortexDelay += Time.deltaTime;

                if (mVortexDelay >= tPhase.m_VortexDelay)
                {
                    ChangeState(BEASTMASTER_STATE.VORTEX);
                    mVortexDelay = 0;
                }
            }

            if (tPhase.m_EnableDynamite)
            {
                mDynamiteDelay += Time.deltaTime;

                if (mDynamiteDelay >= tPhase.m_DynamiteDelay)
                {
                    ChangeState(BEASTMASTER_STATE.DYNAMITE);
                    mDynamiteDelay = 0;
                }
            }
        }
    }

    protected override void InitStateMachine()
    {
        mStateMachine.AddState(BEASTMASTER_STATE.REGULAR_SHOOT_SINGLE, StateMachineGame.TypeActionState.OnEnter, OnEnterShootSingle);
        mStateMachine.AddState(BEASTMASTER_STATE.REGULAR_SHOOT_SINGLE, StateMachineGame.TypeActionState.Update, OnUpdateShootSingle);
        mStateMachine.AddState(BEASTMASTER_STATE.REGULAR_SHOOT_SINGLE, StateMachineGame.TypeActionState.OnExit, OnExitShootSingle);
        mStateMachine.AddState(BEASTMASTER_STATE.SUMMONING, StateMachineGame.TypeActionState.OnEnter, OnEnterSummoning);
        mStateMachine.AddState(BEASTMASTER_STATE.SUMMONING, StateMachineGame.TypeActionState.OnExit, OnExitSummoning);
        mStateMachine.AddState(BEASTMASTER_STATE.VORTEX, StateMachineGame.TypeActionState.OnEnter, OnEnterVortex);
        mStateMachine.AddState(BEASTMASTER_STATE.DYNAMITE, StateMachineGame.TypeActionState.OnEnter, OnEnterDynamite);
        mStateMachine.AddState(BEASTMASTER_STATE.PHASE_CHANGE, StateMachineGame.TypeActionState.OnEnter, OnPhaseChangeEnter);

        base.InitStateMachine();
    }

    public override void ReceiveHit(HitData aHitData)
    {
        base.ReceiveHit(aHitData);

        float tCurrentHPPerc = (float)mHP / (float)MaxHP;

        switch(mCurrentPhase)
        {
            case 0:
                if(tCurrentHPPerc < m_Phases[1].m_MaxHP)
                {
                    SwitchPhase(1);
                }
                break;
            case 1:
                if(tCurrentHPPerc < m_Phases[2].m_MaxHP)
                {
                    SwitchPhase(2);
                }
                break;
        }
    }

    private void SwitchPhase(int aPhase)
    {
        ChangeState(BEASTMASTER_STATE.PHASE_CHANGE);

        if (mHP > 1)
        {
            // Plays the dust fx on phase change
            var tDustKO = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_DeathFX, transform.position, Vector3.zero, 3f, "CombatSpecific", -1f, false);
            tDustKO.transform.parent = transform;
        }

        mCurrentPhase = aPhase;

        if(m_FleeDirection == EFleeDirection.CLOCKWISE)
        {
            m_FleeDirection = EFleeDirection.COUNTER_CLOCKWISE;
        }
        else if (m_FleeDirection == EFleeDirection.COUNTER_CLOCKWISE)
        {
            m_FleeDirection = EFleeDirection.CLOCKWISE;
        }

        mShootDelay = 0f;
        mDynamiteDelay = 0f;
        mVortexDelay = 0f;
        mPillarDelay = 0f;
    }

    private void OnPhaseChangeEnter()
    {
        mAnimator.SetTrigger("PhaseChange");
        mCanBeInterrupted = false;
    }

    protected override void OnEnterIdle()
    {
        LookAtTarget();
        mCanBeInterrupted = true;
        mAnimator.SetTrigger("GoIdle");
        base.OnEnterIdle();
    }

    protected override void OnExitIdle()
    {
        mAnimator.ResetTrigger("GoIdle");
        base.OnExitIdle();
    }

    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();

        if (mTarget == null)
        {
            return;
        }

        float tDistance = Vector3.Distance(mTarget.transform.position, transform.position);
        if (tDistance <= m_FleeRange)
        {
            ChangeState(ENEMY_STATE.FLEE);
            return;
        }
    }

    protected override void OnUpdateMoving()
    {
        base.OnUpdateMoving();

        LookAtTarget();
        
        // distance to projectile range
        float tDistance = Vector3.Distance(transform.position, mTarget.transform.position);
        if (tDistance <= m_Data.m_ProjectileRange)
        {
            ChangeState(ENEMY_STATE.IDLE);
            return;
        }

        // move the beast master
        MoveTowards(mTarget.transform.position, false, true);
    }

	private void OnEnterShootSingle()
	{
        LookAtTarget();
        mCanBeInterrupted = false;
		mAnimator.SetTrigger("Shoot");
	}

	private void OnUpdateShootSingle()
	{
		if( mStateMachine.StateTimer < 2.0f)
		{
			LookAtTarget();
		}
	}

	private void OnExitShootSingle()
	{
		mAnimator.ResetTrigger("Shoot");
	}
	
    private void OnAnimEnd()
    {
        ChangeState(ENEMY_STATE.IDLE);
    }

    public void ShootFromAnim()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Attack_SFX", transform, 1f, 0f, 0f);
        for (int i = 0; i < m_Phases[mCurrentPhase].m_BulletsCount; i++)
        {
            Vector3 pSpawnPos = m_ShotGuides[i].transform.position;
            Vector3 tDirToSpawnPoint = m_ShotGuides[i].transform.position - transform.position;

            MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_ArrowShoot, pSpawnPos, Vector3.zero, 1f, "CombatSpecific", -1f, false);

            GameObject tArrow = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_Arrow, pSpawnPos, Vector3.zero, 0f, "CombatSpecific", -1f, false).gameObject;

            tDirToSpawnPoint.y = 0;
            
            Arrow tArrowScript = tArrow.GetComponent<Arrow>();
            tArrowScript.Fire(this, pSpawnPos, tDirToSpawnPoint, 10, false);
        }
    }


	private void OnEnterSummoning()
	{
        LookAtTarget();
        mCanBeInterrupted = false;
		mAnimator.SetTrigger("Summon");
        StartCoroutine("PlayCastFX");
	}

    IEnumerator PlayCastFX()
    {
        var tFX = Instantiate(m_Data.m_GloblinCasting.target) as GameObject;
        tFX.transform.position = this.transform.position;
        yield return new WaitForSeconds(5.0f);
        Destroy(tFX);
    }

	private void OnExitSummoning()
	{
		mAnimator.ResetTrigger("Summon");
	}

    private void OnEnterVortex()
    {
        LookAtTarget();
        mCanBeInterrupted = false;
        mAnimator.SetTrigger("Vortex");
    }

    private void SpawnVortex()
    {
        GameObject tVortex = GameObject.Instantiate(m_SpiritVortexObject) as GameObject;
        tVortex.transform.position = transform.position;
        m_SpiritVortex = tVortex.GetComponent<SpiritVortexAttack>();
		m_SpiritVortex.m_Target = mTarget.transform;
        m_SpiritVortex.m_Damage = mSpiritVortexDamage;
        tVortex.SetActive(true);

        MonoSingleton<GameAudioManager>.Instance.Play3DSound("BeastMaster_SpiritVortex_SFX", gameObject.transform.position, 1f, 500f, 1f);
    }

    private void OnEnterDynamite()
    {
        LookAtTarget();
        mCanBeInterrupted = false;
        mAnimator.SetTrigger("Dynamite");

        // Spawning dynamites ready to go
        for (int i = 0; i < m_Phases[mCurrentPhase].m_BigDynamiteCount; ++i)
        {
            GameObject tDynamite = MonoSingleton<FXManager>.Instance.PlayFX(EFX.DYNAMITE, transform.position, Vector3.zero, 0f, "CombatSpecific", -1f, false).gameObject;
            tDynamite.GetComponent<Dynamite>().m_IsSplittingInSubDynamites = true;
            tDynamite.GetComponent<Dynamite>().m_SubDynamiteCount = m_Phases[mCurrentPhase].m_SmallDynamiteCount;
            tDynamite.GetComponent<Dynamite>().m_SubDynamiteDamage = mDynamightySmallDamage;
            tDynamite.GetComponent<Dynamite>().Shoot(mTarget.transform.position, mDynamightyBigDamage, true, this);
        }
    }

    public void OnArrowHit(Arrow aArrow, List<GameObject> aEnemyList)
    {
        Vector3 pEffectPos = aArrow.transform.position;

        if(!aArrow.IsPearcingArrow)
        {
            aArrow.OnArrowDied();
        }

        foreach (var enemy in aEnemyList)
        {
            HitableObject tHitableObj = enemy.GetComponent<HitableObject>();
            HitData tHitData = new HitData(Damage, this, EPowerColor.NONE);
            tHitData.CanMiss = true;
            tHitData.Hitter = this;

            Attack(tHitableObj, tHitData);

            StartCoroutine("PlayArrowHitFX", pEffectPos);
        }
    }

    IEnumerator PlayArrowHitFX(Vector3 aPosition)
    {
        var tFX = Instantiate(m_Data.m_ArrowImpact.target) as GameObject;
        tFX.transform.position = aPosition;
        yield return new WaitForSeconds(1.0f);
        Destroy(tFX);
    }

    private void SpawnPillar()
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSound("BeastMaster_LauncherSpin_SFX", gameObject.transform.position, 1f, 500f, 1f);
        var tGloblinAttack = Instantiate(m_Data.m_GloblinAttack.target) as GameObject;
        tGloblinAttack.GetComponent<RandomEnemySpawner>().m_SpawnSetup = m_Data.m_Phases[mCurrentPhase].m_PillarSpawnSetup;
        tGloblinAttack.transform.position = GetScreenCenterPos();
        GloblinAttack tGloblinAttackScript = tGloblinAttack.GetComponent<GloblinAttack>();

        tGloblinAttackScript.Init(null, null);
    }

    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();

        EnemyProgressionTable tEnemyProgressionTable = GetEnemyData().ProgressionTable;
        EnemyLevelProgression tEnemyProgressionLine = tEnemyProgressionTable[Level];

        mSpiritVortexDamage = tEnemyProgressionLine["Spirit_Vortex"];
        mDynamightyBigDamage = tEnemyProgressionLine["Dynamighty_Big"];
        mDynamightySmallDamage = tEnemyProgressionLine["Dynamighty_Small"];

        m_FleeDirection = EFleeDirection.CLOCKWISE;
    }
    
	protected override void OnEnterKO()
	{
		RemoveStun();
		DisablePhysics();
		ReleaseAllCrowdControls();
		EndAllStatusEffect();

        #if ENABLE_CRITTERCISM
            MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs(MonoSingleton<CrittercismManager>.Instance.m_EnemyDeadBC + mEnemyType.ToString());
        #endif
    }

    public override void CancelAllAtacks()
    {
        GameObject[] tAllDependecies = GameObject.FindGameObjectsWithTag(DEPENDENCY_TAG);
        for (int i = 0; i < tAllDependecies.Length; i++)
        {
            if(tAllDependecies[i] != null && tAllDependecies[i].activeSelf == true)
            {
                tAllDependecies[i].SetActive(false);
            }
        }
    }
}
