/*
 * Runs a knight's power activation sequence. Init resets the flags, subscribes to pause and
 * resume, and sets up a focus camera over the main camera, with the knight on the focus layer. It
 * then darkens the screen before firing the StartPower trigger. OnPowerActivate spawns the shield
 * and beam FX and starts a 0.25-second fallback timer; whichever of that timer or
 * ContinuePowerSequence comes first calls DoHit. DoHit picks the outro and starts FadeOut and then
 * BulletTime. The sequence ends only after both BulletTime and OnPowerHit have finished.
 * mPowerCanceled is shared by all steps, so a cancel halts whatever is still pending.
 */
using FrimaEngine;
using UnityEngine;
using System.Collections;

public class PowerActivation : MonoBehaviour
{
	public float m_KnockbackForce = 20.0f;	

	private PowerOutro mPowerOutro;
	private System.Action mPowerHitCallback;
	private System.Action mPowerActivatedCallback;
	private Animator mAnimator;
	private KnightController mCaster;
	private EPower mPower;
	private GameObject mPowerBeam;
	private GameObject mShieldPowerBeam;
	private Camera mPowerFocusCam;
	private bool mPowerCanceled;
	private bool mPowerHitDone;
	private ScreenFader mFader;
	private bool mBulletTimeDone = false;
	
	public event System.Action OnPowerActivationDone;
	
	public void Init(EPower aPower, KnightController aCaster, System.Action aPowerHitCallback, System.Action aPowerActivatedCallback = null)
	{
		// Clears the flags so a new sequence starts with no hit, no bullet time, no cancel and no
		// fader recorded.
		mBulletTimeDone = false;
		mPowerHitDone = false;
		mPowerCanceled = false;
		mFader = null;
		
		mPower = aPower;
		mPowerOutro = PowerUtil.GetPowerData(aPower).Outro;
		mPowerHitCallback = aPowerHitCallback;
		mPowerActivatedCallback = aPowerActivatedCallback;
		mAnimator = GetComponent<Animator>();
		// A PowerCanceled trigger set by an earlier EndPowerActivation stays pending until the
		// animator consumes it. Clearing it here keeps it from firing during this sequence.
		mAnimator.ResetTrigger("PowerCanceled");
		mCaster = aCaster;
		
		// Pause game and subscribe to game pause and resume events
		MonoSingleton<CombatManager>.Instance.GamePaused += OnGamePaused;
		// Both handlers are removed in EndPowerActivation. Without that removal, CombatManager
		// would keep calling into this component.
		MonoSingleton<CombatManager>.Instance.GameResumed += OnGameResumed;
		
		// Setup focus camera
		mPowerFocusCam = MonoSingleton<CombatManager>.Instance.m_PowerFocusCam.GetComponent<Camera>();
		mPowerFocusCam.gameObject.SetActive(true);
		// Copying first makes the focus camera match the main camera's view. The lines after this
		// restrict it to layer 11 alone, clear only depth so it draws over the main image, and
		// finish with depth 15. That overrides the 0.0 set just before.
		mPowerFocusCam.CopyFrom(Camera.main);
		mPowerFocusCam.cullingMask = 1 << 11;
		mPowerFocusCam.depth = 0.0f;
		// Parenting to the main camera keeps the two views aligned as the main camera moves.
		mPowerFocusCam.transform.parent = Camera.main.transform;
		mPowerFocusCam.clearFlags = CameraClearFlags.Depth;
		mPowerFocusCam.depth = 15;
		
		// Put whole stage on Focus layer (that renders in focus cam)
		SetLayers(LayerConstants.COMBAT_FOCUS);
		
		// Darken screen and play animation
		StartCoroutine("DarkenScreen");
	}

	private void OnGamePaused()
	{
		// During a pause the knight parts go back to the KNIGHT layer (see SetLayers) and the beam
		// goes to DEFAULT, so the focus camera stops drawing them.
		SetLayers(LayerConstants.DEFAULT);
	}
	
	private void OnGameResumed()
	{
		SetLayers(LayerConstants.COMBAT_FOCUS);
	}
	
	private void SetLayerRecursively(GameObject go, int layerNumber) {
		// The true argument includes inactive children, so FX parts that are off when this runs
		// still get the layer.
		foreach (Transform trans in go.GetComponentsInChildren<Transform>(true)) {
			trans.gameObject.layer = layerNumber;
		}
	}
	
