/*
 * Drives a rolling enemy through a chase-then-pound loop on the pounding base class. While moving,
 * it rolls toward the target with a looping sound until it is inside the pound range, then
 * switches to idle. From idle it goes back to moving if the target leaves the range, or pounds
 * once a countdown drops below zero. The countdown is refilled on setup and on each pound, and it
 * only ticks during the moving and idle updates.
 */
using UnityEngine;
using FrimaEngine;

public class Bloblin : PoundingBloblin
{
	private float								mAttackCountDown;
	private EHitStrength						mInitialHitResistance;
	private BloblinData							mData;
	private AudioObject							mRollingSFX;


	public enum BLOBLIN_STATE
	{
		/// <summary>
		/// Starts at ENEMY_STATE.COUNT so its ids stay clear of the base enemy states.
		/// </summary>
		POUND_ATTACK = (int)ENEMY_STATE.COUNT,
	}

	protected override void InitStateMachine()
	{
		mStateMachine.AddState(BLOBLIN_STATE.POUND_ATTACK,StateMachineGame.TypeActionState.OnEnter, this.OnEnterPoundAttack );
		mStateMachine.AddState(BLOBLIN_STATE.POUND_ATTACK,StateMachineGame.TypeActionState.OnExit, this.OnExitPoundAttack );

		base.InitStateMachine();


		ChangeState(ENEMY_STATE.MOVING);
	}

	public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
	{
		base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

		mData = GetEnemyData() as BloblinData;

		RandomizeAttackCountDown();

		InitPoundingGoblin(mData.PoundDuration, Damage, 6, EEnemy.FIERY_GOBLIN);
	}

	protected override void OnEnterMoving()
	{
		base.OnEnterMoving();

		mRollingSFX = AudioManager.Instance.PlaySound("Bloblin_Rolling_SFX", transform, 1, 0, 0) as AudioObject;
	}



	protected override void OnUpdateMoving()
	{
		base.OnUpdateMoving();
		DecreaseCooldowns();

		LookAtTarget();

		float tDistanceToTarget = Vector3.Distance(transform.position, mTarget.transform.position);

		// Both sides use strict comparisons: at exactly the range (5 by default) a moving Bloblin
		// keeps rolling and an idle one stays put, so it does not flip states every frame.
		if(tDistanceToTarget < mData.m_PoundAttackRange)
		{
			ChangeState(ENEMY_STATE.IDLE);
		}
		else
		{
			MoveTowards(mTarget.transform.position, true, true);
		}
	}

	protected override void OnExitMoving()
	{
		base.OnExitMoving();

		if(mRollingSFX != null)
		{
			mRollingSFX.Stop();
		}
	}

	protected override void OnUpdateIdle()
	{
		base.OnUpdateIdle();
		DecreaseCooldowns();

		LookAtTarget();

		float tDistanceToTarget = Vector3.Distance(transform.position, mTarget.transform.position);

		if(tDistanceToTarget > mData.m_PoundAttackRange)
		{
			ChangeState(ENEMY_STATE.MOVING);
		}
		else if(mAttackCountDown < 0.0f)
		{
			ChangeState(BLOBLIN_STATE.POUND_ATTACK);
		}
	}
	private void OnEnterPoundAttack()
	{
		// Refilling here means the next pound needs a full cooldown (1.5 s by default) of moving
		// or idle time; time spent pounding does not count.
		RandomizeAttackCountDown();

		PoundAttack();
	}

	private void OnExitPoundAttack()
	{

	}

	/// <summary>
	/// The base KO handling is not called; cleanup here is releasing crowd control and ending
	/// status effects before the death coroutine starts.
	/// </summary>
	protected override void OnEnterKO()
	{
		ReleaseAllCrowdControls();

		EndAllStatusEffect();

		AudioManager.Instance.PlaySound(this.GetEnemyData().Name + "_Death_SFX", this.transform, 1, 0, 0);

		StartCoroutine(DestroyAndSpawnGoblin());
		AudioManager.Instance.PlaySound("Bloblin_Explode_SFX", transform, 1, 0, 0);
	}


	
	private void RandomizeAttackCountDown()
	{
		mAttackCountDown = mData.m_PoundAttackCooldown;
	}

	private void DecreaseCooldowns()
	{
		mAttackCountDown -= Time.deltaTime;
	}

}
