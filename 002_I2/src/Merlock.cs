using UnityEngine;
using System.Collections;
using FrimaEngine;

public class Merlock : MonoBehaviour
{
	public bool		m_IsInPowerCollectionScreen = false;
	public float 	m_DistanceOffsetX	= 1.5f;

	/// <summary>
	/// In the power collection screen the offset is scaled by the width-to-height value of the
	/// screen ratio, then applied toward the left. On 16:9 the default 1.5 becomes 2.55. Ratios not
	/// listed keep the unscaled offset.
	/// </summary>
	void Start()
	{
		// this screen seems to have been designed for a ratio of 16:9
		// We need to move him more to the right otherwise he would be out of view
		if( m_IsInPowerCollectionScreen )
		{
			switch( DeviceUtil.GetDeviceAspectRatio() )
			{
			case EDeviceAspectRatio.Ratio_4_3:
				m_DistanceOffsetX *= 1.3333f;
				break;
			case EDeviceAspectRatio.Ratio_3_2:
				m_DistanceOffsetX *= 1.5f;
				break;
			case EDeviceAspectRatio.Ratio_16_10:
				m_DistanceOffsetX *= 1.6f;
				break;
			case EDeviceAspectRatio.Ratio_16_9:
				m_DistanceOffsetX *= 1.7f;
				break;
			}

			gameObject.transform.position += Vector3.left * m_DistanceOffsetX;
		}

		StartCoroutine("UpdateIdle");
	}

	/// <summary>
	/// Runs for the object's lifetime, firing one of the two idle breakers at even odds every 6 to
	/// 10 seconds.
	/// </summary>
	IEnumerator UpdateIdle()
	{
		GetComponent<Animator>().Play("Idle");

		while( true )
		{
			yield return new WaitForSeconds( Random.Range( 6f, 10f ) );

			string tIdleBreakerName = "IdleBreaker1";

			if( Random.Range( 0,2 ) == 0 )
			{
				tIdleBreakerName = "IdleBreaker2";
			}

			GetComponent<Animator>().SetTrigger( tIdleBreakerName );
		}
	}

	void Update ()
	{
	}

}
