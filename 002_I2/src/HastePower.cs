/*
 * Runs Haste. Cast loads the data, starts the cast, and remembers the knight's weapon trail and
 * its current material so they can be restored. UnleashPower starts a looping sound and adds a
 * HasteEffect, whose duration and speed multiplier come from the power data, then swaps in the
 * haste trail material. ManagePowerDone stops the loop, puts the original material back and
 * deactivates the trail.
 */
using UnityEngine;
using FrimaEngine;

public class HastePower : Power {
	private HasteData m_PowerData;
	private Material m_OriginalMat;
	private GameObject m_WeaponTrail;
	private AudioSource m_MagicLoopSfx;

	public override void Cast() {
		m_PowerData = PowerUtil.GetPowerData(EPower.HASTE) as HasteData;
		SetPowerData(m_PowerData);
		mCaster.CastPower(EPower.HASTE, UnleashPower);

		// Fetched at cast time; a knight without a trail skips both the material swap and its
		// restore.
		m_WeaponTrail = mCaster.KnightVisualRef.m_WeaponTrail;

		if (m_WeaponTrail != null)
		{
			m_OriginalMat = m_WeaponTrail.GetComponent<MeleeWeaponTrail>().TrailMaterial;
		}
	}

	public override void UnleashPower() 
	{
		base.UnleashPower();
		m_MagicLoopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_PowerData.m_MagicLoopSfxLinkage, 1);
		MonoSingleton<AudioManager>.Instance.PlaySound("Power_Haste", 1.0f, 0.0f, 0.0f);

		// Fetch self implemented data.
		HasteData hasteData = PowerUtil.GetPowerData(EPower.HASTE) as HasteData;

		// Activate Effect : the Effect creation will trigger the Statistic module.
		HasteEffect hasteEffect = mCaster.AddStatusEffect<HasteEffect>();
		AddWeaponFX();

		// AddStatusEffect may return null, and then no effect is configured, while the sound and
		// trail change still happen.
		if(hasteEffect != null) {
			HasteEffectData hasteEffectData = new HasteEffectData();

			// Setup the effect.
			hasteEffectData.m_Duration = GetDuration();
			hasteEffectData.m_SpeedMultiplier = GetEffect(hasteData.MoveSpeedMultiplier);
			hasteEffectData.m_Target = this.mCaster;

			hasteEffect.Init(hasteEffectData);

		}
	}

	private void AddWeaponFX()
	{
		if (m_WeaponTrail != null)
		{
			MeleeWeaponTrail _meleeWeaponTrail = m_WeaponTrail.GetComponent<MeleeWeaponTrail>();
			_meleeWeaponTrail.TrailMaterial = m_PowerData.m_WeaponMaterial;
			_meleeWeaponTrail.gameObject.SetActive(true);
		}
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled) 
	{
		base.ManagePowerDone(a_IsPowerCanceled);
		m_MagicLoopSfx.Stop();
		m_MagicLoopSfx = null;

		if (m_WeaponTrail != null)
		{
			MeleeWeaponTrail _meleeWeaponTrail = m_WeaponTrail.GetComponent<MeleeWeaponTrail>();
			_meleeWeaponTrail.TrailMaterial = m_OriginalMat;
			_meleeWeaponTrail.gameObject.SetActive(false);
		}

		OnPowerDone();
	}
}
