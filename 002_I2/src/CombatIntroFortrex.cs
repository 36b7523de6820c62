/*
 * Holds spawn, bridge and camera target transforms for an intro, and raises DoorStartOpen or
 * DoorOpened to any subscribers when called.
 */
using UnityEngine;

public class CombatIntroFortrex : MonoBehaviour {
	public Transform m_SpawnPoint;
	public Transform m_MoveToBridgePoint;
	public Transform m_CamTarget;

	public event System.Action DoorStartOpen;
	public event System.Action DoorOpened;

	public void OnDoorStartOpen()
	{
		if (DoorStartOpen != null)
		{
			DoorStartOpen();
		}
	}
	
	public void OnDoorOpened()
	{
		if (DoorOpened != null)
		{
			DoorOpened();
		}
	}
}
