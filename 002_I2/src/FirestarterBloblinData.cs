/*
 * Editor values for the rolling fire enemy's pound timing, range and cooldown, its flame pillar
 * effect, and where its body fire attaches.
 */
using UnityEngine;
using FrimaEngine;

public class FirestarterBloblinData : EnemyData {

	// EDITOR PARAMETERS -----------------------------------------------------
	public RData m_PillarOfFlame;

	public float m_PoundDuration;
	public float m_PoundAttackRange;
	public float m_PoundAttackCooldown;
	public float m_PillarOfFlameHitFrequency; //lower = faster

}

public class FirestarterBloblinVisualReference : EnemyVisualReference {

	public Transform m_FlameBase;
}
