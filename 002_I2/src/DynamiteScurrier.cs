/*
 * A dynamite-throwing enemy that closes to within 6 units of its target, then alternates between a
 * normal throw and a slower special throw. Two countdowns tick in the idle and moving updates: a
 * per-attack cooldown refilled from MaxCooldown, and a longer special cooldown. The attack states
 * only set animator triggers. The actual throw and the return to idle happen in OnThrowDynamite
 * and OnThrowDone, which read the current state to pick the dynamite kind.
 */
using UnityEngine;
using FrimaEngine;

public class DynamiteScurrier : EnemyController
{
	private int mBombardmentPower;
	private float mAttackCountDown = 0;
    /// <summary>
    /// This starts at 0, so the first attack in range is the special one; after that it waits out
    /// m_ThreeDynamiteCoolDown (12 s by default) of idle or moving time.
    /// </summary>
    private float mThreeDynamitesCountDown = 0;

	public enum DYNAMITE_SCURRIER_STATE
	{
		THROW_ONE_DYNAMITE = (int)ENEMY_STATE.COUNT,
        THROW_THREE_DYNAMITE=(int)ENEMY_STATE.COUNT+1,
	}

	protected override void InitStateMachine()
	{
		mStateMachine.AddState(DYNAMITE_SCURRIER_STATE.THROW_ONE_DYNAMITE,StateMachineGame.TypeActionState.OnEnter, this.OnEnterThrowDynamite );
        mStateMachine.AddState(DYNAMITE_SCURRIER_STATE.THROW_THREE_DYNAMITE, StateMachineGame.TypeActionState.OnEnter, this.OnEnterThrowThreeDynamite);
        mStateMachine.AddState(DYNAMITE_SCURRIER_STATE.THROW_THREE_DYNAMITE, StateMachineGame.TypeActionState.OnExit, this.OnExitThrowThreeDynamite);

		base.InitStateMachine();
	}

	protected override void OnExitSpawning()
	{
		base.OnExitSpawning();

		(VisualReference as DynamiteScurrierVisualReference).Dynamite.SetActive(true);

		// Refilling here delays the first attack by MaxCooldown (3 s by default) after spawning
		// ends.
		ResetAttackCountDown();
	}
	
	protected override void OnUpdateIdle()
	{
		base.OnUpdateIdle();
        if (mTarget == null)
        {
            return;
        }

		mAttackCountDown -= Time.deltaTime;
        mThreeDynamitesCountDown -= Time.deltaTime;

	    float tDistance = Vector3.Distance(transform.position, mTarget.transform.position);

		// The moving update uses the same inclusive 6-unit threshold, so at exactly 6 units the
		// enemy stays idle.
		if(tDistance <= 6.0f)
		{
            LookAtTarget();
			if(mAttackCountDown <= 0.0f)
			{
                // The regular cooldown refills for either throw, so a special throw also resets
                // the wait for the next normal one.
                ResetAttackCountDown();
                if (mThreeDynamitesCountDown <= 0.0f)
                {
                    ChangeState(DYNAMITE_SCURRIER_STATE.THROW_THREE_DYNAMITE);
                    mThreeDynamitesCountDown = (GetData() as DynamiteScurrierData).m_ThreeDynamiteCoolDown ;
                }
                else
                {
                    ChangeState(DYNAMITE_SCURRIER_STATE.THROW_ONE_DYNAMITE);
                }

			}
		}
		else
		{
			ChangeState(ENEMY_STATE.MOVING);
		}
	}

	protected override void OnUpdateMoving()
	{
		base.OnUpdateMoving();

		LookAtTarget();

		mAttackCountDown -= Time.deltaTime;
        mThreeDynamitesCountDown -= Time.deltaTime;

		float tDistance = Vector3.Distance(transform.position, mTarget.transform.position);
		if(tDistance <= 6)
		{
			ChangeState(ENEMY_STATE.IDLE);
		}
		else
		{
			MoveTowards(mTarget.transform.position, false, true);
		}
	}

    protected void OnEnterThrowThreeDynamite()
    {
        mAnimator.SetTrigger("SpecialAttack");
		// The special animation plays at 0.8 speed by default; OnExit restores 1 so other states
		// animate normally.
		mAnimator.speed =(GetData() as DynamiteScurrierData).m_BombardmentSpeedFactor;
        AudioManager.Instance.PlaySound(this.GetEnemyData().Name + "_SpecialAttack_SFX", this.transform, 1, 0, 0);
    }

    protected void OnExitThrowThreeDynamite()
    {
        mAnimator.speed = 1.0f;
    }

	protected void OnEnterThrowDynamite()
	{
		mAnimator.SetTrigger("NormalAttack");
	}

    protected override void OnEnterKO()
    {
        base.OnEnterKO();
        (VisualReference as DynamiteScurrierVisualReference).Dynamite.SetActive(false);
    }

	private void OnThrowDynamite()
	{
        // No throw happens while the enemy is crowd-controlled or knocked out.
        if (mStateMachine.CompareState(ENEMY_STATE.CROWD_CONTROLLED) || mStateMachine.CompareState(ENEMY_STATE.KO))
		{
			return;
		}

		AudioManager.Instance.PlaySound(this.GetEnemyData().Name + "_Attack_SFX", this.transform, 1, 0, 0);

        var lDynamite = FXManager.Instance.PlayFX(EFX.DYNAMITE, (VisualReference as DynamiteScurrierVisualReference).RightHand.transform.position, Vector3.zero, 0.0f, "CombatSpecific");
        GameObject lDynamiteGO = lDynamite.gameObject;
		Dynamite lScript = lDynamiteGO.GetComponent<Dynamite>();
        

		// In the special state the dynamite explodes on contact and uses bombardment damage;
		// otherwise it is a fuse dynamite with the regular damage.
		if(mStateMachine.CompareState(DYNAMITE_SCURRIER_STATE.THROW_THREE_DYNAMITE))
		{
            lScript.Shoot(mTarget.transform.position, mBombardmentPower, true, this);
        }
		else
		{
            lScript.Shoot(mTarget.transform.position, Damage, false, this);
		}
	}

	private void OnThrowDone()
	{
		if(mStateMachine.CompareState(ENEMY_STATE.CROWD_CONTROLLED) || mStateMachine.CompareState(ENEMY_STATE.KO))
		{
			return;
		}

		ChangeState(ENEMY_STATE.IDLE);
	}

	private void ResetAttackCountDown()
	{
        mAttackCountDown = (GetData() as DynamiteScurrierData).MaxCooldown;
	}
	
	protected override void InitEnemyStats()
	{
		base.InitEnemyStats();
		
		EnemyProgressionTable lTable = GetEnemyData().ProgressionTable;
		EnemyLevelProgression lStats = lTable[Level];
		// Bombardment damage comes from this level's progression row, separate from the regular
		// Damage.
		mBombardmentPower = lStats["Bombardment_Damage"];
	}

	public override void CancelAllAtacks ()
	{

	}
}
