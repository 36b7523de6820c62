/*
 * Drives a camera rig with two independent state machines, one for position and one for
 * orientation. Each machine is idle, runs a timed curve-driven move toward a transform, or keeps
 * following a target. Public requests such as MoveTo and FollowTarget first pass CheckPriority
 * against the last accepted priority, then store their data and switch the matching machine, whose
 * registered enter, fixed-update and exit handlers do the work. Shake is applied separately as an
 * offset on the child lens each fixed step. It also aligns the left and right combat colliders to
 * the camera's side frustum planes and keeps a power HUD collider on the point where an upward ray
 * hits layer 10.
 */
using UnityEngine;
using System;
using System.Collections;
using FrimaEngine;

public class CombatCamera : MonoBehaviour {
	
	public AnimationCurve m_FollowTargetCurve;
	public Transform m_Lens;
	public GameObject m_LeftCombatCollider;
	public GameObject m_RightCombatCollider;
	public Transform m_PowerHUDRayCastTransform;
	public GameObject m_PowerHudCollider;
	public bool m_IsHUDColliderActivable;
	public float m_PowerHudOffsetZ;

	/// <summary>
	/// The position machine's handlers write only transform.position and the orientation machine's
	/// handlers only transform.rotation, so the two can sit in different states at the same time.
	/// </summary>
	protected StateMachineGame mPosSM;
	protected StateMachineGame mOriSM;

	/// <summary>
	/// Request data is stored before SetState is called, so the enter and update handlers read the
	/// values of the current request.
	/// </summary>
	private CamMoveToBase m_MoveToOri;
	private CamMoveToBase m_MoveToPos;
	private CamFollowTargetOri m_FollowTargetOri;
	private CamFollowTargetPos m_FollowTargetPos;
	private float m_CurFollowTargetRotSpeed;
	private float m_CurFollowTargetMoveSpeed;
	private CamShake m_CamShake;
	private int m_BeforeFreezeStatePos;
	private int m_BeforeFreezeStateOri;
	/// <summary>
	/// Last priority accepted by CheckPriority; it starts at the enum's default value.
	/// </summary>
	private CAM_PRIORITY m_CurrentPriority;
	private GameObject m_CamTarget;
	/// <summary>
	/// Temporary objects created when entering MOVETO to record the start pose, and destroyed by
	/// the matching exit handler.
	/// </summary>
	private Transform m_MoveToFromPos;
	private Transform m_MoveToFromOri;
	/// <summary>
	/// Pending WaitAndStartFollowTargetCam coroutine, kept so a newer MoveToFollowTarget can stop
	/// it.
	/// </summary>
	private Coroutine m_Coroutine;

	/// <summary>
	/// The IDLE states register no handlers, so an idle machine leaves the transform untouched.
	/// </summary>
	void Awake() {
		mPosSM = new StateMachineGame();
		mOriSM = new StateMachineGame();
		m_IsHUDColliderActivable = false;
		
		mPosSM.AddState(CAM_STATE.IDLE);
		mPosSM.AddState(CAM_STATE.MOVETO, StateMachineGame.TypeActionState.OnEnter, EnterPosMoveTo);
		mPosSM.AddState(CAM_STATE.MOVETO, StateMachineGame.TypeActionState.FixedUpdate, UpdatePosMoveTo);
		mPosSM.AddState(CAM_STATE.MOVETO, StateMachineGame.TypeActionState.OnExit, ExitPosMoveTo);
		
		mPosSM.AddState(CAM_STATE.FOLLOWTARGET, StateMachineGame.TypeActionState.OnEnter, EnterPosFollowTarget);
		mPosSM.AddState(CAM_STATE.FOLLOWTARGET, StateMachineGame.TypeActionState.FixedUpdate, UpdatePosFollowTarget);
		
		mOriSM.AddState(CAM_STATE.IDLE);
		mOriSM.AddState(CAM_STATE.MOVETO, StateMachineGame.TypeActionState.OnEnter, EnterOriMoveTo);
		mOriSM.AddState(CAM_STATE.MOVETO, StateMachineGame.TypeActionState.FixedUpdate, UpdateOriMoveTo);
		mOriSM.AddState(CAM_STATE.MOVETO, StateMachineGame.TypeActionState.OnExit, ExitOriMoveTo);
		
		mOriSM.AddState(CAM_STATE.FOLLOWTARGET, StateMachineGame.TypeActionState.OnEnter, EnterOriFollowTarget);
		mOriSM.AddState(CAM_STATE.FOLLOWTARGET, StateMachineGame.TypeActionState.FixedUpdate, UpdateOriFollowTarget);
	}

