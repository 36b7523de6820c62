/*
 * Applies a lava trail that burns enemies while they stand in it, then ends in a tornado and a
 * damaging nova. Init stores the typed data, runs the base trail setup and starts WaitToDropNova.
 * Entering the trail adds a BurnEffect built from this trail's data and the Lava Dragon power's
 * colour. Leaving ends only a burn whose caster is this object. The effect finishes only when the
 * coroutine calls base.EffectDone after the nova, because the EffectDone override does nothing.
 */
using FrimaEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LavaDragonTrailEffect : TrailEffect
{
    LavaDragonTrailEffectData m_Data;

    public override void Init(StatusEffectData aData)
    {
        // The cast must succeed, because WaitToDropNova and CharacterEnteredTrail both read m_Data
        // fields.
        m_Data = aData as LavaDragonTrailEffectData;
        base.Init(aData);
        // The coroutine runs at once up to its first wait, reading m_Data.m_Duration, so m_Data
        // has to be set before this line.
        StartCoroutine(WaitToDropNova());
    }

    protected override void ColliderDropped(TrailCollider aCollider)
    {
    }

    /// <summary>
    /// An enemy already burning from this trail is skipped only when it is dead. In every other
    /// case a new BurnEffect is requested.
    /// </summary>
    protected override void CharacterEnteredTrail(CharacterController aEnemy)
    {
        BurnEffect burnEffect = aEnemy.GetComponent<BurnEffect>();
        if(burnEffect != null && burnEffect.Caster == this.gameObject)
        {
            if(aEnemy.IsDead())
            {
                return;
            }
        }
        // AddStatusEffect can return null, and then no burn is configured.
        BurnEffect fireSplashIefect = aEnemy.AddStatusEffect<BurnEffect>();

        if (fireSplashIefect != null)
        {
            // Damage and tick rate come from the trail data, while the damage colour comes from
            // the global Lava Dragon power data.
            LavaDragonData lavaDragonData = PowerUtil.GetPowerData(EPower.LAVA_DRAGON) as LavaDragonData;
            BurnStatusData fireSplashStatusData = new BurnStatusData();
            fireSplashStatusData.HitFrequency = m_Data.m_LavaHitFrequency;
            fireSplashStatusData.m_DamageColor = lavaDragonData.PowerColor;
            fireSplashStatusData.DamagePerHit = m_Data.m_LavaDamage;
            fireSplashStatusData.PoolName = PowerUtil.c_PowerPoolName;
            // The Caster checks in this class compare against this same object.
            fireSplashStatusData.m_Caster = this.gameObject;
            fireSplashIefect.Init(fireSplashStatusData);
        }
    }

    protected override void EffectDone()
    {

    }

    /// <summary>
    /// Burns from any other caster are left running when the enemy steps out.
    /// </summary>
    protected override void CharacterLeavedTrail(CharacterController aEnemy)
    {
        BurnEffect burnEffect = aEnemy.gameObject.GetComponent<BurnEffect>();
        if (burnEffect != null && burnEffect.Caster == this.gameObject)
        {
            burnEffect.EndEffect();
        }
    }

    /// <summary>
    /// Timeline example with m_Duration 6: at 3 s a hidden wind zone spawns at the parent's
    /// position. At 6 s it is shown, the tornado spawns and the trail stops dropping colliders.
    /// After m_TimeBeforeExplode the nova hits enemies, the wind zone is pooled and the effect
    /// ends.
    /// </summary>
    IEnumerator WaitToDropNova()
    {
        LavaDragonData lavaDragonData = PowerUtil.GetPowerData(EPower.LAVA_DRAGON) as LavaDragonData;
        yield return new WaitForSeconds(m_Data.m_Duration * 0.5f);

        // The parent's position is sampled at the halfway mark, so the tornado and nova appear
        // where the parent was then, not where it is at the end.
        GameObject windZone = MonoSingleton<FXManager>.Instance.PlayFX(lavaDragonData.m_WindZone, m_Parent.transform.position, Vector3.zero, 0).gameObject;
        windZone.SetActive(false);

        yield return new WaitForSeconds(m_Data.m_Duration * 0.5f);
        windZone.SetActive(true);

        GameObject tornado = MonoSingleton<FXManager>.Instance.PlayFX(lavaDragonData.m_LavaTornado, 
                                                                      windZone.transform.position, 
                                                                      Vector3.zero, 
                                                                      lavaDragonData.m_TimeBeforeExplode).gameObject;
        // The tornado starts at half size and grows by deltaTime on each axis every frame. It
        // reaches 1 after about 0.5 s and can overshoot slightly on the last step.
        tornado.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        StopDroppingColliders();
        float explosionTimer = 0;
        // When m_TimeBeforeExplode is zero or less, the loop is skipped and the nova fires
        // immediately.
        while (explosionTimer < lavaDragonData.m_TimeBeforeExplode)
        {
            if(tornado.transform.localScale.x < 1f)
            {
                tornado.transform.localScale += new Vector3(Time.deltaTime, Time.deltaTime, Time.deltaTime);
            }
            explosionTimer += Time.deltaTime;
            yield return null;
        }

        MonoSingleton<FXManager>.Instance.PlayFX(lavaDragonData.m_Nova, windZone.transform.position, Vector3.zero, 2);
        MonoSingleton<AudioManager>.Instance.PlaySound("LavaDragon_Explosion_SFX", transform);

        // Enemies are gathered around the wind zone's position, where the nova is shown.
        List<CharacterController> enemyList = CombatEnemyUtil.GetEnemiesInRange(windZone.transform.position, m_Data.m_NovaRadius);

        for (int i = 0; i < enemyList.Count; i++)
        {
            HitableObject currentEnemy = enemyList[i].GetComponent<HitableObject>();
            // The hit is built with no caster object. Enemies lacking a HitableObject take no
            // damage.
            HitData hitData = new HitData(m_Data.m_NovaDamage, null, lavaDragonData.PowerColor);

            if (currentEnemy != null)
            {
                currentEnemy.ReceiveHit(hitData);
            }
        }

        MonoSingleton<FXManager>.Instance.AddToPool(windZone);
        // This calls the base version directly, because this class's own EffectDone override is
        // empty.
        base.EffectDone();
    }
}
