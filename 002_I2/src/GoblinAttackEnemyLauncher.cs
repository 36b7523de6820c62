/*
 * Disables the EnemyController component on the same GameObject at Start, if one exists, so Unity
 * stops calling its Update; this launcher's own Update is empty.
 */
using UnityEngine;
using System;
using FrimaEngine;

public class GoblinAttackEnemyLauncher : MonoBehaviour
{

	#region Attribute

	private EnemyController m_EnemyController;
	private GameObject m_LaunchFX;

	#endregion

	#region Unity callbacks

	void Start()
	{
		m_EnemyController = GetComponent<EnemyController>();

		if (m_EnemyController != null)
		{
			m_EnemyController.enabled = false;
		}
	}

	void Update()
	{

	}
    #endregion
}