	void Start() {
		if(m_LeftCombatCollider != null) {
			// CalculateFrustumPlanes returns left, right, bottom, top, near and far planes in that
			// order, so indices 0 and 1 are the side planes; each collider's up axis is turned
			// onto its plane's normal.
			Plane[] planes = GeometryUtility.CalculateFrustumPlanes(Camera.main);
			m_LeftCombatCollider.transform.rotation = Quaternion.FromToRotation(Vector3.up, planes[0].normal);
			m_RightCombatCollider.transform.rotation = Quaternion.FromToRotation(Vector3.up, planes[1].normal);
		}

		if(m_PowerHudCollider != null) {
			// Detaching the HUD collider lets it stay upright in world space instead of turning
			// with the camera.
			m_PowerHudCollider.transform.parent = null;
			m_PowerHudCollider.transform.up = Vector3.up;
		}
	}

	void Update() {
		mPosSM.SMUpdate();
		mOriSM.SMUpdate();
		
		if(m_PowerHUDRayCastTransform)
		{
			UpdatePowerHudCollider();
		}
	}

	void UpdatePowerHudCollider()
	{
		// The ray starts one unit behind the raycast transform along its forward axis and points
		// along its up axis.
		var ray = new Ray(m_PowerHUDRayCastTransform.position - m_PowerHUDRayCastTransform.forward, m_PowerHUDRayCastTransform.up);

		// The mask has only bit 10 set, so the cast tests layer 10 alone, up to 30 units away.
		var layerBlock = 1 << 10;
		
		RaycastHit hit;
		var hasHit = Physics.Raycast(ray, out hit, 30, layerBlock);

		// The collider is shown only while the ray hits and SetShieldHUDColiderActive(true) is in
		// effect; it sits at the hit point shifted along world Z by m_PowerHudOffsetZ.
		if (hasHit && m_IsHUDColliderActivable) {
			m_PowerHudCollider.gameObject.SetActive(true);
			m_PowerHudCollider.transform.position = new Vector3(hit.point.x, hit.point.y, hit.point.z + m_PowerHudOffsetZ);
		} else {
			m_PowerHudCollider.gameObject.SetActive(false);
		}
	}

	void FixedUpdate() {
		mPosSM.SMFixedUpdate();
		mOriSM.SMFixedUpdate();
		// Shake moves only the child lens, so it stacks on whatever pose the machines gave the
		// rig.
		UpdateShake();
	}

	void LateUpdate() {
		mPosSM.SMLateUpdate();
		mOriSM.SMLateUpdate();
	}

	public void SetCombatCollisionsActive(bool aValue, float aDelay) {
		// Calls are not cancelled, so overlapping calls take effect in the order their delays
		// expire.
		StartCoroutine(DelayColliderACtivation(aValue, aDelay));
	}

	IEnumerator DelayColliderACtivation(bool aValue, float aDelay) {
		yield return new WaitForSeconds(aDelay);
		m_LeftCombatCollider.SetActive(aValue);
		m_RightCombatCollider.SetActive(aValue);
	}

	public void SetShieldHUDColiderActive(bool aValue) {
		m_IsHUDColliderActivable = aValue;
	}

	/// <summary>
	/// Only the pose is snapped; a running move or follow state overwrites it on the next fixed
	/// step.
	/// </summary>
	public void SetTransform(Transform aTransform) {
		transform.position = aTransform.position;
		transform.rotation = aTransform.rotation;		
	}

	public void SetIdle() {
		mPosSM.SetState(CAM_STATE.IDLE);
		mOriSM.SetState(CAM_STATE.IDLE);
	}

	/// <summary>
	/// Only one shake is held; a new one replaces the current one and is reset before use.
	/// </summary>
	public void AddCameraShake(CamShake aCamShake) {
		m_CamShake = aCamShake;
		m_CamShake.Reset();
	}

	/// <summary>
	/// The position request goes first, and its accepted m_Priority is stored, so the orientation
	/// check compares aPriority against that newly stored value.
	/// </summary>
	public void MoveTo(CamMoveTo aData, CAM_PRIORITY aPriority = CAM_PRIORITY.LOW) {
		MoveToPos(aData.m_Pos, aPriority);
		MoveToOri(aData.m_Ori, aPriority);
	}

	public void MoveToOri(CamMoveToBase aData, CAM_PRIORITY aPriority = CAM_PRIORITY.LOW) {
		if (!CheckPriority(aData, aPriority))
			return;
		m_MoveToOri = aData;
		mOriSM.SetState(CAM_STATE.MOVETO, true);
	}

