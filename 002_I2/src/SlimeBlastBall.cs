/*
 * A falling slime ball spawned by the rain. Init loads the slime data, stores the thrower and hit
 * mask, and starts a six-second FailSafeKill. When the trigger touches a collider on the mask,
 * every enemy within m_SlimeHitRadius is paralyzed and damaged. The OnHit override casts a ray
 * straight down from one unit above the ball to place an impact effect, then calls Kill. Kill
 * stops the fail-safe and returns the ball to the "Power" pool, and Bounce is overridden to do
 * nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FrimaEngine;

public class SlimeBlastBall : DirectProjectile
{
	CharacterController m_Thrower;
	GameObject m_PositionFX;
	float m_BalisticHeight;
	LayerMaskConstants	m_HitMask;
	SlimeBlastData m_Data;

	public void Init(CharacterController aThrower, int aDamage, LayerMaskConstants aHitMask)
	{
		m_Data = PowerUtil.GetPowerData(EPower.SLIME_BLAST) as SlimeBlastData;

		m_Thrower = aThrower;
		m_HitMask = aHitMask;
		StartCoroutine("FailSafeKill");
	}
	protected override void OnHit(Collider aOther)
	{
		Ray ray = new Ray(transform.position + Vector3.up, -Vector3.up);
		RaycastHit hit;
		// Ground is tried first, and the enemy layer only when no ground lies below. If neither is
		// hit, no impact effect plays, but the ball is still killed.
		if (Physics.Raycast(ray, out hit, Mathf.Infinity, (int)LayerMaskConstants.GROUND) ||
			Physics.Raycast(ray, out hit, Mathf.Infinity, (int)LayerMaskConstants.ENEMY))
		{
			Vector3 pos = hit.point;
			GameObject impact = FXManager.Instance.PlayFX(m_Data.m_SlimeImpact, pos, Vector3.forward, 2f, "Power").gameObject;
			AudioManager.Instance.PlaySound("SlimeBlast_BallLand", impact.transform);
		}
		Kill();
	}
	public override void Kill()
	{
		// Stopping the timer keeps an old fail-safe from killing the ball after it has been pooled
		// and reused.
		StopCoroutine("FailSafeKill");
		FXManager.Instance.AddToPool(gameObject, "Power");
	}
	IEnumerator FailSafeKill()
	{
		yield return new WaitForSeconds(6);
		Kill();
	}
	public override void Bounce(Vector3 aDirection) { }

	void OnTriggerEnter(Collider aOther)
	{
		// The mask only gates the trigger. The targets come from a range query around the ball, so
		// enemies that never touched it can still be affected.
		if (((1 << aOther.gameObject.layer) & (int)m_HitMask) != 0)
		{
			List<CharacterController>	enemyList = CombatEnemyUtil.GetEnemiesInRange(transform.position, m_Data.m_SlimeHitRadius);
			foreach(CharacterController	e in enemyList)
			{
				ParalyzedEffect		snareStatEff = e.AddStatusEffect<ParalyzedEffect>();
				if (snareStatEff != null)
				{
					StatusEffectData	data = new StatusEffectData();
					// The freeze time is scaled for the green color.
					data.m_Duration = PowerUtil.GetDuration(m_Data.m_FreezeDuration , EPowerColor.GREEN);
					data.m_StatusClass = typeof(ParalyzedEffect);
					snareStatEff.Init(data);
				}
				HitableObject	hitableComponent = e.GetComponent<HitableObject>();
				if (hitableComponent != null)
				{
					// The damage is scaled for green, but the hit itself is tagged with the NONE
					// color.
					hitableComponent.ReceiveHit(new HitData(PowerUtil.GetDamage(m_Data.m_FlatBaseDamage , m_Data.m_AttackPowerPercent, EPowerColor.GREEN), m_Thrower, EPowerColor.NONE));
				}
			}
		}
	}
}
