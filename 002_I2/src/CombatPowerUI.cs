/*
 * Drives one combat power button through a state machine of disabled, charging, ready, activation
 * and active states. Charge comes from PowerActivationManager increase events and is eased toward
 * a capped target until it is full, which makes the slot ready. A click while ready, unlocked and
 * with a living controlled knight casts the power. A successful cast makes the slot active, and
 * decrease events then drain the meter until the power is deactivated and charging starts again.
 * Each state subscribes to the manager's events only for the phases that need them. OnDestroy
 * removes every handler.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;

public class CombatPowerUI : UnityBehaviour 
{

	public ImageIgloo m_FrameImage;
	public GameObject PowerDisabledState;
	public GameObject PowerActiveState;
	public GameObject PowerChargingState;
	public GameObject PowerReadyState;

	public PowerIcon PowerDisableUI;
	public CombatPowerChargeUI PowerChargeUI;
	public CombatPowerChargeUI PowerDischargeUI;
	public PowerIcon PowerReadyUI;

	public TweenScale m_ReadyTweener;
	public Transform m_MiddleTransform;

	
	const string  NORMAL_FRAME = "UiPowerHud_Ui";
	const string  READY_FRAME = "UiPowerHudSelected_Ui";
	const string SELECTED_FRAME = "UiPowerHudActivated_Ui";
	const string   EMPTY_FRAME = "UiPowerSlotEmpty_Ui";

	private PowerData mPowerData;
	private PowerChargedFX mReadyFX;
	private PowerChargedFX mCooldownFX;
	private GameObject mDepleteLine;
	private PlaySoundOnClick mClickButton;
	private StateMachine mStateMachine;

	private float mTargetCharge;
	private float mRechargeRate;
	private float mCurrentCharge;
	private bool mIsLocked;

	#region initializations
	/// <summary>
	/// The state machine is built here, before any Start runs, so SetPower called from another
	/// object's Start already finds it in DISABLE.
	/// </summary>
	void Awake()
	{
		mIsLocked = false;
		mStateMachine = new StateMachine();
		InitStateMachine();
	}

	void Start()
	{
		mClickButton = GetComponent<PlaySoundOnClick>();

		PowerActivationManager.Instance.PowerCastStarted += OnPowerCastStarted;
		PowerUtil.OnPowerDataModifiedEvent += OnPowerDataModifiedEvent;

		// In the TryPower scene, a slot that already has a power goes straight to READY once the
		// UI effects pool is loaded.
		if (mPowerData != null && UnityScreenManagerGame.Instance.CurrentLevel == EScene.TryPower)
		{
			StartCoroutine(WaitUISpecificPoolLoad());
		}
	}

	/// <summary>
	/// Polls once per frame, because READY pulls effects from the "UISpecific" pool.
	/// </summary>
	IEnumerator WaitUISpecificPoolLoad()
	{
		while (!FXManager.Instance.PoolIsLoaded("UISpecific"))
		{
			yield return null;
		}

		mStateMachine.SetState(POWER_UI_STATE.READY);
	}
	#endregion

	#region OnDestroy methods
	protected override void OnDestroy()
	{
		PowerActivationManager.Instance.PowerDecrease -= OnPowerDecrease;
		PowerActivationManager.Instance.PowerDeactivated -= OnPowerDeactivated;
		PowerActivationManager.Instance.PowerActivationCompleted -= OnPowerActivationCompleted;
		PowerActivationManager.Instance.PowerIncrease -= OnPowerIncrease;
		PowerActivationManager.Instance.PowerCastStarted -= OnPowerCastStarted;
		PowerActivationManager.Instance.PowerCompleted -= OnPowerCompleted;
		PowerUtil.OnPowerDataModifiedEvent -= OnPowerDataModifiedEvent;

		base.OnDestroy();
	}
	#endregion
	
	#region Power Activation Callbacks
	/// <summary>
	/// Every slot receives this when any power is cast, so all slots lock and listen for the cast's
	/// outcome.
	/// </summary>
	void OnPowerCastStarted()
	{
		IsLocked = true;
		PowerActivationManager.Instance.PowerActivationCompleted += OnPowerActivationCompleted;
		PowerActivationManager.Instance.PowerCompleted += OnPowerCompleted;
	}

	/// <summary>
	/// Only the slot that shows the modified power rebuilds itself, and SetPower sends it back to
	/// CHARGING with its target charge reset.
	/// </summary>
	void OnPowerDataModifiedEvent(PowerData a_PowerData)
	{
		if (mPowerData == null || mPowerData.PowerID != a_PowerData.PowerID)
		{
		    return;
        }

		mPowerData = null;
		SetPower(a_PowerData);
	}
	#endregion

	#region Power Ready Management
	/// <summary>
	/// The recharge rate depends on the power's color as well as its base rate, and it is the
	/// charge needed to become ready.
	/// </summary>
	public void SetPower( PowerData aPowerData )
	{
		mPowerData = aPowerData;
		mRechargeRate = PowerUtil.GetRechargeRate( mPowerData.RechargeRate, mPowerData.PowerColor );

		PowerDisableUI.SetPower( mPowerData.PowerID );
		PowerChargeUI.SetPower( mPowerData.PowerID );
		PowerDischargeUI.SetPower( mPowerData.PowerID );
		PowerReadyUI.SetPower( mPowerData.PowerID );

		m_FrameImage.SpriteName = NORMAL_FRAME;
		m_FrameImage.Refresh();

		mStateMachine.SetState( POWER_UI_STATE.CHARGING );
	}

    public void OnPowerClick()
	{
		PowerActivationSequence();
	}

	void PowerActivationSequence()
	{
		// All three checks must pass. A locked slot, a slot that is not ready, or a dead knight
		// does nothing, unless the debug flag below is set.
		if (mStateMachine.CurrentState == (int)POWER_UI_STATE.READY
			&& mIsLocked == false
			&& CombatManager.Instance.GetControlledKnight().IsDead() == false)
		{
			(ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.CombatHUD].m_Screen) as CombatHUD).DisablePauseButton();
			CombatManager.Instance.GetCombatHUD().SetKnightsSwitchable(false);
			mStateMachine.SetState(POWER_UI_STATE.ACTIVATION);

			KnightController aKnight = CombatManager.Instance.GetControlledKnight();
			
			// The power's behaviour is a component of the type named in its data, added to the
			// controlled knight and then cast.
			Power power = aKnight.gameObject.AddComponent(mPowerData.m_PowerScriptClass) as Power;
			power.SetCaster(CombatManager.Instance.GetControlledKnight());
			power.Cast();
			AnalyticsManager.BattleAnalytics.OnPowerUsed(mPowerData.PowerID);

			CrittercismManager.Instance.LoggingBreadcrumbs(CrittercismManager.Instance.m_CastingPowerBC + mPowerData.PowerNameID);
		}
		else if(ProgressionManager.PowerProgressionManager.m_DebugPowerButtonActivate == true)
		{
			// With the debug flag set, a click that cannot cast forces the slot to READY instead.
			mStateMachine.SetState(POWER_UI_STATE.READY);
		}
	}

	void OnPowerIncrease( float aAmount )
	{
		// In TryPower each increase adds a full recharge rate, so one event fills the meter.
		if (UnityScreenManagerGame.Instance.CurrentLevel == EScene.TryPower)
		{
			aAmount = mRechargeRate;
		}
		if ( mStateMachine.CurrentState == (int)POWER_UI_STATE.CHARGING )
		{
			PowerChargeUI.PowerFX.gameObject.SetActive( true );

			// The target is capped at the rate: with rate 10 and target 8, an increase of 5 gives
			// 13, which becomes 10.
			if ( mTargetCharge < mRechargeRate )
			{
				mTargetCharge += aAmount;
				mTargetCharge = Mathf.Min( mRechargeRate, mTargetCharge );
				// The fill was started by name, so it must be stopped by name, because
				// StopCoroutine with a string only stops coroutines started that way. Restarting
				// it makes the new tween begin from the charge shown now.
				StopCoroutine( "UpdateFill" );
				StartCoroutine( "UpdateFill" );
			}
		}
	}
	
	/// <summary>
	/// Eases the displayed charge from its current value to the target over 0.3 s and sends the
	/// fraction of the rate to the meter. For example, with rate 10 going from 4 to 7, the meter
	/// moves from 0.4 to 0.7. It then snaps to the exact target and becomes READY once the rate is
	/// reached.
	/// </summary>
	IEnumerator UpdateFill()
	{
		float missingCharge = mTargetCharge - mCurrentCharge;
		float progress = 0;
		float duration = 0.3f;
		float startCharge = mCurrentCharge;
		
		while ( progress < duration )
		{
			progress += Time.deltaTime;
			mCurrentCharge = Easing.QuadEaseOut( progress, startCharge, missingCharge, duration );
			PowerChargeUI.Charge( mCurrentCharge / mRechargeRate );

			yield return null;
		}
		
		mCurrentCharge = mTargetCharge;
		if ( mCurrentCharge >= mRechargeRate )
		{
			mStateMachine.SetState( POWER_UI_STATE.READY );
		}
	}
	#endregion

	#region Cooldown Management
	/// <summary>
	/// Shows the discharge meter at the current fraction, which is full right after activation. It
	/// takes a looping effect from the "UISpecific" pool, centers it on this slot, and shows the
	/// deplete line for the power's color.
	/// </summary>
	void CreateCooldownFX()
	{
		PowerDischargeUI.Charge( mCurrentCharge / mRechargeRate );

		mCooldownFX = FXManager.Instance.PlayFX( EFX.UI_POWER_ACTIVE, Vector3.zero, Vector3.zero, 0, "UISpecific", -1, false ).gameObject.GetComponent<PowerChargedFX>();
		mCooldownFX.transform.parent = this.transform;
		mCooldownFX.transform.localPosition = Vector3.zero;

		mCooldownFX.m_TopPixels.SetActive( true );
		mCooldownFX.m_Outline.SetActive( false );
		mDepleteLine = mCooldownFX.GetDepleteLine( mPowerData.PowerColor );
		mDepleteLine.SetActive( true );
	}
	
	/// <summary>
	/// Events for other powers are ignored. The charge eases from the full rate at progress 0 down
	/// to 0 at the power's color-adjusted duration.
	/// </summary>
	void OnPowerDecrease( EPower aPower, float aProgress )
	{
		if ( mPowerData.PowerID == aPower )
		{
			mCurrentCharge = mRechargeRate - Easing.QuadEaseOut( aProgress, 0, mRechargeRate, PowerUtil.GetDuration( mPowerData.Duration, mPowerData.PowerColor ) );
			PowerDischargeUI.Charge( mCurrentCharge / mRechargeRate );
			// Moves the deplete line to the discharge glow's height and keeps its x and z, so the
			// line tracks the meter's edge.
			mDepleteLine.transform.position = new Vector3( mDepleteLine.transform.position.x, PowerDischargeUI.PowerFX.transform.position.y, mDepleteLine.transform.position.z );
		}
	}
	#endregion

	#region State Machine
	/// <summary>
	/// OnEnter and OnExit handlers are registered per state. DISABLE has no exit handler.
	/// </summary>
	void InitStateMachine()
	{
		mStateMachine.AddState( POWER_UI_STATE.DISABLE, StateMachine.TypeActionState.OnEnter, OnEnterDisable );
		mStateMachine.AddState( POWER_UI_STATE.ACTIVE, StateMachine.TypeActionState.OnEnter, OnEnterActive );
		mStateMachine.AddState( POWER_UI_STATE.ACTIVE, StateMachine.TypeActionState.OnExit, OnExitActive );
		mStateMachine.AddState( POWER_UI_STATE.ACTIVATION, StateMachine.TypeActionState.OnEnter, OnEnterActivation );
		mStateMachine.AddState( POWER_UI_STATE.ACTIVATION, StateMachine.TypeActionState.OnExit, OnExitActivation );
		mStateMachine.AddState( POWER_UI_STATE.CHARGING, StateMachine.TypeActionState.OnEnter, OnEnterCharging );
		mStateMachine.AddState( POWER_UI_STATE.CHARGING, StateMachine.TypeActionState.OnExit, OnExitCharging );
		mStateMachine.AddState( POWER_UI_STATE.READY, StateMachine.TypeActionState.OnEnter, OnEnterReady );
		mStateMachine.AddState( POWER_UI_STATE.READY, StateMachine.TypeActionState.OnExit, OnExitReady );

		mStateMachine.SetState( POWER_UI_STATE.DISABLE );
	}
	
	void OnEnterReady()
	{
		mClickButton.ButtonIsActive = true;

		PowerDisabledState.SetActive( false );
		PowerActiveState.SetActive( false );
		PowerChargingState.SetActive( false );
		PowerReadyState.SetActive( true );

		// Turning the tween off and on again re-runs its OnEnable, which replays the ready pop.
		m_ReadyTweener.enabled = false;
		m_ReadyTweener.enabled = true;

		AudioManager.Instance.PlaySound("Power_Ready");

		// A one-shot effect is parented under the ready visuals with its local transform kept. The
		// looping effect is placed at the slot but parented to the slot's parent, so ScaleDown
		// does not scale it.
		FXManager.Instance.PlayFX( EFX.UI_POWER_READY, Vector3.zero, Vector3.zero, 2, "CombatGeneric", -1, false ).gameObject.transform.SetParent(PowerReadyState.transform, false);
		mReadyFX = FXManager.Instance.PlayFX( EFX.UI_POWER_ACTIVE, transform.position, Vector3.zero, 0, "UISpecific", -1, false ).gameObject.GetComponent<PowerChargedFX>();
		mReadyFX.transform.parent = this.transform.parent;

		m_FrameImage.SpriteName = READY_FRAME;
		m_FrameImage.Refresh();

		// The ready effect shares its prefab with the cooldown effect, so its deplete line is
		// hidden here.
		GameObject aOutlinedDepletedLine = mReadyFX.GetDepleteLine( mPowerData ? mPowerData.PowerColor : EPowerColor.NONE);
		aOutlinedDepletedLine.SetActive( false );
	}
	
	/// <summary>
	/// Returns the looping effect to its pool with its scale reset, and stops the pool wait or any
	/// fill still running.
	/// </summary>
	void OnExitReady()
	{
		FXManager.Instance.AddToPool( mReadyFX.gameObject, "UISpecific" );
		mReadyFX.transform.localScale = Vector3.one;
		mReadyFX = null;
		StopAllCoroutines();
	}
	
	void OnEnterCharging()
	{
		PowerDisabledState.SetActive( true );
		PowerActiveState.SetActive( false );
		PowerChargingState.SetActive( true );
		PowerReadyState.SetActive( false );

		// Resets the meter and target to empty and hides the glow until the first increase
		// arrives.
		PowerChargeUI.Charge( 0.0f );
		mTargetCharge = 0.0f;
		PowerChargeUI.PowerFX.gameObject.SetActive( false );

		// Charging is the only state that listens to increases. OnEnterActive removes this
		// handler, so charge cannot build while the power runs.
		PowerActivationManager.Instance.PowerIncrease += OnPowerIncrease;
	}
	
	void OnExitCharging()
	{
		StopAllCoroutines();
	}

	void OnEnterActive()
	{
		Debug.Log("OnEnterActive");
		mClickButton.ButtonIsActive = false;

		PowerDisabledState.SetActive( true );
		PowerActiveState.SetActive( true );
		PowerChargingState.SetActive( false );
		PowerReadyState.SetActive( false );
		
        // Increases stop here and the two drain events start, before the manager is told to run
        // the power for its color-adjusted duration.
        PowerActivationManager.Instance.PowerIncrease -= OnPowerIncrease;

		m_FrameImage.SpriteName = SELECTED_FRAME;
		m_FrameImage.Refresh();

		CreateCooldownFX();

		PowerActivationManager.Instance.PowerDecrease += OnPowerDecrease;
		PowerActivationManager.Instance.PowerDeactivated += OnPowerDeactivated;
		PowerActivationManager.Instance.ActivatePower( mPowerData.PowerID, PowerUtil.GetDuration( mPowerData.Duration, mPowerData.PowerColor ), mPowerData.m_UseUnscaledDeltaTime);
	}

	/// <summary>
	/// Tears down the drain for this power only: the cooldown effect goes back to the pool, the
	/// meter empties, and the handlers added in OnEnterActive are removed before charging restarts.
	/// </summary>
	void OnPowerDeactivated( EPower aPower )
	{
		if( mPowerData.PowerID == aPower )
		{
			mCooldownFX.gameObject.transform.localScale = Vector3.one;
			mCooldownFX.GetDepleteLine(mPowerData.PowerColor).SetActive(false);
			FXManager.Instance.AddToPool( mCooldownFX.gameObject, "UISpecific" );
			mCooldownFX = null;
            
			mCurrentCharge = 0;
			PowerDischargeUI.Charge( mCurrentCharge / mRechargeRate );
			
			PowerActivationManager.Instance.PowerDeactivated -= OnPowerDeactivated;
			PowerActivationManager.Instance.PowerDecrease -= OnPowerDecrease;

			// The HUD's own screen: the fight's unload lets go of CombatManager's HUD before a quit destroys the knight that ends the power.
			(ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.CombatHUD].m_Screen) as CombatHUD).SetKnightsSwitchable(true);
				
			mStateMachine.SetState( POWER_UI_STATE.CHARGING );
		}
	}
	
	/// <summary>
	/// Leaving ACTIVE shrinks the slot back and tells the manager the power has ended.
	/// </summary>
	void OnExitActive()
	{
		StopAllCoroutines();
		StartCoroutine(ScaleDown());

		PowerActivationManager.Instance.EndPower();
	}
	
	void OnEnterActivation()
	{
	}
	
	/// <summary>
	/// Removes itself first, so it handles only one outcome per cast. The slot that owns the power
	/// becomes active on success or ready again on failure. Other slots set IsLocked to true and
	/// stay locked until OnPowerCompleted.
	/// </summary>
	void OnPowerActivationCompleted( EPower aPower, bool aSuccess )
	{
		PowerActivationManager.Instance.PowerActivationCompleted -= OnPowerActivationCompleted;

		if (mPowerData != null && mPowerData.PowerID == aPower )
		{
			if (aSuccess)
			{
				mStateMachine.SetState(POWER_UI_STATE.ACTIVE);
			}
			else
			{
				mStateMachine.SetState(POWER_UI_STATE.READY);
			}
		}
		else
		{
			IsLocked = true;
		}
	}

	/// <summary>
	/// Runs once per cast and removes itself. It unlocks the slot and lets the player switch
	/// knights again.
	/// </summary>
	void OnPowerCompleted()
	{
		IsLocked = false;
		(ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.CombatHUD].m_Screen) as CombatHUD).SetKnightsSwitchable(true);
		PowerActivationManager.Instance.PowerCompleted -= OnPowerCompleted;
	}

	/// <summary>
	/// Shrinks from the tween's end scale toward its start scale by 0.5 per second on each axis.
	/// For example, going from 1.2 to 1.0 takes about 0.4 s. The do-while always applies at least
	/// one step, and then the normal frame returns.
	/// </summary>
	IEnumerator ScaleDown()
	{
		Vector3 current = m_ReadyTweener.to;
		Vector3 to = m_ReadyTweener.from;

		do
		{
			current -= new Vector3(Time.deltaTime * 0.5f,Time.deltaTime * 0.5f,Time.deltaTime * 0.5f);
			transform.localScale = current;
			yield return null;
		} while (current.x > to.x);

		m_FrameImage.SpriteName = NORMAL_FRAME;
		m_FrameImage.Refresh();
	}
	
	void OnExitActivation()
	{
	}
	
	void OnEnterDisable()
	{
		PowerDisabledState.SetActive( false );
		PowerActiveState.SetActive( false );
		PowerChargingState.SetActive( false );
		PowerReadyState.SetActive( false );
	}
	#endregion

	#region Locking
	/// <summary>
	/// Write-only. Repeating the current value does nothing. Locking swaps the ready icon and
	/// disables the ClickFX on this object, which must have one.
	/// </summary>
	public bool IsLocked 
	{ 
		set
		{ 
			if (mIsLocked == value)
				return;

			if (value)
				PowerReadyUI.SetLocked();
			else
				PowerReadyUI.SetUnlocked();

			gameObject.GetComponent<ClickFX>().enabled = !value;

			mIsLocked = value;
		}
	}
	#endregion
};
