/*
 * Unleashing attaches an activation FX and a 3D sound to the caster, then spawns wasps one at a
 * time every m_WaspSpawnRate seconds up to m_MaxProjectileCount. Each wasp gets an unpoisoned
 * enemy in range if there is one, otherwise a random enemy, or no target; a wasp without a target
 * keeps asking through OnEnemyRequest. When a wasp arrives, OnAttackEnemy stops it, plays an
 * explosion, applies a hit and sometimes poison. Spent wasps stay in m_ProjectileList until
 * ManagePowerDone stops everything. A cancel pools all FX at once; a normal finish waits for the
 * particles to fade before pooling.
 */
using FrimaEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaspMissilePower : Power
{
    private const float COMPLETE_REVOLUTION = 360.0f;
    private const string WAIT_UNTIL_DONE = "WaitUntilDone";
    private const string WAIT_SPAWN_PROJECTILE = "WaitSpawnProjectile";
    private const float WASP_LIFETIME = 10.0f;
    /// <summary>
    /// Passed as the last argument to PlayFX for every wasp spawned.
    /// </summary>
    private const float WASP_FADETIME = 7.0f;

    private WaspMissileData m_TypedPowerData;

    private List<Wasp> m_ProjectileList;
    private GameObject m_Activate;
    private bool m_AlreadyFade;
    AudioSource m_AudioSource;

    public override void Cast()
    {
        m_TypedPowerData = PowerUtil.GetPowerData(EPower.WASP_MISSILE) as WaspMissileData;
        SetPowerData(m_TypedPowerData);
        mCaster.CastPower(EPower.WASP_MISSILE, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        m_Activate = MonoSingleton<FXManager>.Instance.PlayFX(
            m_TypedPowerData.m_FXActivate, mCaster.transform.position,
             Vector3.zero, 0, "Power").gameObject;
        m_Activate.transform.SetParent(mCaster.transform);
        m_AudioSource = MonoSingleton<GameAudioManager>.Instance.Play3DSound("Activate", mCaster.transform.position, 1.0f, 500.0f, 1.0f);
       

     

        // A fresh list on each unleash, so the cap counts only this cast's wasps.
        m_ProjectileList = new List<Wasp>();
        SpawnProjectile();
    }

    private IEnumerator WaitSpawnProjectile()
    {
        // The cap is checked before waiting: with a cap of 8 and a 2 s rate, the 8th wasp appears
        // at 14 s and the next pass ends without waiting, which stops the chain.
        if (m_ProjectileList.Count < m_TypedPowerData.m_MaxProjectileCount)
        {
            float time = 0;
            while (time < m_TypedPowerData.m_WaspSpawnRate)
            {
                time += Time.deltaTime;
                yield return 0;
            }
            SpawnProjectile();
        }
    }

    private void SpawnProjectile()
    {
        GameObject l_WaspGameObject = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_FXWasp, 0, "Power", WASP_FADETIME).gameObject;
        Wasp l_Wasp = l_WaspGameObject.GetComponent<Wasp>();
       
        Vector3 l_PositionOffset = Vector3.zero;

        // Each axis uses its own random angle and its own random radius between the min and max
        // offsets (2 to 4 by default).
        l_PositionOffset.x = Mathf.Cos(UnityEngine.Random.Range(0, COMPLETE_REVOLUTION)) * UnityEngine.Random.Range(m_TypedPowerData.m_ProjectilMinDistanceOffset, m_TypedPowerData.m_ProjectilMaxDistanceOffset);
        l_PositionOffset.y = Mathf.Sin(UnityEngine.Random.Range(0, COMPLETE_REVOLUTION)) * UnityEngine.Random.Range(m_TypedPowerData.m_ProjectilMinDistanceOffset, m_TypedPowerData.m_ProjectilMaxDistanceOffset);

        // Handlers are attached before Init because Init may start FollowCaster, whose first pass
        // raises OnEnemyRequest during the Init call.
        l_Wasp.OnEnemyRequest += OnEnemyRequest;
        l_Wasp.OnAttackEnemy += OnAttackEnemy;
        m_ProjectileList.Add(l_Wasp);
        l_Wasp.Init(mCaster, GetNearestEnemy(), m_TypedPowerData, l_PositionOffset);
        // Restarting by name keeps exactly one spawn timer running; it ends when the cap is
        // reached or when ManagePowerDone stops all coroutines.
        StopCoroutine(WAIT_SPAWN_PROJECTILE);
        StartCoroutine(WAIT_SPAWN_PROJECTILE);
    }

    private void OnEnemyRequest(Wasp a_Projectile)
    {
        CharacterController l_Enemy = GetNearestEnemy();

        if (l_Enemy != null)
        {
            // Unsubscribing first means a wasp that already has a target never asks again, even
            // for a single extra frame.
            a_Projectile.OnEnemyRequest -= OnEnemyRequest;
            a_Projectile.SetEnemy(l_Enemy);
        }
    }

    private void OnAttackEnemy(CharacterController a_Enemy, Wasp a_Projectile)
    {
        // The wasp's coroutines and emitters are stopped, but it stays in the list, so it is
        // pooled later with the rest.
        StopProjectile(a_Projectile);
        MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_FXExplosion, a_Enemy.transform.position, Vector3.zero, m_TypedPowerData.m_ExplosionDuration, "Power");

        AddHit(a_Enemy);

        // GetEffect scales the base chance by the power color before the roll against 0 to 1.
        if (UnityEngine.Random.Range(0, 1f) <= PowerUtil.GetEffect(m_TypedPowerData.m_PoisonChanceToApplied, m_TypedPowerData.PowerColor))
        {
            AddPoisonEffect(a_Enemy);
        }
    }

    private void AddHit(CharacterController a_Enemy)
    {
        HitData aHitData = new HitData(GetDamage(m_TypedPowerData.m_FlatBaseDamage, m_TypedPowerData.m_AttackPowerPercent), mCaster, m_TypedPowerData.PowerColor);
        aHitData.HitFX = m_TypedPowerData.m_FXExplosion;
        aHitData.HitSoundName = "Explosion";
        aHitData.FxPoolName = "Power";
        aHitData.HitStrength = EHitStrength.MIN;
        a_Enemy.ReceiveHit(aHitData);
    }

    private void AddPoisonEffect(CharacterController a_Enemy)
    {
        PoisonEffect l_PoisonEffect = a_Enemy.GetComponent<PoisonEffect>();

        if (l_PoisonEffect != null)
        {
            // Poison from this same caster is reset rather than stacked; poison from a different
            // caster leads to a second effect being added.
            if(l_PoisonEffect.Caster == mCaster)
            {
                l_PoisonEffect.Reset();
                return;
            }            
        }
        // If AddStatusEffect returns null, no poison is applied and the hit still counts.
        l_PoisonEffect = a_Enemy.AddStatusEffect<PoisonEffect>();
        if (l_PoisonEffect != null)
        {
            PoisonStatusData aPoisonData = new PoisonStatusData();
            aPoisonData.HitFrequency = m_TypedPowerData.m_PoisonFrequency;
            aPoisonData.m_Duration = PowerUtil.GetDuration(m_TypedPowerData.m_PoisonDuration, m_TypedPowerData.PowerColor);
            aPoisonData.DamagePerHit = PowerUtil.GetDamage(m_TypedPowerData.m_PoisonDotBaseDamage, m_TypedPowerData.m_PoisonAttakPowerPercent, m_TypedPowerData.PowerColor);
            l_PoisonEffect.Init(aPoisonData);
        }
    }

    /// <summary>
    /// Returns the first enemy in range without a PoisonEffect, in the order CombatEnemyUtil gives
    /// them. If every enemy in range is poisoned, it picks one at random, and it returns null when
    /// none are in range.
    /// </summary>
    private CharacterController GetNearestEnemy()
    {
        List<CharacterController> enemies = CombatEnemyUtil.GetEnemiesInRange(mCaster.transform.position, m_TypedPowerData.m_PowerRange);

        if (enemies.Count == 0)
        {
            return null;
        }

        CharacterController selectedEnemy = null;
        int iEnemies = enemies.Count;
        for (int i = 0; i < iEnemies; i++)
        {
            PoisonEffect poisonEffect = enemies[i].GetComponent<PoisonEffect>();

            if (poisonEffect == null)
            {
                selectedEnemy = enemies[i];
                break;
            }
        }

        // The integer Random.Range excludes its upper bound, so the index always lands inside the
        // list.
        return selectedEnemy != null ? selectedEnemy : enemies[UnityEngine.Random.Range(0, enemies.Count)];
    }

    private void StopProjectile(Wasp a_Projectile)
    {
        a_Projectile.OnEnemyRequest -= OnEnemyRequest;
        a_Projectile.OnAttackEnemy -= OnAttackEnemy;
        a_Projectile.StopAllCoroutines();
        MonoSingleton<FXManager>.Instance.StopParticleEmitters(a_Projectile.gameObject);
    }

    private void StopAllProjectile()
    {
        // Wasps that were already stopped are stopped again; removing the handlers twice has no
        // effect.
        int l_TotalCount = m_ProjectileList.Count;

        for (int i = 0; i < l_TotalCount; i++)
        {
            StopProjectile(m_ProjectileList[i]);
        }
    }
    
    private void PoolAllFx()
    {
      // Activation FX and every wasp, spent or not, go back to the "Power" pool.
      MonoSingleton<FXManager>.Instance.AddToPool(m_Activate, "Power");

      int l_TotalCount = m_ProjectileList.Count;
      for (int i = 0; i < l_TotalCount; i++)
      {
          MonoSingleton<FXManager>.Instance.AddToPool(m_ProjectileList[i].gameObject, "Power");
      }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);
        // m_AudioSource is set in UnleashPower, so this must not run before it.
        m_AudioSource.Stop();
        // This ends the spawn chain first; WaitUntilDone is started afterwards, so it keeps
        // running.
        StopAllCoroutines();
        StopAllProjectile();

        if (a_IsPowerCanceled)
        {
            PoolAllFx();
            OnPowerDone();
        }
        else
        {
            MonoSingleton<FXManager>.Instance.SetTimeParticleEmitters(m_Activate, 18.0f);
            // Stopping the emitters lets the particles already out fade instead of vanishing;
            // pooling waits for WaitUntilDone.
            MonoSingleton<FXManager>.Instance.StopParticleEmitters(m_Activate);
            StopCoroutine(WAIT_UNTIL_DONE);
            StartCoroutine(WAIT_UNTIL_DONE);
        }
    }

    private IEnumerator WaitUntilDone()
    {
        float time = 0;
        // m_WaitingTimeFadeParticules comes from the shared PowerData; pooling and OnPowerDone
        // happen only after that many seconds.
        while (time <= m_TypedPowerData.m_WaitingTimeFadeParticules)
        {
            time += Time.deltaTime;
            yield return 0;
        }
        PoolAllFx();
        OnPowerDone();
    }
}
