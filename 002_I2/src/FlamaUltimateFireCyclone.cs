/*
 * Runs a fire cyclone that pulls knights toward a magnet point, damages them once a second and
 * stuns those near the centre when it ends. Init clears the captured-knight list and starts
 * WaitCyclone. After m_CycloneDelay, WaitCyclone enables the collision sampler, captures both
 * current and new overlaps through OnHit and starts ConstantHit. StopCyclone stops the particles
 * and starts StunAttack, which stuns close knights and then calls Kill. Kill ends the damage loop,
 * removes every magnet effect and returns the object to the FX pool, and OnEnterPool unsubscribes
 * from the sampler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class FlamaUltimateFireCyclone : MonoBehaviour, IPoolableObject, ICollisionSamplable
{

    public CollisionSampler m_CollisionSampler;
    public GameObject m_Magnet;

    private CharacterController m_Thrower;
    private int m_Damage;
    public float m_CycloneDelay = 2.0f;
    public float m_MagnetForce = 4.0f;
    public float m_MinKnightDistToBeHit = 0.75f;
    public float m_DelayStunAttack = 0.5f;
    private float m_MaxDist;
    private float m_CurDist;
    private float m_StunDuration;

    /// <summary>
    /// True between the cyclone starting and Kill; ConstantHit loops only while it is set.
    /// </summary>
    private bool m_Active;

    /// <summary>
    /// Knights that have received a magnet effect. A new list is made on each Init, so no knights
    /// carry over from a previous use.
    /// </summary>
    private List<KnightController> m_Knights;
    public event System.Action<GameObject> OnDisabled; 

    // ================================================= API
    public void Init( CharacterController aThrower, int aDamage, float aCycloneSpeed , float aStunDuration)
    {
        m_Thrower = aThrower;
        m_Damage = aDamage;
        m_StunDuration = aStunDuration;
        m_Active = false;

        m_Knights = new List<KnightController>();


        StartCoroutine( WaitCyclone() );

    }

    public void StopCyclone()
    {
        StartCoroutine(StunAttack());

        // Stop all particles
        ParticleSystem[] tParticles = GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < tParticles.Length; i++)
            tParticles[i].Stop();
    }

    private IEnumerator WaitCyclone()
    {
        yield return new WaitForSeconds(m_CycloneDelay);

        m_CollisionSampler.enabled = true;
        // Subscribes here instead of in Init, so nothing is captured during the startup delay;
        // OnEnterPool removes the handler.
        m_CollisionSampler.OnCollisionStart += OnCollisionStart;
        m_Active = true;

        StartCoroutine( ConstantHit() ); // Start pull hit after starting cyclone

        // Get all Collision on enable ( because it need time to activate )
        List<GameObject> collisionList = m_CollisionSampler.GetCollisions((int)m_CollisionSampler.m_LayerMask);
        
        foreach(GameObject targetObject in collisionList)
        {
            OnHit(targetObject);
        }

    }

    // ================================================= Collision
    void OnCollisionStart(GameObject aOther)
    {
        OnHit(aOther);
    }

    void OnHit(GameObject aOther)
    {
        KnightController tKnightController = aOther.GetComponent<KnightController>();

        // Each knight is captured only once, whether it arrives through the first overlap sweep or
        // a later collision event.
        if ( tKnightController == null || m_Knights.IndexOf( tKnightController ) >= 0 ) // If object already there, do nothing
            return;
        
        MagnetEffect tEffect = tKnightController.AddStatusEffect<MagnetEffect>();

        if (tEffect != null)
        {
            MagnetEffectData tData = new MagnetEffectData();
            tData.m_Force = m_MagnetForce;
            tData.m_Magnet = m_Magnet.transform;
            // The magnet has no fixed end; Kill ends it with EndEffect.
            tData.m_Duration = -1.0f;
            tData.m_StatusClass = typeof(MagnetEffect);
        
            tEffect.Init(tData);
    
            // Only knights whose magnet effect was created are tracked, and only tracked knights
            // are damaged, stunned or released later.
            m_Knights.Add(tKnightController);
        }
    }
    
    // After a delay, stun the knights close enough to the magnet
    IEnumerator StunAttack()
    {
        // Delay ultimate end 
        yield return new WaitForSeconds(m_DelayStunAttack);

        // Can be stunned
        for (int i = 0; i < m_Knights.Count; i++)
        {
            float tDist = (m_Knights[i].transform.position - m_Magnet.transform.position).magnitude;
            // With the default 0.75, a knight 0.6 units from the magnet is stunned and one 1.0
            // unit away is not.
            if (tDist <= m_MinKnightDistToBeHit)
            {
                StunnedEffect tEffect = m_Knights[i].AddStatusEffect<StunnedEffect>();

                if (tEffect != null)
                {
                    StatusEffectData tData = new StatusEffectData();
                    tData.m_Duration = m_StunDuration;
                    tData.m_StatusClass = typeof(StunnedEffect);

                    tEffect.Init(tData);
                }
            }
        }

        Kill();
    }

    IEnumerator ConstantHit()
    {
        // The first hit lands at once and then every second. The loop stops at the first check
        // after Kill clears m_Active.
        while(m_Active)
        {
            for (int i = 0; i < m_Knights.Count; i++)
            {
                HitableObject tKnight = m_Knights[i].GetComponent<HitableObject>();
                tKnight.ReceiveHit(new HitData(m_Damage, m_Thrower, EPowerColor.NONE));
            }
            yield return new WaitForSeconds(1.0f);
        }
    }

    public void Kill()
    {
        m_Active = false;

        for (int i = 0; i < m_Knights.Count; i++)
        {
            // Ends the magnet pull on every captured knight before the object goes back to the
            // pool.
            m_Knights[i].GetComponent<MagnetEffect>().EndEffect();
        }

        MonoSingleton<FXManager>.Instance.AddToPool(gameObject, "CombatSpecific");
    }


    // ================================= IPOOLABLE =================================
    public void OnEnterPool()
    {
        m_CollisionSampler.enabled = false;
        m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
    }

    public void OnExitPool()
    { }
}
