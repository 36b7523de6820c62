/*
 * Drives one pooled broom through a state machine built in Init and ticked from Update: it fades
 * in by a dissolve value, circles a followed transform on an ellipse whose radii change every lap,
 * lunges at a target, glides back to its orbit and fades out. A controller calls the Play methods
 * and listens to the three events. PlayRevolution enters REPOSITION first, which hands over to
 * REVOLUTION near the orbit point, and the same glide brings the broom back after an attack. The
 * angle and current radii persist across states, so the orbit, the glide and SetPosition share
 * them.
 */
using System;
using UnityEngine;
using FrimaEngine;

public class BroomOfDoomElement : UnityBehaviour, IPoolableObject {
  #region Constants
  private const float DISSOLVE_INVISIBLE_VALUE = 0f;
  private const float DISSOLVE_VISIBLE_VALUE = 1f;
  private const float COMPLETE_REVOLUTION = 360f;
  private const string RENDERER_DISSOLVE_ID = "_Dissolve";
  #endregion

  #region Public unity variables
  public Renderer m_Renderer;
  public MeleeWeaponTrail m_TrailRenderer;
  public GameObject m_TrailParticleSystem;
  public AnimationCurve m_AttackPositionCurve;
  public AnimationCurve m_AttackRotationCurve;
  #endregion

  #region Private variables
  /// <summary>
  /// Null until the first Init and again after OnEnterPool, which keeps Update idle while the
  /// element is pooled.
  /// </summary>
  private StateMachine m_StateMachine;
  #endregion

  #region Private variables
  private BroomOfDoomData		m_TypedData;
  private Transform 				m_Follow;
  private Vector3 				m_NewPosition;
  private Vector3					m_LastPosition;
  private Transform 			m_Target;
  private float 					m_Angle;
  private float 					m_Dissolve;
  private float						m_TotalTimeSpent;
  private float 					m_NewDistanceX;
  private float 					m_NewDistanceZ;
  private float 					m_CurrentDistanceX;
  private float						m_CurrentDistanceZ;
  private float 					m_LastDistanceX;
  private float 					m_LastDistanceZ;
  private float 					m_DistanceModifier;
  private bool            m_IsDamageDealt;
  #endregion

  #region Events
  public event Action OnAppearDone;
  public event Action OnDamageDealt;
  public event Action OnAttackDone;
  #endregion

  #region Public methods
  public void Init(BroomOfDoomData a_TypedData, Transform a_Follow, float a_StartingAngle) {
    m_TypedData  			     = a_TypedData;
    m_Follow     	 	       = a_Follow;
    // Angles of 360 or more are wrapped, so 450 becomes 90; smaller values, negatives included,
    // are kept as given.
    m_Angle 				       = a_StartingAngle < COMPLETE_REVOLUTION ? a_StartingAngle : a_StartingAngle % COMPLETE_REVOLUTION;
    if (m_StateMachine == null) {
      InitStateMachine();
    }
    // NONE has only an empty enter action, so the element idles until a Play method is called.
    m_StateMachine.SetState(BROOM_OF_DOOM_STATE.NONE);
  }

  private void Update() {
    if (m_StateMachine != null) {
      m_StateMachine.SMUpdate();
    }
  }
  #endregion

  #region Private methods
  private void InitStateMachine() {
    m_StateMachine = new StateMachine();
    m_StateMachine.AddState(BROOM_OF_DOOM_STATE.APPEAR,       StateMachine.TypeActionState.OnEnter,  			           OnEnterAppear);
    m_StateMachine.AddState(BROOM_OF_DOOM_STATE.APPEAR,       StateMachine.TypeActionState.Update,   			           OnUpdateAppear);
    m_StateMachine.AddState(BROOM_OF_DOOM_STATE.REVOLUTION,   StateMachine.TypeActionState.OnEnter,  			           OnEnterRevolution);
    m_StateMachine.AddState(BROOM_OF_DOOM_STATE.REVOLUTION,   StateMachine.TypeActionState.Update,   			           OnUpdateRevolution);
    m_StateMachine.AddState(BROOM_OF_DOOM_STATE.ATTACK,       StateMachine.TypeActionState.OnEnter,  			           OnEnterAttack);
    m_StateMachine.AddState(BROOM_OF_DOOM_STATE.ATTACK,       StateMachine.TypeActionState.Update,   			           OnUpdateAttack);
    m_StateMachine.AddState(BROOM_OF_DOOM_STATE.REPOSITION,   StateMachine.TypeActionState.OnEnter,  			           OnEnterReposition);
    m_StateMachine.AddState(BROOM_OF_DOOM_STATE.REPOSITION,   StateMachine.TypeActionState.Update,   			           OnUpdateReposition);
    m_StateMachine.AddState(BROOM_OF_DOOM_STATE.DISAPPEAR,    StateMachine.TypeActionState.OnEnter,  			           OnEnterDisappear);
    m_StateMachine.AddState(BROOM_OF_DOOM_STATE.DISAPPEAR,    StateMachine.TypeActionState.Update,   			           OnUpdateDisappear);
    m_StateMachine.AddState(BROOM_OF_DOOM_STATE.NONE,         StateMachine.TypeActionState.OnEnter,  			           OnEnterNone);
  }

