/*
 * Runs Hyper Kick. UnleashPower picks a weapon glow by knight type, starts a looping sound,
 * attaches an aura to the caster and a colored glow to the weapon bone, then subscribes to the
 * caster's enemy hits. While the power is active, a hit spawns a projectile that flies toward the
 * struck object, at most once per m_ProjectileCooldown seconds as timed by Update. ManagePowerDone
 * removes the hit subscription and stops the loop. InitWeapon has to run before SetWeaponFX, which
 * spawns whatever m_WeaponFX holds.
 */
using UnityEngine;
using FrimaEngine;

public class HyperKickPower : Power {

	private GameObject m_GlowFXGO;
	private const string POWER_SOUND = "Power_HyperKick";
	private const string HIT_SOUND = "HyperKick_Hit_SFX";

	private GameObject m_WeaponFXGO;
	private EFX m_WeaponFX;

	private GameObject m_ProjectileFXGO;
	private ParticleSystem[] m_ParticleSystems;

	/// <summary>
	/// Seconds since the last projectile; grows on every frame the component updates, not only
	/// while the power is active.
	/// </summary>
	private float m_CooldownTime;

	private AudioSource m_LoopingSFX;

	private HyperKickProjectile m_HyperKickProjectile;
	private HyperKickData mTypedPowerData;

	public override void Cast() {
		mTypedPowerData = PowerUtil.GetPowerData(EPower.HYPER_KICK) as HyperKickData;
		SetPowerData(mTypedPowerData);
		mCaster.CastPower(EPower.HYPER_KICK, UnleashPower);
	}

	public override void UnleashPower() {
		base.UnleashPower();

		InitWeapon();
		m_LoopingSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(POWER_SOUND, mCaster.transform, 1.0f, 500.0f, 1.0f);

		// The aura's lifetime adds the particle fade time to the power's duration, and the aura is
		// parented to the caster so it follows the knight.
		float duration = GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules;
		m_GlowFXGO = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_AuraFX, mCaster.transform.position, Vector3.zero, duration, "Power", GetDuration(), false).gameObject;
		m_GlowFXGO.transform.parent = mCaster.transform;
		
		SetWeaponFX();

		mCaster.OnHitEnemy += OnAttack;
	}

	void Update() {
		m_CooldownTime += Time.deltaTime;
	}

	private void OnAttack(GameObject a_HitableObject, int a_Int) {
		// With the default 2-second cooldown, hits landing within 2 seconds of the last projectile
		// spawn nothing; a hit that does spawn one resets the timer to 0.
		if (m_CooldownTime >= mTypedPowerData.m_ProjectileCooldown) {
			MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(HIT_SOUND, mCaster.transform, 1.0f, 500.0f, 1.0f);
			m_CooldownTime = 0.0f;	

			//Check if the player is facing left or right, and spawn the appropriate FX
			if (mCaster.transform.eulerAngles.y >= 0.0f && mCaster.transform.eulerAngles.y < 180.0f) {
				m_ProjectileFXGO = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_ProjectileLeftFX, mCaster.transform.position, Vector3.zero, GetDuration(), "Power", GetDuration(), false).gameObject;
			} else {
				m_ProjectileFXGO = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_ProjectileRightFX, mCaster.transform.position, Vector3.zero, GetDuration(), "Power", GetDuration(), false).gameObject;
			}

			m_HyperKickProjectile = m_ProjectileFXGO.GetComponent<HyperKickProjectile>();
			// The projectile aims at the object that was hit, which must carry an EnemyController.
			m_HyperKickProjectile.Init(mCaster, mTypedPowerData, a_HitableObject);
		}
	}

	private void SetWeaponFX() {
		Vector3 weaponBoneVec = mCaster.GetWeaponBone().position;
		
		float duration = GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules;
		
		m_WeaponFXGO = MonoSingleton<FXManager>.Instance.PlayFX(
			m_WeaponFX,
			weaponBoneVec,
			Vector3.zero,
			duration,
			"Power",
			GetDuration(),
			mTypedPowerData.m_WantDissolveSpawnIn
		).gameObject;

		// Parenting to the weapon bone and zeroing the local transform keeps the glow on the
		// weapon as it swings.
		m_WeaponFXGO.transform.parent = mCaster.GetWeaponBone().transform;
		m_WeaponFXGO.transform.localPosition = Vector3.zero;
		m_WeaponFXGO.transform.localEulerAngles = Vector3.zero;

		// Aaron's glow skips the MeleeWeaponTrail, both here and when coloring.
		if (mCaster.GetKnightType() != EKnightType.Aaron)	{
			m_WeaponFXGO.GetComponent<MeleeWeaponTrail>().enabled = true;
		}

		SetWeaponFXColor();
	}

	private void InitWeapon() {
		// Knight types not listed leave m_WeaponFX at its previous value.
		switch (mCaster.GetKnightType()) {
			case EKnightType.Clay :
				m_WeaponFX = EFX.CLAY_YELLOW_WEAPON_GLOW;
				break;
			
			case EKnightType.Macy :
				m_WeaponFX = EFX.MACY_YELLOW_WEAPON_GLOW;
				break;
			
			case EKnightType.Aaron :
				m_WeaponFX = EFX.AARON_YELLOW_WEAPON_GLOW;
				break;
			
			case EKnightType.Lance :
				m_WeaponFX = EFX.LANCE_YELLOW_WEAPON_GLOW;
				break;
			
			case EKnightType.Axl :
				m_WeaponFX = EFX.AXL_YELLOW_WEAPON_GLOW;
				break;
		}
	}

	private void SetWeaponFXColor() {
		m_ParticleSystems = m_WeaponFXGO.GetComponentsInChildren<ParticleSystem>();
		
		if (mCaster.GetKnightType() != EKnightType.Aaron) {
			MeleeWeaponTrail _meleeWeaponTrail = m_WeaponFXGO.GetComponent<MeleeWeaponTrail>();
			Color[] _colors = _meleeWeaponTrail._colors;

			// Every trail color, and the start color of every child particle system, is set to
			// m_WeaponFXColor, which is red by default.
			for (int i = 0; i < _colors.Length; i++) {
				_colors[i] = mTypedPowerData.m_WeaponFXColor;
			}

			_meleeWeaponTrail._colors = _colors;
		}

		for (int i = 0; i < m_ParticleSystems.Length; i++) {
			m_ParticleSystems[i].startColor = mTypedPowerData.m_WeaponFXColor;
		}
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled) {
		base.ManagePowerDone(a_IsPowerCanceled);
		mCaster.OnHitEnemy -= OnAttack;
		m_LoopingSFX.Stop();
		OnPowerDone();
	}
}
