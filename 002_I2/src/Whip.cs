/*
 * Drives the silver whip effect. It dashes at the nearest enemy that was not hit recently, reports
 * each hit through OnHitEnemy, then orbits the knight until the cooldown runs out and a new target
 * exists. Spawn must run before StartSilverWhipGame, because it caches the animation, data, knight
 * and first target. AttackEnemy and LookForEnemies hand control back and forth. Each hit enemy
 * stays in mAttackedEnemies for Imobilize seconds, which the closest-enemy lookup receives.
 * OnPowerDeactivated stops the loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class Whip : MonoBehaviour
{
	public System.Action<CharacterController> OnHitEnemy;
	public ParticleSystem m_Triangles;
	private KnightController mKnight;
	private SilverWhipData mPowerData;
	private Vector3 mTargetPosition;
	private Animation mWhipAnim;
	private CharacterController mEnemyToAttack;
	private List<CharacterController> mAttackedEnemies;
	/// <summary>
	/// If no enemy exists at spawn, the first search waits about one second.
	/// </summary>
	private float mNextAttackCountdown = 1.0f;

	public void Spawn(KnightController aKnight)
	{
		mWhipAnim = GetComponentInChildren<Animation>();
		mTargetPosition = transform.position;
		mPowerData = PowerUtil.GetPowerData(EPower.SILVER_WHIP) as SilverWhipData;
		mKnight = aKnight;
		mAttackedEnemies = new List<CharacterController>();
		mEnemyToAttack = GetClosestEnemy();
	}
	public void StartSilverWhipGame()
	{
		if (mEnemyToAttack != null)
		{
			// Both coroutines are started by name so that OnPowerDeactivated can stop them by
			// name.
			StartCoroutine("AttackEnemy", mEnemyToAttack);
		}
		else
		{
			StartCoroutine("LookForEnemies");
		}
	}

	IEnumerator AttackEnemy(CharacterController aEnemy)
	{
		float tweenProgress = 0.0f;
		float lerpProgress = 0.0f;

		Vector3 startPos = transform.position;

		mWhipAnim.Play("WhipHit");
		m_Triangles.Play();

		while (lerpProgress < 1.0f)
		{
			// Re-read every frame so the dash follows an enemy that is moving.
			Vector3 targetPos = aEnemy.transform.position;
			lerpProgress = Easing.QuadEaseInOut(tweenProgress, 0, 1, 1);
			transform.position = Vector3.Lerp(startPos, targetPos, lerpProgress);
			tweenProgress += Time.deltaTime;
			yield return null;
		}

		HitEnemy(aEnemy);
		// The cooldown restarts after each hit and is counted down in LookForEnemies.
		mNextAttackCountdown = mPowerData.AttackCooldown;

	}
	void HitEnemy(CharacterController aEnemy)
	{
		AudioManager.Instance.PlaySound("SilverWhip_AttackHit", transform);
		OnHitEnemy(aEnemy);
		mAttackedEnemies.Add(aEnemy);
		StartCoroutine(RefreshHittedEnemies(aEnemy));
		StartCoroutine("LookForEnemies");
	}

	IEnumerator LookForEnemies()
	{
		yield return WaitForWhipHitAnimationFininished();
		mWhipAnim.Play("WhipIdle");
		float angle = 0;
		while (true)
		{
			// Orbit point on a circle of RotationRadius around the knight. The angle grows 2
			// radians per second, so one lap takes about 3.14 s. The Lerp by 0.1 each frame
			// smooths the move.
			mTargetPosition.x = mKnight.transform.position.x + Mathf.Sin(angle) * mPowerData.RotationRadius;
			mTargetPosition.z = mKnight.transform.position.z + Mathf.Cos(angle) * mPowerData.RotationRadius;
			transform.position = Vector3.Lerp(transform.position, mTargetPosition, 0.1f);
			mNextAttackCountdown -= Time.deltaTime;
			angle += Time.deltaTime * 2;
			// When no target is found, the countdown stays at or below zero and the search repeats
			// every frame.
			if (mNextAttackCountdown <= 0)
			{
				mEnemyToAttack = GetClosestEnemy();
				if (mEnemyToAttack != null)
				{
					StartCoroutine("AttackEnemy", mEnemyToAttack);
					// Breaking ends this loop, so only AttackEnemy runs until the next hit
					// restarts the search.
					break;
				}
			}
			yield return null;
		}
	}

	IEnumerator WaitForWhipHitAnimationFininished()
	{
		// The do-while always waits at least one frame before checking the hit animation.
		// Meanwhile the whip creeps toward the enemy just hit at one unit per second.
		do
		{
			if (mEnemyToAttack != null)
			{
				transform.position = Vector3.MoveTowards(transform.position, mEnemyToAttack.transform.position, Time.deltaTime);
			}
			yield return null;
		} while (mWhipAnim.IsPlaying("WhipHit"));
	}
	CharacterController GetClosestEnemy()
	{
		return CombatEnemyUtil.GetClosestEnemy(mKnight.transform.position, mAttackedEnemies);
	}

	IEnumerator RefreshHittedEnemies(CharacterController aEnemy)
	{
		// The enemy becomes targetable again after Imobilize seconds, the same value
		// SilverWhipPower uses as the paralysis duration.
		yield return new WaitForSeconds(mPowerData.Imobilize);
		mAttackedEnemies.Remove(aEnemy);
	}

	public void OnPowerDeactivated()
	{
		StopCoroutine("LookForEnemies");
		StopCoroutine("AttackEnemy");
		StopCoroutine("OnHit");
	}
}
