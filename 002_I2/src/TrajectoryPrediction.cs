using UnityEngine;
using System.Collections;
using FrimaEngine;

/// <summary>
/// Places a marker where the object's current ballistic path drops to ground height.
/// </summary>
public class TrajectoryPrediction : MonoBehaviour {

	private GameObject mPositionFX;
	private FakeGravity mFakeGravity;
	private Vector3 mGravity;
	
	private float mTimeLeft = 3;

	public RData m_FXToPlay;
	public bool m_IsAlly;

	private float mGroundY;
	private int mUpdateDelay = 2;

	void OnEnable()
	{
		Projectile projectile = GetComponent<Projectile>();
		if (projectile != null)
		{
			// The projectile's own gravity is preferred so the prediction matches its motion.
			mGravity = projectile.GetGravity();
		}
		else
		{
			mGravity = Physics.gravity;
		}

		// Reset on every enable so a reused object starts fresh.
		mUpdateDelay = 2;
		mTimeLeft = 3;

		if (RData.IsNullOrEmpty(m_FXToPlay) == false)
		{
			mPositionFX = MonoSingleton<FXManager>.Instance.PlayFX(m_FXToPlay, transform.position, Vector3.forward, 0, "CombatSpecific").gameObject;
		}
		else if (m_IsAlly == false)
		{
			mPositionFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.DANGER_ZONE, transform.position, Vector3.forward, 0, "CombatGeneric").gameObject;
		}
		else
		{
			mPositionFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.SHOOTING_ZONE, transform.position, Vector3.forward, 0, "CombatGeneric").gameObject;
		}

		// Hidden for 0.1 s by DelayVisualPrediction, then shown.
		mPositionFX.SetActive(false);

		mGroundY = GetGroundY();

		StartCoroutine("DelayVisualPrediction");
	}

	private IEnumerator DelayVisualPrediction()
	{
		yield return new WaitForSeconds(0.1f);
		mPositionFX.SetActive(true);
	}

	/// <summary>
	/// Launch velocity that peaks at aMaxHeight and lands at the start height. With g = 10, h = 5
	/// and 20 m away: vertical = 10, total = 2 s, horizontal = 10. aMaxHeight must be above zero.
	/// </summary>
	public Vector3 BallisticVel(Vector3 aTarget, Vector3 aFrom, float aMaxHeight) 
	{
		Vector3 dir = aTarget - aFrom;  // get Target Direction
		dir.y = 0;                      // retain only the horizontal direction
		
		float horizonalDist = dir.magnitude;     // get Horizontal Distance
		//energy equation, specify height only (V_y = sqrt(2*h*g)), (acts independently to horizontal component) 
		Vector3 gravity;
		
		Projectile projectile = GetComponent<Projectile>();
		if (projectile != null)
		{
			gravity = projectile.GetGravity();
		}
		else
		{
			gravity = Physics.gravity;
		}

		float vertical = Mathf.Sqrt(2 * gravity.magnitude * aMaxHeight); 
		//get how much time to cover the vertical distance of max height: t = v / g
		float total = 2 * vertical / gravity.magnitude;     
		//get how much time to cover the horizontal distance using same time as required to cover vertical distance: v = s / t
		float horizontal = horizonalDist / total;       
		
		// plug horizontal into vector
		Vector3 retval = dir.normalized * horizontal;
		retval.y = vertical;
		
		return retval;
	}

	/// <summary>
	/// Uses Physics.gravity, not the projectile's gravity. With toTarget (6, 0, 8), t = 2 and g =
	/// 10: v0xz = 5, v0y = 10, result (3, 10, 4). timeToTarget must be above zero.
	/// </summary>
	public Vector3 CalculateBestThrowSpeed(Vector3 origin, Vector3 target, float timeToTarget)
	{
		// calculate vectors
		Vector3 toTarget = target - origin;
    	Vector3 toTargetXZ = toTarget;
		toTargetXZ.y = 0;
		
		// calculate xz and y
		float y = toTarget.y;
		float xz = toTargetXZ.magnitude;
		
		// calculate starting speeds for xz and y. Physics forumulase deltaX = v0 * t + 1/2 * a * t * t
		// where a is "-gravity" but only on the y plane, and a is 0 in xz plane.
		// so xz = v0xz * t => v0xz = xz / t
		// and y = v0y * t - 1/2 * gravity * t * t => v0y * t = y + 1/2 * gravity * t * t => v0y = y / t + 1/2 * gravity * t
		float t = timeToTarget;
		float v0y = y / t + 0.5f * Physics.gravity.magnitude * t;
		float v0xz = xz / t;
		
		// create result vector for calculated starting speeds
		Vector3 result = toTargetXZ.normalized;        // get direction of xz but with magnitude 1
		result *= v0xz;                                // set magnitude of xz to v0xz (starting speed in xz plane)
		result.y = v0y;                                // set y to v0y (starting speed of y plane)
		
		return result;
	}

	void OnDisable()
	{
		StopCoroutine("DelayVisualPrediction");

		if (RData.IsNullOrEmpty(m_FXToPlay) == false)
		{
			MonoSingleton<FXManager>.Instance.AddToPool(mPositionFX, "CombatSpecific");
		}
		else
		{
			MonoSingleton<FXManager>.Instance.AddToPool(mPositionFX, "CombatGeneric");
		}
	}
	
	public void PlotTrajectory( float timestep, float maxTime)
	{
		Vector3 start = transform.position;
		Vector3 startVelocity = GetComponent<Rigidbody>().velocity;
		
		Vector3 prev = start;
		
		// The first sample is at one timestep. prev keeps the last point above mGroundY, or the
		// start if none is.
		int i = 1;
		while (true) 
		{
			float t = timestep * i;
			if (t > maxTime) break;
			
			Vector3 pos = PlotTrajectoryAtTime(start, startVelocity, t);
			if (pos.y <= mGroundY) break;	// beyond minY, where we do not go... so end it
			
			prev=pos;
			i++;
		}

		// The first two updates snap the marker into place. After that it eases 10% of the way per
		// physics step.
		if (mUpdateDelay > 0)
		{
			mUpdateDelay--;
			mPositionFX.transform.position = Vector3.Lerp(mPositionFX.transform.position, prev, 1f);
		}
		else
		{
			mPositionFX.transform.position = Vector3.Lerp(mPositionFX.transform.position, prev, 0.1f);
		}
	}

	void FixedUpdate()
	{
		// maxTime starts at 3 s and shrinks as the flight goes on. Once it falls below one
		// timestep, the marker eases toward the current position.
		PlotTrajectory(0.01f, mTimeLeft);
		mTimeLeft -= Time.deltaTime;
	}

	private Vector3 PlotTrajectoryAtTime (Vector3 start, Vector3 startVelocity, float time)
	{
		// p = p0 + v·t + ½·g·t². For example, v.y = 10, g.y = -10, t = 1 gives a rise of 5.
		return start + startVelocity * time + (mGravity * time * time)*0.5f;
	}

	private float GetGroundY()
	{
		Vector3 origin = transform.position;
		// Casts down from 10 above, against layer 10 only. No hit gives a ground height of 0.
		origin.y += 10;

		RaycastHit hitInfo;
		if (Physics.Raycast(origin, -Vector3.up, out hitInfo, Mathf.Infinity, 1 << 10))
		{
			return hitInfo.point.y;
		}
		else
		{
			return 0;
		}
	}
}
