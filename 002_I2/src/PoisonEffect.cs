/*
 * Damages the controlled character every HitFrequency seconds while active. Init builds one
 * indirect HitData, attaches a poison FX at the overhead point, and starts PoisonTarget. Each pass
 * applies the hit and reports the running hit count to OnHitCallback subscribers. EffectDone stops
 * the coroutine and returns the FX to the "CombatGeneric" pool.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Make the targetted character take damage at each hit frequency interval
/// </summary>
public class PoisonEffect : StatusEffect 
{
    public event System.Action<int, CharacterController> OnHitCallback;
	
	float mHitFrequency;
	GameObject m_PoisonFX;
	int m_HitCounter;
    HitData m_HitDataUsed;

    public PoisonEffect()
    {
    }	

    public override void Init(StatusEffectData aStatusData)
    {
        // Set before base.Init so the base sees green. This also changes the caller's data object.
        aStatusData.m_Color = Color.green;
        base.Init(aStatusData);
        PoisonStatusData lTypedData = aStatusData as PoisonStatusData;

        mHitFrequency = lTypedData.HitFrequency;
        // The cast drops the fraction, so a DamagePerHit of 2.9 deals 2.
        m_HitDataUsed = new HitData((int)lTypedData.DamagePerHit, null, lTypedData.m_DamageColor);
        m_HitDataUsed.IsDirect = false;
        m_HitDataUsed.HitSoundName = "PoisonDamage_SFX";
        m_HitCounter = 0;

        ApplyPoisonVisual();
        StartCoroutine("PoisonTarget");
    }

    void ApplyPoisonVisual()
    {
        m_PoisonFX = FXManager.Instance.PlayFX(EFX.POISON_STATE, m_Controller.VisualReference.OverheadTransform.position, Vector3.zero, 0f, "CombatGeneric", -1).gameObject;
        m_PoisonFX.transform.SetParent(transform);
    }

    IEnumerator PoisonTarget()
    {
        while (true)
        {
            m_Controller.ReceiveHit(m_HitDataUsed);
            m_HitCounter++;
            if(OnHitCallback != null)
            {
                OnHitCallback(m_HitCounter, m_Controller);
            }

            yield return new WaitForSeconds(mHitFrequency);
        }
    }

	protected override void EffectDone()
	{
		StopCoroutine("PoisonTarget");
	    FXManager.Instance.AddToPool(m_PoisonFX, "CombatGeneric");
        base.EffectDone();
	}
}
