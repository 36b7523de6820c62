/*
 * Drives an AI-controlled knight through two coroutine phases that alternate. AutoPilot picks an
 * enemy that no other AI knight has claimed, walks toward it and attacks it within 3 units. Once
 * no enemies remain or the fight ends, FollowPlayer keeps the knight near the controlled knight
 * until combat resumes, and then AutoPilot starts again. Claimed enemies sit in a static list
 * shared by all instances, so every GetTarget claim needs a matching UntargetEnemy. Two static
 * flags hand out at most two follow spots in OnEnable, and DesactivateAIKnight releases them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AIKnightController : MonoBehaviour 
{
	private static bool mIsFirstSpotTaken = false;
	private static bool mIsSecondSpotTaken = false;

	private bool mUsingFirstSpot;
	private bool mUsingSecondSpot;

	private float mDistToStartMoving;
	private float mDistToStopMoving;

	/// <summary>
	/// Enemies claimed by any AI knight, so that two knights do not chase the same one. Entries are
	/// added only in GetTarget and removed only in UntargetEnemy.
	/// </summary>
	private static List<CharacterController> m_TargetedEnemyList = new List<CharacterController>();
	private CharacterController				mTarget=null;

	protected KnightController mKnightController;

	private void Awake()
	{
		mKnightController = GetComponent<KnightController>();
	}

	/// <summary>
	/// Scans from the last enemy to the first and returns the first one not already claimed.
	/// Returns null when the list is empty or every enemy is taken, and does not claim the result
	/// itself.
	/// </summary>
	public CharacterController GetUntargetedEnemy()
	{
		List<CharacterController> lEnemies = FrimaEngine.MonoSingleton<CombatManager>.Instance.GetEnemyList();
		for(int i=lEnemies.Count-1; i >= 0; i--)
		{
			if(m_TargetedEnemyList.IndexOf(lEnemies[i]) == -1)
				return lEnemies[i];
		}

		return null;
	}

	/// <summary>
	/// The first knight enabled starts following beyond 5 units and stops within 3. The second uses
	/// 10 and 6, so the two settle at different distances. A third knight gets neither spot.
	/// </summary>
	void OnEnable () 
	{	
		if(!mIsFirstSpotTaken)
		{
			mDistToStartMoving = 5.0f;
			mDistToStopMoving = 3.0f;

			mIsFirstSpotTaken = true;
			mUsingFirstSpot = true;
		}
		else if(!mIsSecondSpotTaken)
		{
			mDistToStartMoving = 10.0f;
			mDistToStopMoving = 6.0f;

			mIsSecondSpotTaken = true;
			mUsingSecondSpot = true;
		}
		else
		{
			Debug.LogWarning("AIKnightController::Start(): Both AI spots are taken");
		}

		StartCoroutine("AutoPilot");
	}

	IEnumerator AutoPilot() 
	{
		mTarget = GetTarget();
		float targetChangeTime = 8.0f;

		//First phase ~~ Move towards target until the enemy die
		while (CombatEnemyUtil.GetEnemyCount() > 0 && FrimaEngine.MonoSingleton<EnemySpawnManager>.Instance.IsFightOngoing())
		{
			if ( (mKnightController.CompareState(KNIGHT_STATE.IDLE)) ||
				 (mKnightController.CompareState(KNIGHT_STATE.MOVING)) )
			{
				if(mTarget != null && !mTarget.IsGrounded())
					UntargetEnemy(mTarget);

				// Retargets when the target is gone, inactive, dead or its timer has run out. The
				// frame ends right after, so movement and attack wait for the next pass.
				if(mTarget == null || !mTarget.gameObject.activeSelf || mTarget.GetComponent<CharacterController>().IsDead() || targetChangeTime<=0)
				{
					targetChangeTime = UnityEngine.Random.Range (5.0f, 15.0f);
					mTarget = GetTarget();
					yield return null;
					continue;
				}
				else
				{
					// The retarget timer drains only on frames spent chasing or starting an
					// attack; the 1.5 second attack wait does not count against it.
					targetChangeTime -= Time.deltaTime;
					float dist = Vector3.Distance(transform.position, mTarget.transform.position);

					if( dist <= 3.0f )
					{
						mKnightController.AttackTarget(mTarget.transform);

						yield return new WaitForSeconds(1.5f);
					}
					else
					{
						mKnightController.MoveTo(mTarget.transform.position, true);
					}
				}
			}

			yield return null;
		}

		UntargetEnemy(mTarget);
		StartCoroutine("FollowPlayer");
	}

	IEnumerator FollowPlayer()
	{
		KnightController kRef = FrimaEngine.MonoSingleton<CombatManager>.Instance.GetControlledKnight();
		bool moving=false;

		//Second phase ~~ Move towards player after clear level
		while (CombatEnemyUtil.GetEnemyCount() <= 0 || !FrimaEngine.MonoSingleton<EnemySpawnManager>.Instance.IsFightOngoing())
		{
			if ( (mKnightController.CompareState(KNIGHT_STATE.IDLE)) ||
				 (mKnightController.CompareState(KNIGHT_STATE.MOVING)) )
			{
				// The gap between the two distances stops the knight from toggling every frame.
				// For the first spot, walking starts beyond 5 units and stops within 3.
				if(moving)
				{
					if( Vector3.Distance(kRef.transform.position, transform.position) > mDistToStopMoving)
					{
						// Each frame the knight heads for a point 2.5 units along the direction to
						// the player, not for the player's own position.
						Vector3 dir = kRef.transform.position - transform.position;
						dir.Normalize();
						dir *= 2.5f;

						mKnightController.MoveTo(transform.position + dir, true);
					}
					else 
					{
						mKnightController.GoIdle();

						if(mUsingFirstSpot)
							transform.Rotate(new Vector3(0, 65, 0));
						else
							transform.Rotate(new Vector3(0, -65, 0));

						moving = false;
					}
				}
				else
				{
					if( Vector3.Distance(kRef.transform.position, transform.position) > mDistToStartMoving)
					{
						moving = true;
					}
				}
			}

			yield return null;
		}

		StartCoroutine("AutoPilot");
	}

	public void UntargetEnemy(CharacterController aTarget)
	{
		if(aTarget != null)
		{
			m_TargetedEnemyList.Remove(aTarget);
			mTarget = null;
		}
	}

	/// <summary>
	/// Drops any current claim, then claims the next unclaimed enemy, or returns null without
	/// claiming.
	/// </summary>
	public CharacterController GetTarget()
	{
		if(mTarget != null)
			UntargetEnemy(mTarget);

		mTarget = GetUntargetedEnemy();

		if(mTarget != null)
			m_TargetedEnemyList.Add(mTarget);

		return mTarget;
	}

	public void DesactivateAIKnight()
	{
		if(mUsingFirstSpot)
		{
			mUsingFirstSpot = false;
			mIsFirstSpotTaken = false;
		}
		else if(mUsingSecondSpot)
		{
			mUsingSecondSpot = false;
			mIsSecondSpotTaken = false;
		}
	}

	/// <summary>
	/// The claim and the spot live in static state that outlives this object, so both are released
	/// here.
	/// </summary>
	void OnDestroy () 
	{
		UntargetEnemy(mTarget);
		DesactivateAIKnight();
		StopAllCoroutines();

	}
}
