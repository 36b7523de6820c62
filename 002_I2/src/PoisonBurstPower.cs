/*
 * Places a ring of poison pulses around the caster, and after a delay turns each pulse into a
 * splash that damages and poisons nearby enemies. Cast loads the typed data and hands UnleashPower
 * to the caster as its callback. UnleashPower subscribes to the power events through the base
 * class, plays the activation FX and spawns every pulse at once. Each pulse runs its own
 * SpawnSplash coroutine. ManagePowerDone stops all coroutines, so a splash that is still waiting
 * deals no damage, and then destroys the component.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

using FrimaEngine;
using System;

public class PoisonBurstPower : Power
{
    private const float EXPLOSION_DMG_DELAY = 1.5f;

    private PoisonBurstData m_TypedPowerData;

    private Vector3 m_BaseScale;

	public override void Cast()
    {
        m_TypedPowerData = PowerUtil.GetPowerData(EPower.POISON_BURST) as PoisonBurstData;
        SetPowerData(m_TypedPowerData);

        mCaster.CastPower(EPower.POISON_BURST, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        MonoSingleton<GameAudioManager>.Instance.Play2DSound("Activate", 1.0f);
        MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_FXActivate, mCaster.transform.position, Vector3.zero, 5.0f, "Power");

        SpawnAllPulse();
    }

    private void SpawnAllPulse()
    {
        // Spaces the pulses evenly around a full circle: with m_NbPulses of 5 this is 2π/5 ≈ 1.257
        // rad (72°), and with 0 the loop below spawns nothing.
        float angle = Mathf.PI * 2.0f / m_TypedPowerData.m_NbPulses;
        float offsetAngle = UnityEngine.Random.Range(0, angle); // So each poison burst is unique, an offset is applied on each start

        MonoSingleton<GameAudioManager>.Instance.Play2DSound("SpawnPulse", 1.0f);

        for(int i = 0; i < m_TypedPowerData.m_NbPulses; ++i)
        {
            // Compute the pulse pos
            Vector3 pulsePos = new Vector3(Mathf.Cos(angle * i + offsetAngle), 0, Mathf.Sin(angle * i + offsetAngle));
            // Cos and Sin give a unit point on the XZ plane, and scaling then offsetting puts it
            // m_PulseRadius from the caster. For example, radius 3 at a total angle of 0 gives the
            // caster position + (3, 0, 0).
            pulsePos *= m_TypedPowerData.m_PulseRadius;
            pulsePos += mCaster.transform.position;

            MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_FXPulse, pulsePos, Vector3.zero, 5.0f, "Power");

            StartCoroutine(SpawnSplash(pulsePos));
        }
    }

    private IEnumerator SpawnSplash(Vector3 aPulsePosition)
    {
        Vector3 spawnPos = aPulsePosition;
        yield return new WaitForSeconds(m_TypedPowerData.m_TimeBeforeSplash);

        GameObject temp = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_FXSplash, spawnPos, Vector3.zero, GetDuration(), "Power").gameObject;
        m_BaseScale = temp.transform.localScale;
        // EXPLOSION_DMG_DELAY doubles as a scale factor here, so the splash shows 1.5 times larger
        // during the damage wait; m_BaseScale is used to restore it afterwards.
        temp.transform.localScale *= EXPLOSION_DMG_DELAY;

        MonoSingleton<GameAudioManager>.Instance.Play2DSound("Splash", 1.0f);

        yield return new WaitForSeconds(EXPLOSION_DMG_DELAY);

        // Enemies are gathered around the pulse position only after the 1.5 s wait, so only those
        // inside m_ExplosionRadius at that moment are hit and poisoned.
        List<CharacterController> ennemies = CombatEnemyUtil.GetEnemiesInRange(aPulsePosition, m_TypedPowerData.m_ExplosionRadius);
        for(int i = 0; i < ennemies.Count; ++i)
        {
            var hit = new HitData(GetDamage(m_TypedPowerData.m_ExplosionFlatBaseDamage, m_TypedPowerData.m_ExplosionAttackPowerPercent), mCaster, m_TypedPowerData.PowerColor);
            hit.HitStrength = EHitStrength.MEDIUM;
            ennemies[i].ReceiveHit(hit);

            // add poison for those mobs
            float poisonDuration = GetEffect(m_TypedPowerData.m_PoisonDuration);
            // Both debuffs share one duration, scaled by GetEffect from m_PoisonDuration. When
            // AddStatusEffect returns null, that debuff is simply skipped.
            ChangeGlobalSpeedEffect speedEffect = ennemies[i].AddStatusEffect<ChangeGlobalSpeedEffect>();
            if(speedEffect != null)
            {
                var data = new ChangeGlobalSpeedEffectData();
                // Negated, so the default 20 becomes a speed multiplier of -20.
                data.m_SpeedMultiplier = -m_TypedPowerData.m_SpeedModifierAttackPowerPercent;
                data.m_Duration = poisonDuration;
                data.m_Caster = mCaster.gameObject;
                data.m_Color = Color.green;
                data.m_StatusClass = typeof(ChangeGlobalSpeedEffect);
                speedEffect.Init(data);
            }

            DamageDealtModifier dmgModEffect = ennemies[i].AddStatusEffect<DamageDealtModifier>();
            if(dmgModEffect != null)
            {
                var data = new DamageDealtModifierEffectData();
                data.DamageMultiplier = m_TypedPowerData.m_AttackModifierAttackPowerPercent;
                data.m_Duration = poisonDuration;
                data.m_StatusClass = typeof(DamageDealtModifier);
                dmgModEffect.Init(data);

                // The poison FX plays only when the damage modifier was added. It is parented to
                // the overhead transform so it follows the enemy for poisonDuration.
                GameObject poisonFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.POISON_STATE, ennemies[i].VisualReference.OverheadTransform.position, Vector3.zero, poisonDuration, "CombatGeneric").gameObject;
                poisonFX.transform.SetParent(ennemies[i].VisualReference.OverheadTransform);
            }
        }

        temp.transform.localScale = m_BaseScale;

        yield return null;
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);

        StopAllCoroutines();
        
        OnPowerDone();
    }
}
