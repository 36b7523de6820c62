/*
 * Drives the beetle bomb as a timed state machine on the spawned effect object. After Init, each
 * Update counts mTimer down and, when it reaches zero, runs the current state's step and sets the
 * next timer. The steps are: an activation effect on the caster, spawn and marker effects, the
 * beetle unburrowing, then the beetle walking toward the nearest enemy until it is close or its
 * explode timer runs out, and finally the explosion, which damages enemies in a radius and asks
 * PowerActivationManager to end the power. OnPowerDeactivated returns the spawned effects to the
 * pool.
 */
using UnityEngine;
using System.Collections.Generic;
using FrimaEngine;

public class BeetleBomb : MonoBehaviour 
{
	private enum BeetleBomePowerState
	{
		NONE,
		INIT,
		ACTIVATE,
		SPAWN,
		BEETLE_APPEAR,
		BEETLE_WALK,
		EXPLOSE,
		END,
	};

	private GameObject mMarkerFX;
	public GameObject m_Beetle;

	BeetleBombData mData;
	KnightController mCaster;

	GameObject mActivateFX;
	GameObject mSpawnFX;

	float mTimer;
	float mExplodeTimer;
	BeetleBomePowerState mState;
	Vector3 mSpawnPosition;
	bool mIsInitialized;
	Animator m_Animator;
	CharacterController mEnemyToAttack;

