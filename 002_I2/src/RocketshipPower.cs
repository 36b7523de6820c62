/*
 * Drops a rocket on the enemy closest to the caster, or on the caster when there is none, and runs
 * its phases as coroutines measured from the unleash. At 0.5 s, the rocket's sphere collider is
 * enabled and a global-speed slow status is added to its effect zone. At 3.5 s, the collider is
 * disabled and, for about one second of frames, enemies near the rocket are hit while m_EnemiesHit
 * collects those already struck. The rocket effect itself lasts 5 s. ManagePowerDone stops all
 * coroutines, disables the collider and clears the hit list, so ending early skips any phase not
 * yet reached.
 */
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;

public class RocketshipPower : Power
{
	private const string ACTIVATION_SOUND = "Power_Rocketship";

	private const string CHARGE_SOUND = "Rocketship_Charge";

	private const string TAKEOFF_SOUND = "Rocketship_TakeOff";

	private const float SLOW_WAIT_TIME = 0.5f;

	private const float TAKEOFF_DAMAGE_TIME = 3.5f;

	private const float FX_DURATION = 5f;

	private const float FIRE_DURATION = 1f;

	private GameObject m_RocketFX;

	private RocketshipData m_PowerData;

	private RData m_SlowFX;

	private SphereCollider m_SlowCollider;

	/// <summary>
	/// Filled as enemies are hit and passed as the exception list of the range query on later
	/// frames. It is cleared at each unleash and at power end.
	/// </summary>
	private List<CharacterController> m_EnemiesHit = new List<CharacterController>();

	public override void Cast()
	{
		m_PowerData = PowerUtil.GetPowerData(EPower.ROCKETSHIP) as RocketshipData;
		SetPowerData(m_PowerData);
		mCaster.CastPower(EPower.ROCKETSHIP, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		// Cleared per cast so enemies struck by a previous rocket can be hit again.
		m_EnemiesHit.Clear();
		m_RocketFX = MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_RocketFX, GetSpawnPosition(), Vector3.zero, 5f, "Power").gameObject;
		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("Power_Rocketship", m_RocketFX.transform, 1f, 500f, 1f);
		m_SlowCollider = m_RocketFX.GetComponent<SphereCollider>();
		// The radius is set to m_SlowZoneDiameter as is; with the default 4, the sphere spans 8
		// units across.
		m_SlowCollider.radius = m_PowerData.m_SlowZoneDiameter;
		// Starts off; WaitAndSlow turns it on at 0.5 s and WaitAndDamage turns it off again at 3.5
		// s.
		m_SlowCollider.enabled = false;
		// These run side by side, so each wait counts from this call rather than from the previous
		// phase.
		StartCoroutine("WaitAndSlow");
		StartCoroutine("WaitAndDamage");
		StartCoroutine("WaitForPowerEnd");
	}

	private Vector3 GetSpawnPosition()
	{
		// Falls back to the caster's own position when no enemy is found.
		CharacterController closestEnemy = CombatEnemyUtil.GetClosestEnemy(mCaster.transform.position);
		if (closestEnemy == null)
		{
			return mCaster.transform.position;
		}
		return closestEnemy.transform.position;
	}

	private void ApplySlow()
	{
		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("Rocketship_Charge", m_RocketFX.transform, 1f, 500f, 1f);
		EffectZone component = m_RocketFX.GetComponent<EffectZone>();
		ChangeGlobalSpeedEffectData changeGlobalSpeedEffectData = new ChangeGlobalSpeedEffectData();
		// The slow lasts the whole power duration, not just the time the collider is enabled.
		changeGlobalSpeedEffectData.m_Duration = GetDuration();
		// The multiplier is GetEffect of the data value, 0.15 by default.
		changeGlobalSpeedEffectData.m_SpeedMultiplier = GetEffect(m_PowerData.m_SlowEffectPercent);
		changeGlobalSpeedEffectData.m_SlowFX = m_PowerData.m_SlowFX;
		changeGlobalSpeedEffectData.m_PoolName = "Power";
		changeGlobalSpeedEffectData.m_StatusClass = typeof(ChangeGlobalSpeedEffect);
		component.AddStatus(changeGlobalSpeedEffectData);
	}

	/// <summary>
	/// Called once per frame during the damage window, with a fresh hit for each enemy returned by
	/// the range query.
	/// </summary>
	private void ApplyDamageToEnemies()
	{
		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("Rocketship_TakeOff", m_RocketFX.transform, 1f, 500f, 1f);
		// The damage centre is the position of the rocket itself.
		List<CharacterController> enemiesInRangeExcept = CombatEnemyUtil.GetEnemiesInRangeExcept(m_RocketFX.transform.position, m_PowerData.m_DamageZoneDiameter, m_EnemiesHit);
		foreach (CharacterController item in enemiesInRangeExcept)
		{
			HitableObject component = item.GetComponent<HitableObject>();
			HitData hitData = new HitData(GetDamage(m_PowerData.m_FlatDamage, m_PowerData.m_AttackPowerPercent), mCaster, EPowerColor.BLUE);
			// The bool cast uses Unity's object check, so a destroyed component counts as missing.
			if ((bool)component)
			{
				component.ReceiveHit(hitData);
			}
			// Only live controllers are added to the exception list.
			if ((bool)item)
			{
				m_EnemiesHit.Add(item);
			}
		}
	}

	private IEnumerator WaitAndSlow()
	{
		yield return new WaitForSeconds(0.5f);
		m_SlowCollider.enabled = true;
		ApplySlow();
	}

	private IEnumerator WaitAndDamage()
	{
		yield return new WaitForSeconds(3.5f);
		m_SlowCollider.enabled = false;
		float timer = 0f;
		// The loop runs for about one second of frame time; at 60 fps that is roughly 60 calls to
		// ApplyDamageToEnemies.
		while (timer < 1f)
		{
			timer += Time.deltaTime;
			ApplyDamageToEnemies();
			yield return null;
		}
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		base.ManagePowerDone(a_IsPowerCanceled);
		// Stopping the coroutines here means a power that ends before 3.5 s deals no takeoff
		// damage.
		StopAllCoroutines();
		m_SlowCollider.enabled = false;
		m_EnemiesHit.Clear();
		OnPowerDone();
	}
}
