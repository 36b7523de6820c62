/*
 * Fire-breath damage over time. The charge and attack effects are parented to this object so they
 * follow it. Once per delay, Update invokes the registered callback for each knight-layer
 * character the sampler reports. StopAttack halts ticking and detaches the fire effect.
 */
using UnityEngine;
using System;
using FrimaEngine;

public class FireBreathAttack : MonoBehaviour
{
    public CollisionSampler m_CollisionSampler;

    private float m_DamageDelay;

    private float m_CurrentDelay;
    private Action<CharacterController> m_OnHit;
    private PlayingFX m_FireFX;
    private bool m_IsAttackActive;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

        // Without a sampler the timer does not advance either, so no ticks build up.
        if(m_IsAttackActive && m_CollisionSampler != null)
        {

            m_CurrentDelay += Time.deltaTime;

            if(m_CurrentDelay > m_DamageDelay)
            {
                m_CurrentDelay = 0.0f;

                System.Collections.Generic.List<GameObject> tCollisionList = m_CollisionSampler.GetCollisions(LayerMaskConstants.KNIGHT);
                foreach(GameObject tHit in tCollisionList)
                {
                    CharacterController tCharacterHit = tHit.GetComponent<CharacterController>();
                    if(tCharacterHit)
                    {
                        m_OnHit(tCharacterHit);
                    }
                }
            }
        }
	}

    public void SetHitCallback(Action<CharacterController> OnHit)
    {
        // Handlers accumulate, so calling this twice makes each hit invoke both.
        m_OnHit += OnHit;
    }
    public void StartCharge(RData aFX)
    {
		GameObject tFire = FXManager.Instance.PlayFX(aFX, transform.position, transform.forward, 3.0f, "CombatSpecific").gameObject;
        tFire.transform.parent = transform;
    }

    public void StartAttack(RData aFX, float aDamageDelay)
    {
        m_DamageDelay = aDamageDelay;
        m_IsAttackActive = true;

		// StopAttack detaches this effect and stops its particle systems rather than pooling it,
		// so the effect stays in the world while its existing particles finish.
		m_FireFX = FXManager.Instance.PlayFX(aFX, transform.position, transform.forward, 10.0f, "CombatSpecific");
        m_FireFX.transform.parent = transform;
    }

    public void StopAttack()
    {
        m_IsAttackActive = false;
        m_CurrentDelay = 0.0f;

        if(m_FireFX != null)
        {
            m_FireFX.transform.parent = null;



            ParticleSystem[] tParticles = m_FireFX.GetComponentsInChildren<ParticleSystem>();
            foreach(ParticleSystem tParticle in tParticles)
            {
                tParticle.Stop();
            }
        }
    }
}
