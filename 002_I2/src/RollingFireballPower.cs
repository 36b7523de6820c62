/*
 * Runs Rolling Fireball through two coroutines started together. WaitAndActivate plays a 3.5 s
 * wind-up effect parented to the caster, waits 2 s, then spawns the fireball and binds it to the
 * caster. WaitAndExplode waits the duration minus 2 s, applies burn to enemies near the fireball,
 * plays the explosion and returns the fireball to the pool. While a fireball exists, Update plays
 * a burn effect on each nearby enemy every half second. ManagePowerDone pools a fireball that is
 * still out before signalling done.
 */
using System.Collections;
using FrimaEngine;
using UnityEngine;

public class RollingFireballPower : Power
{
    private RollingFireballData mTypedPowerData;

    private RollingFireball mFireBall;

    private GameObject mfireballGO;

    /// <summary>
    /// Time since the last burn-effect pulse; reset after each pulse.
    /// </summary>
    private float m_Timer;

    public override void Cast()
    {
        mTypedPowerData = PowerUtil.GetPowerData(EPower.ROLLING_FIREBALL) as RollingFireballData;
        SetPowerData(mTypedPowerData);
        mCaster.CastPower(EPower.ROLLING_FIREBALL, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        MonoSingleton<AudioManager>.Instance.PlaySound("Power_RollingFireball");
        StartCoroutine(WaitAndActivate());
        StartCoroutine(WaitAndExplode());
    }

    private void Update()
    {
        // mfireballGO is non-null only between the spawn in WaitAndActivate and its return to the
        // pool.
        if (mfireballGO != null)
        {
            this.m_Timer += Time.deltaTime;
            if (this.m_Timer >= 0.5f)
            {
                // This query only plays effects; damage comes from the fireball zone's status and
                // the explosion's burn.
                Collider[] hitColliders = Physics.OverlapSphere(mfireballGO.transform.position, 2f, (int)LayerMaskConstants.ENEMY);
                for (int i = hitColliders.Length - 1; i >= 0; i--)
                {
                    MonoSingleton<FXManager>.Instance.PlayFX(
                        mTypedPowerData.m_BurnFX, 
                        hitColliders[i].transform.position, 
                        Vector3.forward, 
                        1f, 
                        "Power"
                    );
                }
                // Reset to zero rather than reduced by 0.5, so any time beyond the half second is
                // dropped.
                this.m_Timer = 0;
            }
        }
    }

    private IEnumerator WaitAndActivate()
    {
        // Spawned at this object's position plus the ball offset, then parented to the caster so
        // it follows it.
        GameObject activateFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.ROLLING_FIREBALL_ACTIVATE, base.transform.position + mTypedPowerData.m_OffsetBall, Vector3.forward, 3.5f, "Power").gameObject;
        activateFX.transform.parent = mCaster.transform;
        yield return new WaitForSeconds(2f);
        // The fireball is spawned with a zero lifetime argument and is removed explicitly through
        // AddToPool, either in WaitAndExplode or in ManagePowerDone.
        mfireballGO = MonoSingleton<FXManager>.Instance.PlayFX(EFX.ROLLING_FIREBALL, base.transform.position + mTypedPowerData.m_OffsetBall, Vector3.forward, 0f, "Power").gameObject;
        mFireBall = mfireballGO.GetComponent<RollingFireball>();
        mFireBall.Init(mTypedPowerData, mCaster.transform);
    }

    private IEnumerator WaitAndExplode()
    {
        // mFireBall is set only at the 2 s mark, so this relies on a duration above 4 s. For
        // example, 10 s spawns the ball at 2 s and explodes it at 8 s.
        yield return new WaitForSeconds(GetDuration() - 2f);
        Collider[] colliders = Physics.OverlapSphere(mFireBall.transform.position, mTypedPowerData.ExplosionHitRadius, (int)LayerMaskConstants.ENEMY);
        for (int i = colliders.Length - 1; i >= 0; i--)
        {
            EnemyController component = colliders[i].GetComponent<EnemyController>();
            // Colliders without an EnemyController and dead enemies are skipped.
            if (component != null && !component.IsDead())
            {
                BurnEffect burnEffect = component.AddStatusEffect<BurnEffect>();
                if (burnEffect != null)
                {
                    BurnStatusData burnStatusData = new BurnStatusData
                    {
                        HitFrequency = mTypedPowerData.BurnEffectHitFrequency,
                        DamagePerHit = GetDamage(mTypedPowerData.m_BurnDotBaseDamage, mTypedPowerData.BurnEffectHitAttackPowerPercent),
                        m_Duration = mTypedPowerData.BurnEffectDuration,
                        m_StatusClass = typeof(BurnEffect),
                        m_Color = Color.red,
                        PoolName = "Power"
                    };
                    burnEffect.Init(burnStatusData);
                }
            }
        }
        // The explosion effect plays at this object's position, not at the fireball's.
        MonoSingleton<FXManager>.Instance.PlayFX(EFX.ROLLING_FIREBALL_EXPLOSION, base.transform.position, Vector3.forward, 2f, "Power");
        MonoSingleton<FXManager>.Instance.AddToPool(mfireballGO, "Power");
        // Clearing the reference stops the Update pulses and keeps ManagePowerDone from pooling
        // the ball a second time.
        mfireballGO = null;
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);
        // This covers a power that ends while the fireball is still out.
        if (mfireballGO != null)
        {
            MonoSingleton<FXManager>.Instance.AddToPool(mfireballGO, "Power");
            mfireballGO = null;
        }
        OnPowerDone();
    }
}