	public void MoveToPos(CamMoveToBase aData, CAM_PRIORITY aPriority = CAM_PRIORITY.LOW) {
		if (!CheckPriority(aData, aPriority))
			return;
		m_MoveToPos = aData;
		mPosSM.SetState(CAM_STATE.MOVETO, true);
	}
	
	public void MoveToFollowTarget(CamFollowTarget aCamFollowTarget, float aDuration, CAM_PRIORITY aCamPriority = CAM_PRIORITY.LOW)
	{
		// A newer transition destroys the previous temporary target and stops its pending follow
		// switch, so only the latest transition completes.
		if(m_CamTarget != null)
		{
			Destroy(m_CamTarget);
			m_CamTarget = null;
			StopCoroutine(m_Coroutine);
		}

		m_CamTarget = new GameObject("CameraTarget");
		CombatCamTransitionTarget combatCamTransitionTarget = m_CamTarget.AddComponent<CombatCamTransitionTarget>();
		combatCamTransitionTarget.Target = aCamFollowTarget;
		
		// Both move halves carry LOW. Once MoveTo accepts them, the stored priority becomes LOW,
		// which lets the later FollowTarget call at aCamPriority pass its check.
		var camMoveTo = new CamMoveTo(new CamMoveToBase(m_CamTarget.transform, aDuration, CAM_PRIORITY.LOW, null), new CamMoveToBase(m_CamTarget.transform, aDuration, CAM_PRIORITY.LOW, null));
		Camera.main.transform.parent.GetComponent<CombatCamera>().MoveTo(camMoveTo, aCamPriority);
		m_Coroutine = StartCoroutine(WaitAndStartFollowTargetCam(aDuration, aCamFollowTarget, aCamPriority));
		
	}
	
	IEnumerator WaitAndStartFollowTargetCam(float aWaitTime, CamFollowTarget aCamFollowTarget, CAM_PRIORITY aCamPriority)
	{
		yield return new WaitForSeconds(aWaitTime);
		Destroy(m_CamTarget);
		m_CamTarget = null;
		// After aDuration seconds the temporary target is gone and the rig switches to following
		// the real target.
		Camera.main.transform.parent.GetComponent<CombatCamera>().FollowTarget(aCamFollowTarget, aCamPriority);
	}

	public void FollowTarget(CamFollowTarget aData, CAM_PRIORITY aPriority = CAM_PRIORITY.LOW) {
		if (aData != null) {
			FollowTargetPos(aData.m_Pos, aPriority);
			FollowTargetOri(aData.m_Ori, aPriority);
		}
	}

	public void FollowTargetPos(CamFollowTargetPos aData, CAM_PRIORITY aPriority = CAM_PRIORITY.LOW) {
		if (!CheckPriority(aData, aPriority))
			return;
		if (aData != null)
			m_FollowTargetPos = aData;
		// When already following, the enter handler is called directly, so the camera snaps onto
		// the new target at once instead of easing toward it.
		if (mPosSM.CompareState(CAM_STATE.FOLLOWTARGET))
			EnterPosFollowTarget();
		mPosSM.SetState(CAM_STATE.FOLLOWTARGET);
	}

	public void FollowTargetOri(CamFollowTargetOri aData, CAM_PRIORITY aPriority = CAM_PRIORITY.LOW) {
		if (!CheckPriority(aData, aPriority))
			return;
		if (aData != null)
			m_FollowTargetOri = aData;
		if (mOriSM.CompareState(CAM_STATE.FOLLOWTARGET))
			EnterOriFollowTarget();
		mOriSM.SetState(CAM_STATE.FOLLOWTARGET);
	}

	private void EnterOriMoveTo() {
		// A separate object keeps the start rotation fixed while transform.rotation changes every
		// step.
		m_MoveToFromOri = new GameObject("CamFromOri").transform;
		m_MoveToFromOri.rotation = transform.rotation;
	}

	private void UpdateOriMoveTo() {
		// Progress is clamped at 1; for example, a timer of 0.5 with a duration of 2 gives 0.25,
		// which is then shaped by the curve.
		float moveTime = Mathf.Min(1f, mOriSM.StateTimer / m_MoveToOri.m_Duration);
		transform.rotation = Quaternion.Slerp(m_MoveToFromOri.rotation, m_MoveToOri.m_To.rotation, m_MoveToOri.m_Curve.Evaluate(moveTime));
		
		// Switching to IDLE runs ExitOriMoveTo, which destroys the start-rotation object.
		if (mOriSM.StateTimer >= m_MoveToOri.m_Duration)
			mOriSM.SetState(CAM_STATE.IDLE);
	}

