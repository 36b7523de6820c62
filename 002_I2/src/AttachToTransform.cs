/*
 * Each frame, copies a target's world position and rotation onto this object when the matching
 * flags are set.
 */
using UnityEngine;

public class AttachToTransform : MonoBehaviour
{
	public Transform m_AttachTo;

	public bool m_FollowPosition = true;
	public bool m_FollowOrientation = true;

	public Vector3 m_LocalOffset = Vector3.zero;
	
	void Start () 
	{
	
	}

	void Update () 
	{
		if(m_AttachTo != null)
		{
			if(m_FollowPosition) 
			{
				transform.position = m_AttachTo.position;
			}

			// World-space offset, added even when position following is off.
			transform.position += m_LocalOffset;


			if(m_FollowOrientation) 
			{
				transform.rotation = m_AttachTo.rotation;
			}
		}
	}
}
