/*
 * Sends a web ball level toward the target's horizontal direction; it paralyses a knight it hits,
 * then plays an impact effect and returns to the CombatSpecific pool. Init loads the web spider
 * data and starts a four-second timer that ends the ball if it hits nothing.
 */
using UnityEngine;

using System.Collections;
using FrimaEngine;

public class WebProjectile : Projectile 
{	
	private SpiderWebcrawlerData mData;
	private GameObject mPositionFX;

	/// <summary>
	/// White at half alpha, used as the tint of the paralysis effect.
	/// </summary>
	private readonly Color STATUS_EFFECT_COLOR = new Color(1.0f, 1.0f, 1.0f, 0.5f);
	
	public void Init(CharacterController aThrower)
	{
		mData = EEnemyMap.GetValue(EEnemy.SPIDER_WEBCRAWLER).target as SpiderWebcrawlerData;

		StartCoroutine("FailSafeKill");
	}

	public void Shoot(Vector3 aTarget, Vector3 aFrom, float aLifetime)
	{
		GetComponent<Rigidbody>().velocity = BallisticVel(aTarget, aFrom);
	}
	
	private Vector3 BallisticVel(Vector3 aTarget, Vector3 aFrom)
	{
		Vector3 distance = aTarget - aFrom;  // get Target Direction
		distance.y = 0;                  // remove the Y component of the vector

		// For example, a target offset of (3, 2, 4) drops to (3, 0, 4), which normalizes to (0.6,
		// 0, 0.8); times speed 10 this gives (6, 0, 8). A zero horizontal offset gives zero
		// velocity.
		return mData.m_WebBallSpeed * distance.normalized;
	}
	
	protected override void OnHit(Collider aOther)
	{
		var otherHitable = aOther.gameObject.GetComponent<HitableObject>();
		if(otherHitable != null)
		{
			MonoSingleton<AudioManager>.Instance.PlaySound("SpiderWebcrawler_SpecialAttack_Hit_SFX", transform.position);
			var controller = aOther.GetComponent<KnightController>();
			// Only a KnightController gets paralysed; other hitables just get the sound.
			var status = controller != null ? controller.AddStatusEffect<ParalyzedEffect>() : null;
			if(status != null)
			{
				var statusData = new StatusEffectData();
				statusData.m_StatusClass = typeof(ParalyzedEffect);
				statusData.m_Duration = mData.m_ImmobilizeDuration;
				statusData.m_Color = STATUS_EFFECT_COLOR;
				status.Init(statusData);
			}
		}
		
		Kill();
	}
	
	private IEnumerator FailSafeKill()
	{
		yield return new WaitForSeconds(4f);
		Kill();
	}
	
	public override void Bounce(Vector3 aDirection)
	{
		GetComponent<Rigidbody>().velocity = aDirection * 20f;
	}
	
	public override void OnExitPool()
	{
		base.OnExitPool();
	}
	
	public override void Kill()
	{
		// Every ending, whether a hit or the timeout, shows the impact effect.
		MonoSingleton<FXManager>.Instance.PlayFX(mData.m_WebImpact, transform.position, transform.forward, 1.5f, "CombatSpecific");
		MonoSingleton<FXManager>.Instance.AddToPool(gameObject, "CombatSpecific");
		StopCoroutine("FailSafeKill");
	}
}
