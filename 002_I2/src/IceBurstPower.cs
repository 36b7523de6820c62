/*
 * Ice Burst runs as a chain of coroutines. PlayAppear plays the activation sound, waits
 * m_WaitAppearSfx seconds and spawns the activation effect; SpawnAllBursts then rings the caster
 * with m_NbOfPulses bursts. After m_ExplosionCooldown seconds, ApplyDamage hits and paralyzes the
 * living enemies near each burst, while Melt sinks the bursts over the particle fade time and then
 * forces the power done. ManagePowerDone stops every coroutine and pools the bursts and the
 * activation effect.
 */
using UnityEngine;
using FrimaEngine;
using System.Collections.Generic;
using System.Collections;

public class IceBurstPower : Power {
	private const string DO_PLAY_APPEAR = "PlayAppear";
	private const string DO_PLAY_EXPLOSION_SFX = "PlayExplosionSfx";
	private const string ACTIVATION_SOUND = "Power_IceBurst";
	private const string EXPLOSION_SOUND = "IceBurst_Explosion";

	private const float EXPLOSION_DELAY = 1.0f;
	private const float MELTING_SPEED = 4.0f;

	private GameObject m_ActivationGO;
	private IceBurstData m_PowerData;

	/// <summary>
	/// Replaced in Cast by an array of m_NbOfPulses slots; SpawnAllBursts fills one slot per burst.
	/// </summary>
	private GameObject[] m_ExplosionsGOArray = new GameObject[5];

	public override void Cast() {
		m_PowerData = PowerUtil.GetPowerData(EPower.ICE_BURST) as IceBurstData;
		SetPowerData(m_PowerData);
		m_ExplosionsGOArray = new GameObject[m_PowerData.m_NbOfPulses];
		mCaster.CastPower(EPower.ICE_BURST, UnleashPower);
	}

	public override void UnleashPower() {
		base.UnleashPower();
		// Started by name so the stop call can end an earlier run before the sequence restarts.
		StopCoroutine(DO_PLAY_APPEAR);
		StartCoroutine(DO_PLAY_APPEAR);
	}

	private IEnumerator PlayAppear() {
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(ACTIVATION_SOUND, 1);

		float time = 0.0f;
		while(time < m_PowerData.m_WaitAppearSfx) {
			time += Time.deltaTime;
			yield return 0;
		}

		m_ActivationGO = MonoSingleton<FXManager>.Instance.PlayFX(
			m_PowerData.m_ActivationFX, 
			mCaster.transform.position, 
			Vector3.zero, 
			0.0f,
			"Power",
			-1.0f,
			false
		).gameObject;

		SpawnAllBursts();
	}

	private IEnumerator PlayExplosionSfx() {
		float time = 0.0f;
		while(time < m_PowerData.m_WaitExplosionSfx) {
			time += Time.deltaTime;
			yield return 0;
		}
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(EXPLOSION_SOUND, 1);
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled) {
		base.ManagePowerDone(a_IsPowerCanceled);
		StopAllCoroutines();

		for(int i = 0; i < m_PowerData.m_NbOfPulses; i++) {
			MonoSingleton<FXManager>.Instance.AddToPool(m_ExplosionsGOArray[i], "CombatGeneric");
		}

		MonoSingleton<FXManager>.Instance.AddToPool(m_ActivationGO, "Power");
		OnPowerDone();
	}

