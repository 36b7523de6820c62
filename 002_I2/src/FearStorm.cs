/*
 * Drives one fear-storm attack from its own position. Init stores the target, the tuning data and
 * the two damage packets and starts a gathering effect. ShootArrow then sends one aimed arrow,
 * ShootOrbs fires a ring of orbs, and Kill tears it all down. Every effect comes from the
 * CombatSpecific FX pool, and both shooting methods need Init to have run first.
 */
using UnityEngine;

public class FearStorm : MonoBehaviour 
{
	#region FIELDS
	HitableObject m_Target;
	FearStormData m_FearStormData;
	HitData m_ArrowDamage;
	HitData m_OrbDamage;


	GameObject m_GatheringFX;
	GameObject m_Arrow;

	#endregion

	public void Init(HitableObject aTarget, FearStormData aFearStormData, HitData aArrowDamage, HitData aOrbDamage)
	{
		m_Target = aTarget;
		m_FearStormData = aFearStormData;
		m_ArrowDamage = aArrowDamage;
		m_OrbDamage = aOrbDamage;
		
		m_GatheringFX = FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(m_FearStormData.m_GatheringFX, this.transform.position, UnityEngine.Quaternion.identity.eulerAngles, 0f, "CombatSpecific").gameObject;
	}

	public void ShootArrow()
	{
		m_Arrow = FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(m_FearStormData.m_Arrow, this.transform.position, UnityEngine.Quaternion.identity.eulerAngles, 0f, "CombatSpecific").gameObject;
		// Aims one unit above the target's origin rather than at its feet.
		m_Arrow.transform.LookAt(m_Target.transform.position + Vector3.up);
		m_Arrow.GetComponent<FearStormArrow>().Init(m_Target, m_FearStormData.m_FearStormArrowData, m_ArrowDamage);
	}

	public void ShootOrbs(bool aIsSpiral = false, bool aIsInverted = false)
	{
		FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(m_FearStormData.m_BlastWaveFX, this.transform.position, UnityEngine.Quaternion.identity.eulerAngles, m_FearStormData.m_BlastWaveFXDuration, "CombatSpecific");
		
		GameObject orb;
		for(int i = 0; i < m_FearStormData.m_OrbCount; ++i)
		{
			orb = FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(m_FearStormData.m_Orb, this.transform.position + Vector3.down * 2f, UnityEngine.Quaternion.identity.eulerAngles, 0, "CombatSpecific").gameObject;
			// The orbs sit on a ring two units below the storm; a LookAt toward the centre
			// followed by a 180-degree turn leaves each one facing outward.
			orb.transform.position = PlaceInCircle(i, m_FearStormData.m_OrbCount, m_FearStormData.m_OrbRadius, this.transform.position + Vector3.down * 2f);
			orb.transform.LookAt(this.transform.position + Vector3.down * 2);
			orb.transform.Rotate(Vector3.up, 180f);
			
			orb.GetComponent<FearStormOrb>().Init(m_Target, m_FearStormData.m_FearStormOrbData, m_OrbDamage, aIsSpiral, aIsInverted);
		}
	}

	private Vector3 PlaceInCircle(int aPointNumber, int aTotalPoints, float aRadius, Vector3 aCircleCenter)
	{ 
		// This is the fraction of a full turn for this point. With 4 orbs, orb 1 gives 0.25, an
		// angle of π/2, so x = radius and z = 0; orb 0 sits on +z. With no orbs the loop never
		// calls this.
		float ang = aPointNumber * 1f / aTotalPoints;
		float angle = ang * Mathf.PI * 2;
		float x = Mathf.Sin(angle) * aRadius;
		float z = Mathf.Cos(angle) * aRadius;
		
		return new Vector3(x, 0, z) + aCircleCenter;
	}

	public void Kill()
	{
		this.StopAllCoroutines();

		if(m_GatheringFX != null)
		{
			FrimaEngine.MonoSingleton<FXManager>.Instance.AddToPool(m_GatheringFX, "CombatSpecific");
			// Cleared so that a later Kill does not pool the same effect again.
			m_GatheringFX = null;
		}

		if(this.gameObject.activeSelf)
		{
			FrimaEngine.MonoSingleton<FXManager>.Instance.AddToPool(this.gameObject, "CombatSpecific");
		}
	}
}
