/*
 * Extends the enemy visual references with one gun transform slot.
 */
using UnityEngine;

public class BeastMasterVisualReference : EnemyVisualReference
{
	public Transform m_GunReference = null;
}
