/*
 * Weapon and body effects Axl shows while charging and when charge is ready.
 */
using UnityEngine;


public class AxlVisualReference : KnightVisualReference
{
	public GameObject m_WeaponChargeFX;
	public GameObject m_WeaponChargeReadyFX;
	public GameObject m_SelfChargeFX;
	public GameObject m_SelfChargeReadyFX;
}
