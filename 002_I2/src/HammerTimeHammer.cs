/*
 * Drives the summoned hammer. After Spawn it fades in and circles the knight. Once its attack
 * cooldown runs out, it flies at the first listed enemy within attack range, plays an attack
 * animation and then goes back to circling. The work is split across coroutines started by name
 * that hand off to each other: LookForEnemies starts AttackEnemy, which restarts LookForEnemies
 * after its swing. OnHit deals the area damage of a swing. The hammer leaves through a fade-out
 * when the power's duration ends, or at once on cancel; both routes return it to the "Power" pool,
 * and OnEnterPool drops the event subscriptions Spawn added.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class HammerTimeHammer : UnityBehaviour, IPoolableObject {

	// Variables.
	public Renderer m_HammerRenderer = null;
	private float mNextAttackCountdown = 1.0f;
	private KnightController mKnight;
	private HammerTimeData mPowerData;
	/// <summary>
	/// Orbit point the hammer eases toward; only x and z are recomputed, so y stays at the height
	/// the hammer had when spawned.
	/// </summary>
	private Vector3 mTargetPosition;
	private HammerTimeData m_Data;


	/// <summary>
	/// Call this after the hammer is placed, because its current position seeds the orbit target;
	/// the two event subscriptions made here are removed in OnEnterPool.
	/// </summary>
	public void Spawn(KnightController aKnight, HammerTimeData aData) {
		m_Data = aData;
		mTargetPosition = this.transform.position;
		mPowerData = PowerUtil.GetPowerData(EPower.HAMMER_TIME) as HammerTimeData;
		mKnight = aKnight;
		// Coroutines are started by name so Disappear can later stop them by the same names.
		StartCoroutine("Appear");
		StartCoroutine("LookForEnemies");

		MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone += OnPowerDurationDone;
		MonoSingleton<PowerActivationManager>.Instance.PowerCanceled += OnPowerCanceled;
	}

	/// <summary>
	/// Called when the cooldown for the Power is over.
	/// </summary>
	/// <param name="aPower">A power <see cref="EPower"/>.</param>
	protected void OnPowerDurationDone(EPower aPower) {
		if(aPower == EPower.HAMMER_TIME) {
			// Only the duration handler is removed here; the cancel handler stays until
			// OnEnterPool runs after Disappear has pooled the object.
			MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone -= OnPowerDurationDone;
			StartCoroutine("Disappear");
		}
	}

	/// <summary>
	/// Called when the Power had been canceled.
	/// </summary>
	/// <remarks>Usually this is called when the player switches Knight.</remarks>
	/// <param name="aPower">A power <see cref="EPower"/>.</param>
	protected void OnPowerCanceled(EPower aPower) {
		if(aPower == EPower.HAMMER_TIME) {
			MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone -= OnPowerDurationDone;
			MonoSingleton<PowerActivationManager>.Instance.PowerCanceled -= OnPowerCanceled;
			// Stops the orbit, attack and fade coroutines so none of them moves or pools the
			// object after it is pooled here.
			StopAllCoroutines();
			MonoSingleton<FXManager>.Instance.AddToPool(gameObject, "Power");
		}
	}

	private IEnumerator Appear() {
		float progress = 0.0f;
		
		// _Dissolve ramps from 0 toward 1 over about one second of game time, one step per frame.
		while(progress < 1.0f) {
			m_HammerRenderer.material.SetFloat("_Dissolve", progress);
			progress += Time.deltaTime;
			yield return null;
		}
	}

	private IEnumerator Disappear() {
		float progress = 1.0f;
		
		while(progress > 0.0f) {
			m_HammerRenderer.material.SetFloat("_Dissolve", progress);
			progress -= Time.deltaTime;
			yield return null;
		}

		// The fade has finished, so any running orbit or attack is stopped before the object goes
		// back to the pool.
		StopCoroutine("Appear");
		StopCoroutine("LookForEnemies");
		StopCoroutine("AttackEnemy");
		MonoSingleton<FXManager>.Instance.AddToPool(gameObject, "Power");
	}

	private IEnumerator LookForEnemies() {
		float angle = 0.0f;
		float rotationRadius = 3.0f;
		mNextAttackCountdown = mPowerData.AttackCooldown;
		CharacterController enemyToAttack = null;

		// The loop ends on the frame after an attack starts, since AttackEnemy then takes over
		// movement.
		while(enemyToAttack == null) {
			mTargetPosition.x = mKnight.transform.position.x + Mathf.Sin(angle) * rotationRadius;
			mTargetPosition.z = mKnight.transform.position.z + Mathf.Cos(angle) * rotationRadius;
			// Moves 10% of the remaining gap each frame, so the hammer trails the orbit point;
			// angle grows 2 radians per second, a full turn in about 3.1 seconds.
			transform.position = Vector3.Lerp(transform.position, mTargetPosition, 0.1f);
			mNextAttackCountdown -= Time.deltaTime;
			angle += Time.deltaTime * 2.0f;

			// Once the countdown reaches zero the scan repeats every frame until an enemy is
			// found; the first enemy in list order within AttackRange is taken, not the nearest
			// one.
			if(mNextAttackCountdown <= 0) {
				List<CharacterController> enemyList = MonoSingleton<CombatManager>.Instance.GetEnemyList();

				for(int i=0; i<enemyList.Count; i++) {
					float dist = Vector3.Distance(enemyList[i].transform.position, transform.position);

					if(dist < mPowerData.AttackRange) {
						enemyToAttack = enemyList[i];
						StartCoroutine("AttackEnemy", enemyToAttack);
						break;
					}
				}
			}

			yield return null;
		}
	}

	private IEnumerator AttackEnemy(CharacterController aEnemy) {
		transform.GetComponent<Animator>().SetTrigger("EnterMoveCycle");

		float tweenProgress = 0.0f;
		float lerpProgress = 0.0f;
		Vector3 startPos = transform.position;

		// Each frame re-aims at the enemy and recomputes the goal 2 units short of it along the
		// hammer's facing, so a moving target is followed; the eased progress carries the hammer
		// from its start to that goal over one second of tween time.
		while(lerpProgress < 1.0f) {
			transform.LookAt(aEnemy.transform.position, Vector3.up);
			Vector3 targetPos = aEnemy.transform.position - transform.forward * 2.0f;
			lerpProgress = Easing.QuadEaseInOut(tweenProgress, 0.0f, 1.0f, 1.0f);
			transform.position = Vector3.Lerp(startPos, targetPos, lerpProgress);
			tweenProgress += Time.deltaTime;
			yield return null;
		}

		transform.GetComponent<Animator>().SetTrigger("Attack");
		// After a one-second swing the search resumes, and LookForEnemies resets the cooldown.
		yield return new WaitForSeconds(1.0f);
		StartCoroutine("LookForEnemies");
	}

	public void OnHit() {
		// Sphere centered 2 units in front of the hammer, radius m_AoeOnHit, tested only against
		// the ENEMY layer.
		Vector3 areaOfEffectPos = transform.position + transform.forward * 2.0f;
		Collider[] colliders = Physics.OverlapSphere(areaOfEffectPos, m_Data.m_AoeOnHit, (int)LayerMaskConstants.ENEMY);
		bool foundEnemy = false;
		
		for(int i=colliders.Length - 1; i>=0; i--) {
			EnemyController cec = colliders[i].GetComponent<EnemyController>();
			
			// Each collider carrying an EnemyController gets an impact effect and a hit, so an
			// enemy with several such colliders is hit once per collider.
			if(cec != null) {
				foundEnemy = true;
				MonoSingleton<FXManager>.Instance.PlayFX(EFX.HAMMER_TIME_IMPACT, cec.transform.position, Vector3.forward, 1.0f, "Power", -1.0f, false);
				cec.ReceiveHit(new HitData(PowerUtil.GetDamage(mPowerData.m_FlatBaseDamage, mPowerData.AttackPowerPercent, mPowerData.PowerColor), null, mPowerData.PowerColor));
			}
		}
		
		// The miss sound plays when no overlapping collider carried an EnemyController.
		if(!foundEnemy) {
			MonoSingleton<AudioManager>.Instance.PlaySound("HammerTime_AttackMiss_SFX", transform, 1.0f, 0.0f, 0.0f);
		} else {
			MonoSingleton<AudioManager>.Instance.PlaySound("HammerTime_AttackHit_SFX", transform, 1.0f, 0.0f, 0.0f);
		}
	}

	public void OnEnterPool() {
		// Removing a handler that is not subscribed has no effect in C#, so these lines also run
		// harmlessly after OnPowerCanceled has already removed both handlers.
		MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone -= OnPowerDurationDone;
		MonoSingleton<PowerActivationManager>.Instance.PowerCanceled -= OnPowerCanceled;
	}
	public void OnExitPool() {
	}
}
