/*
 * Draws a line-renderer gate between two objects. Each end is raised one unit above its object,
 * and both ends follow their objects every frame after Init. The pool hooks clear the initialised
 * flag, so a reused gate stays still until Init runs again.
 */
using FrimaEngine;
using UnityEngine;

public class UltraArmorActivateGate : UnityBehaviour, IPoolableObject
{
	/// <summary>
	/// Index of the origin point on the line; UpdatePosition uses the literal 0 for it.
	/// </summary>
	public const int ORIGIN_INDEX = 0;

	/// <summary>
	/// Index of the target point on the line; UpdatePosition uses the literal 1 for it.
	/// </summary>
	public const int TARGET_INDEX = 1;

	public LineRenderer m_Line;

	private GameObject m_Origin;

	private GameObject m_Target;

	private bool m_IsInited;

	public void Init(GameObject a_Origin, GameObject a_Target)
	{
		this.m_Origin = a_Origin;
		this.m_Target = a_Target;
		// The position is set at once, so the line is correct on its first drawn frame.
		this.UpdatePosition();
		this.m_IsInited = true;
	}

	public void OnExitPool()
	{
		this.m_IsInited = false;
	}

	public void OnEnterPool()
	{
		this.m_IsInited = false;
	}

	private void Update()
	{
		if (this.m_IsInited)
		{
			this.UpdatePosition();
		}
	}

	private void UpdatePosition()
	{
		// A disabled line is not moved.
		if (!this.m_Line.enabled)
		{
			return;
		}
		// Each end is updated only while its object exists. A destroyed object leaves that end at
		// its last position.
		if (this.m_Target != null)
		{
			this.m_Line.SetPosition(1, this.m_Target.transform.position + Vector3.up);
		}
		if (this.m_Origin != null)
		{
			this.m_Line.SetPosition(0, this.m_Origin.transform.position + Vector3.up);
		}
	}
}
