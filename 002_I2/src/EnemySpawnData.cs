using System;
using UnityEngine;

//Datas over an enemy we want to spawn
[Serializable]
public class EnemySpawnData
{
	//The type of enemy to spawn
	public EEnemy Enemy;
	public int SpawnPointToUse;
	public bool IsElite;
	public float EliteHealthBonusPercent;
	public float EliteAttackBonusPercent;
	public float EliteSizeBonusPercent;
	
	//The chance this enemy has to spawn when considering him for an Enemy Wave
	
	//A 0 here means it can never spawn.
	//A 1 [default] means it has a 100% of chance to spawn.
	public float ChanceToSpawn = 1;
}

[Serializable]
public class EnemySpawnPoint
{
	/// <summary>
	/// A serialisable wrapper so a single index can be edited in the inspector.
	/// </summary>
	public int SpawnPointIndex;
}
