/*
 * Runs the Flame Wreck power. Cast loads FlameWreckData, hands UnleashPower to the caster as the
 * callback, then Init picks the weapon effect for the caster's knight type and subscribes OnAttack
 * to the caster's OnHitEnemy event. UnleashPower plays the cast sound, spawns the aura, hammer and
 * weapon effects attached to the caster, and adds two status effects: one raises damage dealt and
 * one changes melee hit visuals. Each enemy hit then plays a hit sound and replays the hammer
 * animation. ManagePowerDone unsubscribes, turns the trails off, restores Aaron's projectile
 * effect and finishes with OnPowerDone.
 */
using UnityEngine;

using FrimaEngine;

public class FlameWreckPower : Power
{
	private const string POWER_SOUND = "Power_FlameWreck";
	private const string HIT_SOUND = "FlameWreck_Hit";

	FlameWreckData m_PowerData;

	/// <summary>
	/// Chosen by SetCurrentKnightFX during Init and spawned by AddWeaponFX, so Init must have run
	/// before UnleashPower reaches AddWeaponFX.
	/// </summary>
	RData m_CurrentWeapFX;
	RData m_BaseArrowFX;
	GameObject m_AuraFXGO;
	GameObject m_WeaponFXGO;
	GameObject m_HammerFXGO;
	//----------
	// Functions
	//----------
	public override void Cast()
	{
		m_PowerData = PowerUtil.GetPowerData(EPower.FLAME_WRECK) as FlameWreckData;
		SetPowerData(m_PowerData);
		mCaster.CastPower(EPower.FLAME_WRECK, UnleashPower);
		Init();		
	}

	public override void UnleashPower()
	{		
		base.UnleashPower();
		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(POWER_SOUND, mCaster.transform);

		AddAuraFX();
		AddHammerFX();
		AddWeaponFX();
		SetFireDamageStatus();
	}

	private void SetCurrentKnightFX()
	{
		// A knight type with no case here leaves m_CurrentWeapFX at whatever it held before.
		switch(mCaster.GetKnightType())
		{
			case EKnightType.Clay:
				m_CurrentWeapFX = m_PowerData.m_ClayWeapFX;
				break;
			case EKnightType.Macy:
				m_CurrentWeapFX = m_PowerData.m_MacyWeapFX;
				break;
			case EKnightType.Aaron:
				m_CurrentWeapFX = m_PowerData.m_AaronWeapFX;
				AaronCharacterController a = mCaster as AaronCharacterController;
				// Aaron also swaps his projectile effect for the fireball from the "Power" pool;
				// ManagePowerDone undoes this with ResetAaronProjectileFX.
				a.ChangeAaronProjectileFX(m_PowerData.m_FireBallFX, "Power");
				break;
			case EKnightType.Lance:
				m_CurrentWeapFX = m_PowerData.m_LanceWeapFX;
				break;

			case EKnightType.Axl:
				m_CurrentWeapFX = m_PowerData.m_AxelWeapFX;
				break;
		}
	}

	private void Init()
	{
		SetCurrentKnightFX();
		// This subscription is removed in ManagePowerDone, and OnAttack stops firing only then.
		mCaster.OnHitEnemy += OnAttack;
	}

	private void SetFireDamageStatus()
	{
		// Both the damage multiplier and the flat bonus come from the power data and last for
		// GetDuration(); m_ImpactFX is shared with the hit-visual status in AddWeaponFX.
		DamageDealtModifier	damageModifier = mCaster.AddStatusEffect<DamageDealtModifier>();
		DamageDealtModifierEffectData data = new DamageDealtModifierEffectData();
		data.m_Duration = GetDuration();
		data.m_FX = m_PowerData.m_ImpactFX;
		data.m_pool = "Power";
		data.DamageMultiplier = m_PowerData.m_AttackPowerPercent;
		data.m_FlatDamage = m_PowerData.m_FlatDamage;
		data.m_StatusClass = typeof(DamageDealtModifier);
		damageModifier.Init(data);
	}
	

