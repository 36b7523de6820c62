/*
 * Turns hits on the caster into retaliation for the power's duration. UnleashPower plays sounds,
 * attaches an aura effect to the caster and subscribes to the caster's OnReceiveHit. Each hit from
 * a living hitter is answered in one of two ways. A distant hitter gets a homing projectile that
 * replays the original hit on arrival. A close hitter gets computed damage returned at once.
 * ManagePowerDone unsubscribes, stops the loop sound and signals completion.
 */
using UnityEngine;
using FrimaEngine;
using System.Collections;
using System.Collections.Generic;

public class DragonOfJusticePower : Power
{
    private DragonOfJusticeData mTypedPowerData;
    private GameObject mAuraFX;
    private AudioSource m_MagicLoopSfx;

    public override void Cast()
    {
		mTypedPowerData = PowerUtil.GetPowerData( EPower.DRAGON_OF_JUSTICE ) as DragonOfJusticeData;

		SetPowerData( mTypedPowerData );
        
		mCaster.CastPower( EPower.DRAGON_OF_JUSTICE, UnleashPower );
	}

    public override void UnleashPower()
    {
        base.UnleashPower();
        
        MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound( "Power_DragonOfJustice", 1f, 0f, 0f );

        // The aura is raised 0.1 above the power object's position and lives for the duration plus
        // the fade wait.
        mAuraFX = MonoSingleton<FXManager>.Instance.PlayFX( EFX.DRAGON_OF_JUSTICE_AURA, new Vector3( transform.position.x, transform.position.y + 0.1f, transform.position.z ), Vector3.forward, mTypedPowerData.Duration + mTypedPowerData.m_WaitingTimeFadeParticules, "Power", mTypedPowerData.Duration ).gameObject;
        m_MagicLoopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound( mTypedPowerData.m_MagicLoopSfxLinkage );
        mAuraFX.transform.SetParent( mCaster.transform );

        // This subscription is the whole effect of the power; it stays active until
        // ManagePowerDone removes it.
        mCaster.OnReceiveHit += OnReceiveHit;
    }

    private void OnReceiveHit( HitData aHitData )
    {
        if( aHitData.Hitter != null && !aHitData.Hitter.IsDead() )
        {
            // A squared distance above 5 means the hitter is farther than about 2.24 units; such
            // hitters get a travelling projectile.
            if( ( aHitData.Hitter.transform.position - transform.position ).sqrMagnitude > 5f )
            {
                GameObject lProjectile = MonoSingleton<FXManager>.Instance.PlayFX( mTypedPowerData.m_ProjectileFX, transform.position, ( aHitData.Hitter.transform.position - transform.position ).normalized, 0, "Power" ).gameObject;
                StartCoroutine( RevengeHit( lProjectile, aHitData ) );
            }
            else
            {
                // Return damage is the damage the caster would take from this hit plus the flat
                // base. It is cast to int and passed through GetDamage with the percent to return.
                float lReceivedDamage = mCaster.CalculateDamageToReceive( aHitData ) + mTypedPowerData.m_FlatBaseDamage;

                int lDamage = GetDamage( ( int )lReceivedDamage, mTypedPowerData.m_AttackPowerPercentToReturn );
                HitData lHitData = new HitData( lDamage, aHitData.Hitter, mTypedPowerData.PowerColor );

                lHitData.HitSoundName = "DragonOfJusticeReturnDamage_SFX";

                aHitData.Hitter.ReceiveHit( lHitData );

                // This plays the impact effect at the hitter's position and pools that effect
                // after 1 s; the hitter object itself is not pooled.
                StartCoroutine( FadeoutProjectile( aHitData.Hitter.gameObject ) );
            }
        }
    }

    /// <summary>
    /// Moves the projectile toward the hitter's current position until it is within about 0.71 units (√0.5)
    /// of the hitter.
    /// </summary>
    protected IEnumerator RevengeHit( GameObject projectile, HitData target )
    {
        // The hitter's position is read again on every step, so the projectile homes in on it.
        // MoveTowards moves it at most m_ProjectileSpeed per step, with steps about 0.016 s apart,
        // so 0.2 gives roughly 12.5 units per second.
        while( ( projectile.transform.position - target.Hitter.gameObject.transform.position ).sqrMagnitude > .5f )
        {
            yield return new WaitForSeconds( .016f );
            projectile.transform.position = Vector3.MoveTowards( projectile.transform.position, target.Hitter.gameObject.transform.position, mTypedPowerData.m_ProjectileSpeed );
        }

        //Deal damage
        if( !target.Hitter.IsDead() )
        {
            // The original hit data is sent back unchanged, so the hitter receives the hit it
            // dealt.
            target.Hitter.ReceiveHit( target );
        }
        
        //Remove attach to transform component
        Destroy( projectile.GetComponent<AttachToTransform>() );
        
        //Make the bullet come back to its pool object
        MonoSingleton<FXManager>.Instance.AddToPool( projectile, "Power" );
        
        //Make the projectile returned by the knight fadeout
        yield return StartCoroutine( FadeoutProjectile( projectile ) );
    }

    /// <summary>
    /// Plays the impact effect at the given object's position, waits 1 s of frame time and then
    /// pools the impact effect; the object passed in is used only for its position.
    /// </summary>
    private IEnumerator FadeoutProjectile( GameObject projectile )
    {
        GameObject projectileImpact = MonoSingleton<FXManager>.Instance.PlayFX( mTypedPowerData.m_ImpactFX, projectile.transform.position, Vector3.zero, 0, "Power", 1f ).gameObject;
        
        float time = 0f;
        while( time < 1f)
        {
            time += Time.deltaTime;
            
            yield return 0;
        }

        MonoSingleton<FXManager>.Instance.AddToPool( projectileImpact, "Power" );
    }

    /// <summary>
    /// Unsubscribing here ends retaliation. No coroutines are stopped, so projectiles already in
    /// flight still arrive and deal damage.
    /// </summary>
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone( a_IsPowerCanceled );

        mCaster.OnReceiveHit -= OnReceiveHit;

        if ( m_MagicLoopSfx != null )
        {
            m_MagicLoopSfx.Stop();
            m_MagicLoopSfx = null;
        }

        OnPowerDone();
    }
}
