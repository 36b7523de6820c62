/*
 * Spawns one enemy at a random point within 2 units of this transform on the XZ plane. It uses the
 * player spawn point's height plus 0.1, targets the controlled knight, then copies the elite
 * bonuses and elite flag and sets the level.
 */
using System;
using UnityEngine;
using FrimaEngine;

public class SpawnPoint : MonoBehaviour
{
	public void SpawnEnemy(EnemySpawnData aEnemySpawnData, int aEnemyLevel)
	{
		Vector3 randomSpawnPosition = transform.position;
		Vector2 circlePosition = UnityEngine.Random.insideUnitCircle * 2.0f;
		randomSpawnPosition.x += circlePosition.x;
		randomSpawnPosition.z += circlePosition.y;
		// The height comes from the player spawn point rather than from this transform, which
		// keeps the enemy at the player's ground level.
		randomSpawnPosition.y = MonoSingleton<CombatManager>.Instance.GetPlayerSpawnPoint().y + 0.1f;
		EnemyController enemy = MonoSingleton<EnemySpawnManager>.Instance.CreateEnemy(aEnemySpawnData.Enemy, randomSpawnPosition, MonoSingleton<CombatManager>.Instance.GetControlledKnight().transform, false, true, true);
		enemy.EliteHealthBonusPercent = aEnemySpawnData.EliteHealthBonusPercent;
		enemy.EliteAttackBonusPercent = aEnemySpawnData.EliteAttackBonusPercent;
		enemy.EliteSizeBonusPercent = aEnemySpawnData.EliteSizeBonusPercent;
		enemy.IsElite = aEnemySpawnData.IsElite;
		enemy.Stats.Level = aEnemyLevel;
	}
}
