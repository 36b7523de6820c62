/*
 * Runs a zone gate on the world map. On wake it picks a hologram for the gate's knight type.
 * OnGateUnlocked opens a passage by turning off one box collider, removes the hologram, and plays
 * the open animation, sounds and effects. Gates with no knight type use a child light object and
 * an Animator; knight gates spawn unlock and arrow effects through FXManager. Pooled objects still
 * held in m_Hologram and m_GoArrow go back to FXManager when the gate is destroyed.
 */
using UnityEngine;
using System.Collections;

public class GateZone : MonoBehaviour
{
    public EKnightType m_KnightZone;
	public GameObject m_Hologram;	
	public GameObject m_GoArrow;	
	/// <summary>
	/// Hidden on unlock only in the EKnightType.None branch; knight gates hide their
	/// ZoneGate_A_Lock_WM child instead, so that child must exist on them.
	/// </summary>
	public GameObject m_LockGO;	// Only for no knight zones
	Animator m_Animator;
	public float m_WaitingTimeFade = 10.0f;

    void Awake()
    {
        // Each knight type takes its own pooled hologram effect, placed at the gate's position.
        switch (m_KnightZone)
        {            
            case (EKnightType.Clay):
                m_Hologram = FXManager.Instance.PlayFX(EFX.ZONE_GATE_HOLOGRAM_CLAY, this.gameObject.transform.position).gameObject;
                break;
            case (EKnightType.Lance):
                m_Hologram = FXManager.Instance.PlayFX(EFX.ZONE_GATE_HOLOGRAM_LANCE, this.gameObject.transform.position).gameObject;
                break;
            case (EKnightType.Macy):
                m_Hologram = FXManager.Instance.PlayFX(EFX.ZONE_GATE_HOLOGRAM_MACY, this.gameObject.transform.position).gameObject;
                break;
            case (EKnightType.None):
                // The child named FX_ZoneGate_Lights must exist, or transform.Find returns null
                // and reading .gameObject throws.
                m_Hologram = transform.Find("FX_ZoneGate_Lights").gameObject;
                break;
        }

    }

	public void OnGateUnlocked(bool aOpenImmediately)
	{
		EnableCenterCollider();
		m_Animator = this.GetComponentInChildren<Animator>();
		// A normal unlock fades the hologram over m_WaitingTimeFade seconds; an immediate one
		// pools it at once.
		if (aOpenImmediately == false)
		{
			StartCoroutine(FadeHologram());
		}
		else
		{
			FXManager.Instance.AddToPool(m_Hologram);
		}

        if (m_KnightZone == EKnightType.None)
        {
            if (aOpenImmediately == true)
                m_Animator.SetBool("isOpenFast", true);
            else
            {
                m_Animator.SetBool("isOpen", true);
                GameAudioManager.Instance.Play2DSound("GateAnimation_SFX");
            }

            if (m_LockGO != null)
            {
                m_LockGO.SetActive(false);
            }
            // None gates stop here, so they get no unlock effect and no arrow.
            return;
        }

        if(!aOpenImmediately)
            GameAudioManager.Instance.Play2DSound("VehicleGateAnimation_SFX");

        transform.Find("ZoneGate_A_Lock_WM").gameObject.SetActive(false);
        switch (m_KnightZone)
		{
			case (EKnightType.Clay) :
                if (!aOpenImmediately)
				    FXManager.Instance.PlayFX(EFX.ZONE_GATE_UNLOCK_CLAY, this.gameObject.transform.position, Vector3.zero, 10.0f);
                m_GoArrow = FXManager.Instance.PlayFX(EFX.ZONE_GATE_GO_CLAY, this.gameObject.transform.position).gameObject;
				break;
			case (EKnightType.Lance) :
                if (!aOpenImmediately)
				    FXManager.Instance.PlayFX(EFX.ZONE_GATE_UNLOCK_LANCE, this.gameObject.transform.position, Vector3.zero, 10.0f);
                m_GoArrow = FXManager.Instance.PlayFX(EFX.ZONE_GATE_GO_LANCE, this.gameObject.transform.position).gameObject;
				break;
			case (EKnightType.Macy) :
                if (!aOpenImmediately)
				    FXManager.Instance.PlayFX(EFX.ZONE_GATE_UNLOCK_MACY, this.gameObject.transform.position, Vector3.zero, 10.0f);
                m_GoArrow = FXManager.Instance.PlayFX(EFX.ZONE_GATE_GO_MACY, this.gameObject.transform.position).gameObject;
				break;
		}

        // Parenting keeps the arrow with the gate, and copying the rotation points it the way the
        // gate faces.
        m_GoArrow.transform.SetParent(transform);
        m_GoArrow.transform.rotation = transform.rotation;
	}

	void EnableCenterCollider()
	{
		// Turns off the BoxCollider whose center lies nearest the object's origin, comparing
		// squared offsets. With centers (0,0,0) and (0,0,3), the values are 0 and 9, so the first
		// is chosen. The strict comparison keeps the earlier collider on a tie, and with no
		// colliders nothing changes.
		BoxCollider[] colliders = GetComponents<BoxCollider>();
		if (colliders.Length > 0)
		{
			float currentMinDistance = float.MaxValue;
			int	currentTargetIndex = 0;
			for (int i = 0; i < colliders.Length; ++i)
			{
				float dist = colliders[i].center.sqrMagnitude;
				if (currentMinDistance > dist){
					currentTargetIndex = i;
					currentMinDistance = dist;
				}
			}
			colliders[currentTargetIndex].enabled = false;
		}
	}

	IEnumerator FadeHologram()
	{
		// Stop halts emission, so live particles fade out during the wait before the object goes
		// back to the pool.
		ParticleSystem particleSystem = m_Hologram.GetComponentInChildren<ParticleSystem>();
		particleSystem.Stop();
		yield return new WaitForSeconds(m_WaitingTimeFade);
		FXManager.Instance.AddToPool(m_Hologram);
		m_Hologram = null;
    }

	void OnDestroy()
	{
		AddToPoolZoneGate();
	}

	#region AddToPool

	public void AddToPoolZoneGate()
	{
		// The activeSelf test skips objects that are already inactive. Clearing the fields stops a
		// second call from pooling them again.
		if(m_Hologram != null && m_Hologram.activeSelf)
		{
			FXManager.Instance.AddToPool(m_Hologram);
			m_Hologram = null;
		}
		if(m_GoArrow != null && m_GoArrow.activeSelf)
		{
			FXManager.Instance.AddToPool(m_GoArrow);
			m_GoArrow = null;
		}
	}
	#endregion
}
