/*
 * Bloblin enemy whose pound attack is driven by animation events. PoundAttack fixes the landing
 * point and marks it with a danger-zone effect. OnJump slides the bloblin there with physics
 * disabled, and OnLand squishes and damages anything on the knight layer nearby. OnBounceBack then
 * returns it partway toward its starting point, restores physics and resumes moving. The shared
 * fields carry the positions and the danger-zone effect between these steps, and
 * DestroyAndSpawnGoblin can replace the bloblin with a ring of spawned enemies.
 */
using UnityEngine;
using System.Collections;
using System;
using FrimaEngine;

public class PoundingBloblin : EnemyController
{
	private Vector3 mJumpPos;
	private GameObject mDangerZoneFX;
	private Vector3 mBeforeJumpPos;
	
	private float m_PoundDuration;
	private int m_PoundAttackDamage;
	private int m_NbGloblinToSpawn;
	private EEnemy m_SpawnedGloblinType;
	
	protected void InitPoundingGoblin(float aPoundDuration, int aPoundAttackDamage)
	{
		// With a count of zero the spawn loop in DestroyAndSpawnGoblin runs no iterations.
		InitPoundingGoblin(aPoundDuration, aPoundAttackDamage, 0, EEnemy.ENEMY_COUNT);
	}

	protected void InitPoundingGoblin(float aPoundDuration, int aPoundAttackDamage, int aNbGloblinToSpawn, EEnemy aSpawnedGloblinType)
	{
		m_PoundDuration = aPoundDuration;
		m_PoundAttackDamage = aPoundAttackDamage;
		m_NbGloblinToSpawn = aNbGloblinToSpawn;
		m_SpawnedGloblinType = aSpawnedGloblinType;
	}
     
    protected void PoundAttack() 
    {
		LookAtTarget();
		// The landing point is fixed here, so later target movement does not change where the jump
		// lands or where the danger zone shows.
		mJumpPos = mTarget.transform.position;
		
		mDangerZoneFX = FXManager.Instance.PlayFX(EFX.DANGER_ZONE, mJumpPos, Vector3.forward, 0, "CombatGeneric").gameObject;
		AudioManager.Instance.PlaySound("Bloblin_Attack_SFX", transform.position, null, 1, 0, 0);
		mAnimator.SetTrigger("PoundAttack");
    }
	
	// called in animation
	protected virtual void OnJump()
	{
		// When interrupted, the jump is skipped and physics stays enabled.
		if (IsDead() || IsCrowdControlled())
			return;
		
		mBeforeJumpPos = transform.position;
		StartCoroutine("MoveOverTarget");
		
		DisablePhysics();
	}
	
	private IEnumerator MoveOverTarget()
	{	
		float progress = 0;
		Vector3 targetPos = mJumpPos;
		
		while (progress < 1)
		{
			// The loop lasts about 0.4 seconds and moves 10% of the remaining distance each frame.
			// After 10 frames roughly 65% of the way is covered, so the exact point may not be
			// reached.
			progress += Time.deltaTime / 0.4f;
			transform.position = Vector3.Lerp(transform.position, targetPos, 0.1f);
			yield return null;
		}
	}
	
	// called in animation
	protected virtual void OnLand()
	{
		bool attackSuccessfull = false;
		
		ReturnTargetFXToPool();
		
		FXManager.Instance.PlayFX(EFX.BLOBLIN_MELEE_ATTACK, transform.position, Vector3.forward, 1.5f, "CombatSpecific");
				
		// Effect cleanup and the landing visual happen even when interrupted; only the damage is
		// skipped.
		if (IsDead() || IsCrowdControlled())
		{
			AudioManager.Instance.PlaySound("Bloblin_MissAttack_SFX", transform, 1, 0, 0);
			return;
		}
		
		// Only knight-layer colliders within 1.5 units of the landing spot are checked.
		Collider[] hits = Physics.OverlapSphere(transform.position, 1.5f, (int)LayerMaskConstants.KNIGHT);

		for (int i = 0; i < hits.Length; i++)
		{			
			KnightController knight = hits[i].GetComponent<KnightController>();
			if (knight != null)
			{
				SquishedEffect ef = knight.AddStatusEffect<SquishedEffect>(false);
				// If no squish effect is returned the hit still applies; the hit sound plays once
				// per damaged collider.
				if (ef != null)
				{
					StatusEffectData data = new StatusEffectData();
					data.m_StatusClass = typeof(SquishedEffect);
					data.m_Duration = m_PoundDuration;
					ef.Init(data);
				}
			}
			
			HitableObject obj = hits[i].GetComponent<HitableObject>();
			if (obj != null)
			{
				attackSuccessfull = true;
				obj.ReceiveHit(new HitData(m_PoundAttackDamage, this));
				AudioManager.Instance.PlaySound("Bloblin_HitAttack_SFX", transform, 1, 0, 0);
			}
		}
		
		if (attackSuccessfull == false)
		{
			AudioManager.Instance.PlaySound("Bloblin_MissAttack_SFX", transform, 1, 0, 0);
		}
	}
	
