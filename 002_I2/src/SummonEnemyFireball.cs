/*
 * Pooled fireball that arcs from a spawn point to a landing point, then plays an impact effect,
 * creates an enemy there and returns itself to the pool. Init flattens both points to y = 0 and
 * works out the parabola. MoveToLandPos advances along the ground distance at 4 units per second,
 * setting the height from the parabola at each step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using FrimaEngine;

public class SummonEnemyFireball : MonoBehaviour, IPoolableObject
{
	private float mCurveCoefficient;

	private float mVertexOffset;

	private float mProgress;

	private Vector3 mSpawnPosition;

	private Vector3 mLandPosition;

	private Vector3 mTranslation;

	private float mCurveHeight;

	private EEnemy mEnemyToSpawn;

	private RData m_ExplodeRData;

	public void Init(Vector3 aSpawnPosition, Vector3 aLandPosition, float aCurveHeight, EEnemy aEnemyToSpawn, RData aExplodeRData)
	{
		aSpawnPosition.y = 0f;
		aLandPosition.y = 0f;
		this.mEnemyToSpawn = aEnemyToSpawn;
		this.mCurveHeight = aCurveHeight;
		this.mSpawnPosition = aSpawnPosition;
		this.mLandPosition = aLandPosition;
		this.m_ExplodeRData = aExplodeRData;
		this.mTranslation = this.mLandPosition - this.mSpawnPosition;
		this.mProgress = 0f;
		// The vertex sits at half the ground distance, where the arc reaches mCurveHeight.
		this.mVertexOffset = this.mTranslation.magnitude * 0.5f;
		// The arc is y = a(p - h)^2 + H, with a = -H/h^2, so y is 0 at p = 0 and at p = 2h. For
		// example, a distance of 10 and a height of 6 give h = 5 and a = -0.24, so y = 6 at p = 5.
		this.mCurveCoefficient = -this.mCurveHeight / Mathf.Pow(this.mTranslation.magnitude * 0.5f, 2f);
		base.StartCoroutine("MoveToLandPos");
	}

	private IEnumerator MoveToLandPos()
	{
		// When both points coincide the magnitude is 0, so the loop is skipped and the enemy
		// spawns at the fireball's current position.
		while (this.mProgress < this.mTranslation.magnitude)
		{
			Vector3 posOffset = Vector3.Lerp(Vector3.zero, this.mTranslation, this.mProgress / this.mTranslation.magnitude);
			posOffset.y = this.mCurveCoefficient * Mathf.Pow(this.mProgress - this.mVertexOffset, 2f) + this.mCurveHeight;
			base.transform.position = this.mSpawnPosition + posOffset;
			this.mProgress += Time.deltaTime * 4f;
			yield return null;
		}
		// Waits one extra frame after the last step before spawning.
		yield return null;
		this.SpawnEnemy();
		yield break;
	}

	private void SpawnEnemy()
	{
		MonoSingleton<FXManager>.Instance.PlayFX(this.m_ExplodeRData, base.transform.position, Vector3.forward, 2f, "CombatSpecific", -1f, false);
		// The enemy is placed one unit behind the fireball's forward direction, at ground level.
		Vector3 aPos = base.transform.position - base.transform.forward;
		aPos.y = 0f;
		MonoSingleton<EnemySpawnManager>.Instance.CreateEnemy(this.mEnemyToSpawn, aPos, null, false, true, false, false);
		MonoSingleton<FXManager>.Instance.AddToPool(base.gameObject, "CombatSpecific");
	}

	public void OnEnterPool()
	{
	}

	public void OnExitPool()
	{
	}
}
