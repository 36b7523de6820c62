/*
 * While the power is active, a frog jumps from the caster each time an interval passes. Each jump
 * schedules a landing at a random spot within the rain radius and, a quarter second later, damage
 * to every enemy within the explosion radius of that spot. Update drives the interval timer only
 * after UnleashPower sets the active flag. ManagePowerDone clears the flag and stops all
 * coroutines, which drops any pending landings.
 */
using FrimaEngine;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class BullfrogSuperboundPower : Power {
	private BullfrogSuperboundData m_TypedPowerData;

	private GameObject m_Aura;

	private float m_SpawnInternalTimer = 0f;
	private bool m_Activated = false;

	public override void Cast() {
		m_TypedPowerData = PowerUtil.GetPowerData(EPower.BULLFROG_SUPERBOUND) as BullfrogSuperboundData;
		SetPowerData(m_TypedPowerData);

		mCaster.CastPower(EPower.BULLFROG_SUPERBOUND, UnleashPower);
	}

	public override void UnleashPower() {
		base.UnleashPower();
		m_Aura = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_FXAura,
			mCaster.transform.position, Vector3.zero, 
			m_TypedPowerData.Duration + m_TypedPowerData.m_WaitingTimeFadeParticules, 
			"Power", m_TypedPowerData.Duration).gameObject;
		m_Aura.transform.SetParent(mCaster.transform);
		MonoSingleton<GameAudioManager>.Instance.Play3DSound("Activate", mCaster.transform.position);
		// Starting at the interval means the first jump comes on the first frame after unleashing,
		// because the check is strictly greater.
		m_SpawnInternalTimer = m_TypedPowerData.m_IntervalSummon;
		m_Activated = true;
	}

	void Update() {
		if (m_Activated) {
			m_SpawnInternalTimer += Time.deltaTime;
			SpawnManagerUpdate();
		}
	}

	void SpawnManagerUpdate(){
		if (m_SpawnInternalTimer > m_TypedPowerData.m_IntervalSummon) {
			// The timer resets to zero, so any time beyond the interval is dropped.
			m_SpawnInternalTimer = 0f;
			MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_FXFrogJumpUp,
				mCaster.transform.position, Vector3.zero, 5f, "Power");
			MonoSingleton<GameAudioManager>.Instance.Play3DSound("FrogJump", mCaster.transform.position);
			StartCoroutine(FrogDrop());
		}
	}

	IEnumerator FrogDrop() {
		yield return new WaitForSeconds(m_TypedPowerData.m_IntervalDrop);
		// The caster's position is read after the wait, so the frog lands around where the caster
		// is then, with the height forced to 0.
		Vector2 randomCircle = UnityEngine.Random.insideUnitCircle * m_TypedPowerData.m_RainRadius;
		Vector3 randomPosition =  new Vector3(randomCircle.x, 0, randomCircle.y);
			randomPosition += mCaster.transform.position;
			randomPosition.y = 0f;
		MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_FXFrogJumpDown,
			randomPosition, Vector3.zero, 10f, "Power");
		StartCoroutine(FrogExplode(randomPosition));
	}

	IEnumerator FrogExplode(Vector3 aBasePosition) {
		float timeBeforeTouchGround = 0.25f;
		yield return new WaitForSeconds(timeBeforeTouchGround);
		List<CharacterController> ennemies = CombatEnemyUtil.GetEnemiesInRange(aBasePosition, m_TypedPowerData.m_ExplosionRadius);
		HitData hit = new HitData(
			GetDamage(m_TypedPowerData.m_DommageExplosionFlatBaseDamage, m_TypedPowerData.m_DommageExplosionAttackPowerPercent),
			mCaster, m_TypedPowerData.PowerColor
		);
		for (int i = 0; i < ennemies.Count; i++) {
			ennemies[i].ReceiveHit(hit);
		}
		MonoSingleton<GameAudioManager>.Instance.Play3DSound("FrogExplode", aBasePosition);
	}

	IEnumerator WaitFadeParticle() {
		yield return new WaitForSeconds(m_TypedPowerData.m_WaitingTimeFadeParticules);
		OnPowerDone();
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled) {
		base.ManagePowerDone(a_IsPowerCanceled);
		m_Activated = false;
		// On cancel the power ends at once; otherwise it waits for the aura particles to fade.
		StopAllCoroutines();
		if (a_IsPowerCanceled){
			OnPowerDone();
		}else{
			StartCoroutine(WaitFadeParticle());
		}
	}

}
