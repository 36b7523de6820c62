/*
 * Drives the Fortrex rigidbody across the world map toward points clicked on screen. Update turns
 * clicks into NavMesh waypoints. While controls are enabled, two coroutines run: SetAngle faces
 * the next waypoint and sets mMoveDir along the ground. MoveToDestination pushes the body along
 * mMoveDir once per fixed step, caps its speed and switches between idle and top-speed sounds.
 * Zone enter and exit handlers swap the vehicle animation, speed limits, sounds and camera offset.
 * Collision callbacks track whether the body is airborne.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using FrimaEngine;
using System.Diagnostics;

/// <summary>
/// Pairs a world zone with the vehicle type the Fortrex switches to while inside it.
/// </summary>
[System.Serializable]
public class ZoneVehicle
{
	public WorldZone m_WorldZone;
	public EKnightType m_VehicleID;
}

public class FortrexController : MonoBehaviour
{
	private bool mIsAirborne = true;
	/// <summary>
	/// m_MaxSpeed and m_AccelerationForceBySec are the values in use. Zone enter and exit overwrite
	/// them with the knight-vehicle or Fortrex pair below.
	/// </summary>
	public float m_MaxSpeed = 10;
	public float m_AccelerationForceBySec = 155000;
	public float m_FortrexMaxSpeed = 10;
	public float m_FortrexAccelerationForceBySec = 155000;
	public float m_KnightVehiculeMaxSpeed = 7;
	public float m_KnightVehiculeAccelerationForceBySec = 115000;
	public Vector3 FloorMarkerOffset = new Vector3 (0, 2, 0);

	/// <summary>
	/// Huge sentinel position set in Start. It is the initial mMoveDir, and its y also serves as
	/// the height from which the ground is probed downward.
	/// </summary>
	private Vector3 mNullPos;
	private Vector3 mMoveDir;
	private List<Vector3> mWaypointList = new List<Vector3>();
	private bool mCheckTriggers;
	private Quaternion mTightRotation;
	private Quaternion mLastRotation;
	private List<Vector3> mDebugLineList = new List<Vector3>();

	public Transform mFrontSampler;

	public PhysicMaterial mFloorPhys;
	public PhysicMaterial mFloorPhysBreak;
	public MeshCollider mLevelCollider;

	public GameObject mVisual;

	public List<ZoneVehicle> m_ZoneVehicles;

	string m_TopSpeedSound = null;
	string m_IdleSound = null;

	bool mControlEnabled;

	private float mThreadOffset = 0;

	Stopwatch mTimer = new Stopwatch();
	Stopwatch mForceTimer = new Stopwatch();
	bool mForceMovement = false;

	/// <summary>
	/// Positive while the button is held, counting hold time. Negative after release, counting time
	/// since release. Below -0.5 the floor gets the braking physics material.
	/// </summary>
	float mMousedownTime = 0.0f;
	float mAirTime = 0.0f;
	GameObject mFloorMarker;
	Animator m_Animator;

	private void Awake()
	{
		// A saved zero position means no position was stored, so the scene placement is kept.
		if(MonoSingleton<NavigationManager>.Instance.m_FortrexPos != Vector3.zero)
		{
			this.transform.position = MonoSingleton<NavigationManager>.Instance.m_FortrexPos;
		}
		m_Animator = GetComponent<Animator>();
	}

	private void Start()
	{
		Application.targetFrameRate = 30;
		mNullPos = new Vector3(1000000000, 1000000000, 1000000000);
		mMoveDir = mNullPos;
		EnableControls();
		// Started by name to match the string-based coroutine calls used elsewhere in this class.
		StartCoroutine("InitVehicle");

		// We disable collision between the Fortrex collider and the WorldMapObstacles
		int fortrexLayer = LayerMask.NameToLayer("Fortrex");
		int worldMapObstacleLayer = LayerMask.NameToLayer("WorldMapObstacle");
		Physics.IgnoreLayerCollision(fortrexLayer, worldMapObstacleLayer);


		mFloorMarker = MonoSingleton<FXManager>.Instance.PlayFX(EFX.WORLD_MAP_FLOOR_MARKER, Vector3.zero, Vector3.forward, 0, "Map").gameObject;
		mFloorMarker.SetActive(false);
		SetupVehicleZones();
	}

	private void OnDestroy()
	{
		if(mFloorMarker != null)
		{
			mFloorMarker.transform.localScale = new Vector3(1, 1, 1);
			if(MonoSingleton<FXManager>.IsInstantiated)
				MonoSingleton<FXManager>.Instance.AddToPool(mFloorMarker, "CombatGeneric");
		}
	}

	/// <summary>
	/// After 0.5 s it sets default Fortrex sounds if no zone has chosen others, and starts the idle
	/// sound. Locked-zone triggers are ignored until a further second has passed, about 1.5 s after
	/// Start.
	/// </summary>
	IEnumerator InitVehicle()
	{
		yield return new WaitForSeconds(0.5f);

		SetupVehicleZones();

		if (m_IdleSound == null)
			m_IdleSound = "Fortrex_Idle";
		if (m_TopSpeedSound == null)
			m_TopSpeedSound = "Fortrex_Top_Speed";

		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_IdleSound);

		yield return new WaitForSeconds(1);
		mCheckTriggers = true;
	}

	/// <summary>
	/// Makes the next Update recompute a path from the current pointer position even without a
	/// press, and turns controls on if they were off.
	/// </summary>
	public void ForceMovementOnNextUpdate()
	{
		mForceMovement = true;
		if(!mControlEnabled)
		{
			EnableControls();
		}
	}

	private void Update()
	{
		for (int i = 1; i < mDebugLineList.Count; ++i)
		{
			UnityEngine.Debug.DrawLine(mDebugLineList[i - 1], mDebugLineList[i], Color.red);
		}

		// Presses are ignored while a UI object is selected. A release counts only if a hold was
		// being timed.
		bool mouseDown = EventSystem.current.currentSelectedGameObject == null && Input.GetMouseButton(0);
		bool mouseup = Input.GetMouseButtonUp(0) && mMousedownTime > 0;

		// && binds tighter than ||, so a forced move runs even when controls are disabled.
		if((mouseDown || mouseup) && mControlEnabled || mForceMovement)
		{
			mForceMovement = false;
			if (mMousedownTime < 0)
				mMousedownTime = 0;
			mMousedownTime += Time.deltaTime;
			ComputeFortrexMovementOnMousePointer(mouseup);
		}
		else
		{
			if(mMousedownTime > 0)
				mMousedownTime = 0;
			if (mMousedownTime < -0.5f)
			{
				mLevelCollider.material = mFloorPhysBreak;
			}
			mMousedownTime -= Time.deltaTime;
		}

		// Only horizontal speed scrolls the tread texture. For example, at speed 10 the offset
		// grows by 5 per second.
		Vector3 vel = GetComponent<Rigidbody>().velocity;
		vel.y = 0;

		mThreadOffset += vel.magnitude * 0.5f * Time.deltaTime;
		mVisual.GetComponent<Renderer>().materials[1].mainTextureOffset = new Vector2(0, mThreadOffset);

		if (mIsAirborne)
		{
			mAirTime += Time.deltaTime;
		}
	}

	public void ClearWaypoint()
	{
		mWaypointList.Clear();
		HasReachDestination();
	}

	private static readonly float mZoneFenceMargin = 3.0f;

	/// <summary>
	/// Skipped while the camera is showing a map location. Casts the pointer ray against a fixed
	/// layer mask, with one more layer added on release. If a zone fence lies between the Fortrex
	/// and the hit point, it pulls the destination back before the fence. It then rebuilds the
	/// waypoint list from NavMesh path corners. A failed path leaves the list empty, so
	/// MoveToDestination stops pushing.
	/// </summary>
	private void ComputeFortrexMovementOnMousePointer(bool aCheckLevelCollider)
	{
		WorldCam cam = Camera.main.GetComponent<WorldCam>();

		if (cam.IsShowingMapLocation())
			return;

		mLevelCollider.material = mFloorPhys;
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

		int layerMask = 1024;
		if (aCheckLevelCollider)
			layerMask |= 4096;

		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, float.PositiveInfinity, layerMask))
		{
			var destination = hit.point;

			// For each used points, use the farthest point before a zone's fence,
			// so we don't pathfind directly into the zones
			var dirToDestination = (destination - transform.position);
			RaycastHit zoneHit;
			if (Physics.Raycast(transform.position, dirToDestination.normalized, out zoneHit, dirToDestination.magnitude, 1 << WorldZone.LAYER))
			{
				// Example: with the fence hit 10 units away and a 3-unit margin, the new point is
				// 7 units along the same direction. It is then dropped onto the ground from far
				// above.
				var distance = zoneHit.point - transform.position;
				distance -= distance.normalized * mZoneFenceMargin;
				var newPoint = transform.position + distance;

				Physics.Raycast(newPoint + Vector3.up * mNullPos.y, Vector3.down, out zoneHit, float.PositiveInfinity, (int)LayerMaskConstants.GROUND);
				destination = zoneHit.point;
			}

			NavMeshPath path = new NavMeshPath();
			bool pathSucceed = NavMesh.CalculatePath(transform.position, destination, 268435455, path);

			mWaypointList.Clear();

			if (pathSucceed)
			{
				for (int i = 0; i < path.corners.Length; i++)
				{
					mWaypointList.Add(path.corners[i]);
				}
				PrepareWaypointList();
				ShowMoveDestination(destination);
			}
		}
	}

	/// <summary>
	/// Each zone gets enter and exit handlers. The vehicle id is copied per iteration so each
	/// handler keeps its own zone's vehicle. The camera is looked up once and may be null.
	/// </summary>
	private void SetupVehicleZones()
	{
		WorldCam cam = Camera.main.GetComponent<WorldCam>();

		// We setup the zones that trigger transformation
		foreach (ZoneVehicle v in m_ZoneVehicles)
		{
			var vehicleTypeCopy = v.m_VehicleID;

			v.m_WorldZone.OnZoneEnter += () =>
			{
				this.SwitchVehicle(vehicleTypeCopy);
				this.SwitchVehicleSounds(vehicleTypeCopy);
				m_MaxSpeed = m_KnightVehiculeMaxSpeed;
				m_AccelerationForceBySec = m_KnightVehiculeAccelerationForceBySec;

				if (cam != null)
					cam.mOffset = cam.m_KnightVehiculeOffset;
			};
			v.m_WorldZone.OnZoneExit += () =>
			{
				this.SwitchVehicle(EKnightType.None);
				this.SwitchVehicleSounds(EKnightType.None);
				m_MaxSpeed = m_FortrexMaxSpeed;
				m_AccelerationForceBySec = m_FortrexAccelerationForceBySec;

				if (cam != null)
					cam.mOffset = cam.m_FortrexOffset;
			};
		}
	}

	/// <summary>
	/// Entering water stops the top-speed sound and plays a splash. Otherwise, once mCheckTriggers
	/// is set, touching a locked zone requirement disables controls and shows that zone's screen.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.layer == LayerConstants.WATER)
		{
			MonoSingleton<AudioManager>.Instance.StopSound("Fortrex_Top_Speed");

			MonoSingleton<AudioManager>.Instance.PlaySound("WaterSploosh", this.transform);
		}

		else if (mCheckTriggers)
		{
			ZoneRequirementSpawn zoneReqSpawn = other.gameObject.GetComponent<ZoneRequirementSpawn>();
			if (zoneReqSpawn && zoneReqSpawn.m_IsUnlocked == false)
			{
				DisableControls();
				zoneReqSpawn.ShowScreen();
			}
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.gameObject.layer == LayerConstants.WATER)
		{
			MonoSingleton<AudioManager>.Instance.StopSound("Fortrex_Acceleration_Water");
		}
	}

	/// <summary>
	/// Guarded by mControlEnabled, so repeated calls do not start duplicate movement coroutines.
	/// </summary>
	public void EnableControls()
	{
		if (!mControlEnabled)
		{
			StartCoroutine("MoveToDestination");
			StartCoroutine("SetAngle");
			mControlEnabled = true;
		}
	}

	/// <summary>
	/// Besides stopping the coroutines, it clears the path and zeroes velocity so the Fortrex halts
	/// at once.
	/// </summary>
	public void DisableControls()
	{
		if (mControlEnabled)
		{
			StopCoroutine("MoveToDestination");
			StopCoroutine("SetAngle");
			mControlEnabled = false;
			mWaypointList.Clear();
			GetComponent<Rigidbody>().velocity = Vector3.zero;
		}

	}

	public Vector3 GetPos()
	{
		return this.transform.position;
	}

	public bool HasDestination()
	{
		return mWaypointList.Count > 0;
	}

	/// <summary>
	/// This method and GetNextWayPoint index the list directly, so callers must check
	/// HasDestination first.
	/// </summary>
	public Vector3 GetDestination()
	{
		return mWaypointList[mWaypointList.Count - 1];
	}

	public Vector3 GetNextWayPoint()
	{
		return mWaypointList[0];
	}

	public void SwitchVehicle(EKnightType aVehicleType)
	{
        m_Animator.SetInteger("VehicleID", (int)aVehicleType);

		GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0);
	}

	bool m_IsIdle = false;

	/// <summary>
	/// StartCoroutine runs StopAllVehicleSounds up to its first yield at once, so the old sound
	/// names are stopped before the switch replaces them.
	/// </summary>
	public void SwitchVehicleSounds(EKnightType a_VehicleType)
	{
		StartCoroutine(StopAllVehicleSounds());

		switch (a_VehicleType)
		{
			case EKnightType.Clay:
                m_IdleSound = "ClayVehicle_Idle";
				m_TopSpeedSound = "ClayVehicle_Top_Speed";
				break;

			case EKnightType.Lance:
				m_IdleSound = "LanceVehicle_Idle";
				m_TopSpeedSound = "LanceVehicle_Top_Speed";
				break;

			case EKnightType.Macy:
                m_IdleSound = "MacyVehicle_Idle";
				m_TopSpeedSound = "MacyVehicle_Top_Speed";
				break;

			case EKnightType.None:
				m_IdleSound = "Fortrex_Idle";
				m_TopSpeedSound = "Fortrex_Top_Speed";
				break;
		}
	}

	void ShowMoveDestination(Vector3 aDestination)
	{
		mFloorMarker.transform.position = aDestination + FloorMarkerOffset;
		mFloorMarker.SetActive(true);
	}

	/// <summary>
	/// Drops leading waypoints within 1 unit once their height is flattened to the Fortrex's. For
	/// example, a corner at (0.5, 3, 0) seen from (0, 0, 0) is 0.5 away and is removed.
	/// </summary>
	void PrepareWaypointList()
	{
		while (mWaypointList.Count > 0)
		{
			Vector3 pt = mWaypointList[0];
			pt.y = transform.position.y;
			if (Vector3.Distance(transform.position, pt) > 1.0f)
				break;
			mWaypointList.RemoveAt(0);
		}
	}

	/// <summary>
	/// Resumes after each physics step. The push is acceleration times Time.deltaTime, for example
	/// 155000 × 0.02 = 3100 on a 0.02 s step. With no path left, each step records the position as
	/// reached.
	/// </summary>
	IEnumerator MoveToDestination()
	{
		while (true)
		{
			mDebugLineList.Clear();
			if (mWaypointList.Count > 0)
			{
				PrepareWaypointList();
				mDebugLineList.Add(this.transform.position);
				mDebugLineList.AddRange(mWaypointList);
			}

			mTimer.Reset();
			mTimer.Start();

			if (HasDestination())
			{
				float force = m_AccelerationForceBySec * Time.deltaTime;
				GetComponent<Rigidbody>().AddForce(mMoveDir * force);
				mForceTimer.Reset();
				mForceTimer.Start();
			}
			else
			{
                HasReachDestination();
			}

			Vector3 vel = GetComponent<Rigidbody>().velocity;
			// Caps speed while keeping direction. For example, (12, 0, 5) has length 13 and
			// becomes about (9.23, 0, 3.85) with a cap of 10.
			if (m_MaxSpeed > 0 && vel.magnitude > m_MaxSpeed)
			{
				vel.Normalize();
				vel *= m_MaxSpeed;
				GetComponent<Rigidbody>().velocity = vel;
			}

			// The 0.5 threshold plus m_IsIdle make each idle or moving transition change the sound
			// only once.
			if (vel.magnitude <= 0.5f && !m_IsIdle)
			{
				StopCoroutine(FortrexIsAccelerating());
				StartCoroutine(FortrexIsIdle());
			}
			else if (vel.magnitude > 0.5f && m_IsIdle)
			{
				StopCoroutine(FortrexIsIdle());
				StartCoroutine(FortrexIsAccelerating());
			}

			yield return new WaitForFixedUpdate();
		}
	}

	/// <summary>
	/// Stores the position so Awake can restore it when the map reloads, and hides the floor
	/// marker.
	/// </summary>
	private void HasReachDestination()
	{
		MonoSingleton<NavigationManager>.Instance.m_FortrexPos = this.transform.position;

		if(mFloorMarker != null)
		{
			mFloorMarker.SetActive(false);
		}
	}

	/// <summary>
	/// Waits for a first destination, then runs every frame. It probes the ground below the front
	/// sampler and below the body from 200 units up, and keeps whichever hit is higher. The look
	/// height is the body's own height while airborne, otherwise 1 above the ground. mMoveDir
	/// becomes the forward tangent to the ground normal. If the front probe misses, mMoveDir and
	/// rotation keep their last values.
	/// </summary>
	IEnumerator SetAngle()
	{
		while (!HasDestination())
		{
			yield return null;
		}
		Vector3 lookPos = GetNextWayPoint();

		while (true)
		{
			if (HasDestination())
			{
				lookPos = GetNextWayPoint();
			}
			Vector3 rayStart = mFrontSampler.position;
			rayStart.y += 200;
			bool useSamplerHit = true;
			RaycastHit hit;
			if (Physics.Raycast(rayStart, -Vector3.up, out hit,float.PositiveInfinity,(int)LayerMaskConstants.GROUND))
			{
				rayStart = this.transform.position;
				rayStart.y += 200;
				RaycastHit transformHit;
				if (Physics.Raycast(rayStart, -Vector3.up, out transformHit, float.PositiveInfinity, (int)LayerMaskConstants.GROUND))
				{
					if (transformHit.point.y > hit.point.y)
					{
						useSamplerHit = false;
					}
				}


				RaycastHit hitToUse = (useSamplerHit) ? (hit) : (transformHit);
				Vector3 temp = hitToUse.point;

				if (mIsAirborne)
				{
					temp.y = this.transform.position.y;
				}
				else
				{
					temp.y += 1;
				}
				lookPos.y = temp.y;

				if (HasDestination())
				{
					this.transform.LookAt(lookPos, Vector3.up);
				}
				Vector3 fwd = Vector3.Cross(this.transform.right, hitToUse.normal);
				mMoveDir = fwd;
				mTightRotation = Quaternion.LookRotation(fwd, hitToUse.normal);

				// Tilts to the ground only when the body is within 2 units of the ground under it.
				// Blend is deltaTime × 10, about 0.33 per frame at 30 fps.
				if (Mathf.Abs(transformHit.point.y - this.transform.position.y) <= 2)
				{
					float ratio = Time.deltaTime * 10;
					ratio = Mathf.Clamp(ratio, 0.0f, 1.0f);
					mLastRotation = Quaternion.Lerp(mLastRotation, mTightRotation, ratio);
					this.transform.rotation = mLastRotation;
				}
			}

			yield return null;
		}
	}

	void OnCollisionEnter(Collision collisionInfo)
	{

		// A ground contact ends airborne time. Landings after at least a second in the air also
		// shake the camera.
		if (collisionInfo.transform.gameObject.layer == LayerConstants.GROUND)
		{
			MonoSingleton<AudioManager>.Instance.PlaySound("Fortrex_Landing", this.transform);
			mIsAirborne = false;
			// Can be slighly hacky way to have good shake when landing
			if (mAirTime >= 1.0f)
			{
				Camera.main.GetComponent<WorldCam>().ShakeCam(0.5f);
			}
			mAirTime = 0.0f;
		}
	}

	void OnCollisionExit(Collision collisionInfo)
	{
		if (collisionInfo.transform.gameObject.layer == LayerConstants.GROUND)
		{
			mIsAirborne = true;
		}
	}

	/// <summary>
	/// This and FortrexIsAccelerating set the idle flag, stop both current sounds, then play the
	/// matching one.
	/// </summary>
	IEnumerator FortrexIsIdle()
	{
		StartCoroutine(StopAllVehicleSounds());

		if (m_IdleSound != null)
			MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_IdleSound);

		m_IsIdle = true;

		yield return null;
	}

	IEnumerator FortrexIsAccelerating()
	{
		m_IsIdle = false;

		StartCoroutine(StopAllVehicleSounds());

		if (m_TopSpeedSound != null)
			MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TopSpeedSound);

		yield return null;
	}

	IEnumerator StopAllVehicleSounds()
	{
		if (m_IdleSound != null)
			MonoSingleton<AudioManager>.Instance.StopSound(m_IdleSound);
		if (m_TopSpeedSound != null)
			MonoSingleton<AudioManager>.Instance.StopSound(m_TopSpeedSound);

		yield return null;
	}
}