	private void AddWeaponFX()
	{
		// The fourth argument adds the fade wait to the power duration. For example, a 10 s power
		// with m_WaitingTimeFadeParticules of 1.5 gives 11.5.
		m_WeaponFXGO = MonoSingleton<FXManager>.Instance.PlayFX(m_CurrentWeapFX,
			mCaster.GetWeaponBone().position,
			Vector3.zero,
			GetDuration() + m_PowerData.m_WaitingTimeFadeParticules,
			"Power",
			GetDuration(),
			m_PowerData.m_WantDissolveSpawnIn).gameObject;
		// After reparenting, local position and rotation are zeroed so the effect sits exactly on
		// the weapon bone and follows it, whatever spawn position was used.
		m_WeaponFXGO.transform.parent = mCaster.GetWeaponBone().transform;
		m_WeaponFXGO.transform.localPosition = Vector3.zero;
		m_WeaponFXGO.transform.localEulerAngles = Vector3.zero;
		// The trail is switched on here and switched off again in ManagePowerDone.
		m_WeaponFXGO.GetComponent<MeleeWeaponTrail>().enabled = true;

		MeleeHitVisualModifier hitVisualStatus = mCaster.AddStatusEffect<MeleeHitVisualModifier>();
		MeleeHitVisualModifierEffectData data = new MeleeHitVisualModifierEffectData();
		data.m_Caster = mCaster.gameObject;
		data.m_Duration = GetDuration();
		data.VisualFX = m_PowerData.m_ImpactFX;
		data.PoolName = "Power";
		data.m_StatusClass = typeof(MeleeHitVisualModifier);
		hitVisualStatus.Init(data);
	}

	private void AddHammerFX()
	{
		m_HammerFXGO = MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_HammerFX,
			mCaster.transform.position,
			Vector3.zero,
			GetDuration() + m_PowerData.m_WaitingTimeFadeParticules,
			"Power",
			GetDuration(),
			m_PowerData.m_WantDissolveSpawnIn).gameObject;
		m_HammerFXGO.GetComponentInChildren<MeleeWeaponTrail>().enabled = true;
		// Assigning transform.parent keeps the world pose, so the copied rotation and spawn
		// position are kept after the hammer is attached to the caster.
		m_HammerFXGO.transform.rotation = mCaster.transform.rotation;
		m_HammerFXGO.transform.parent = mCaster.transform;
	}

	private void AddAuraFX()
	{
		m_AuraFXGO = MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_AuraFX,
			mCaster.transform.position,
			Vector3.zero,
			GetDuration() + m_PowerData.m_WaitingTimeFadeParticules,
			"Power",
			GetDuration(),false).gameObject;
		// The aura keeps its spawn position and follows the caster from then on.
		m_AuraFXGO.transform.parent = mCaster.transform;
	}
	

	/// <summary>
	/// The hit sound is attached to the struck object, and the hammer animation restarts on every
	/// hit while the power is subscribed.
	/// </summary>
	private void OnAttack(GameObject aObj,int aInt)
	{
		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(HIT_SOUND,aObj.transform);
		m_HammerFXGO.GetComponentInChildren<Animation>().Play();
	}

	/// <summary>
	/// Cancelled and normal endings are handled the same way here.
	/// </summary>
	override protected void ManagePowerDone(bool a_IsPowerCanceled)
	{
		base.ManagePowerDone(a_IsPowerCanceled);
		mCaster.OnHitEnemy -= OnAttack;
		m_WeaponFXGO.GetComponent<MeleeWeaponTrail>().enabled = false;
		m_HammerFXGO.GetComponentInChildren<MeleeWeaponTrail>().enabled = false;

		if(mCaster.GetKnightType() == EKnightType.Aaron)
		{
			AaronCharacterController a = mCaster as AaronCharacterController;
			a.ResetAaronProjectileFX();
		}

		OnPowerDone();
	}
}
