/*
 * Pulls nearby enemies toward the cast point, then stuns and damages them. Cast loads the power
 * data and hands UnleashPower to the caster as its callback. UnleashPower plays the charge effect
 * and starts FadeLight. FadeLight waits 2.1 s, then starts StartAttraction, which drags every
 * enemy in range toward the cast point each frame and gives each newly pulled enemy a trail
 * effect. About 0.1 s later, ApplyStunnedEffect ends the pull and stuns and hits the enemies, and
 * the trails fade after a further delay. Update keeps the trails on their enemies until the stun,
 * and ManagePowerDone stops the coroutines and returns every effect to its pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using FrimaEngine;

using UnityEngine;

public class MagnetizePower : Power
{
    private const string NOVA_CHARGE_SFX = "Nova_Charge";
    private const string ENEMY_PULLED_SFX = "Enemy_Pulled";
    private const string MAGNETIZE_HIT_SFX = "Magnetize_Hit_SFX";
    private const string ENNEMY_STUNNED_SFX = "Enemy_Stunned";

    private MagnetizeData m_TypedPowerData;

    private List<GameObject> m_PullTrails;
    private List<CharacterController> m_EnnemiesInRange;
    private List<CharacterController> m_EnnemiesAlreadyPulled;
    /// <summary>
    /// Set by ApplyStunnedEffect; once true, Update stops moving the trails.
    /// </summary>
    private bool m_StopPull_FX = false;

    /// <summary>
    /// Centre of the pull, taken from the activation effect's position when the power is unleashed.
    /// </summary>
    private Vector3 m_CastPosition;

    // Debug
    private float fadeParticulesBeforeEnd = 1.0f;

    private PlayingFX m_ActivateFx;

    public override void Cast()
    {
        m_TypedPowerData = PowerUtil.GetPowerData(EPower.MAGNETIZE) as MagnetizeData;
        SetPowerData(m_TypedPowerData);
        mCaster.CastPower(EPower.MAGNETIZE, UnleashPower);
    }

    void Update()
    {
        if (!m_StopPull_FX && m_EnnemiesInRange != null && m_PullTrails != null)
        {
            int index = 0;
            foreach (var ennemy in m_EnnemiesInRange)
            {
                // Trails are matched to enemies by their position in the in-range list.
                m_PullTrails[index].transform.position = ennemy.transform.position;
                ++index;
            }
        }
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        // Reset on each unleash, so each enemy gets one trail per cast.
        m_EnnemiesAlreadyPulled = new List<CharacterController>();

        AudioManager.Instance.PlaySound(NOVA_CHARGE_SFX);
        m_ActivateFx = FXManager.Instance.PlayFX(
            m_TypedPowerData.m_FX_Activate,
            mCaster.transform.position,
            Vector3.zero,
            m_TypedPowerData.Duration
        );
        m_CastPosition = m_ActivateFx.transform.position;
        // Stopping by name before restarting keeps a repeated unleash from running two sequences
        // at once.
        StopCoroutine("FadeLight");
        StartCoroutine("FadeLight");
    }

    private IEnumerator FadeLight()
    {
        Vector3 aPos = m_ActivateFx.transform.position;

        AudioManager.Instance.StopSound(NOVA_CHARGE_SFX);
        AudioManager.Instance.PlaySound(ENEMY_PULLED_SFX);

        // In seconds: the stun lands 2.2 s after this point, and the pull starts at 2.1 s. The
        // second wait therefore lasts 2.2 − 2.1 = 0.1 s.
        float explosionStartDelay = 2200.0f / 1000.0f;
        float timeBeforeExplosion = 2100.0f / 1000.0f;

        float time = 0.0f;
        while (time < timeBeforeExplosion)
        {
            time += Time.deltaTime;
            yield return 0;
        }

        // Started by name so that ApplyStunnedEffect can stop it with
        // StopCoroutine("StartAttraction").
        StartCoroutine("StartAttraction");

        time = 0.0f;
        while (time < explosionStartDelay - timeBeforeExplosion)
        {
            time += Time.deltaTime;
            yield return 0;
        }

        ApplyStunnedEffect();

        GameAudioManager.Instance.Play3DMusic(MAGNETIZE_HIT_SFX, aPos);
        StartCoroutine("StartFadeParticules");

        AudioManager.Instance.StopSound(ENEMY_PULLED_SFX);
    }

    private IEnumerator StartFadeParticules()
    {
        float time = 0.0f;
        while (time < fadeParticulesBeforeEnd)
        {
            time += Time.deltaTime;
            yield return 0;
        }

        FadeParticules();
    }

    private IEnumerator StartAttraction()
    {
        // Fresh list per pull; ManagePowerDone later pools every entry.
        m_PullTrails = new List<GameObject>();

        while (true)
        {
            // The target set is queried again each frame, so enemies that walk into the radius are
            // pulled as well.
            m_EnnemiesInRange = CombatEnemyUtil.GetEnemiesInRange(
                m_CastPosition,
                m_TypedPowerData.m_AttractionRadius
            );

            foreach (var ennemy in m_EnnemiesInRange)
            {
                // Each frame an enemy moves a fixed m_AttractionForce distance toward the cast
                // point. An enemy already on the point gets a zero direction and stays put.
                var direction = (m_CastPosition - ennemy.transform.position).normalized;

                ennemy.transform.position += direction * m_TypedPowerData.m_AttractionForce;

                if (!m_EnnemiesAlreadyPulled.Contains(ennemy))
                {
                    var newFx = FXManager.Instance.PlayFX(
                        m_TypedPowerData.m_FX_PullTrail,
                        ennemy.transform.position,
                        Vector3.zero
                    );
                    m_PullTrails.Add(newFx.gameObject);
                    m_EnnemiesAlreadyPulled.Add(ennemy);
                }
            }

            yield return null;
        }
    }

    private void ApplyStunnedEffect()
    {
        // The target set is queried once more, so the stun hits whoever is inside the radius at
        // this moment, not everyone who was pulled.
        m_EnnemiesInRange = CombatEnemyUtil.GetEnemiesInRange(
            m_CastPosition,
            m_TypedPowerData.m_AttractionRadius
        );

        StopCoroutine("StartAttraction");

        foreach (var ennemy in m_EnnemiesInRange)
        {
            // The stun is configured only when AddStatusEffect returns an effect. The hit below is
            // dealt either way.
            var effect = ennemy.AddStatusEffect<StunnedEffect>();
            if (effect != null)
            {
                var statusEffectData = new StatusEffectData();
                statusEffectData.m_Duration = PowerUtil.GetDuration(
                    m_TypedPowerData.m_StunnedDuration,
                    m_TypedPowerData.PowerColor
                );
                statusEffectData.m_StatusClass = typeof(StunnedEffect);
                effect.Init(statusEffectData);
            }

            // The attack-power percent grows with the number of enemies hit. For example, a base
            // of 2 plus 0.5 per enemy with 4 enemies passes 2 + 0.5 × 4 = 4.
            HitData hit = new HitData(
                GetDamage(
                    m_TypedPowerData.m_ImpactFlatBaseDamage,
                    m_TypedPowerData.m_ImpactAttackPowerPercent + (m_TypedPowerData.m_ImpactByEnemyPulledPercent * m_EnnemiesInRange.Count)
                ),
                null,
                m_TypedPowerData.PowerColor
            )
            {
                HitStrength = EHitStrength.WEAK,
                IsDirect = false,
                HitSoundName = MAGNETIZE_HIT_SFX,
                FxPoolName = "Power"
            };
            ennemy.ReceiveHit(hit);
        }

        AudioManager.Instance.PlaySound(ENNEMY_STUNNED_SFX);

        m_StopPull_FX = true;
    }

    private void FadeParticules()
    {
        // Only stops emission; the trail objects go back to the pool in ManagePowerDone.
        foreach (var trail in m_PullTrails)
            FXManager.Instance.StopParticleEmitters(trail);
    }

    /// <summary>
    /// Sound names this power declares to its base class.
    /// </summary>
    protected override string[] CreateSfxLinkageList()
    {
        return new string[]
        {
            NOVA_CHARGE_SFX,
            ENEMY_PULLED_SFX,
            MAGNETIZE_HIT_SFX,
            ENNEMY_STUNNED_SFX
        };
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);
        // Stopping the coroutines first keeps any pull or stun from running after the power ends.
        StopAllCoroutines();
        if (m_ActivateFx != null)
        {
            m_ActivateFx.AddToPool();
            // Fields are nulled after pooling so the same effect is not pooled twice and Update
            // stops touching trails.
            m_ActivateFx = null;
        }
        if (m_PullTrails != null)
        {
            foreach (var trail in m_PullTrails)
                FXManager.Instance.AddToPool(trail, PowerUtil.DEFAULT_FX_POOL_NAME);
            m_PullTrails = null;
        }
        OnPowerDone();
    }
}
