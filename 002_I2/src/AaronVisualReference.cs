/*
 * The archer's arrow spawn point and the weapon and body effects it toggles while charging.
 */
using UnityEngine;

public class AaronVisualReference : KnightVisualReference
{
	public Transform m_ArrowSpawnReference;
	public GameObject m_WeaponChargeFX;
	public GameObject m_WeaponChargeReadyFX;
	public GameObject m_SelfChargeFX;
	public GameObject m_SelfChargeReadyFX;
}
