/*
 * Sword and knight effects for charge, charge ready and release spin, switched on and off by
 * MacyController.
 */
using UnityEngine;

public class MacyVisualReference : KnightVisualReference 
{
	#region FX Reference
	public GameObject m_SwordCharge;
	public GameObject m_SwordChargeReady;
	public GameObject m_SwordReleaseSpin;
	public GameObject m_KnightCharge;
	public GameObject m_KnightChargeReady;
	public GameObject m_KnightReleaseSpin;
	#endregion
}