	private IEnumerator DarkenScreen()
	{
		Coroutine<UIScreen> screenLoader = MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.GameFader);
		// Loading the fader takes time, and the power may be cancelled meanwhile. That is why
		// mPowerCanceled is checked before the fader is used.
		yield return screenLoader.coroutine;
		if (mPowerCanceled) yield break;
		mFader = screenLoader.Value as ScreenFader;
		mFader.FadeScreen(0.85f, 0.25f);
		// This wait matches the 0.25 passed to FadeScreen, so the animation starts once the
		// darkening has run.
		yield return new WaitForSeconds(0.25f);
		if (mPowerCanceled) yield break;
		
		// Start animation
		mAnimator.SetTrigger("StartPower");
	}
	
	protected virtual IEnumerator OnPowerActivate()
	{
		if (mPowerCanceled) yield break;
		// Show activation at formation points
		Transform shieldTransform = mCaster.GetShieldBone();
		// The shield FX is placed at the shield bone and moved to the focus layer so the focus
		// camera draws it.
		mShieldPowerBeam = MonoSingleton<FXManager>.Instance.PlayFX(EFX.SHIELD_RAISED_IDLE, shieldTransform.position, Vector3.forward, 0, "CombatGeneric").gameObject;
		SetLayerRecursively(mShieldPowerBeam, LayerConstants.COMBAT_FOCUS);
		
		// Play powered up sound
		MonoSingleton<GameAudioManager>.Instance.PlayPowerCalloutSound(mPower);
		
		//  wait for game to resume if paused (if player activates more while paused)
		while (MonoSingleton<CombatManager>.Instance.IsGamePaused()) yield return null;
		
		// Reached only once the loop above sees that CombatManager is no longer paused.
		MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound(mCaster.GetKnightType().ToString()+"_PowerActivation_SFX", this.gameObject.transform, 1.0f, 0f, 0f);
		Vector3 fxPos = mCaster.GetShieldBone().position;
		// The beam starts 20 units above the shield bone and points down.
		fxPos.y += 20.0f;
		mPowerBeam = MonoSingleton<FXManager>.Instance.PlayFX(EFX.POWER_ACTIVATE_BEAM, fxPos, -Vector3.up, 5, "CombatGeneric").gameObject;
		// Called again now that mPowerBeam exists, so the beam joins the focus layer.
		SetLayers(LayerConstants.COMBAT_FOCUS);
		
		StartCoroutine("WaitAndHit");
	}
	
	protected virtual IEnumerator WaitAndHit()
	{
		// This is just a timer for powers that do not subscribe to activation callback
		// Wait 0.25 seconds before firing power, if not notified with an activation callback
		
		yield return null;
		// The total delay is one frame plus 0.25 seconds before the fallback hit.
		yield return new WaitForSeconds(0.25f);
		
		if (mPowerCanceled) yield break;
		// in case, activation callback not used, notify power activated
		if (mPowerActivatedCallback != null) mPowerActivatedCallback();
		DoHit();
	}
	
	public virtual void ContinuePowerSequence() 
	{
		if (mPowerCanceled) return;
		// Stops the pending fallback timer so it does not also call DoHit.
		StopCoroutine("WaitAndHit");
		if (mPowerActivatedCallback != null) mPowerActivatedCallback();
			
		DoHit();
	}
	
	protected virtual void DoHit() 
	{
		StartCoroutine("FadeOut");

		PowerData data = PowerUtil.GetPowerData(mPower);
		float powerOnShieldDuration = PowerUtil.GetDuration(data.Duration, data.PowerColor);
		// Shows the power on the shield for the duration adjusted by the power colour, then sets
		// at most one outro trigger. An outro other than the four checked below sets none.
		mCaster.ShowPowerOnShield(powerOnShieldDuration, mPower);
		// Play respective animation for power
		if (mPowerOutro == PowerOutro.GOUND_POUND)
		{
			mAnimator.SetTrigger("PowerGroundPound");
		}
		else if (mPowerOutro == PowerOutro.RAISE_SWORD)
		{
			mAnimator.SetTrigger("PowerSwordRaise");
		}
		else if (mPowerOutro == PowerOutro.SHIELD_SHOOT)
		{
			mAnimator.SetTrigger("PowerShieldShoot");
		}
		else if (mPowerOutro == PowerOutro.DRAGON_STRIKE)
		{
			mAnimator.SetTrigger("PowerDragonStrike");
		}
	}
	
	private IEnumerator FadeOut()
	{
		// Starts 0.1 seconds after DoHit. It starts BulletTime and fades the darkening back to 0
		// over 0.5 seconds.
		yield return new WaitForSeconds(0.1f);
		if (mPowerCanceled) yield break;
		StartCoroutine("BulletTime");
		mFader.FadeScreen(0.0f, 0.5f);
	}
	
	private IEnumerator BulletTime()
	{
		yield return new WaitForSeconds(0.1f);
		
		// BulletTime and OnPowerHit each set their own flag and check the other's.
		// EndPowerActivation therefore runs once, after the later of the two. For example, if the
		// hit arrives 0.15 seconds after DoHit, BulletTime ends the sequence at 0.2 seconds.
		mBulletTimeDone = true;
		if(mPowerHitDone)
		{
			EndPowerActivation();
		}
	}
	
	private void SetLayers(int aLayer)
	{
		if (mPowerBeam != null)
			SetLayerRecursively(mPowerBeam, aLayer);
				
		// For the knight parts, DEFAULT is mapped to KNIGHT, while the beam above gets the
		// unmapped layer.
		if(aLayer == LayerConstants.DEFAULT)
			aLayer = LayerConstants.KNIGHT;
		
		KnightVisualReference knightVisual = mCaster.KnightVisualRef;
		knightVisual.m_BasePart.gameObject.layer = aLayer;
		knightVisual.m_HelmetPart.gameObject.layer = aLayer;
		knightVisual.m_ChestPart.gameObject.layer = aLayer;
		knightVisual.m_WeaponPart.gameObject.layer = aLayer;
		knightVisual.m_ShieldPart.gameObject.layer = aLayer;
	}
	
	protected virtual void OnPowerHit()
	{
		if (mPowerCanceled) return;
			
		mPowerHitDone = true;
		// The caster's invincibility and status immunity are cleared before the hit callback runs.
		mCaster.IsInvincible = false;
		mCaster.IsImmuneToStatusEffect = false;
		mPowerHitCallback();
		
		// Reports success here. EndPowerActivation reports failure only if this point was never
		// reached.
		MonoSingleton<PowerActivationManager>.Instance.ActivationPowerDone(mPower, true);
		
		if(mBulletTimeDone)
		{
			EndPowerActivation();
		}
	}
	
	public void EndPowerActivation()
	{
		MonoSingleton<CombatManager>.Instance.GamePaused -= OnGamePaused;
		MonoSingleton<CombatManager>.Instance.GameResumed -= OnGameResumed;
		// Setting the flag before stopping the coroutines makes any later OnPowerHit or
		// ContinuePowerSequence return early.
		mPowerCanceled = true;
		StopAllCoroutines();
		mAnimator.ResetTrigger("StartPower");
		mAnimator.ResetTrigger("PowerShieldShoot");
		mAnimator.ResetTrigger("PowerSwordRaise");
		mAnimator.ResetTrigger("PowerGroundPound");
		// Pending start and outro triggers are cleared so PowerCanceled is the one the animator
		// acts on.
		mAnimator.SetTrigger("PowerCanceled");
		
		if (!mPowerHitDone)
		{
			MonoSingleton<PowerActivationManager>.Instance.ActivationPowerDone(mPower, false);
			mCaster.RemovePowerOnShield();
		}
		
		if (OnPowerActivationDone != null) OnPowerActivationDone();
		
		if (mFader != null)
		{
			MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.GameFader);
			mFader = null;
		}
		
		// The focus camera goes back under CombatManager, switched off, ready for the next Init.
		mPowerFocusCam.transform.SetParent (MonoSingleton<CombatManager>.Instance.transform);
		mPowerFocusCam.gameObject.SetActive(false);
		
		SetLayers(LayerConstants.DEFAULT);
		if (mPowerBeam != null)
		{
			MonoSingleton<FXManager>.Instance.AddToPool(mPowerBeam, "CombatGeneric");
			mPowerBeam = null;
		}
		
		if (mShieldPowerBeam != null)
		{
			MonoSingleton<FXManager>.Instance.AddToPool(mShieldPowerBeam, "CombatGeneric");
			mShieldPowerBeam = null;
		}
		
		// Destroys only this component. OnDestroy reparents the camera again, which also covers a
		// destroy that skips EndPowerActivation.
		Destroy(this);
	}
	
	private void OnDestroy()
	{
		mPowerFocusCam.transform.SetParent (MonoSingleton<CombatManager>.Instance.transform);
	}
}
