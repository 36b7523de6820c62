/*
 * Each frame, once mission data exists, hides this object when the mission's miniboss type equals
 * m_BossTypeDeactivater.
 */
using FrimaEngine;
using UnityEngine;

public class CombatZoneDeactivater : MonoBehaviour {
	public EEnemy m_BossTypeDeactivater;
	
	void Update () {
		
		if(MonoSingleton<CombatManager>.Instance.MissionData == null)
		{
			return;
		}
		
		if(MonoSingleton<CombatManager>.Instance.MissionData.MinibossEnemyType == m_BossTypeDeactivater)
		{
			gameObject.SetActive(false);
		}
	}
}