	private void ExitOriMoveTo() {
		Destroy(m_MoveToFromOri.gameObject);
	}

	private void EnterPosMoveTo() {
		m_MoveToFromPos = new GameObject("CamFromPos").transform;
		m_MoveToFromPos.position = transform.position;
	}

	private void UpdatePosMoveTo() {
		float moveTime = Mathf.Min(1f, mPosSM.StateTimer / m_MoveToPos.m_Duration);
		// The end point is read live each step, so a moving destination is tracked during the
		// move.
		transform.position = Vector3.Lerp(m_MoveToFromPos.position,
		                                  m_MoveToPos.m_To.position,
		                                  m_MoveToPos.m_Curve.Evaluate(moveTime));
		if (mPosSM.StateTimer >= m_MoveToPos.m_Duration)
			mPosSM.SetState(CAM_STATE.IDLE);
	}

	private void ExitPosMoveTo() {
		Destroy(m_MoveToFromPos.gameObject);
	}

	private void EnterPosFollowTarget() {
		transform.position = m_FollowTargetPos.m_Target.position + m_FollowTargetPos.m_Offset;
	}

	private void UpdatePosFollowTarget() {
		Vector3 wantedPos = m_FollowTargetPos.m_Target.position + m_FollowTargetPos.m_Offset;
		// Dividing speed times step by the remaining distance turns a maximum speed into a lerp
		// fraction; Epsilon avoids dividing by zero. In FixedUpdate, Time.deltaTime is the fixed
		// step. For example, speed 10, step 0.02 and distance 4 give 0.05, a 0.2-unit move; once
		// the distance is below 0.2, the fraction clamps to 1 and the camera lands on wantedPos.
		float dist = Mathf.Max(Vector3.Distance(transform.position, wantedPos), Mathf.Epsilon);
		transform.position = Vector3.Lerp(transform.position,
		                                  wantedPos,
		                                  Mathf.Clamp01(m_FollowTargetPos.m_MoveMaxSpeed * Time.deltaTime / dist));
	}
	
	private void EnterOriFollowTarget() {
		transform.rotation = Quaternion.LookRotation(m_FollowTargetOri.m_Target.position - transform.position);
	}
	
	private void UpdateOriFollowTarget() {
		Vector3 wantedAim = m_FollowTargetOri.m_Target.position - transform.position;
		Quaternion wantedRot = Quaternion.LookRotation(wantedAim);
		// Same scheme in degrees, limiting turning to m_RotMaxSpeed degrees per second.
		float angle = Mathf.Max(Quaternion.Angle(transform.rotation, wantedRot), Mathf.Epsilon);
		transform.rotation = Quaternion.Slerp(transform.rotation,
		                                      wantedRot,
		                                      Mathf.Clamp01(m_FollowTargetOri.m_RotMaxSpeed * Time.deltaTime / angle));
	}

	private void UpdateShake() {
		if (m_CamShake == null)
			return;
		Vector3 newPos = Vector3.zero;
		// The timer counts down with unscaled time, so the shake lasts the same regardless of time
		// scale. Intensity is multiplied by m_Damping each fixed step, for example 1, 0.9, 0.81
		// with damping 0.9, and sets the radius of the random offset.
		if (m_CamShake.m_CurTimeLeft > 0) {
			m_CamShake.m_CurTimeLeft -= Time.unscaledDeltaTime;
			m_CamShake.m_CurIntensity *= m_CamShake.m_Damping;
			newPos = UnityEngine.Random.insideUnitSphere * m_CamShake.m_CurIntensity * Time.deltaTime;
		}
		else if (Vector3.SqrMagnitude(m_Lens.localPosition - newPos) < Mathf.Epsilon) {
			m_Lens.localPosition = Vector3.zero;
			m_CamShake = null;
			return;
		}
		// Each step covers 75% of the remaining gap, so after the shake ends the lens eases back
		// to zero over a few steps.
		m_Lens.localPosition = Vector3.Lerp(m_Lens.localPosition, newPos, 0.75f);
	}

	private bool CheckPriority(CamDataBase aData, CAM_PRIORITY aPriority) {
		// Only a strictly higher stored priority rejects, so equal priority replaces; on success
		// the stored value becomes the data's own m_Priority, not aPriority.
		if (m_CurrentPriority > aPriority)
			return false;
		m_CurrentPriority = aData.m_Priority;
		return true;
	}
} // class CombatCamera
