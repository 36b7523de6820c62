/*
 * Casts thundershock. After the cast callback, a coroutine flashes the screen white, confuses
 * every living enemy, and gives the controlled knight a weapon-damage status effect. It then fades
 * the screen back and reports the power done. All the timing lives in WaitAndContinueSequence,
 * which ends by calling OnPowerDone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;
public class ThundershockPower : Power
{
	private ThundershockData mTypedPowerData;

	private List<CharacterController> m_EnemyList;

	public ThundershockPower()
	{
	}

	public override void Cast()
	{
		this.mTypedPowerData = (PowerUtil.GetPowerData(EPower.THUNDERSHOCK) as ThundershockData);
		base.SetPowerData(this.mTypedPowerData);
		this.mCaster.CastPower(EPower.THUNDERSHOCK, new Action(this.UnleashPower), null);
	}

	public override void UnleashPower()
	{
		MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("Power_Thundershock", 1f, 0f, 0f);
		// The FX lasts 3 seconds, independent of the power's duration.
		MonoSingleton<FXManager>.Instance.PlayFX(EFX.THUNDERSHOCK, base.transform.position, Vector3.right, 3f, "Power", -1f);
		base.StartCoroutine(this.WaitAndContinueSequence());
	}

	private IEnumerator WaitAndContinueSequence()
	{
		yield return new WaitForSeconds(0.5f);
		// The fader is a widget screen loaded asynchronously, so the coroutine waits for the load
		// before using it.
		Coroutine<UIScreen> screenLoader = MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.GameFader, null);
		yield return screenLoader.coroutine;
		ScreenFader faderScreen = screenLoader.Value as ScreenFader;
		faderScreen.SetColor(Color.white);
		// The wait that follows matches this 0.3-second fade, so enemies are confused once the
		// screen is fully white.
		faderScreen.FadeScreen(1f, 0.3f);
		yield return new WaitForSeconds(0.3f);
		this.m_EnemyList = MonoSingleton<CombatManager>.Instance.GetEnemyList();
		int i = 0;
		while (i < this.m_EnemyList.Count)
		{
			// Dead enemies are skipped, so only living ones get the crowd-control behaviour.
			if (!this.m_EnemyList[i].IsDead())
			{
				// The behaviour gets the power duration and the blind icon FX as constructor
				// arguments, with BLIND priority.
				this.m_EnemyList[i].GetCrowdControlled(new CrowdControlledInfo("Confused", typeof(ConfusedBehaviour), ECrowdControlPriority.BLIND, new object[]
				{
					base.GetDuration(),
					EFX.BLIND_ICON
				}));
			}
			i++;
		}
		KnightController knightRef = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
		ThundershockEffect effect = knightRef.AddStatusEffect<ThundershockEffect>(false);
		if (effect != null)
		{
			ThundershockEffectData thundershockEffectData = new ThundershockEffectData();
			// Other knight types leave the effect's FX at its default.
			if (knightRef.GetKnightType() == EKnightType.Aaron)
			{
				thundershockEffectData.m_FX = this.mTypedPowerData.m_AaronFX;
			}
			thundershockEffectData.m_Duration = base.GetDuration();
			thundershockEffectData.m_StatusClass = typeof(ThundershockEffect);
			thundershockEffectData.m_BaseFlatDamage = this.mTypedPowerData.m_WeaponDamageModifierFlatBaseDamage;
			// The percent value goes through GetEffect, and the flat base damage is copied
			// unchanged.
			thundershockEffectData.m_WeaponDamageModifier = base.GetEffect(this.mTypedPowerData.WeaponDamageModifier_AttackPowerPercent);
			thundershockEffectData.m_Target = knightRef;
			thundershockEffectData.m_PowerColor = this.mTypedPowerData.PowerColor;
			ThundershockEffectData aData = thundershockEffectData;
			effect.Init(aData);
		}
		// The white screen holds for 0.25 seconds after the effects are applied, then fades out
		// over 0.75 seconds.
		yield return new WaitForSeconds(0.25f);
		faderScreen.FadeScreen(0f, 0.75f);
		yield return new WaitForSeconds(0.5f);
		// The widget is hidden 0.5 seconds into the fade-out, and then completion is reported.
		MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(faderScreen);
		base.OnPowerDone();
		yield break;
	}
}
