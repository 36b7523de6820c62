/*
 * Runs a thrown bomb that explodes on a timer, not on contact. Shoot gives it a ballistic
 * velocity, and Init starts ExplodeDelay. ExplodeDelay waits m_AutoExplodeDelay, shows a
 * one-second telegraph effect that follows the bomb, and then spawns the explosion effect. Its
 * FlamaUltimateHammerBombImpact does the damage before the bomb returns to the FX pool. OnHit and
 * Bounce are replaced with empty bodies, so contact neither damages nor bounces it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class FlamaUltimateHammerBomb : Projectile
{
    private const float TELEGRAPH_DURATION = 1.0f;

    private CharacterController m_Thrower;
    private int m_Damage;

    private float m_AutoExplodeDelay;

    private RData m_TelegraphFX;
    private RData m_BombFX;
    public SphereCollider m_Collider;

    public void Init(CharacterController aThrower, int aDamage, float aAutoExplodeDelay, RData aTelegraphFX, RData aBombFX)
    {
        m_Thrower = aThrower;
        m_Damage = aDamage;
        m_AutoExplodeDelay = aAutoExplodeDelay;
        m_TelegraphFX = aTelegraphFX;
        m_BombFX = aBombFX;

        StartCoroutine(ExplodeDelay());
    }

    public override void OnEnterPool()
    {
        m_CollisionSampler.enabled = false;
        base.OnEnterPool();
    }

    public override void OnExitPool()
    {  
        // The sampler is on while the bomb is out of the pool and off while it is pooled.
        m_CollisionSampler.enabled = true;
        base.OnExitPool();
    }

    public void Shoot(Vector3 aTarget, Vector3 aFrom)
    {
        GetComponent<Rigidbody>().velocity = BallisticVel(aTarget, aFrom, 30);
    }

    IEnumerator ExplodeDelay()
    {
        yield return new WaitForSeconds(m_AutoExplodeDelay);

        // Telegraph
        GameObject tTelegraph = MonoSingleton<FXManager>.Instance.PlayFX(m_TelegraphFX, transform.position, Vector3.forward, TELEGRAPH_DURATION, "CombatSpecific").gameObject;
        
        //Move telegraph with the cannonball
        float aTimer = TELEGRAPH_DURATION;
        // The telegraph follows the bomb's position each frame for TELEGRAPH_DURATION seconds.
        while (aTimer > 0.0f)
        {
            tTelegraph.transform.position = transform.position;
            aTimer -= Time.deltaTime;
            yield return null;
        }

        // Explode
        GameObject tExplosion = MonoSingleton<FXManager>.Instance.PlayFX(m_BombFX, transform.position, Vector3.forward, 2.0f, "CombatSpecific").gameObject;
        MonoSingleton<AudioManager>.Instance.PlaySound("FlamaUltimate_HammerBombExplosion_SFX", tExplosion.transform);

        FlamaUltimateHammerBombImpact tImpact = tExplosion.GetComponent<FlamaUltimateHammerBombImpact>();
        // The thrower and damage are passed to the explosion's impact component.
        tImpact.Init(m_Thrower, m_Damage);

        Kill();
    }

    protected override void OnHit(Collider aOther)
    { }

    public override void Kill()
    {
        MonoSingleton<FXManager>.Instance.AddToPool(gameObject, "CombatSpecific");
    }

    public override void Bounce(Vector3 aDirection)
    { }

}
