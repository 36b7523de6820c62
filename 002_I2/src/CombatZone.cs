/*
 * Marks a trigger area that starts combat when the player knight walks in. It hands its center and
 * rectangular limits to the enemy spawner, then removes its own collider so it fires only once,
 * and gives random positions inside those limits. StartCamera and StopCamera switch the rig
 * between a zone-specific move, following a generated target, and the navigation follow after
 * combat. Start can also place the child chest spawn point under the zone center.
 */
using System;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;

/// <summary>
/// Distances from the zone center: left and right along X, back and front along Z.
/// </summary>
[Serializable]
public class Limits
{
	public float m_Left;
	public float m_Right;
	public float m_Back = 6;
	public float m_Front = 6;
}

public class CombatZone : MonoBehaviour 
{
	//A position is automatically picked for you if you leave this blank
	public Transform m_Center;
	public bool m_InfiniteSpawnEnemy;
	public List<Transform> m_InitialSpawnPoints = new List<Transform>();
	
	public List<SpawnPoint> m_SpawnPoints = new List<SpawnPoint>();

	/// <summary>
	/// The defaults give X from -12 to 14 and Z from -6 to 6 around the center.
	/// </summary>
	public Limits m_CollisionLimits = new Limits() {m_Left = 12, m_Right = 14};

	//Align the chest Spawn Center with the Center of the current Combat Zone
	public bool m_ChestSpawnCenterAlignX = true;

	private ChestSpawnPoint mChestSpawnPoint;

	public CamMoveTo m_SpecificCamMoveTo;

	void Start()
	{
		mChestSpawnPoint = GetComponentInChildren<ChestSpawnPoint>();

		if(m_ChestSpawnCenterAlignX)
		{			
			if(m_Center == null)
			{
				// Without an assigned center, the collider's bounds center is used.
				m_Center = new GameObject("ZoneCenter").transform;
				m_Center.SetParent(transform);
				m_Center.position = GetComponent<Collider>().bounds.center;
			}
			var center = m_Center.position;
			// Setting Y to 0 puts the chest at ground height below the center.
			center.y = 0;
			mChestSpawnPoint.transform.position = center;
		}
	}

	public ChestSpawnPoint ChestSpawnPoint {
		get {
			return mChestSpawnPoint;
		}
	}

	void OnTriggerEnter(Collider other)
	{
		// Non-player colliders and entries during a battle event are ignored.
		if(other.GetComponent<PlayerKnightController>() == null || MonoSingleton<CombatManager>.Instance.IsInBattleEvent)
			return;
		StartCombat(false);
	}

	/// <summary>
	/// Read later by StartCamera to choose between snapping onto the follow target and an eased
	/// transition.
	/// </summary>
	private bool m_TeleportCam;
	public void StartCombat(bool aTeleportCam)
	{
		
		m_TeleportCam = aTeleportCam;

		if(m_Center == null)
		{
			m_Center = new GameObject("ZoneCenter").transform;
			m_Center.SetParent(transform);
			m_Center.position = GetComponent<Collider>().bounds.center;
		}

		MonoSingleton<EnemySpawnManager>.Instance.ReachedCombatZone(this, m_Center.position, m_CollisionLimits);
		// Removing the collider stops further trigger calls, so each zone starts combat once.
		Destroy(GetComponent<Collider>());
	}

	public Vector3 GetRandomPosInZone()
	{
		// Picks uniformly in [-m_Left, m_Right] on X and [-m_Back, m_Front] on Z, with no vertical
		// offset.
		return m_Center.position + new Vector3(UnityEngine.Random.Range(-m_CollisionLimits.m_Left, m_CollisionLimits.m_Right),
		                                       0,
		                                       UnityEngine.Random.Range(-m_CollisionLimits.m_Back, m_CollisionLimits.m_Front));
	}

	public void StartCamera()
	{
		var theCam = Camera.main.transform.parent.GetComponent<CombatCamera>();
		// The custom move is used only when both destinations are assigned; its data is set to
		// MEDIUM so CheckPriority stores MEDIUM.
		if(m_SpecificCamMoveTo.m_Ori.m_To != null && m_SpecificCamMoveTo.m_Pos.m_To != null)
		{
			m_SpecificCamMoveTo.m_Ori.m_Priority = CAM_PRIORITY.MEDIUM;
			m_SpecificCamMoveTo.m_Pos.m_Priority = CAM_PRIORITY.MEDIUM;
			theCam.MoveTo(m_SpecificCamMoveTo, CAM_PRIORITY.MEDIUM);
		}
		else
		{
			// The shared follow settings are pointed at a new object under the zone center that
			// tracks the knight's Z distance.
			var camFollowTarget = MonoSingleton<CombatManager>.Instance.m_CameraCombatZone;
			var camTarget = new GameObject("CombatZoneCamTarget");
			camTarget.transform.parent = m_Center;
			camTarget.AddComponent<CombatCameraTarget>();
			camFollowTarget.m_Ori.m_Target = camTarget.transform;
			camFollowTarget.m_Pos.m_Target = camTarget.transform;
			camFollowTarget.m_Ori.m_Priority = CAM_PRIORITY.MEDIUM;
			camFollowTarget.m_Pos.m_Priority = CAM_PRIORITY.MEDIUM;
			
			if(m_TeleportCam)
			{
				theCam.FollowTarget(camFollowTarget, CAM_PRIORITY.MEDIUM);
			}
			else
			{
				theCam.MoveToFollowTarget(camFollowTarget, MonoSingleton<CombatManager>.Instance.m_StartCombatTransitionDuration, CAM_PRIORITY.MEDIUM);
			}
		}

		// Combat colliders turn on after one second, while the HUD collider becomes activable at
		// once.
		theCam.SetCombatCollisionsActive(true, 1);
		theCam.SetShieldHUDColiderActive(true);
	}

	public void StopCamera()
	{
		MonoSingleton<CombatManager>.Instance.SetKnightFollowCam(MonoSingleton<CombatManager>.Instance.m_CameraNavigate,
		                                                         MonoSingleton<CombatManager>.Instance.m_EndCombatTransitionDuration,
		                                                         CAM_PRIORITY.MEDIUM);

		// On exit the rig returns to the navigation follow, and the combat colliders turn off with
		// no delay.
		Camera.main.transform.parent.GetComponent<CombatCamera>().SetCombatCollisionsActive(false, 0);
	}
}