	public void Init(KnightController aCaster, BeetleBombData aData)
	{
		mData = aData;
		mCaster = aCaster;
		mTimer = aData.ActivateTimer;
		mSpawnPosition = mCaster.VisualReference.m_VisualParent.transform.position + mData.SpawnLocalPos;

		mState = BeetleBomePowerState.INIT;
		// Starting at 0 makes INIT advance on the first Update, so the activation effect plays on
		// the second frame.
		mTimer = 0;
		mExplodeTimer = aData.ExplodeTimer;
		mIsInitialized = true;

		m_Beetle.SetActive(false);

		m_Animator = this.gameObject.GetComponent<Animator> ();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(mIsInitialized)
		{
			mTimer -= Time.deltaTime;

			// In BEETLE_WALK no new timer is set, so that step runs every frame; END and NONE fall
			// through to default and do nothing.
			if(mTimer <= 0)
			{
				switch(mState)
				{
					case BeetleBomePowerState.INIT:
						mState = BeetleBomePowerState.ACTIVATE;
						break;
					case BeetleBomePowerState.ACTIVATE:
				 	    MonoSingleton<AudioManager>.Instance.PlaySound("Leg_Appear");
						mActivateFX = MonoSingleton<FXManager>.Instance.PlayFX(mData.ActivateFX, mCaster.transform.position, Vector3.forward, 0f, "Power").gameObject;
						// Parented to the caster so the activation glow follows the knight until
						// EXPLOSE hides it.
						mActivateFX.transform.SetParent(mCaster.transform);
						mTimer = mData.ActivateTimer;
						mState = BeetleBomePowerState.SPAWN;
						break;
					case BeetleBomePowerState.SPAWN:
						// The spawn point is recomputed because the caster may have moved during
						// activation.
						mSpawnPosition = mCaster.VisualReference.m_VisualParent.transform.position + mData.SpawnLocalPos;
						mSpawnFX = MonoSingleton<FXManager>.Instance.PlayFX(mData.SpawnFX, mSpawnPosition, Vector3.forward, 0f, "Power").gameObject;
						mMarkerFX = MonoSingleton<FXManager>.Instance.PlayFX(mData.MarkerFX, mSpawnPosition, Vector3.forward, 0f, "Power").gameObject;
						// The marker is attached to the beetle at its origin so it follows the
						// beetle while it walks.
						mMarkerFX.transform.SetParent(m_Beetle.transform);
						mMarkerFX.transform.localPosition = Vector3.zero;
						mTimer = mData.BeetleAppearTime;
						mState = BeetleBomePowerState.BEETLE_APPEAR;
						break;
					case BeetleBomePowerState.BEETLE_APPEAR:
						m_Beetle.SetActive(true);
						m_Beetle.transform.position = mSpawnPosition;
						MonoSingleton<AudioManager>.Instance.PlaySound("Beetle_Unearths");

						m_Animator.SetTrigger("OnUnburrow");

						mTimer = mData.WaitGoAttackTimer;
						mState = BeetleBomePowerState.BEETLE_WALK;
						break;
					case BeetleBomePowerState.BEETLE_WALK:
						GoToAttack();
						// Counted only while walking: with ExplodeTimer 4, the beetle walks about
						// 4 seconds after WaitGoAttackTimer before it explodes on its own.
						mExplodeTimer -= Time.deltaTime;
						break;
					case BeetleBomePowerState.EXPLOSE:
						MonoSingleton<AudioManager>.Instance.PlaySound("Beetle_Explosion");
						mActivateFX.SetActive(false);
						MonoSingleton<FXManager>.Instance.PlayFX(mData.ActivateOutFX, mCaster.transform.position, Vector3.forward, 2f, "Power");
						MonoSingleton<FXManager>.Instance.PlayFX(mData.ExplodeFX, m_Beetle.transform.position, Vector3.forward, 0f, "Power");
						DoPowerDamage();
						m_Beetle.SetActive(false);

						// END has no case, so after this the object idles until it is pooled.
						MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mData.PowerID);
						mState = BeetleBomePowerState.END;
						break;
					default:
						break;
				}
			}
		}
	}
	
	private void GoToAttack()
	{
		if(mExplodeTimer > 0)
		{
            CharacterController enemy = CombatEnemyUtil.GetClosestEnemy(m_Beetle.transform.position);
			// With no enemy the beetle stands still, but its explode timer keeps running.
			if(enemy != null)
			{
				MoveToEnemy(enemy);
			}
		}
		else
		{
			mState = BeetleBomePowerState.EXPLOSE;
			// A negative timer makes the EXPLOSE step run on the next Update.
			mTimer = -0.5f;
		}
	}
	
	private void MoveToEnemy(CharacterController aEnemy)
	{
		m_Beetle.transform.forward = aEnemy.transform.position - m_Beetle.transform.position;
		m_Beetle.transform.position = Vector3.MoveTowards(m_Beetle.transform.position, aEnemy.transform.position, mData.MoveSpeed * Time.deltaTime);

		// Closer than 2 units starts the explosion; mTimer is already at or below zero, so it runs
		// on the next frame.
		if(ShouldExplode(aEnemy))
		{
			mState = BeetleBomePowerState.EXPLOSE;
		}

	}
	
	private bool ShouldExplode(CharacterController aEnemy)
	{
		return (Vector3.Distance(m_Beetle.transform.position, aEnemy.transform.position) < 2);
	}
	
	private void DoPowerDamage()
	{
		// One HitData is built and shared by every enemy within ExplosionRadius of the beetle.
		HitData hitData = new HitData(PowerUtil.GetDamage(mData.FlatBaseDamage, mData.AttackPowerDamagePercent, mData.PowerColor), mCaster, mData.PowerColor);
        List<CharacterController> enemies = CombatEnemyUtil.GetEnemiesInRange(m_Beetle.transform.position,mData.ExplosionRadius);
		for(int i = 0; i < enemies.Count; i++)
		{
			enemies[i].ReceiveHit(hitData);
		}
	}

	public void OnPowerDeactivated() 
	{
		// Each effect is pooled only if it was spawned, then cleared so a second call does
		// nothing.
		if(mActivateFX != null) MonoSingleton<FXManager>.Instance.AddToPool(mActivateFX, "Power");
		if(mSpawnFX != null) MonoSingleton<FXManager>.Instance.AddToPool(mSpawnFX, "Power");
		if(mMarkerFX != null) MonoSingleton<FXManager>.Instance.AddToPool(mMarkerFX, "Power");
		mActivateFX = null;
		mSpawnFX = null;
		mMarkerFX = null;
	}
}
