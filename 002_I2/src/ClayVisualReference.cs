/*
 * Sword and body effects for Clay's charging, charge-ready and release-spin states.
 */
using UnityEngine;

public class ClayVisualReference : KnightVisualReference 
{
	public GameObject m_SwordCharge;
	public GameObject m_SwordChargeReady;
	public GameObject m_SwordReleaseSpin;

	public GameObject m_KnightCharge;
	public GameObject m_KnightChargeReady;
	public GameObject m_KnightReleaseSpin;
}
