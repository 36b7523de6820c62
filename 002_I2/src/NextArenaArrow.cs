/*
 * Each frame keeps this object three units ahead of its follow target on x, leaving y and z
 * unchanged.
 */
using UnityEngine;
using FrimaEngine;

public class NextArenaArrow : MonoBehaviour 
{
	private const float METER_IN_FRONT = 3f;
	public Transform FollowTarget;
	
	void Update()
	{
		if (FollowTarget != null)
		{
			transform.position = new Vector3(FollowTarget.position.x + METER_IN_FRONT, transform.position.y, transform.position.z);
		}
	}
}
