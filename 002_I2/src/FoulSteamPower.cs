/*
 * Casts Foul Steam. UnleashPower drops a cheese from high above a random point near the caster,
 * clamped into the arena. Looting the cheese sets m_CheeseCatched; Update then creates the toxic
 * smoke trail on the caster once and runs a countdown that stops the trail and forces the power
 * done. ManagePowerDone returns the trail and any remaining cheese to their pools.
 */
using System;
using FrimaEngine;
using UnityEngine;

public class FoulSteamPower : Power
{
	private FoulSteamData m_TypedPowerData;
	private PlayingFX m_Cheese;
	private GameObject m_ToxicPerfume;
	private float m_TimeLeft;
	private bool m_SafetyKill;
	private bool m_SafetyLaunch;
	/// <summary>
	/// Public so that FoulSteamCheese can set it when looted.
	/// </summary>
	public bool m_CheeseCatched;

	public override void Cast()
	{
		m_TypedPowerData = PowerUtil.GetPowerData(EPower.FOUL_STEAM) as FoulSteamData;
		SetPowerData(m_TypedPowerData);
		mCaster.CastPower(EPower.FOUL_STEAM, UnleashPower);
	}

	private void Update()
	{
		if (m_CheeseCatched)
		{
			if (!m_SafetyLaunch)
			{
				CreateToxicPerfume();
				m_SafetyLaunch = true;
			}

			UpdateTimeLeft();
		}
	}

	public override void UnleashPower()
	{
		base.UnleashPower();

		// Offsets the point by up to 10 units; its y value is replaced next.
		Vector3 RandomInsideUnitSphere = mCaster.transform.position + UnityEngine.Random.insideUnitSphere * 10;
		RandomInsideUnitSphere.y = 25;
		m_Cheese = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_FX_FoulSteamCheese, RandomInsideUnitSphere, Vector3.forward, 0f, "Power");
		// The point is clamped into the arena at height 5, then raised back to 25 so the cheese
		// drops from above.
		RandomInsideUnitSphere.y = 5;
		RandomInsideUnitSphere = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(m_Cheese.GetComponent<Collider>(), RandomInsideUnitSphere);
		RandomInsideUnitSphere.y = 25;
		m_Cheese.transform.position = RandomInsideUnitSphere;

		MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("Power_FoulSteam", RandomInsideUnitSphere);
		// Resets the flags so a recast starts fresh.
		m_SafetyLaunch = false;
		m_CheeseCatched = false;
		m_SafetyKill = false;
		m_Cheese.GetComponent<FoulSteamCheese>().Init(GetEffect(m_TypedPowerData.m_HealPercentage), "Power", mCaster, m_TypedPowerData);
	}

	private void CreateToxicPerfume()
	{
		// Example: 8 + 20 gives 28; UpdateTimeLeft ends the effect once this falls below 20, that
		// is after the 8-second steam duration.
		m_TimeLeft = m_TypedPowerData.m_SteamDuration + m_TypedPowerData.m_StopEffectBeforeEnding;
		m_ToxicPerfume = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_FX_SmokeTrail, mCaster.transform.position, Quaternion.identity.eulerAngles, 0f, "Power").gameObject;
		// Parented so the trail follows the caster.
		m_ToxicPerfume.transform.SetParent(mCaster.transform);
		m_ToxicPerfume.GetComponent<DamageTrail>().init(m_TypedPowerData.m_HitFrequency, m_TypedPowerData.m_SteamDuration, GetDamage(m_TypedPowerData.m_ToxicDotBaseDamage, m_TypedPowerData.m_ToxicPerfumeAttackPowerPercent), "Whiparella_Toxic_Perfume_Hit_SFX", gameObject, "Power", -Vector3.up);
	}

	private void UpdateTimeLeft()
	{
		m_TimeLeft -= Time.deltaTime;
		// Clearing m_CheeseCatched also stops Update from calling this method again.
		if (m_TimeLeft < m_TypedPowerData.m_StopEffectBeforeEnding && !m_SafetyKill)
		{
			m_CheeseCatched = false;
			m_SafetyKill = true;

			m_ToxicPerfume.GetComponent<DamageTrail>().TrailParticleSystem.Stop();
			MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(m_TypedPowerData.PowerID);
		}
		else if (m_TimeLeft < 0)
		{
			m_CheeseCatched = false;
			m_SafetyKill = false;
			MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(m_TypedPowerData.PowerID);
		}
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		base.ManagePowerDone(a_IsPowerCanceled);

		if (m_ToxicPerfume != null)
		{
			MonoSingleton<FXManager>.Instance.AddToPool(m_ToxicPerfume, "Power");
			m_ToxicPerfume = null;
		}
		if (m_Cheese != null)
		{
			m_Cheese.AddToPool();
			m_Cheese = null;
		}

		OnPowerDone();
	}
}
