using UnityEngine;

public class BloblinData : EnemyData
{
	public float PoundDuration = 1;
	
	/// <summary>
	/// Range only limits the inspector slider; values assigned in code are not clamped.
	/// </summary>
	[Range(0, 6)]
	public int GoblinToSpawn = 5;							// Goblin droped by the Bloblin bei the current level.
	
	public float m_PoundAttackCooldown = 1.5f;
	/// <summary>
	/// Compared against Vector3.Distance in world units.
	/// </summary>
	public float m_PoundAttackRange = 5.0f;
}
