/*
 * Runs an acid spider that also spits a paralysing web on its own cooldown. The web countdown
 * ticks every frame once a state is set. On entering the spit state, the web takes priority, then
 * fleeing when the target is too close, and otherwise the acid spit animation plays. OnSpit and
 * OnWebSpit launch the projectiles at the position stored when the attack began.
 */
using UnityEngine;
using FrimaEngine;

public class SpiderWebcrawler : AcidSpiderGoblin 
{
	public enum SPIDER_WEBCRAWLER_STATE
	{
		SPIT_WEB = 13,
	}

	private SpiderWebcrawlerData mData;
	private float m_WebSpitCountdown;

	public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
	{
		base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

		mData = GetData() as SpiderWebcrawlerData;
		mInitialHitResistance = mData.HitStrengthResistance;
		m_MinAttackCooldown = mData.MinAttackCooldown;
		m_MaxAttackCooldown = mData.MaxAttackCooldown;
		m_WebSpitCountdown = mData.m_WebSpidCooldown;

		RandomizeAttackCountDown();

		m_Mouth = (VisualReference as SpiderWebcrawlerVisualReference).Mouth;
	}

	protected override void Update()
	{
		base.Update();

		// The countdown ticks in every state, including attacks and flee, but not while
		// CurrentState is -1.
		if(mStateMachine.CurrentState != -1)
		{
			m_WebSpitCountdown -= Time.deltaTime;
		}
	}

	protected override void OnUpdateIdle()
	{
		base.OnUpdateIdle();
		
		if(mAttackCountDown <= CAN_ATTACK_MIN_COUNTDOWN)
		{
			RandomizeAttackCountDown();
			ChangeState (ACID_SPIDER_GLOBLIN_STATE.SPIT_ACID);
		}
	}

	protected override void InitEnemyStats()
	{
		base.InitEnemyStats();
	}

	protected override void InitStateMachine()
	{
		mStateMachine.AddState(SPIDER_WEBCRAWLER_STATE.SPIT_WEB, StateMachineGame.TypeActionState.OnEnter, OnEnterWebSpit);
		base.InitStateMachine();
	}

	protected override void OnSpit()
	{
		// Uses CAN_ATTACK_MIN_COUNTDOWN as the duration of the muzzle effect.
		MonoSingleton<FXManager>.Instance.PlayFX(EFX.ACID_SHOOT, m_Mouth.position, transform.forward, CAN_ATTACK_MIN_COUNTDOWN, "CombatSpecific");

		var fireBall = MonoSingleton<FXManager>.Instance.PlayFX(EFX.ACID_BALL, m_Mouth.position, transform.forward, 0.0f, "CombatSpecific").gameObject;
		var poison = fireBall.GetComponent<AcidProjectile>();
		// Passing false means the ball only splashes and never leaves a damaging puddle.
		poison.Init(this, Damage, mPoolDamage, false);
		// mShootPosition was stored on entering the spit state, so the ball goes to where the
		// target stood at that moment.
		poison.Shoot(mShootPosition, m_Mouth.position, 2f); 

		MonoSingleton<AudioManager>.Instance.PlaySound("SpiderGoblin_Attack_SFX", transform);
	}

	protected override void OnEnterSpitAcid()
	{
		// Hit resistance is raised to STRONG while spitting; the flee branch restores the initial
		// value.
		mHitStrenghtResistance = EHitStrength.STRONG;
		mShootPosition = mTarget.transform.position;

		// For example, with the web countdown at -0.2, the web spit wins even when the target is
		// within MIN_SPIT_DISTANCE.
		if(m_WebSpitCountdown <= 0)
		{
			RandomizeAttackCountDown();
			ChangeState(SPIDER_WEBCRAWLER_STATE.SPIT_WEB);
		}
		else if(Vector3.Distance(transform.position, mTarget.transform.position) <= MIN_SPIT_DISTANCE)
		{
			mHitStrenghtResistance = mInitialHitResistance;
			RandomizeAttackCountDown();
			ChangeState(ACID_SPIDER_GLOBLIN_STATE.FLEE);
		}
		else
		{
			LookAtTarget();
			mAnimator.SetTrigger("SpitAcid");
		}
	}

	protected void OnEnterWebSpit()
	{	
		LookAtTarget();

		mShootPosition = mTarget.transform.position;
		// The countdown resets on entry, so the next web comes one full cooldown after this one
		// starts.
		m_WebSpitCountdown = mData.m_WebSpidCooldown;
		mAnimator.SetTrigger("SpitWeb");
	}

	protected void OnWebSpit()
	{
		MonoSingleton<FXManager>.Instance.PlayFX(mData.m_WebShoot, m_Mouth.position, transform.forward, CAN_ATTACK_MIN_COUNTDOWN, "CombatSpecific");

		var fireBall = MonoSingleton<FXManager>.Instance.PlayFX(mData.m_WebBall, m_Mouth.position, transform.forward, 0.0f, "CombatSpecific").gameObject;
		var projectileController = fireBall.GetComponent<WebProjectile>();
		// Init must come before Shoot, because Shoot reads the web ball speed from the data that
		// Init loads.
		projectileController.Init(this);
		projectileController.Shoot(mShootPosition, m_Mouth.position, 2f); 
		
		MonoSingleton<AudioManager>.Instance.PlaySound("SpiderWebcrawler_SpecialAttack_SFX", transform);
	}
}
