/*
 * Trail status effect for the storm dragon. Orb colliders dropped through the base TrailEffect are
 * linked to the previous orb by an electric gate, and dropping stops at m_NbNaxOrbs. Enemies
 * inside the trail are hit every m_TrailTickFrequency seconds while any remain. When the effect
 * ends, every orb explodes in turn, 0.2 s apart, before the base effect finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StormDragonTrailEffect : TrailEffect
{
	#region Class & Subclass Variables
	private const string m_EffectName = "StormDragonElectrocute";

	private StormDragonData m_Data;
	private int m_ElectrocuteDmg;
	private List<CharacterController> m_HitterEnemyList = new List<CharacterController>();
	private bool m_IsHitting;
	#endregion


	#region Main Methods
	public override void Init( StatusEffectData aData )
    {
		m_Data = PowerUtil.GetPowerData(EPower.STORM_DRAGON) as StormDragonData;

        StormDragonTrailEffectData lData = aData as StormDragonTrailEffectData;
        m_ElectrocuteDmg = lData.m_ElectrocuteDamage;
        m_DropFrequency = 0.9f;
		// The list and the flag are reset so that a reused effect starts with no listed enemies
		// and no running pass.
		m_HitterEnemyList.Clear();
		m_IsHitting = false;

        base.Init(aData);
    }

	// Activation on the orb dropped
    protected override void ColliderDropped(TrailCollider aCollider)
    {
		int tNbOrbsInList = mColliderList.Count;

		// The newest orb is last in mColliderList. With three orbs, the orb at index 1 opens a
		// gate to index 2.
		StormDragonLightningBolt tBolt = mColliderList[tNbOrbsInList-1].GetComponent<StormDragonLightningBolt>();

		if(tNbOrbsInList > 1)
		{
			StormDragonLightningBolt tPreviousBolt = mColliderList[tNbOrbsInList-2].GetComponent<StormDragonLightningBolt>();

			tPreviousBolt.Activate(tBolt);
		}

		FrimaEngine.MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("Orb_Dropped_SFX", transform);
	
		if(tNbOrbsInList >= m_Data.m_NbNaxOrbs)
		{
			StopDroppingColliders();
		}
    }

	// Activation of the trail
    protected override void CharacterEnteredTrail(CharacterController aEnemy)
    {
        // Each pass hits every enemy in the trail; the first to enter starts the passes.
        m_HitterEnemyList.Add(aEnemy);
        if (!m_IsHitting)
        {
            StartCoroutine(HitEnemies());
        }
    }

    protected override void CharacterLeavedTrail(CharacterController aEnemy)
    {
        // Remove takes out one entry, so an enemy added twice stays listed until it leaves twice.
        m_HitterEnemyList.Remove(aEnemy);
    }

	// EffectDone >> Explosion process
	protected override void EffectDone()
	{
        StartCoroutine(ExplodeOrbs());
        StopDroppingColliders();
	}

	private IEnumerator ExplodeOrbs()
	{
		// With five orbs the last explodes 0.8 s after the first. After a further 0.2 s wait the
		// list is cleared and base.EffectDone runs.
		for(int i = 0; i < mColliderList.Count; i++)
		{
			mColliderList[i].DestroyCollider();
			StormDragonLightningBolt tOrb = mColliderList[i].GetComponent<StormDragonLightningBolt>();
			
			FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_ExplosionFX, tOrb.transform.position, Vector3.zero, 3);
			
			// Explode hits nearby enemies and pools the orb, so the list is cleared only after the
			// loop.
			tOrb.Explode();
			FrimaEngine.MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("StormDragon_Explode_SFX", tOrb.transform.position);
			yield return new WaitForSeconds(0.2f);
		}

		mColliderList.Clear();
		
		base.EffectDone();
	}

	private IEnumerator HitEnemies()
	{
		// One pass every m_TrailTickFrequency seconds while an enemy stays in the trail.
		m_IsHitting = true;
		while (m_HitterEnemyList.Count > 0)
		{
			foreach(CharacterController lEnemy in m_HitterEnemyList)
			{
				HitData hitData			= new HitData( m_ElectrocuteDmg, null, m_Data.PowerColor );

				hitData.HitStrength		=  EHitStrength.WEAK ;
				hitData.IsDirect		=  false ;
				hitData.HitSoundName 	= "Sound_TODO";
				hitData.HitFX			= m_Data.m_ElectrocuteFX;
				hitData.FxPoolName		= "Power";

				lEnemy.ReceiveHit(hitData);
			}

			yield return new WaitForSeconds(m_Data.m_TrailTickFrequency);
		}
		m_IsHitting = false;
	}
	#endregion
}
