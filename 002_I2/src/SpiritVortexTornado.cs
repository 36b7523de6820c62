/*
 * A FireTornado variant that also releases heal particles from each enemy it touches. Init reads
 * SpiritVortexData, sets speed, hit frequency, damage and a normalised direction, and starts the
 * tornado sound. Enemies flagged BIG are listed for timed hits in ProcessNotSpinningEnemies. All
 * other enemies are listed as spinning and given a TrappedInTornado crowd control. Update plays
 * one healing sound once every spawned particle has gone inactive, and ManageDone releases the
 * crowd control on both lists and stops the tornado sound.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using FrimaEngine;

public class SpiritVortexTornado : FireTornado
{
    private SpiritVortexData m_Data;
    private List<GameObject> m_HealParticles;

    /// <summary>
    /// m_Data stays null until Init runs, and OnHitEnemy ignores every hit while it is null.
    /// </summary>
    public override void Init(Vector3 aDirection, CharacterController aCaster)
    {
        m_Caster = aCaster;
        m_Data = PowerUtil.GetPowerData(EPower.SPIRIT_VORTEX) as SpiritVortexData;

        m_Speed = m_Data.m_MoveSpeed;
        m_HitFrequency = m_Data.m_HitFrequency;
        m_Damage = PowerUtil.GetDamage(m_Data.m_HitFlatBaseDamage, m_Data.m_HitAttackPowerPercent, m_Data.PowerColor);
        // Normalised so only the heading is kept.
        aDirection.Normalize();
        m_Direction = aDirection;

        GetNextTarget();

        m_HealParticles = new List<GameObject>();
        MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("SpiritVortex_Tornado", 1, 0f, 0f);
    }

    protected override void Update()
    {
        base.Update();
        // Returns early while any particle is still active, so the sound waits for the whole batch
        // to finish.
        if (m_HealParticles != null)
        {
            for (int i = 0; i < m_HealParticles.Count; i++)
            {
                if (m_HealParticles[i].activeInHierarchy)
                {
                    return;
                }
            }

            // Clearing the list after playing makes the sound fire once per batch rather than
            // every frame.
            if (m_HealParticles.Count > 0)
            {
                MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("Healing_Sound", 1, 0f, 0f);
                m_HealParticles.Clear();
            }
        }
    }

    protected override void OnHitEnemy(GameObject aEnemy)
    {
        if (m_Data != null)
        {
            EnemyController enemy = aEnemy.GetComponent<EnemyController>();
            if (enemy != null)
            {
                Vector3 healingPos = aEnemy.transform.position;
                // Particles start at a fixed height of 1, whatever the enemy's own height.
                healingPos.y = 1f;
                // With zero particles the method returns here, so the enemy is neither listed nor
                // crowd controlled. This also keeps the division below from dividing by zero.
                if (m_Data.m_NbHealingParticules == 0)
                {
                    return;
                }
                
                for (int i = 0; i < m_Data.m_NbHealingParticules; i++)
                {
                    GameObject healingParticule = MonoSingleton<FXManager>.Instance.PlayFX(
                        m_Data.m_FX_SpiritVortexHealingParticules, healingPos, Vector3.forward,
                        20f, FXManager.POOL_NAME_POWER).gameObject;

                    int amount = PowerUtil.GetDamage(m_Data.m_HitFlatBaseDamage, m_Data.m_HitAttackPowerPercent, m_Data.PowerColor);
                    float effectValueFromItems = PowerUtil.GetEffect(m_Data.m_HealPercentage, m_Data.PowerColor);
                    // Example: an amount of 200 and an effect of 0.2 give 40, which splits over 5
                    // particles as 8 each. Any value that rounds down to 0 is raised to 1.
                    int healingValue = (int)(amount * effectValueFromItems) / m_Data.m_NbHealingParticules;
                    if (healingValue == 0)
                    {
                        healingValue = 1;
                    }
                    healingParticule.GetComponent<BladeOfBraveryHealParticle>().Init(
                        aEnemy.gameObject, m_Caster, new HealEffectData(healingValue), "BladeOfBravery_Heal_SFX");
                    m_HealParticles.Add(healingParticule);
                }
                
                // BIG enemies are never trapped; each one is recorded once for the timed hits.
                if (FlagHelper.ContainsFlag((int)enemy.GetEnemyData().TargetType, (int)ETargetType.BIG))
                {
                    if (!m_NotSpinningEnemyList.Contains(enemy)) m_NotSpinningEnemyList.Add(enemy);
                }
                else if (!m_SpinningEnemyList.Contains(enemy))
                {
                    m_SpinningEnemyList.Add(enemy);

                    // The crowd control receives this tornado's transform, the hit interval scaled
                    // by power color, the damage and the caster.
                    enemy.GetCrowdControlled(new CrowdControlledInfo("TrappedInTornado", typeof(TrappedInTornadoBehavior), ECrowdControlPriority.MAX, new object[] {transform, PowerUtil.GetEffect(m_Data.m_HitFrequency, m_Data.PowerColor), m_Damage, m_Caster}));
                }
            }
        }
    }

    protected override void ProcessNotSpinningEnemies()
    {
        // m_HitFrequency doubles as a countdown. After each volley it resets to the data interval
        // scaled by power color.
        m_HitFrequency -= Time.deltaTime;
        if (m_HitFrequency <= 0)
        {
            for (int i = 0; i < m_NotSpinningEnemyList.Count; i++)
            {
                if (m_NotSpinningEnemyList[i] == null)
                {
                    m_NotSpinningEnemyList.RemoveAt(i);
                    // Decrementing i after RemoveAt keeps the next entry from being skipped.
                    i--;
                }
                else
                {
                    m_NotSpinningEnemyList[i].ReceiveHit(new HitData(m_Damage, m_Caster));
                }
            }

            m_HitFrequency = PowerUtil.GetEffect(m_Data.m_HitFrequency, m_Data.PowerColor);
        }
    }

    protected override void ManageDone()
    {
        // Releases using the same id given in OnHitEnemy. Enemies in the BIG list are released
        // too, even though they never received it.
        foreach (var enemy in m_SpinningEnemyList)
        {
            enemy.ReleaseCrowdControl("TrappedInTornado");
        }

        foreach (var enemy in m_NotSpinningEnemyList)
        {
            enemy.ReleaseCrowdControl("TrappedInTornado");
        }

        MonoSingleton<FrimaEngine.AudioManager>.Instance.StopSound("SpiritVortex_Tornado");
        base.ManageDone();
    }
}
