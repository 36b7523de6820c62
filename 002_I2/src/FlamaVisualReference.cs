/*
 * Scene transforms where the boss's projectiles, shield, portals, laser charge and flying effects
 * are placed.
 */
using UnityEngine;

 public class FlamaVisualReference : EnemyVisualReference {
	public Transform m_FlamaRef;
	public Transform m_ProjectileLauchPosition;
	public Transform m_ShieldPosition;
	public Transform m_FireTrapPortalLauchPosition;
	public Transform m_LaserBeamChargeLauchPosition;
	public Transform m_FlyingFireHeadPosition;
	public Transform m_FlyingFireTrailPosition;
}
