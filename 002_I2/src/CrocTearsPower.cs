/*
 * Casts the croc tears power. On unleash it takes an activation effect from the FX manager, reads
 * its CrocTearsHitzone, and spawns the hitzone on the ground in front of the caster. A cancel
 * returns the effect to the pool at once. A normal end dissolves the hitzone, returns the effect
 * after the fade wait, then reports done.
 */
using System.Collections;
using FrimaEngine;
using UnityEngine;


public class CrocTearsPower : Power
{
	private CrocTearsHitzone m_CrocTearsHitzone;
	private CrocTearsData mTypedPowerData;
	private GameObject m_FX_Activate;

	public override void Cast()
	{
		mTypedPowerData = PowerUtil.GetPowerData(EPower.CROC_TEARS) as CrocTearsData;
		SetPowerData (mTypedPowerData);
		mCaster.CastPower(mTypedPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();

		m_FX_Activate = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_FX_Activate, 0f, "Power").gameObject;
		m_CrocTearsHitzone = m_FX_Activate.GetComponent<CrocTearsHitzone>();

        SpawnHitZone();
	}

	private void SpawnHitZone()
	{
		Vector3 characterPosition = mCaster.transform.position;
		// The target is m_SpawningDistance (4 by default) ahead of the caster, moved to the
		// closest arena position that fits the hitzone's collider.
		Vector3 spawningPosition = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(m_CrocTearsHitzone.GetComponent<Collider>(), mCaster.transform.position + mCaster.transform.forward * mTypedPowerData.m_SpawningDistance, 0f);
		Ray ray = new Ray(spawningPosition + Vector3.up, -Vector3.up);
		RaycastHit raycastHit;
		// Casts straight down from one unit above the target, up to m_RaycastDistance. If nothing
		// is hit, raycastHit keeps its default zero point and both heights become 0.1.
		Physics.Raycast (ray, out raycastHit, mTypedPowerData.m_RaycastDistance, 1024);

		spawningPosition.y = raycastHit.point.y + 0.1f;
		// The puddle and its start point both sit 0.1 above the ground hit, so the hitzone travels
		// level.
		characterPosition.y = raycastHit.point.y + 0.1f;

		m_CrocTearsHitzone.Spawn(spawningPosition, characterPosition, mTypedPowerData);
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		base.ManagePowerDone(a_IsPowerCanceled);

		if (a_IsPowerCanceled)
		{
			// On cancel the hitzone is not dissolved. The effect goes straight back to the pool.
			m_CrocTearsHitzone = null;
			MonoSingleton<FXManager>.Instance.AddToPool(m_FX_Activate, "Power");
			StopCoroutine("WaitUntilDone");
			OnPowerDone();
		}
		else
		{
			m_CrocTearsHitzone.Disappear();
			StopCoroutine("WaitUntilDone");
			StartCoroutine("WaitUntilDone");
		}
	}

	private IEnumerator WaitUntilDone()
	{
		float time = 0f;
		while (time < mTypedPowerData.m_WaitingTimeFadeParticules)
		{
			time += Time.deltaTime;
			yield return 0;
		}

		// The effect is pooled only after the fade wait, so the dissolve can play first.
		MonoSingleton<FXManager>.Instance.AddToPool(m_FX_Activate, "Power");
		OnPowerDone ();
	}
}
