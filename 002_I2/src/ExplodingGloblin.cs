/*
 * Makes an enemy that, once knocked out, burns a fuse and then explodes instead of dissolving.
 * OnEnterKO starts WaitAndExplode, which adds a second self-destruct material, stretches the
 * animator to fit the fuse delay and pulses that material each frame. When the countdown ends,
 * Explode sends one STRONG hit to objects on the knight layer inside the radius and returns the
 * enemy to the pool. SetupExplosion must provide the delay, radius, damage, renderer and material
 * before a KO happens. OnEnterPool strips the extra material, and SetupEnemy resets the animator
 * speed and pulse state for the next use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class ExplodingGloblin : EnemyController
{
    private const string LERP_MATERIAL_PROPERTY_NAME = "_Lerp";

    /// <summary>
    /// Length of the explosion animation in seconds at normal speed, used to fit it to the fuse
    /// delay.
    /// </summary>
    private const float EXPLOSION_ANIM_DURATION = 1.66f;

    private int m_ExplosionDamage;
    private float m_ExplosionRadius;
    private float m_ExplosionDelay;
    private Renderer m_MainRenderer;
    private float m_ExplosionCountdown;
    private Material m_SelfDestructMat;

    private float m_LerpValue;
    /// <summary>
    /// Pulse rate per second: at 5 the lerp goes from 0 to 1 in 0.2 seconds, and a full pulse takes
    /// 0.4 seconds.
    /// </summary>
    private float m_LerpSpeed = 5.0f;
    private bool m_IsGoingDark;

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

        transform.LookAt(transform.position + Vector3.forward);

        GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
        // Undoes the speed stretch that WaitAndExplode applied during this object's previous use.
        mAnimator.speed = 1.0f;
        m_LerpSpeed = 5.0f;
        m_LerpValue = 0.0f;
        m_IsGoingDark = false;
    }

    protected void SetupExplosion(float aDelay, float aRadius, int aDamage, Renderer aRenderer, Material aSelfDestructMat)
    {
        m_ExplosionDelay = aDelay;
        m_ExplosionRadius = aRadius;
        m_ExplosionDamage = aDamage;
        m_MainRenderer = aRenderer;
        m_SelfDestructMat = aSelfDestructMat;
    }
    
    protected override void OnEnterKO()
    {
        // Dissolve speed is set to 0 before the base KO handler runs; the explosion then ends the
        // enemy.
        m_DissolveSpeed = 0.0f;
        base.OnEnterKO();
        StartCoroutine(WaitAndExplode());
    }

    IEnumerator WaitAndExplode()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound("FieryGloblin_Fuse_SFX", 1.0f, 0.0f, 0.0f);

        // Keeps the first material and adds the self-destruct material as the second slot.
        // LerpMaterial writes to that slot.
        m_MainRenderer.materials = new Material[]
        {
            m_MainRenderer.materials[0],
            m_SelfDestructMat
        };

        m_ExplosionCountdown = m_ExplosionDelay;

        if (m_ExplosionDelay > 0)
        {
            // Fits the animation to the fuse: a delay of 3.32 seconds gives a speed of 0.5. A zero
            // or negative delay leaves the speed alone and skips the loop, so the enemy explodes
            // straight away.
            mAnimator.speed = EXPLOSION_ANIM_DURATION / m_ExplosionDelay;
        }

        while(m_ExplosionCountdown > 0.0f)
        {
            m_ExplosionCountdown -= Time.deltaTime;
            LerpMaterial();
            yield return null;
        }

        Explode();   
    }

    protected virtual void Explode()
    {
        MonoSingleton<AudioManager>.Instance.StopSound("FieryGloblin_Fuse_SFX");
        MonoSingleton<AudioManager>.Instance.PlaySound("FieryGloblin_Explode_SFX", 1.0f, 0.0f, 0.0f);

        // Only colliders on the knight layer are gathered, and each one that has a HitableObject
        // takes the same damage once.
        Collider[] collider = Physics.OverlapSphere(transform.position, m_ExplosionRadius, (int)LayerMaskConstants.KNIGHT);
        HitData tData = new HitData( m_ExplosionDamage, this, EPowerColor.NONE);
        tData.HitStrength = EHitStrength.STRONG;

        for (int i = 0; i < collider.Length; i++)
        {
            HitableObject tKnight = collider[i].GetComponent<HitableObject>();

            if (tKnight != null)
            {
                collider[i].GetComponent<HitableObject>().ReceiveHit(tData);
            }
        }

        MonoSingleton<FXManager>.Instance.PlayFX(EFX.EXPLOSION_2, transform.position, Vector3.zero, 2f, "CombatSpecific");

        // Returning to the pool runs OnEnterPool, which removes the self-destruct material again.
        ReturnToPool(true);
    }

    // ================================================= LERP MATERIAL

    private void LerpMaterial()
    {
        // Ping-pongs between 0 and 1. From the reset state of value 0 and not going dark, the
        // first call clamps at 0 and turns upward.
        if (m_IsGoingDark)
        {
            m_LerpValue += m_LerpSpeed * Time.deltaTime;

            if (m_LerpValue >= 1.0f)
            {
                m_LerpValue = 1.0f;
                m_IsGoingDark = false;
            }
        }
        else
        {
            m_LerpValue -= m_LerpSpeed * Time.deltaTime;

            if (m_LerpValue <= 0.0f)
            {
                m_LerpValue = 0.0f;
                m_IsGoingDark = true; ;
            }
        }

        m_MainRenderer.materials[1].SetFloat(LERP_MATERIAL_PROPERTY_NAME, m_LerpValue);
    }

    // ================================================= IPOOLABLE

    public override void OnEnterPool()
    {
        // Cuts the material list back to the first entry so the next spawn starts without the
        // self-destruct slot.
        m_MainRenderer.materials = new Material[]
        {
            m_MainRenderer.materials[0],
        };

        base.OnEnterPool();
    }

    // ================================================= API
    public override void CancelAllAtacks()
    { }
}
