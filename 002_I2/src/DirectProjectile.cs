/*
 * Base for projectiles that fly in a straight line. Shoot stores the direction, speed and lifetime
 * and makes the rigidbody non-kinematic. Each Update then rewrites the velocity as direction times
 * speed and counts the lifetime down until Kill is called. The pool callbacks reset this state:
 * entering the pool refills the lifetime, zeroes the speed and makes the body kinematic, and
 * leaving it clears the shot flag. A pooled projectile therefore only moves again once Shoot is
 * called after OnExitPool.
 */
using UnityEngine;

/// <summary>
/// Abstract class for direct Projectiles from source to target
/// </summary>
public abstract class DirectProjectile : Projectile
{
    protected Vector3 m_Direction;
    protected float m_Speed;
    protected float m_LifeTime = 5f;
    protected float m_LifeTimeLeft = 5;
    public Rigidbody m_RigidBody;
    
    /// <summary>
    /// True if the projectile is in movement 
    /// </summary>
    private bool m_HasBeenShot;
    public bool HasBeenShot
    {
        get
        {
            return m_HasBeenShot;
        }
    }

    /// <summary>
    /// Function called to start a movement
    /// </summary>
    public virtual void Shoot(Vector3 aDirection, float aSpeed, float aLifetime)
    {
        // m_LifeTimeLeft is refilled from m_LifeTime here and in OnEnterPool.
        m_HasBeenShot = true;
        m_Direction = aDirection;
        m_LifeTime = aLifetime;
        m_LifeTimeLeft = m_LifeTime;
        m_Speed = aSpeed;
        if(m_RigidBody == null)
        {
            m_RigidBody = GetComponent<Rigidbody>();
        }
        m_RigidBody.isKinematic = false;
    }

    public virtual void Shoot(Vector3 aDirection, float aSpeed)
    {
        Shoot(aDirection, aSpeed, 5f);
    }

    /// <summary>
    /// Velocity is rewritten every frame, so any change the physics step makes to it is overwritten
    /// on the next frame. With speed 0, as after OnEnterPool, the body is left alone but the
    /// lifetime still runs down.
    /// </summary>
    protected virtual void Update()
    {
        if(m_Speed > 0)
        {
            m_RigidBody.velocity = m_Direction * m_Speed;
        }
        
        CheckLifeTime();
    }

    protected virtual void CheckLifeTime()
    {
        // Example: a 5 s lifetime at 60 fps lasts about 300 frames before Kill is called.
        m_LifeTimeLeft -= Time.deltaTime;
        if(m_LifeTimeLeft <= 0)
        {
            Kill();
        }
    }

    public override void OnEnterPool()
    {
        m_LifeTimeLeft = m_LifeTime;
        m_Speed = 0f;
        m_RigidBody.isKinematic = true;
        base.OnEnterPool();
    }

    public override void OnExitPool()
    {
        m_HasBeenShot = false;
        base.OnExitPool();
    }

    /// <summary>
    /// Speed doubles on each bounce, so 10 becomes 20 and then 40 after a second bounce.
    /// </summary>
    public override void Bounce(Vector3 aDirection)
    {
        m_Direction = aDirection;
        m_Speed *= 2;
    }

    /// <summary>
    /// Zero gravity matches the straight-line flight that Update drives.
    /// </summary>
    public override Vector3 GetGravity()
    {
        return Vector3.zero;
    }
}
