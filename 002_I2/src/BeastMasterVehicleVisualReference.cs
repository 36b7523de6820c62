/*
 * Holds rig references for the vehicle; m_ProjectileInitialPos is the catapult launch point.
 */
using UnityEngine;

public class BeastMasterVehicleVisualReference : EnemyVisualReference
{
	public UnityEngine.Transform m_SpineBone;
	public UnityEngine.Collider m_KnockBackCollider;
	public UnityEngine.Transform m_ProjectileInitialPos;
}