    private void OnBounceBack()
    {
		if (IsDead() || IsCrowdControlled())
			return;
		
		StartCoroutine("BounceBack");
    }
	
	private IEnumerator BounceBack()
	{
		float progress = 0;
		// The return trip is capped at 4 units. For example, a start point 6 units away yields a
		// point 4 units toward it.
		Vector3 targetPos = mBeforeJumpPos - transform.position;
		if (targetPos.magnitude > 4)
		{
			targetPos.Normalize();
			targetPos *= 4;
		}
		
		targetPos += transform.position;
		
		Vector3 startPos = transform.position;
		
		while (progress < 1)
		{
			progress += Time.deltaTime / 0.3f;
			// Lerp runs from a fixed start, so the motion is linear over 0.3 seconds, and an
			// overshoot of progress clamps to targetPos.
			transform.position = Vector3.Lerp(startPos, targetPos, progress);
			yield return null;
		}
		
		// Physics comes back only after the bounce finishes, then the bloblin resumes moving.
		EnablePhysics();
		ChangeState(ENEMY_STATE.MOVING);
	}
	
	protected void ReturnTargetFXToPool()
	{
		if (mDangerZoneFX == null)
			return;
		
		PlayingFX fx = mDangerZoneFX.GetComponent<PlayingFX>();
		// The reference is kept if no PlayingFX component is found.
		if (fx != null)
		{
			FXManager.Instance.AddToPool(mDangerZoneFX, "CombatGeneric");
			mDangerZoneFX = null;
		}
	}

	public IEnumerator DestroyAndSpawnGoblin()
	{
		ReturnTargetFXToPool();
		
		FXManager.Instance.PlayFX(EFX.SMOKE_POOF, transform.position, Vector3.forward, 2, "CombatGeneric");
		yield return new WaitForSeconds(0.1f);
		
		// create globling
		float angleBetweenSpawn = 2 * Mathf.PI / m_NbGloblinToSpawn;
		
		for (int i = 0; i < m_NbGloblinToSpawn; ++i)
		{
			float angle = angleBetweenSpawn * i;
			float x = 2 * Mathf.Cos(angle) + transform.position.x;
			float z = 2 * Mathf.Sin(angle) + transform.position.z;
			
			Vector3 spawnPos = new Vector3(x,1,z);
			
			EnemyController enemy = EnemySpawnManager.Instance.CreateEnemy(m_SpawnedGloblinType, spawnPos);
			enemy.StartCombat();
			
			Vector3 dir = UnityEngine.Random.insideUnitSphere.normalized;
			// Taking the absolute value of y keeps the knockback level or upward.
			dir.y = Mathf.Abs(dir.y);
			enemy.KnockBack(dir, 10);
			enemy.GetCrowdControlled(new CrowdControlledInfo("SpawnedFromBloblin", typeof(KnockedInAirBehavior), ECrowdControlPriority.KNOCKED_IN_AIR, null));
		}
		
		//destroy globline
		ReturnToPool(true);
	}
	
	protected override void OnEnterKO ()
	{
		ReturnTargetFXToPool();
		
		// Stops a pending bounce so a KO'd bloblin is not moved and switched back to MOVING.
		StopCoroutine("BounceBack");
		
		base.OnEnterKO ();
	}

	public override void CancelAllAtacks ()
	{
	}
	
	public override bool GoStun(float aStunDuration)
	{
		// The danger zone is cleared only when the base stun is accepted.
		if (base.GoStun(aStunDuration) == false)
			return false;
		
		ReturnTargetFXToPool();
		
		return true;
	}
}
