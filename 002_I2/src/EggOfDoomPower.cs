/*
 * Summons an egg a short distance in front of the caster that hatches into a decoy chicken, which
 * draws enemies' aggro and later explodes. Cast loads the typed data and passes UnleashPower to
 * the caster as the unleash callback. UnleashPower plays the egg effect, records its ground
 * position and starts ChickenCreation, which spawns the chicken and turns on taunting. While
 * taunting, Update retargets newly arriving enemies to the chicken every frame. The countdown
 * starts either when the chicken is hit by a hitter or when a safety timer runs out, and Aggro_Red
 * then calls ExplosionTime, which damages enemies, pools the effects and forces the power to end.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using FrimaEngine;

public class EggOfDoomPower : Power
{
    /// <summary>
    /// Loaded in Cast; Update reads m_CountDownExplosion from it every frame for the safety timer.
    /// </summary>
    private EggOfDoomData m_TypedPowerData;
    private Vector3 m_SpawningPosition;
    private Chicken m_Chicken;
    private KnightClone m_ChickenCloneComponent;
    /// <summary>
    /// Enemies already taunted, passed as the exclusion list of the range query so each enemy is
    /// retargeted and marked only once.
    /// </summary>
    private List<CharacterController> m_EnnemiesInRange;
    /// <summary>
    /// Red aggro effects parented over taunted enemies; ExplosionTime detaches and pools them, then
    /// sets the list to null.
    /// </summary>
    private List<GameObject> m_AggroRed;
    /// <summary>
    /// Set once the chicken has spawned; it is never cleared here, so Update keeps calling
    /// AddNewEnnemies from then on.
    /// </summary>
    private bool m_ChickenTaunt;
    private bool m_CountdownActivated;
    /// <summary>
    /// Seconds accumulated by Update for as long as the countdown has not started.
    /// </summary>
    private float m_InternalTimerAutoDestruct;

    public override void Cast()
    {
        m_TypedPowerData = PowerUtil.GetPowerData(EPower.EGG_OF_DOOM) as EggOfDoomData;
        SetPowerData(m_TypedPowerData);
        mCaster.CastPower(EPower.EGG_OF_DOOM, UnleashPower);
    }

    void Update()
    {
        if (m_ChickenTaunt)
        {
            AddNewEnnemies();
        }

        // Safety timer for autodestruct.
        if (m_CountdownActivated == false)
        {
            m_InternalTimerAutoDestruct += Time.deltaTime;
            // The countdown starts early enough that the explosion lands near the end of the
            // power. For example, with a duration of 10 and m_CountDownExplosion of 3, the
            // countdown starts once the timer passes 7, and the chicken explodes about 3 seconds
            // later.
            if (m_InternalTimerAutoDestruct > GetDuration() - m_TypedPowerData.m_CountDownExplosion)
            {
                ActivateCountDown();
            }
        }
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        MonoSingleton<AudioManager>.Instance.PlaySound("Power_EggOfDoom", mCaster.transform);
        // The egg effect plays 2 units in front of the caster and lasts m_EggFXWaitingTime. Its
        // resulting world position becomes the spawn and explosion point, and the next line
        // flattens it to the ground.
        m_SpawningPosition = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_FX_Activate, mCaster.transform.position + mCaster.transform.forward * 2.0f, Vector3.zero, m_TypedPowerData.m_EggFXWaitingTime).gameObject.transform.position;
        m_SpawningPosition.y = 0;
        m_EnnemiesInRange = new List<CharacterController>();
        m_AggroRed = new List<GameObject>();
        StartCoroutine(ChickenCreation());
    }

    IEnumerator ChickenCreation()
    {
        // The chicken appears one second before the egg effect ends; for example, with
        // m_EggFXWaitingTime of 3 it spawns after 2 seconds.
        yield return new WaitForSeconds(m_TypedPowerData.m_EggFXWaitingTime - 1.0f);
        m_Chicken = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_FX_Chicken, m_SpawningPosition).gameObject.GetComponent<Chicken>();
        m_ChickenCloneComponent = m_Chicken.gameObject.GetComponent<KnightClone>();
        m_ChickenCloneComponent.enabled = true;
        // Hits on the chicken's clone route into OnReceiveHit, which starts the countdown.
        m_ChickenCloneComponent.OnReceiveHit += OnReceiveHit;
        m_ChickenCloneComponent.m_IsInvicible = true;
        m_Chicken.m_Chicken.SetActive(true);
        MonoSingleton<AudioManager>.Instance.PlaySound("EggOfDoom_EggBreak", m_SpawningPosition);
        MonoSingleton<AudioManager>.Instance.PlaySound("Chicken_Taunts", m_SpawningPosition);
        m_Chicken.m_Aggro_Yellow.SetActive(true);
        m_ChickenTaunt = true;
    }

    /// <summary>
    /// Queries enemies within m_TaunRadius that are not yet taunted. Any enemy farther than the
    /// radius is pointed back at the caster and left unrecorded, so it is checked again next frame.
    /// Any enemy within it targets the chicken's clone, is recorded and gets a red aggro effect.
    /// </summary>
    void AddNewEnnemies()
    {
        List<CharacterController> enemyInRange = CombatEnemyUtil.GetEnemiesInRangeExcept(m_Chicken.transform.position, m_TypedPowerData.m_TauntRadius, m_EnnemiesInRange);
        // The foreach casts each returned CharacterController to EnemyController.
        foreach (EnemyController ennemy in enemyInRange)
        {
            if (Vector3.Distance(m_Chicken.transform.position, ennemy.transform.position) > m_TypedPowerData.m_TauntRadius)
            {
                ennemy.SetTarget(mCaster);
                continue;
            }
            else
            {
                ennemy.SetTarget(m_ChickenCloneComponent);
                m_EnnemiesInRange.Add(ennemy);
                m_AggroRed.Add(MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_FX_AggroRed, ennemy.VisualReference.HitFXParent.position).gameObject);
                // Parenting the newest effect to the enemy's overhead transform makes it follow
                // that enemy.
                m_AggroRed[m_AggroRed.Count - 1].transform.SetParent(ennemy.VisualReference.OverheadTransform.transform);
            }
        }
    }

    /// <summary>
    /// A hit counts only if its hitter is set; hits with a null hitter leave the countdown
    /// unchanged.
    /// </summary>
    void OnReceiveHit(HitData aHitData)
    {
        if (aHitData.Hitter != null)
        {
            ActivateCountDown();
        }
    }

    void ActivateCountDown()
    {
        // This guard keeps the explosion coroutine to a single start, even when both a hit and the
        // safety timer trigger it.
        if (m_CountdownActivated == false)
        {
            // The yellow taunt indicator is swapped for the red one, which Aggro_Red shows for the
            // length of the countdown.
            m_Chicken.m_Aggro_Yellow.SetActive(false);
            StartCoroutine(Aggro_Red());
            m_CountdownActivated = true;
        }        
    }

    IEnumerator Aggro_Red()
    {
        m_Chicken.m_Aggro_Red.SetActive(true);
        yield return new WaitForSeconds(m_TypedPowerData.m_CountDownExplosion);
        m_Chicken.m_Aggro_Red.SetActive(false);
        ExplosionTime();
    }

    void ExplosionTime()
    {
        // The clone is disabled and removed before the chicken object goes back to the pool, so it
        // no longer serves as a target.
        m_ChickenCloneComponent.enabled = false;
        m_ChickenCloneComponent.RemoveClone();
        MonoSingleton<FXManager>.Instance.AddToPool(m_Chicken.gameObject, "Power");
        MonoSingleton<AudioManager>.Instance.StopSound("Chicken_Taunts");
        MonoSingleton<AudioManager>.Instance.PlaySound("Explosion");
        MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_FX_Explosion, m_SpawningPosition, Vector3.zero, 2.0f);
        // Damage combines the flat base damage and the attack-power percentage through GetDamage,
        // and the caster is credited as the hitter.
        HitData hitData = new HitData(GetDamage(m_TypedPowerData.m_ExplosionFlatBaseDamage, m_TypedPowerData.m_ExplosionAttackPowerPercent), mCaster, m_TypedPowerData.PowerColor);
        hitData.HitStrength = EHitStrength.MEDIUM;
        // Every enemy within m_ExplosionRadius of the chicken's position receives the same
        // HitData.
        List<CharacterController> enemyInExplosionRadius = CombatEnemyUtil.GetEnemiesInRange(m_Chicken.transform.position, m_TypedPowerData.m_ExplosionRadius);
        foreach (CharacterController enemy in enemyInExplosionRadius)
        {
            enemy.ReceiveHit(hitData);
        }
        foreach (GameObject aggro in m_AggroRed)
        {
            // Each aggro effect is unparented before pooling, so it does not stay attached to an
            // enemy.
            aggro.transform.SetParent(null);
            MonoSingleton<FXManager>.Instance.AddToPool(aggro, "Power");
        }
        m_AggroRed.Clear();
        m_AggroRed = null;
        // Ends the power right after the explosion instead of waiting for its full duration.
        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(m_TypedPowerData.PowerID);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);
        OnPowerDone();
    }
}
