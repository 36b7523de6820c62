/*
 * Handles the landing of a take-off power. When this object's trigger touches the ground layer, it
 * plays a landing FX at the knight and hits every enemy inside the landing radius. Each of those
 * enemies is also knocked away from the knight. It then heals the knight over time and returns
 * itself to the "Power" pool. Init must run before any contact, because the trigger reads both the
 * data and the knight set there.
 */
using System;
using FrimaEngine;
using UnityEngine;
public class TakeOffWings : MonoBehaviour
{
	private KnightController m_Knight;
	private TakeOffData m_TypedPowerData;

	public TakeOffWings()
	{
	}

	public void Init(TakeOffData aData, KnightController aKnight)
	{
		this.m_TypedPowerData = aData;
		this.m_Knight = aKnight;
	}

	private void OnTriggerEnter(Collider aCollider)
	{
		// Contacts with anything but ground are ignored, so overlapping enemies or props do not
		// set off the landing.
		if (aCollider.gameObject.layer != LayerConstants.GROUND)
		{
			return;
		}
		// The landing FX is the second preloaded entry of the power data.
		MonoSingleton<FXManager>.Instance.PlayFX(this.m_TypedPowerData.ToPreload[1].Object, this.m_Knight.transform.position, this.m_Knight.transform.forward, 2f, "Power", -1f);
		Collider[] colliders = Physics.OverlapSphere(base.transform.position, this.m_TypedPowerData.m_LandExplosionRadius, (int)LayerMaskConstants.ENEMY);
		// Damage is computed once from the data's flat and percent values, and that same HitData
		// is shared by every enemy in the blast.
		HitData hitData = new HitData(PowerUtil.GetDamage(this.m_TypedPowerData.m_FlatBaseDamage, this.m_TypedPowerData.m_AttackPowerPercent, this.m_TypedPowerData.PowerColor), this.m_Knight, EPowerColor.WHITE);
		for (int i = 0; i < colliders.Length; i++)
		{
			Collider collider = colliders[i];
			EnemyController component = collider.GetComponent<EnemyController>();
			if (!(component == null))
			{
				hitData.HitFX = FXToRDataMapper.Value[EFX.FIRE_ENEMY_RECEIVE_HIT];
				component.ReceiveHit(hitData);
				// The push direction runs from the knight to the enemy, so enemies are pushed
				// outward from the knight rather than from this object.
				Vector3 dir = component.transform.position - this.m_Knight.transform.position;
				component.KnockBack(dir, this.m_TypedPowerData.m_KnockBackForce);
			}
		}
		// The heal uses a tick interval and a percentage, and its total length is set apart from
		// the constructor.
		HealEffectData data = new HealEffectData(this.m_TypedPowerData.m_HealingPercentage, this.m_TypedPowerData.m_TickDuration, 0f);
		data.m_Duration = this.m_TypedPowerData.m_HealthRestoreDuration;
		this.m_Knight.Heal(data);
		// Pooling here ends the landing after the first ground contact, so one landing cannot deal
		// damage twice.
		MonoSingleton<FXManager>.Instance.AddToPool(base.gameObject, "Power");
	}
}
