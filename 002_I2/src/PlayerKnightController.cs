/*
 * Turns pointer input from the gameplay clickable panel into orders for the KnightController on
 * the same GameObject. Taps on grounded hitable objects become attacks, taps on ground become
 * moves, and a steady hold can start a charge. OnEnable subscribes to panel and knight events and
 * attaches update callbacks for each state to the knight's state machine, and OnDisable removes
 * the same set. Pointer handlers set mMouseIsDown, and the state callbacks poll it each frame.
 * mShouldCharge is set when a target is picked and consumed by the Idle, Moving or Attack update,
 * which starts ChargeDelay to choose between Charge and StopCharging.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using FrimaEngine;

public class PlayerKnightController : MonoBehaviour 
{
	/// <summary>
	/// Maximum length of every pointer raycast and sphere cast here, in world units.
	/// </summary>
	private const float TOUCH_RAYCAST_MAX_DIST = 500.0f;
	/// <summary>
	/// Radius of the sphere cast that picks enemies under the pointer, and the distance a move
	/// target is pushed back from a blocking surface.
	/// </summary>
	private const float ENEMY_TOUCH_ACCEPTANCE = 0.75f;

	/// <summary>
	/// Taken from the FX pool in OnEnable, shown by OnMoveTo, hidden on leaving Moving, and
	/// returned to the pool in OnDisable.
	/// </summary>
	protected GameObject mFloorMarker;
	
	protected KnightController mKnightController;

	/// <summary>
	/// Screen position where a charge was set up. ChargeDelay cancels if the pointer moves 5% of
	/// screen width or more away from it.
	/// </summary>
	private Vector2 mChargeInputPos;

	private bool mShouldCharge = false;
	private bool mMouseIsDown = false;
	private Vector2 mMousePos;

	/// <summary>
	/// Set true on each OnEnable, so the first ground move after enabling turns on the selection
	/// effect and switches the camera.
	/// </summary>
	private bool m_IsFirstMoveTo = false;

	#region Life Cycle
	
	/// <summary>
	/// Fetched in Awake because OnEnable, which Unity runs after Awake, subscribes to this
	/// controller right away.
	/// </summary>
	private void Awake()
	{
		mKnightController = GetComponent<KnightController>();
	}
	private void OnEnable()
	{
		m_IsFirstMoveTo = true;

		mKnightController.OnMoveTo += OnMoveTo;
		mKnightController.OnHitEnemies += OnHitEnemies;
		mKnightController.OnReceiveHit += OnReceiveHit;

		mKnightController.AttachToStateMachine(KNIGHT_STATE.IDLE, StateMachineGame.TypeActionState.Update, OnUpdateIdle);
		mKnightController.AttachToStateMachine(KNIGHT_STATE.MOVING, StateMachineGame.TypeActionState.Update, OnUpdateMoving);
		mKnightController.AttachToStateMachine(KNIGHT_STATE.MOVING, StateMachineGame.TypeActionState.OnExit, OnExitMoving);
		mKnightController.AttachToStateMachine(KNIGHT_STATE.CHARGING, StateMachineGame.TypeActionState.Update, OnUpdateCharge);
		mKnightController.AttachToStateMachine(KNIGHT_STATE.ATTACK, StateMachineGame.TypeActionState.Update, OnUpdateAttack);
		mKnightController.AttachToStateMachine(KNIGHT_STATE.CHARGE_ATTACK, StateMachineGame.TypeActionState.Update, OnUpdateChargeAttack);

		mFloorMarker = MonoSingleton<FXManager>.Instance.PlayFX(EFX.FLOOR_MARKER, Vector3.zero, Vector3.forward, 0, "CombatGeneric", -1, false).gameObject;
		mFloorMarker.SetActive(false);

		// The panel is subscribed to only if its screen is loaded. Without that screen, no pointer
		// events reach this component.
		if(ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.GameplayClickablePanel].m_Screen))
		{
			GameplayClickablePanel LScreenGameplayClickablePanel;
			UIScreen LScreenItem = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.GameplayClickablePanel].m_Screen);
			LScreenGameplayClickablePanel = LScreenItem as GameplayClickablePanel;

			LScreenGameplayClickablePanel.OnMouseDown += OnGameplayMouseDown;
			LScreenGameplayClickablePanel.OnMouseUp += OnGameplayMouseUp;
			LScreenGameplayClickablePanel.GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = true;
		}

	}
	#endregion

	/// <summary>
	/// Releasing ends the hold: ChargeDelay sees mMouseIsDown false and cancels unless an instant
	/// charging attack is active. In Idle or Moving, the release also counts as a tap.
	/// </summary>
	public void OnGameplayMouseUp(Vector2 aPos)
	{
		if((mKnightController == null)||(!mKnightController.IsListeningInput))
		{
			return;
		}
		mMouseIsDown = false;
		mShouldCharge = false;
		mMousePos = aPos;
		
		if(mKnightController.CompareState(KNIGHT_STATE.IDLE) || mKnightController.CompareState(KNIGHT_STATE.MOVING))
		{
			InteractAtScreenPos(mMousePos, false);
		}
	}
	/// <summary>
	/// In Idle, Moving or Attack, a press immediately picks a target or ground point under the
	/// pointer. What happens while the pointer stays down is left to the state callbacks.
	/// </summary>
	public void OnGameplayMouseDown(Vector2 aPos)
	{
		if((mKnightController == null)||(!mKnightController.IsListeningInput))
		{
			return;
		}
		mMouseIsDown = true;
		mMousePos = aPos;
		
		if(mKnightController.CompareState(KNIGHT_STATE.IDLE) || mKnightController.CompareState(KNIGHT_STATE.MOVING) || mKnightController.CompareState(KNIGHT_STATE.ATTACK))
		{
			InteractAtScreenPos(Input.mousePosition, false);
		}	
		
	}
	/// <summary>
	/// In the Attack state, a charge set up by a tap can start only from this update.
	/// </summary>
	private void OnUpdateAttack()
	{
		if(mShouldCharge)
		{
			StartCharge();
		}
	}

	/// <summary>
	/// The flash scales with the share of max HP the hit removes: 10 damage on a MaxHP of 100 gives
	/// 10 / 100 * 20 = 2.0.
	/// </summary>
	private void OnReceiveHit(HitData aHitData)
	{
		CombatDamageFX LFX = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.CombatDamageFX].m_Screen) as CombatDamageFX;

		float aIntensity = (mKnightController.CalculateDamageToReceive(aHitData) / (float)mKnightController.MaxHP) * 20.0f;
		LFX.Flash(aIntensity);
	}

	/// <summary>
	/// While the pointer is held in Idle, the ground point under it is sent as a move every frame,
	/// without checking for enemies.
	/// </summary>
	private void OnUpdateIdle()
	{
		// Detect Player Touch
		if(mMouseIsDown)
		{
			Ray LGameRay = Camera.main.ScreenPointToRay(Input.mousePosition);
			SendGroundRayCast(LGameRay, true);
		}
		

		if(mShouldCharge)
		{
			StartCharge();
		}
	}

	/// <summary>
	/// While the pointer is held in Moving, the move-only path is used, so enemies under the
	/// pointer are not attacked and the move target follows the pointer.
	/// </summary>
	private void OnUpdateMoving()
	{
		// Detect Player Touch
		if(mMouseIsDown)
		{
			InteractAtScreenPos(Input.mousePosition, true);
		}
		
		if(mShouldCharge)
		{
			StartCharge();
		}
	}

	private void OnUpdateChargeAttack()
	{
		DetectChargeAttack(Input.mousePosition);
	}

	/// <summary>
	/// While the pointer is over any grounded hitable object during a charge attack, another charge
	/// is set up. A later Idle, Moving or Attack update consumes it. Nothing happens while time is
	/// paused or an instant charging attack is active.
	/// </summary>
	private void DetectChargeAttack(Vector3 aScreenPos)
	{
		if(Time.timeScale == 0.0f)
		{
			return;
		}

		
		if(!MonoSingleton<PowerActivationManager>.Instance.IsInstantChargingAttack)
		{
			int LLayerMask = 65536;
			Ray LGameRay = Camera.main.ScreenPointToRay(aScreenPos);
			RaycastHit[] LTabHit = Physics.SphereCastAll(LGameRay, ENEMY_TOUCH_ACCEPTANCE, TOUCH_RAYCAST_MAX_DIST, LLayerMask);
			
			if((LTabHit!= null) && (LTabHit.Length > 0))
			{
				for(int i = 0; i < LTabHit.Length; i ++)
				{
					
					HitableObject LHitableObject = LTabHit[i].transform.GetComponent<HitableObject>();
					if((LHitableObject != null) && LHitableObject.IsGrounded())
					{
						
						mChargeInputPos = Input.mousePosition;
						mShouldCharge = true;
						break;
					}
				}
			}
		}
		
		

	}

	protected virtual void OnExitMoving()
	{
		mFloorMarker.SetActive(false);
	}

	#region Interaction Event

	/// <summary>
	/// Finds the grounded HitableObject closest to the knight among the sphere-cast hits. Unless
	/// move-only is set, it attacks that object and sets up a charge. If there is no attack, or
	/// AttackTarget fails, the ray falls through to a ground move.
	/// </summary>
	private void InteractAtScreenPos(Vector3 aScreenPos, bool aUpdateMoveOnly)
	{
		// No input is processed while time is paused.
		if(Time.timeScale == 0.0f)
		{
			return;
		}

		int LLayerMask = 65536;
		Ray LGameRay = Camera.main.ScreenPointToRay(aScreenPos);
		Transform LTarget = null;
		float m_MinDist =  Mathf.Infinity;

		RaycastHit[] LTabHit = Physics.SphereCastAll(LGameRay, ENEMY_TOUCH_ACCEPTANCE, TOUCH_RAYCAST_MAX_DIST, LLayerMask);
		if((LTabHit!= null) && (LTabHit.Length > 0))
		{
			for(int i = 0; i < LTabHit.Length; i ++)
			{
				
				HitableObject LHitableObject = LTabHit[i].transform.GetComponent<HitableObject>();
				// Distance is measured to the knight, not along the ray, so among several objects
				// under the pointer the one nearest the knight wins.
				if((LHitableObject != null) && LHitableObject.IsGrounded() && Vector3.Distance(LTabHit[i].transform.position, transform.position) < m_MinDist)
				{
					m_MinDist = Vector3.Distance(LTabHit[i].transform.position, transform.position);
					LTarget = LTabHit[i].transform;
				}
			}
		}

		bool LIsAttacking = false;
		// Stays true when there is no target or move-only is set, and also when AttackTarget
		// returns false. In that last case the ground move is sent with aLoseTarget false.
		bool loseTarget = true;

		if(!aUpdateMoveOnly)
		{
			if(LTarget != null)
			{
				LIsAttacking = true;
				loseTarget = (!mKnightController.AttackTarget(LTarget));
			
				// The next Idle, Moving or Attack update starts ChargeDelay from this pointer
				// position.
				mChargeInputPos = Input.mousePosition;
				mShouldCharge = true;	
			}

		}
		
		if(loseTarget)
		{
			SendGroundRayCast(LGameRay, (!LIsAttacking));
		}
	}

	#endregion

	/// <summary>
	/// A ray that first hits the GROUND_NEGATOR layers is ignored. Otherwise the ground point is
	/// pulled back in front of any blocking geometry between the knight and it, then passed to
	/// MoveTo.
	/// </summary>
	private void SendGroundRayCast(Ray gameRay, bool aLoseTarget)
	{
		RaycastHit LRaycastHit;
		int LLayerMask = 1024;
		
		if(Physics.Raycast(gameRay, out LRaycastHit, TOUCH_RAYCAST_MAX_DIST, (int)LayerMaskConstants.GROUND_NEGATOR))
		{
			return;
		}
		else if(Physics.Raycast(gameRay, out LRaycastHit, TOUCH_RAYCAST_MAX_DIST, LLayerMask))
		{
			if(m_IsFirstMoveTo)
			{
				m_IsFirstMoveTo = false;
				
				mKnightController.SelectedFX.SetActive(true);
				
				MonoSingleton<CombatManager>.Instance.SetKnightFollowCam(MonoSingleton<CombatManager>.Instance.m_StartCamera, MonoSingleton<CombatManager>.Instance.m_FirstTransitionDuration, CAM_PRIORITY.LOW);
			}
			
			// Evite les clip avec les murs
			Vector3 LNewTarget = LRaycastHit.point -  mKnightController.transform.position;
			
			// Cast from the knight toward the ground point, no farther than that point, against
			// the blocker mask.
			Ray LNewGameRay = new Ray(mKnightController.transform.position, LNewTarget);
			RaycastHit LNewRaycastHit;
			int LNewLayerMask = 1048576;
			
			if(Physics.Raycast(LNewGameRay, out LNewRaycastHit, LNewTarget.magnitude, LNewLayerMask))
			{
				// Flattening keeps the pushback horizontal: a normal of (1, 0.5, 0) becomes (1, 0,
				// 0), so the target is the hit point plus 0.75 on x.
				Vector3 aNormalFlat = new Vector3(LNewRaycastHit.normal.x, 0, LNewRaycastHit.normal.z);
				
				LRaycastHit.point = (LNewRaycastHit.point + (aNormalFlat.normalized * ENEMY_TOUCH_ACCEPTANCE));
			}
			mKnightController.MoveTo(LRaycastHit.point, aLoseTarget);
		}
	}

	/// <summary>
	/// Starts ChargeDelay by name and clears the flag, so one setup starts one coroutine.
	/// </summary>
	private void StartCharge()
	{
		StartCoroutine("ChargeDelay");
		mShouldCharge = false;
	}

	#region CallBakc Knight

	protected void OnMoveTo(Vector3 aPos)
	{
		mFloorMarker.SetActive(true);
		// The marker sits 0.1 units above the move point.
		mFloorMarker.transform.position = aPos + (Vector3.up * 0.1f);
	}

	protected void OnHitEnemies(List<GameObject> aEnemyList, bool aIsCrit)
	{
		// Every hit on enemies shakes the CombatCamera on the main camera's parent, whether or not
		// it is a critical hit.
		Camera.main.transform.parent.GetComponent<CombatCamera>().AddCameraShake(new CamShake(0.1f, 6.0f, 0.99f));
	}

	#endregion 
	/// <summary>
	/// Counts down the knight's ChargeDelayTime while the hold stays valid: no UI object selected,
	/// the pointer held or an instant charging attack active, and the pointer within 5% of screen
	/// width of mChargeInputPos (96 pixels on a 1920-wide screen). Reaching zero calls Charge; any
	/// earlier break calls StopCharging.
	/// </summary>
	private IEnumerator ChargeDelay()
	{
		float LBeginChargeDelay = mKnightController.GetKnightData().ChargeDelayTime;
		while((LBeginChargeDelay > 0f) && EventSystem.current.currentSelectedGameObject == null && (mMouseIsDown || MonoSingleton<PowerActivationManager>.Instance.IsInstantChargingAttack) && Vector2.Distance(mChargeInputPos,Input.mousePosition) < Screen.width*0.05f)
		{
			LBeginChargeDelay -= Time.deltaTime;
			yield return null;
		}
		
		if(LBeginChargeDelay <= 0f)
		{
			mKnightController.Charge();
		}
		else
		{
			mKnightController.StopCharging();
		}
	}

	/// <summary>
	/// Releasing the pointer during Charging stops the charge. It is virtual so subclasses can
	/// replace it.
	/// </summary>
	protected virtual void OnUpdateCharge()
	{
		if(!mMouseIsDown)
		{
			mKnightController.StopCharging();
		}
	}

	/// <summary>
	/// Undoes each subscription and attachment made in OnEnable and stops ChargeDelay.
	/// </summary>
	private void OnDisable()
	{
		if(ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.GameplayClickablePanel].m_Screen))
		{
			GameplayClickablePanel LScreenGameplayClickablePanel;
			UIScreen LScreenItem = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.GameplayClickablePanel].m_Screen);
			LScreenGameplayClickablePanel = LScreenItem as GameplayClickablePanel;
			
			LScreenGameplayClickablePanel.OnMouseDown -= OnGameplayMouseDown;
			LScreenGameplayClickablePanel.OnMouseUp -= OnGameplayMouseUp;
		}

		mKnightController.SelectedFX.SetActive(false);

		mKnightController.OnMoveTo -= OnMoveTo;
		mKnightController.OnHitEnemies -= OnHitEnemies;
		mKnightController.OnReceiveHit -= OnReceiveHit;

		mKnightController.DetachFromStateMachine(KNIGHT_STATE.IDLE, StateMachineGame.TypeActionState.Update, OnUpdateIdle);
		mKnightController.DetachFromStateMachine(KNIGHT_STATE.MOVING, StateMachineGame.TypeActionState.Update, OnUpdateMoving);
		mKnightController.DetachFromStateMachine(KNIGHT_STATE.MOVING, StateMachineGame.TypeActionState.OnExit, OnExitMoving);
		mKnightController.DetachFromStateMachine(KNIGHT_STATE.CHARGING, StateMachineGame.TypeActionState.Update, OnUpdateCharge);
		mKnightController.DetachFromStateMachine(KNIGHT_STATE.ATTACK, StateMachineGame.TypeActionState.Update, OnUpdateAttack);
		mKnightController.DetachFromStateMachine(KNIGHT_STATE.CHARGE_ATTACK, StateMachineGame.TypeActionState.Update, OnUpdateChargeAttack);
		
		StopAllCoroutines();
		// Time scale is set back to 1 whenever this component is disabled.
		Time.timeScale = 1;
		// The marker returns to the pool only if the FX manager singleton still exists.
		if(MonoSingleton<FXManager>.IsInstantiated)
		{
			MonoSingleton<FXManager>.Instance.AddToPool(mFloorMarker, "CombatGeneric");
		}
	}
}