	//spawn backFX and front (animation) for all bursts with a fixed rotation between each
	private void SpawnAllBursts() {

		// Bursts sit at equal angles from a random starting offset; with 5 pulses, delta is 2π/5,
		// about 1.257 radians (72 degrees).
		float delta = (Mathf.PI * 2.0f) / m_PowerData.m_NbOfPulses;
		float variation = Random.Range(0.0f, Mathf.PI * 2.0f);

		for (int i = 0; i < m_PowerData.m_NbOfPulses; i++) {

			//target position of pulse depending the knight's position
			var targetPos = new Vector3(
				 Mathf.Cos (delta*i + variation),
				0.0f,
				Mathf.Sin (delta*i + variation)
			);

			// The unit direction is scaled by m_CircleRadius around the caster; with radius 8 and
			// angle 0, the burst lands at the caster's position plus (8, 0, 0).
			Vector3 targetPosition = targetPos * m_PowerData.m_CircleRadius;
			targetPosition += mCaster.transform.position;

			//the back FX because it's never cleaned by the animation
			MonoSingleton<FXManager>.Instance.PlayFX(
				m_PowerData.m_GroundPulseFX, 
				targetPosition, 
				Vector3.zero, 
				m_PowerData.m_ExplosionCooldown, 
				"Power",
				-1.0f,
				false
			);
			
			//the animated FX
			m_ExplosionsGOArray[i] = MonoSingleton<FXManager>.Instance.PlayFX(
				m_PowerData.m_ExplosionFX, 
				targetPosition, 
				Vector3.zero, 
				GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, 
				"Power",
				-1.0f,
				false
			).gameObject;

			// With the default multiplier of 0.3, the burst's animation plays at 30% speed.
			SlowAnimation(m_ExplosionsGOArray[i]);
		}

		// Apply damage after cooldown passed.
		StartCoroutine(ApplyDamage());

		//melt the fx after the damage
		StartCoroutine(Melt());
		// Restarted by name so only one delayed explosion sound is pending at a time.
		StopCoroutine(DO_PLAY_EXPLOSION_SFX);
		StartCoroutine(DO_PLAY_EXPLOSION_SFX);
	}

	private IEnumerator ApplyDamage() {
		float time = 0.0f;

		// Waits the same m_ExplosionCooldown as Melt, so damage lands as the bursts start sinking.
		while(time < m_PowerData.m_ExplosionCooldown) {
			time += Time.deltaTime;
			yield return 0;
		}

		for(int i=0; i<m_ExplosionsGOArray.Length; i++) {
			// Each burst checks for enemies within m_ExplosionDiameter of its own position, so an
			// enemy near two bursts is hit by both.
			List<CharacterController> enemiesToHit = CombatEnemyUtil.GetEnemiesInRange(m_ExplosionsGOArray[i].transform.position, m_PowerData.m_ExplosionDiameter, null, 65536);

			foreach(CharacterController enemy in enemiesToHit) {
				// Dead enemies are skipped; each living one takes damage and is paralyzed.
				if(!enemy.IsDead()) {
					HitData hitData = new HitData(GetDamage(m_PowerData.m_FlatDamageExplosion, m_PowerData.m_ExplosionAttackPercent), this.mCaster, this.m_PowerData.PowerColor);
					enemy.ReceiveHit(hitData);
					ApplyFreeze(enemy);
				}
			}
		}
	}

	private IEnumerator Melt() {
		yield return new WaitForSeconds(m_PowerData.m_ExplosionCooldown);

		float meltingTimer = m_PowerData.m_WaitingTimeFadeParticules;

		// Each frame stops the particle emitters and sinks every burst by 1/MELTING_SPEED units
		// per second (0.25 with the constant 4) until the fade time runs out.
		while(meltingTimer > 0) {
			meltingTimer -= Time.deltaTime;

			for(int i=0; i<m_ExplosionsGOArray.Length; i++) {
				MonoSingleton<FXManager>.Instance.StopParticleEmitters(m_ExplosionsGOArray[i]);

				Vector3 localPos = m_ExplosionsGOArray[i].transform.position;
				localPos.y -= Time.deltaTime / MELTING_SPEED;
				m_ExplosionsGOArray[i].transform.position = localPos;
			}

			yield return null;
		}

		MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(EPower.ICE_BURST);
	}

	private void ApplyFreeze(CharacterController aEnemy){
		ParalyzedEffect paralyzedEffect = aEnemy.AddStatusEffect<ParalyzedEffect>();

		if(paralyzedEffect != null) {
			StatusEffectData statusEffectData = new StatusEffectData();

			// Setup the effect.
			statusEffectData.m_Color = Color.white;
			statusEffectData.m_Duration = GetEffect(m_PowerData.m_StunDuration);
			statusEffectData.m_StatusClass = typeof(ParalyzedEffect);

			paralyzedEffect.Init(statusEffectData);
		}
	}

	private void SlowAnimation(GameObject aObj) {
		// Only the first Animation found on the object or its children is slowed, with all of its
		// states changed at once.
		foreach (AnimationState animState in aObj.GetComponentInChildren<Animation> ()) {
			animState.speed = m_PowerData.m_PopAnimSpeedMultiplier;
		}
	}

}
