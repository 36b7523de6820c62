/*
 * Summons a tentacle creature that repeatedly shocks every targetable enemy. UnleashPower plays a
 * sky glow at the ground point under the screen centre and starts SpawnTentacles. After a 1 s
 * intro the tentacle effect appears, and after another second DoPowerDamage begins ticking every
 * m_AttackFrequence seconds while m_CanAttack holds. Each tick deals red damage and paralyzes the
 * survivors. ManagePowerDone clears m_CanAttack and stops all coroutines.
 */
using System.Collections;
using System.Collections.Generic;

using FrimaEngine;

using UnityEngine;

public class ManowarPower : Power
{
    private const float INTRO_DELAY = 1f;

    private ManowarData mTypedPowerData;

    private GameObject m_TentaclesObject;
    private List<CharacterController> m_Enemies;

    private bool m_CanAttack;

    public override void Cast()
	{
        mTypedPowerData = PowerUtil.GetPowerData(EPower.MANOWAR) as ManowarData;
		SetPowerData(mTypedPowerData);
		mCaster.CastPower(EPower.MANOWAR, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		m_CanAttack = false;
		// The glow lasts the power duration plus the fade wait, so its particles can fade out
		// after the power ends.
		FXManager.Instance.PlayFX(
            mTypedPowerData.m_SkyGlowFX,
            GetWorldPosAtViewportPoint(0.5f, 0.5f),
            Vector3.zero,
            GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules,
            PowerUtil.DEFAULT_FX_POOL_NAME,
            GetDuration());
		StartCoroutine(SpawnTentacles());
	}

	private IEnumerator SpawnTentacles()
	{
		yield return new WaitForSeconds(INTRO_DELAY);

		m_CanAttack = true;

		// The intro delay is subtracted, so the tentacles end together with the power.
		m_TentaclesObject = FXManager.Instance.PlayFX(
            mTypedPowerData.m_ManowarFX,
            GetWorldPosAtViewportPoint(0.5f, 0.5f),
            Vector3.zero,
            GetDuration() - INTRO_DELAY + mTypedPowerData.m_WaitingTimeFadeParticules,
            PowerUtil.DEFAULT_FX_POOL_NAME,
            GetDuration() - INTRO_DELAY
		).gameObject;

		GameAudioManager.Instance.Play3DSound("Manowar_Appear", m_TentaclesObject.transform.position);

		yield return new WaitForSeconds(INTRO_DELAY);

		StartCoroutine(DoPowerDamage());
		StartCoroutine(OnDisappear());
	}

	private IEnumerator DoPowerDamage()
	{
		while (m_CanAttack)
		{
            m_Enemies = CombatEnemyUtil.GetTargetableEnemyList();
            // The damage is computed once per tick and the same hit is shared by all enemies.
            var hitData = new HitData(
                PowerUtil.GetDamage(
                    mTypedPowerData.m_FlatBaseDamage,
                    mTypedPowerData.m_AttackPowerPercent,
                    EPowerColor.RED),
                null,
                EPowerColor.RED);

			GameAudioManager.Instance.Play2DSound("Manowar_hit");
			for (int i = 0; i < m_Enemies.Count; ++i)
			{
				m_TentaclesObject = FXManager.Instance.PlayFX(
                    mTypedPowerData.m_ElectrocuteFX,
                    m_Enemies[i].transform.position,
                    Vector3.zero,
                    aDuration: 1.0f).gameObject;

                m_Enemies[i].ReceiveHit(hitData);
				// ApplyStunEffect
				if (!m_Enemies[i].IsDead())
				{
					// An enemy that already has StopAnimationBehaviour only gets its paralysis
					// refreshed. Otherwise it gets a white status tint and a new animation-stop
					// crowd control, both lasting the scaled paralyze duration.
					StopAnimationBehaviour effect = m_Enemies[i].GetComponent<StopAnimationBehaviour>();
					StatusEffect colorEffect = m_Enemies[i].GetComponent<StatusEffect>();
					// The tint is refreshed only when this caster applied it.
					if (colorEffect != null && this.mCaster == colorEffect.Caster)
					{
						colorEffect.Reset();
					}

					if (effect != null)
					{
						effect.Reset();
					}
					else
					{
						colorEffect = m_Enemies[i].AddStatusEffect<StatusEffect>();
						if (colorEffect != null)
						{
							var statusEffectData = new StatusEffectData();
							statusEffectData.m_Duration = GetEffect(mTypedPowerData.m_ParalyzeDuration);
							statusEffectData.m_Color = Color.white;
							colorEffect.Init(statusEffectData);
						}

						m_Enemies[i].GetCrowdControlled(new CrowdControlledInfo(
							"AnimationStopped",
							typeof(StopAnimationBehaviour),
							ECrowdControlPriority.ANIMATION_STOPPED,
							new object[]{ GetEffect(mTypedPowerData.m_ParalyzeDuration), EFX.STUNNED_FX }));
					}
				}
			}
			yield return new WaitForSeconds(mTypedPowerData.m_AttackFrequence);
		}
	}

	/// <summary>
	/// Casts a camera ray through the viewport point and returns where it meets the y = 0 ground
	/// plane. (0.5, 0.5) is the screen centre.
	/// </summary>
	private Vector3 GetWorldPosAtViewportPoint(float vx, float vy)
	{
		Ray l_Ray = CombatManager.Instance.GetCamera.ViewportPointToRay(new Vector3(vx, vy, 0));
		Plane ground = new Plane(Vector3.up, Vector3.zero);
		float rayDistance;
		ground.Raycast(l_Ray, out rayDistance);
		return l_Ray.GetPoint(rayDistance);
	}

	private IEnumerator OnDisappear()
	{
		// Fixed 6 s after damage begins, regardless of the power's duration.
		yield return new WaitForSeconds(6.0f);
		GameAudioManager.Instance.Play2DSound("Manowar_Disappear");
	}

    protected override string[] CreateSfxLinkageList()
    {
        return new string[]
        {
            "Manowar_Appear",
            "Manowar_Disappear"
        };
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);
        m_CanAttack = false;
        StopAllCoroutines();
        OnPowerDone();
    }
}