  /// <summary>
  /// Point on the ellipse around m_Follow at m_Angle, with radii m_CurrentDistanceX and
  /// m_CurrentDistanceZ, at the data's fixed height; for example, angle 90 with radii 2 and 3 gives
  /// the followed position plus 3 on Z. Reposition passes false to get only the target in
  /// m_NewPosition.
  /// </summary>
  private void SetPosition(bool a_IsApplyingToTransform) {
    m_NewPosition.x = Mathf.Cos(Mathf.Deg2Rad * m_Angle) * m_CurrentDistanceX + m_Follow.position.x;
    m_NewPosition.y = m_TypedData.m_ElementY;
    m_NewPosition.z = Mathf.Sin(Mathf.Deg2Rad * m_Angle) * m_CurrentDistanceZ + m_Follow.position.z;
    if (a_IsApplyingToTransform) {
      transform.position = m_NewPosition;
    }
  }

  /// <summary>
  /// Starts a lap: the radii reached so far become the lerp start, and new random radii within the
  /// data's bounds become the end.
  /// </summary>
  private void SetDistance() {
    m_LastDistanceX = m_CurrentDistanceX;
    m_LastDistanceZ = m_CurrentDistanceZ;
    m_NewDistanceX 	= UnityEngine.Random.Range(m_TypedData.m_RevolutionMinDistanceX, m_TypedData.m_RevolutionMaxDistanceX);
    m_NewDistanceZ 	= UnityEngine.Random.Range(m_TypedData.m_RevolutionMinDistanceZ, m_TypedData.m_RevolutionMaxDistanceZ);
  }

  public void PlayAppear() {
    m_CurrentDistanceX                          = 0f;
    m_CurrentDistanceZ                          = 0f;
    SetPosition(true);
    m_TrailRenderer.gameObject.SetActive(true);
    m_TrailRenderer.Emit                        = true;
    m_TrailParticleSystem.SetActive(true);
    m_StateMachine.SetState(BROOM_OF_DOOM_STATE.APPEAR);
  }

  private void OnEnterAppear() {
    m_Dissolve                                  = DISSOLVE_INVISIBLE_VALUE;
    m_Renderer.material.SetFloat(RENDERER_DISSOLVE_ID, m_Dissolve);
  }

  /// <summary>
  /// The dissolve rises one unit per second, so fading in takes about a second; it is clamped at 1
  /// before being written, then the element idles and OnAppearDone fires.
  /// </summary>
  private void OnUpdateAppear() {
    m_Dissolve += Time.deltaTime;
    if (m_Dissolve > DISSOLVE_VISIBLE_VALUE) {
      m_Dissolve = DISSOLVE_VISIBLE_VALUE;
    }
    m_Renderer.material.SetFloat(RENDERER_DISSOLVE_ID, m_Dissolve);
    if (m_Dissolve >= DISSOLVE_VISIBLE_VALUE) {
      m_StateMachine.SetState(BROOM_OF_DOOM_STATE.NONE);
      if (OnAppearDone != null) {
        OnAppearDone();
      }
    }
  }

  public void PlayRevolution() {
    m_StateMachine.SetState(BROOM_OF_DOOM_STATE.REPOSITION);
  }

  private void OnEnterRevolution() {
    m_LastPosition = transform.position;
    SetDistance();
  }

  /// <summary>
  /// Moves with last frame's radii, then lerps them by the fraction of the lap done: last 2, new 4
  /// and angle 90 give t 0.25 and radius 2.5. On passing 360 the angle wraps, 365 becoming 5, and
  /// SetDistance starts the next lap from the radius just reached, so the radius never jumps.
  /// </summary>
  private void OnUpdateRevolution() {
    SetPosition(true);
    m_CurrentDistanceX  = Mathf.Lerp(m_LastDistanceX, m_NewDistanceX, m_Angle / COMPLETE_REVOLUTION);
    m_CurrentDistanceZ  = Mathf.Lerp(m_LastDistanceZ, m_NewDistanceZ, m_Angle / COMPLETE_REVOLUTION);
    m_Angle             += Time.deltaTime * m_TypedData.m_TotalAngleBySecond;
    if (m_Angle >= COMPLETE_REVOLUTION) {
      m_Angle %= COMPLETE_REVOLUTION;
      SetDistance();
    }
  }

  public void PlayAttack(Transform a_Transform) {
    m_Target = a_Transform;
    m_StateMachine.SetState(BROOM_OF_DOOM_STATE.ATTACK);
  }

