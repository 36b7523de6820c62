/*
 * While active, turns damage the caster takes into healing particles that fly back to the caster.
 * UnleashPower subscribes to the caster's OnReceiveHit and attaches an aura FX. Each hit with a
 * hitter records its damage, releases a group of particles sharing a fraction of it, and applies a
 * short status effect in m_RagingColor. Update drops the particle list once none is still active.
 * ManagePowerDone unsubscribes and then either pools the aura at once on cancel, or stops its
 * emitters and waits m_WaitingTimeFadeParticules before pooling it and destroying the component.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;

using FrimaEngine;

public class RagingRallyPower : Power 
{
    private RagingRallyData m_TypedPowerData;
    private List<GameObject> m_HealingParticules;
    private int m_DamageTaken;

    private GameObject m_Aura;

	public override void Cast() {
        m_TypedPowerData = PowerUtil.GetPowerData(EPower.RAGING_RALLY) as RagingRallyData;
        SetPowerData(m_TypedPowerData);

		mCaster.CastPower(EPower.RAGING_RALLY, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        mCaster.OnReceiveHit += OnReceiveHit;

        m_HealingParticules = new List<GameObject>();
        MonoSingleton<GameAudioManager>.Instance.Play3DSound("Energy_Burst", mCaster.transform.position, 1.0f, 500f, 1.0f);
        
        m_Aura =  MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.FX_RaginRallyAura,  mCaster.transform.position, Vector3.forward, 0.0f, "Power").gameObject ;
        m_Aura.transform.SetParent(mCaster.transform);
    }
    
    void Update()
    {
        if(m_HealingParticules != null)
        {
            // Looping split heal particle
            for(int i = 0; i < m_HealingParticules.Count; ++i)
            {
                // Any particle still active keeps the whole list until a later frame.
                if(m_HealingParticules[i].activeInHierarchy)
                {
                    return;
                }
            }

            if(m_HealingParticules.Count > 0)
            {
                m_HealingParticules.Clear();
            }
        }
    }

    void OnReceiveHit(HitData aHitData)
    {
        // Hits with no hitter neither heal nor change the caster's color.
        if(aHitData.Hitter != null)
        {
            // Heals knight
            m_DamageTaken = aHitData.Damage;
            CreateGroupOfHealingParticules();
            
            StatusEffect statusEffect = mCaster.AddStatusEffect<StatusEffect>();
            if(statusEffect != null)
            {
                var data = new StatusEffectData();
                data.m_Color = m_TypedPowerData.m_RagingColor;
                data.m_Duration = m_TypedPowerData.m_RagingColorTime;
                
                statusEffect.Init(data);
            }
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);

        mCaster.OnReceiveHit -= OnReceiveHit;
		MonoSingleton<AudioManager>.Instance.StopSound("Energy_Burst");

        StopAllCoroutines();

        if(a_IsPowerCanceled) // Instant Cancel
        {
            MonoSingleton<FXManager>.Instance.AddToPool(m_Aura, "Power");
            base.OnPowerDone();
        }
        else // Fade
        {
            MonoSingleton<FXManager>.Instance.StopParticleEmitters(m_Aura);

            StopCoroutine("WaitUntilDone");
            StartCoroutine("WaitUntilDone");
        }
    }

    IEnumerator WaitUntilDone()
    {
        float time = 0.0f;
        while(time < m_TypedPowerData.m_WaitingTimeFadeParticules)
        {
            time += Time.deltaTime;
            yield return null;
        }

        MonoSingleton<FXManager>.Instance.AddToPool(m_Aura, "Power");
        base.OnPowerDone();
    }

    void CreateGroupOfHealingParticules()
    {
        // The int overload of Random.Range excludes its maximum, so the defaults 6 and 8 release 6
        // or 7 particles. Equal bounds give that value, and 0 releases none.
        int nbParticulesReleased = UnityEngine.Random.Range(m_TypedPowerData.m_NbParticlesReleasedMin, m_TypedPowerData.m_NbParticlesReleasedMax);
        float force = m_TypedPowerData.m_ParticuleInitialForce;
        Vector3 impulsion = new Vector3();

        if(nbParticulesReleased == 0)
        {
            return;
        }

        for(int i = 0; i < nbParticulesReleased; ++i)
        {
            //New Calcul
            impulsion = Vector3.up * UnityEngine.Random.Range(1.5f, 2.0f) + Vector3.right * UnityEngine.Random.Range(-0.5f, 0.5f) + Vector3.forward * UnityEngine.Random.Range(-0.5f, 0.5f);
            // Aims mostly upward with a small sideways spread: before scaling, y is 1.5 to 2 and x
            // and z are within ±0.5. The default force of 0.3 scales that to 0.45 to 0.6 upward.
            impulsion *= force; // Force

            GameObject instance = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.FX_RaginRallyHealingParticles, this.transform.position + impulsion, Vector3.zero, 0.0f, "Power").gameObject;
            RagingRallyHealingParticules particules = instance.GetComponent<RagingRallyHealingParticules>();
            
            float healFullPerc = GetEffect(m_TypedPowerData.m_HealPercentage);
            // The cast happens before an integer division: with 50 damage, a 0.3 share from
            // GetEffect and 6 particles, (int)15 / 6 gives 2 per particle. A result of 0 is raised
            // to 1, so every particle heals something.
            int effective = (int)(m_DamageTaken * healFullPerc)/nbParticulesReleased;
            
            if(effective == 0)
            {
                effective = 1;
            }
            
            particules.Init(instance.transform, mCaster, new HealEffectData(effective), impulsion);
            m_HealingParticules.Add(instance);
        }
    }
}
