/*
 * Spawns the configured enemy through the assigned spawner when the shortcut key goes down or when
 * OnClickSpawn is called.
 */
using UnityEngine;

public class DebugSpawnMonsterButton : MonoBehaviour
{
	public KeyCode m_KeyboardShortCut;
	public DebugSpawnMonster m_MonsterSpawner;
	public EEnemy m_Enemy;

	void Start()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{	
		if(Input.GetKeyDown(m_KeyboardShortCut))
		{
			OnClickSpawn();
		}
	}

	public void OnClickSpawn()
	{
		m_MonsterSpawner.SpawnMonster(m_Enemy);
	}
}