  private void OnEnterAttack() {
    m_IsDamageDealt = false;
    m_TotalTimeSpent  = 0f;
    m_LastPosition    = transform.position;
  }

  /// <summary>
  /// Progress is time over m_AttackDuration, capped at 1. The curves turn it into the share of the
  /// way to the target, raised by m_AttackOffsetY, and the share of the tilt toward
  /// m_AttackEulersAngles. OnDamageDealt fires once at half progress, for example 0.4 s into a 0.8
  /// s attack.
  /// </summary>
  private void OnUpdateAttack() {
    m_TotalTimeSpent                                        += Time.deltaTime;
    float normalizeTime 																		 = m_TotalTimeSpent / m_TypedData.m_AttackDuration;
    normalizeTime                                            = normalizeTime > 1f ? 1f : normalizeTime;
    float positionMultiplier                                 = m_AttackPositionCurve.Evaluate(normalizeTime);
    float rotationMultiplier                                 = m_AttackRotationCurve.Evaluate(normalizeTime);
    Vector3 targetPositionModified                           = m_Target.position;
    targetPositionModified.y                                += m_TypedData.m_AttackOffsetY;
    transform.position                                       = Vector3.Lerp(m_LastPosition, targetPositionModified, positionMultiplier);
    transform.eulerAngles                                    = Vector3.Lerp(Vector3.zero, m_TypedData.m_AttackEulersAngles, rotationMultiplier);
    if (normalizeTime >= 0.5f && !m_IsDamageDealt) {
      m_IsDamageDealt = true;
      if (OnDamageDealt != null) {
        OnDamageDealt();
      }
    }
    if (normalizeTime >= 1f) {
      if (OnAttackDone != null) {
        OnAttackDone();
      }
      m_StateMachine.SetState(BROOM_OF_DOOM_STATE.REPOSITION);
    }
  }

  private void OnEnterReposition() {
    m_TotalTimeSpent    = 0f;
    m_LastPosition      = transform.position;
  }

  /// <summary>
  /// The orbit point follows the moving followed transform, and Vector3.Lerp clamps the fraction at
  /// 1, so after m_RepositionDuration the element sits on it. REVOLUTION starts once the element is
  /// within m_RepositionDistanceNeeded, which can happen earlier.
  /// </summary>
  private void OnUpdateReposition() {
    m_TotalTimeSpent                                     += Time.deltaTime;
    SetPosition(false);
    transform.position                                    = Vector3.Lerp(m_LastPosition, m_NewPosition, m_TotalTimeSpent / m_TypedData.m_RepositionDuration);
    if (Vector3.Distance(transform.position, m_NewPosition) <= m_TypedData.m_RepositionDistanceNeeded) {
      m_StateMachine.SetState(BROOM_OF_DOOM_STATE.REVOLUTION);
    }
  }

  public void PlayDisappear() {
    m_StateMachine.SetState(BROOM_OF_DOOM_STATE.DISAPPEAR);
  }

  private void OnEnterDisappear() {
    m_Dissolve                                           = DISSOLVE_VISIBLE_VALUE;
    m_Renderer.material.SetFloat(RENDERER_DISSOLVE_ID, m_Dissolve);
  }

  /// <summary>
  /// Mirrors the fade in: the dissolve drops one unit per second, is clamped at 0, and the element
  /// ends idle with no event.
  /// </summary>
  private void OnUpdateDisappear() {
    m_Dissolve -= Time.deltaTime;
    if (m_Dissolve < DISSOLVE_INVISIBLE_VALUE) {
      m_Dissolve = DISSOLVE_INVISIBLE_VALUE;
    }
    m_Renderer.material.SetFloat(RENDERER_DISSOLVE_ID, m_Dissolve);
    if (m_Dissolve <= DISSOLVE_INVISIBLE_VALUE) {
      m_StateMachine.SetState(BROOM_OF_DOOM_STATE.NONE);
    }
  }

  private void OnEnterNone() {

  }
  #endregion

  #region Pool methods
  /// <summary>
  /// Dropping the state machine makes the next Init build a fresh one.
  /// </summary>
  public void OnEnterPool() {
    m_TrailRenderer.Emit																	 = false;
    m_TrailRenderer.gameObject.SetActive(false);
    m_StateMachine																				 = null;
    m_TrailParticleSystem.SetActive(false);
  }

  /// <summary>
  /// Leaves the broom hidden and without a trail until PlayAppear turns the trail on and fades it
  /// in.
  /// </summary>
  public void OnExitPool() {
    m_TrailRenderer.Emit																	 = false;
    m_TrailRenderer.gameObject.SetActive(false);
    m_TrailParticleSystem.SetActive(false);
    m_Renderer.material.SetFloat(RENDERER_DISSOLVE_ID, DISSOLVE_INVISIBLE_VALUE);
  }
  #endregion

  #region Helpers
  public void Stop() {
    m_StateMachine.SetState(BROOM_OF_DOOM_STATE.NONE);
  }
  #endregion
}
