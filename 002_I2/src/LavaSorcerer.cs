/*
 * Runs a ranged caster that faces its target while idle. When the dome cooldown expires it casts a
 * protective dome, and when the attack cooldown expires it fires a leeching bolt. It flees while
 * the target is inside m_FleeRange. The cooldowns are plain floats decremented only in the idle,
 * moving and flee updates, so they freeze during the attack and dome states. Domes are tracked in
 * mAlliesWithDome, which ProtectiveDome fills and empties through AddDomedAllie and
 * RemoveDomedAllie. The FX assets are loaded on setup and disposed on destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FrimaEngine;

public class LavaSorcerer : EnemyController
{
	LavaSorcererVisualReference mVisualReference = null;

	public enum LAVA_SORCERER_STATE
	{
		ATTACK = 9,
		PROTECTIVE_DOME,
	}
	LavaSorcererData mData = null;

	float mAttackCooldown = 0f;
	float mProtectiveDomeCooldown = 0f;
	
	int mDarkProjectileDamage = 0;
	
	Vector3 mDir;
	
	/// <summary>
	/// Refreshed with every EnemyController in the scene at each dome cast.
	/// </summary>
	protected EnemyController[] mAllies = null;
	/// <summary>
	/// Decides who can receive the next dome. An enemy is listed only while a dome is attached to
	/// it.
	/// </summary>
	protected List<EnemyController> mAlliesWithDome;

	protected override void InitStateMachine()
	{
		mStateMachine.AddState(LAVA_SORCERER_STATE.ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterAttack);
		mStateMachine.AddState(LAVA_SORCERER_STATE.PROTECTIVE_DOME, StateMachineGame.TypeActionState.OnEnter, OnEnterProtectiveDome);
		
		base.InitStateMachine();

		if(!IsCrowdControlled())
		{
			ChangeState(ENEMY_STATE.IDLE);
		}
	}
	
	public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
	{
		base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

		mVisualReference = GetComponent<LavaSorcererVisualReference>();
		mData = GetEnemyData() as LavaSorcererData;
		
		// The assets load one after another. The two cooldown resets below need the mData assigned
		// above.
		StartCoroutine(PrepareFX());
		mAlliesWithDome = new List<EnemyController>();

		ProtectivedomeCooldownReset();
		RandomizeAttackCountDown();
		
	}

	private IEnumerator PrepareFX()
	{
		yield return mData.mDarkEnergyBolt.Load();
		yield return mData.mProtectiveDomeCast.Load();
		yield return mData.mProtectiveDome.Load();
	}

	protected override void InitEnemyStats()
	{
		base.InitEnemyStats();
		EnemyProgressionTable enemyProgressionTable = GetEnemyData().ProgressionTable;
		EnemyLevelProgression levelProgression = enemyProgressionTable[Level];
		
		mDarkProjectileDamage = levelProgression["Dark_Projectile"];
	}
	
	protected override void OnUpdateIdle()
	{
		base.OnUpdateIdle();
		UpdateCooldowns();

		if(mTarget != null)
		{
			LookAtTarget();

			// The dome takes priority over the attack, which takes priority over fleeing. If both
			// cooldowns have expired, the dome is cast first and the attack waits for a later idle
			// frame.
			if(mProtectiveDomeCooldown <= 0f)
			{
				ChangeState(LAVA_SORCERER_STATE.PROTECTIVE_DOME);
			}
			else if(mAttackCooldown <= 0f)
			{
				ChangeState(LAVA_SORCERER_STATE.ATTACK);
			}
			else if(IsEnemyTooClose())
			{
				ChangeState(ENEMY_STATE.FLEE);
			}
		}
	}

	protected override void OnUpdateMoving()
	{
		base.OnUpdateMoving();
		UpdateCooldowns();
	
		// The moving state never lasts past this check. It goes to idle if any cooldown has
		// expired or the target is not too close, and to flee otherwise.
		if(mAttackCooldown <= 0f || mProtectiveDomeCooldown <= 0f || !IsEnemyTooClose() )
		{
			ChangeState(ENEMY_STATE.IDLE);
		}
		else
		{
			ChangeState(ENEMY_STATE.FLEE);
		}
	}

	protected override void OnUpdateFlee()
	{
		UpdateCooldowns();
		base.OnUpdateFlee();
	}

	private void RandomizeAttackCountDown()
	{
		// With the default data this gives 2.5 to 4 seconds.
		mAttackCooldown = UnityEngine.Random.Range(mData.mMinAttackCooldown, mData.mMaxAttackCooldown);
	}

	private void OnEnterAttack()
	{
		LookAtTarget();
		mAnimator.SetTrigger("EnergyProjectile");
	}

	private void OnLaunchProjectile()
	{
		
		MonoSingleton<AudioManager>.Instance.PlaySound("Enemy_LavaSorcerer_Attack",transform);
		
		GameObject projectileCopy = Instantiate(mData.mDarkEnergyBolt.target, mVisualReference.mProjectileSpawn.position, Quaternion.identity) as GameObject;
		LifeLeechProjectile projectile = projectileCopy.GetComponent<LifeLeechProjectile>();

		// The bolt flies straight along the visual parent's forward direction at launch; it does
		// not home in.
		projectile.Init(mTarget.gameObject, this, VisualReference.m_VisualParent.forward, mData.mDarkProjectileSpeed, mDarkProjectileDamage );
	}

	/// <summary>
	/// Called by LifeLeechProjectile when its bolt hits.
	/// </summary>
	public void OnProjectileLanded()
	{
		Instantiate(mData.mLifeLeechHeal.target, mVisualReference.mProjectileSpawn.position, Quaternion.identity);
		Heal(0.05f);
	}

	protected virtual void OnAttackDone()
	{
		// The new countdown starts only when the attack finishes.
		RandomizeAttackCountDown();
		ChangeState(ENEMY_STATE.IDLE);
	}
	
	private void ProtectivedomeCooldownReset()
	{
		mProtectiveDomeCooldown = mData.mProtectivedomeCooldown;
	}

	private void OnEnterProtectiveDome()
	{
		GameObject newGameObject = Instantiate(mData.mProtectiveDomeCast.target, transform.position, Quaternion.identity) as GameObject;
		newGameObject.transform.SetParent(transform);
		mAnimator.SetTrigger("ProtectiveDome");
	}


	protected virtual void OnProtectiveDomeCast()
	{
		mAllies = FindObjectsOfType<EnemyController>();

		ApplyProtectiveDome(AllieToProtect());
	}

	/// <summary>
	/// Returns the first other enemy without a dome, in FindObjectsOfType order. If there is none,
	/// it falls back to this sorcerer unless it is already domed, in which case it returns null and
	/// no dome is cast.
	/// </summary>
	private EnemyController AllieToProtect()
	{
		for(int i = 0; i < mAllies.Length; i++)
		{
			if(mAllies[i] != this && !mAlliesWithDome.Contains(mAllies[i]))
			{
				return mAllies[i];
			}
		}
		if(mAlliesWithDome.Contains(this))
		{
			return null;
		}
		return gameObject.GetComponent<EnemyController>();
	}

	public void AddDomedAllie(EnemyController aObject)
	{
		mAlliesWithDome.Add(aObject);
		MonoSingleton<AudioManager>.Instance.PlaySound("Enemy_LavaSorcerer_SpecialAttack", transform);
	}
	
	public void RemoveDomedAllie(EnemyController aObject)
	{
		mAlliesWithDome.Remove(aObject);
		MonoSingleton<AudioManager>.Instance.StopSound("Enemy_LavaSorcerer_SpecialAttack");
	}

	private void ApplyProtectiveDome(EnemyController aTarget)
	{
		if(aTarget == null)
		{
			return;
		}
		
		MonoSingleton<AudioManager>.Instance.StopSound("Enemy_LavaSorcerer_SpecialAttack");
		
		// The dome is placed 0.5 units above the target and parented to it, so it follows the
		// target.
		GameObject newGameObject = Instantiate(mData.mProtectiveDome.target, aTarget.gameObject.transform.position + new Vector3(0f, 0.5f, 0f), Quaternion.identity) as GameObject;
		newGameObject.transform.SetParent(aTarget.transform);
		newGameObject.GetComponent<ProtectiveDome>().Init(aTarget.gameObject, gameObject, mData.mProtectiveDomeDamageReduction, mData.mProtectiveDomeDuration);
	}

	protected virtual void OnProtectiveDomeDone()
	{
		ProtectivedomeCooldownReset();
		ChangeState(ENEMY_STATE.IDLE);
	}

	/// <summary>
	/// Requires mTarget; the moving and idle callers reach this with different null checks.
	/// </summary>
	private bool IsEnemyTooClose()
	{
		return Vector3.Distance(transform.position, mTarget.transform.position) < m_FleeRange; 
	}

	private void UpdateCooldowns()
	{
		// The values keep going below zero, and every check compares with <= 0.
		mAttackCooldown -= Time.deltaTime;
		mProtectiveDomeCooldown -= Time.deltaTime;
	}

	protected override void OnDestroy()
	{
		mData.mDarkEnergyBolt.Dispose();
		mData.mProtectiveDomeCast.Dispose();
		mData.mProtectiveDome.Dispose();
		base.OnDestroy();
	}
	
	
	public override void CancelAllAtacks()
	{
	}
	
}
