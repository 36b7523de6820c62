/*
 * Base behaviour for combat characters, knights and enemies alike, combining HP, hit resolution,
 * stat modifiers, status immunity and crowd control on a poolable Unity component. Awake builds
 * the state machine and lets the subclass fill its states, and Update, FixedUpdate and LateUpdate
 * then tick it. A hit goes through ReceiveHit: miss roll, invincibility and normal-attack immunity
 * gates, shield charge use, damage calculation, floating numbers and hit FX, HP loss, then KO or
 * hurt. Crowd control keeps one current control plus a queue keyed by ID, and when the current one
 * is released the highest-priority queued control is promoted.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

using Log = FrimaEngine.Debug;
using FrimaEngine;

/// <summary>
/// Abstract so each subclass supplies the state machine states, visibility, hurt, stun and
/// resurrect reactions, and the knight or enemy answer that ReceiveHit and GetCrowdControlled
/// branch on.
/// </summary>
public abstract class CharacterController : HitableObject, IPoolableObject
{
	/// <summary>
	/// Raised from ReceiveHit when a hit spends the last shield charge.
	/// </summary>
	public event Action ShieldDestroyed;
	/// <summary>
	/// Raised on every HP assignment, including the fill in Start and assignments that leave the
	/// value unchanged.
	/// </summary>
	public event Action HPChanged;
	/// <summary>
	/// Raised by GoKO with this character as the argument.
	/// </summary>
	public event Action<CharacterController> DeathReached;
	/// <summary>
	/// Raised through DestinationReached, which subclasses call.
	/// </summary>
	public event Action OnDestinationReached;

	/// <summary>
	/// Serialized so it can be set in the inspector; ReceiveHit checks it only after the miss roll.
	/// </summary>
	[SerializeField]
	private bool m_IsInvincible = false;
	public bool IsInvincible {get{return m_IsInvincible;} set{m_IsInvincible = value;}}

	private bool m_IsImmuneToStatusEffect = false;
	public bool IsImmuneToStatusEffect {get{return m_IsImmuneToStatusEffect;} set{m_IsImmuneToStatusEffect = value;}}

	/// <summary>
	/// When set, ReceiveHit drops hits whose power color is NONE.
	/// </summary>
	private bool m_IsImmuneToNormalAttack = false;
	public bool IsImmuneToNormalAttack {get{return m_IsImmuneToNormalAttack;} set{m_IsImmuneToNormalAttack = value;}}


	protected Animator mAnimator;

	protected float mInitialDrag;

	public EPowerColor m_HitPowerColor;

	protected IconLooper mIconLooper;

	protected StateMachineGame mStateMachine;
	/// <summary>
	/// Named locks added and removed through AddDeathLock and RemoveDeathLock.
	/// </summary>
	protected DictionaryLock mCanDieLock = new DictionaryLock();
	/// <summary>
	/// One lock set per status type; the mere presence of a key makes IsImmune true, and
	/// StopImmunity removes the key once its last lock is gone.
	/// </summary>
	protected Dictionary<Type, DictionaryLock> mStatusImmunity = new Dictionary<Type, DictionaryLock>();


	/// <summary>
	/// A hit must be strictly stronger than this resistance to trigger GetHurt.
	/// </summary>
	protected EHitStrength mHitStrenghtResistance;
	/// <summary>
	/// The control in effect now; only its behaviour component is subscribed to BehaviorDone.
	/// </summary>
	protected CrowdControlledInfo mCrowdControlledInfo;

	/// <summary>
	/// The receiver's own miss chance; ProcessMiss passes it to the attacker's IsMissingAttack
	/// roll.
	/// </summary>
	protected CharacterStatusValue mChanceToMiss = new CharacterStatusValue(0, 0, 1f);
	protected CharacterStatusValue mMoveSpeedMultiplier = new CharacterStatusValue(1, 0, 2f);
	/// <summary>
	/// Drives the animator playback speed and also feeds GetMoveSpeed and the drag.
	/// </summary>
	protected CharacterStatusValue mGlobalSpeedMultiplier = new CharacterStatusValue(1, 0, 2f);
	protected CharacterStatusValue mReceivedDamageMultiplier = new CharacterStatusValue(1, 0, float.MaxValue);
	protected CharacterStatusValue mDealtDamageMultiplier = new CharacterStatusValue(1, 0, float.MaxValue);
	/// <summary>
	/// Remaining shielded hits; while above zero, damage is zero, crowd control is refused and
	/// SetLocalScale is ignored.
	/// </summary>
	protected CharacterStatusValue mAmountOfHitToShield = new CharacterStatusValue(0, 0, float.MaxValue);
	/// <summary>
	/// Read through GetRechargeRate; AddRechargeBonus scales it and SetRechargeRate overwrites it.
	/// </summary>
	protected CharacterStatusValue mNormalAttackGain = new CharacterStatusValue(1, 0, float.MaxValue);
	protected int mFlatDamage;
	/// <summary>
	/// Added to every received hit in CalculateDamageToReceive.
	/// </summary>
	protected int mFlatDamageToReceive;
	
	/// <summary>
	/// Controls waiting behind the current one, keyed by ID.
	/// </summary>
	protected Dictionary<string, CrowdControlledInfo> mCrowdControlInfoByID = new Dictionary<string, CrowdControlledInfo>();
	
	
	protected FrimaEngine.RData m_WeaponHitPowerFX;
	/// <summary>
	/// Stays "Power" until RemoveWeaponHitPowerFX clears it to an empty string.
	/// </summary>
	protected string m_WeaponHitPowerFXPoolName = "Power";

    public bool IsPaused
    {
        get { return m_IsPaused; }
    }
	/// <summary>
	/// While set, Update skips the state machine and IsTargetable returns false, but FixedUpdate
	/// and LateUpdate still tick it.
	/// </summary>
	bool m_IsPaused = false;
	protected bool m_IsVisible = true;

	/// <summary>
	/// Cached by VisualReference and cleared in OnEnterPool.
	/// </summary>
	private CharacterVisualReference m_VisualReference;
	
	protected virtual void Awake()
	{
		// The state machine must exist before InitStateMachine lets the subclass register its
		// states.
		mStateMachine = new StateMachineGame();
		mAnimator = GetComponent<Animator>();
		
		InitStateMachine();
		
		// Baseline drag recorded once; UpdateDrag offsets from it, so a Rigidbody is required.
		mInitialDrag = GetComponent<Rigidbody>().drag;
	}
	protected virtual void Start()
    {
		// Fills HP once MaxHP from Stats is available; the setter clamps it and raises HPChanged.
		HP = MaxHP;
		
		mIconLooper = gameObject.GetComponent<IconLooper>();
		// The overhead anchor is set only on an IconLooper added here, not on one already on the
		// object.
		if(mIconLooper == null)
		{
			mIconLooper = gameObject.AddComponent<IconLooper>();
			mIconLooper.SetIconAnchor(VisualReference.OverheadTransform);
		}
	}
	
	#region abstract
	public abstract void SetVisible(bool aValue, bool aSelectedVFX = false);
	
	public virtual bool IsTargetable()
	{
		if(!gameObject.activeSelf)
		   return false;
		
		if(IsDead())
		   return false;
		
        if(IsPaused)
        {
            return false;
        }
		
		return true;
	}

	public void AddDeathLock(string aLock)
	{
		mCanDieLock.AddLock(aLock);
	}

	public void RemoveDeathLock(string aLock)
	{
		mCanDieLock.RemoveLock(aLock);
	}

    public abstract void GoIdle();
    public abstract bool GoStun(float aStunDuration);
    public abstract void RemoveStun();
	public abstract void GetHurt();
	public abstract void Resurect(float aHealthPerc);
	protected abstract void InitStateMachine();
	/// <summary>
	/// Changes the state base on the generic enum passed
	/// Each children take a specific enum as input.
	/// </summary>
	/// <param name='aState'>
	/// Enum: A.
	/// </param>
	protected abstract void ChangeState(System.Enum aState);
	public abstract bool IsKnight();
	
	/// <summary>
	/// Returns the <see cref="KnightController"/> component of that game object.
	/// Returns null for enemies
	/// </summary>
	/// <returns></returns>
	public abstract KnightController GetKnightController();
	
	/// <summary>
	/// Returns the <see cref="EnemyController"/> component of that game object.
	/// Returns null for knight
	/// </summary>
	/// <returns></returns>
	public abstract EnemyController GetEnemyController();
	#endregion
	
	#region HitResponse
	/// <summary>
	/// Checks if miss, then check if invincible, then deal with damage and state change based on the hit strenght and receiver resistance
	/// </summary>
	/// <param name='aHitData'>
	/// A hit data.
	/// </param>
	public override void ReceiveHit(HitData aHitData)
	{
		// The miss check runs before the invincibility check, so an invincible target still shows
		// "Miss" on a missed roll.
		bool hasMiss = ProcessMiss(aHitData);
		
		if(hasMiss)
			return;
		
		if(IsInvincible)
			return;
		
		// The power color is recorded before the immunity check, so even a dropped NONE hit
		// overwrites it.
		m_HitPowerColor = aHitData.m_PowerColor;
		if(m_IsImmuneToNormalAttack)
		{
			if(m_HitPowerColor == EPowerColor.NONE)
				return;
		}
		if(!String.IsNullOrEmpty(aHitData.HitSoundName))
			MonoSingleton<AudioManager>.Instance.PlaySound(aHitData.HitSoundName, transform, 1f, 0, 0);
		
		// Damage is computed before a shield charge is spent, so the hit that uses the last charge
		// still deals 0: with one charge, this returns 0, the charge drops to 0 and
		// ShieldDestroyed fires, and the next hit deals full damage.
		int damageToReceive = CalculateDamageToReceive(aHitData);
		
		if(mAmountOfHitToShield.GetRealValue() > 0)
		{
			mAmountOfHitToShield.SetValue(mAmountOfHitToShield.GetRealValue() - 1);

			if(mAmountOfHitToShield.GetRealValue() == 0)
			{

				if(ShieldDestroyed != null)
					ShieldDestroyed();
			}

		}
		
		// The shown total is the received damage minus the summed color modifiers: Damage 10 at
		// multiplier 1.5 gives 15, plus modifiers 3 and flat 2 gives 20 to receive, and 17 is
		// shown.
		int totalDamageToReceive =  damageToReceive - (aHitData.GetTotalPowerColorDamageModifierForAllColor());
		string damageToString = totalDamageToReceive.ToString();
		
		Color damageColor = IsKnight() ? Color.red : new Color(0.7f, 0.7f, 0.7f, 1);
		// Crits space their floating numbers 0.06 apart instead of 0.02.
		float waitingTimeBetweenDamage = aHitData.IsCrit?0.06f:0.02f;
		if(aHitData.GetTotalPowerColorDamageModifierForAllColor() != 0)
		{
			// Walks every EPowerColor value; over a knight, each non-zero color modifier gets its
			// own number in that color.
			foreach (EPowerColor powerColorEnum in Enum.GetValues(typeof(EPowerColor))) 
			{
				int modifierForEachPowerColor = aHitData.GetTotalPowerColorDamageModifierForColor(powerColorEnum);
				if(modifierForEachPowerColor != 0)
				{
					string modifierToString = modifierForEachPowerColor.ToString();
					if(IsKnight())
					{
						CombatManager.Instance.ShowFriendlyDamage(VisualReference.OverheadTransform.transform.position, modifierToString, GetColorForPowerColor(powerColorEnum), waitingTimeBetweenDamage);
					}
					else
					{
						CombatManager.Instance.ShowDamage(VisualReference.OverheadTransform.transform.position, damageToString, damageColor, waitingTimeBetweenDamage);
					}
				}

			}
		}
		if(IsKnight())
		{
			CombatManager.Instance.ShowFriendlyDamage(VisualReference.OverheadTransform.transform.position, damageToString, damageColor, waitingTimeBetweenDamage);
		}
		else
		{
			CombatManager.Instance.ShowDamage(VisualReference.OverheadTransform.transform.position, damageToString, damageColor, waitingTimeBetweenDamage);
		}
		
		if(aHitData.HitFX != null)
		{
			// The FX is parented to HitFXParent, or to the character root, and its local position
			// and rotation are then reset so it sits on that anchor.
			GameObject hitFx = MonoSingleton<FXManager>.Instance.PlayFX(aHitData.HitFX,Vector3.zero, Vector3.up, 2.0f, aHitData.FxPoolName).gameObject;
			
			if(VisualReference.HitFXParent != null)
			{
				hitFx.transform.parent = VisualReference.HitFXParent;
			}
			else
			{
				hitFx.transform.parent = transform;
			}
			
			hitFx.transform.localPosition = Vector3.zero;
			hitFx.transform.localRotation = Quaternion.identity;
		}
		
		
		// HP drops by the full damage including modifiers and flat damage; the setter clamps at 0.
		HP -= damageToReceive;
		if(IsKnight())
			AnalyticsManager.BattleAnalytics.OnKnightReceivedDammage(damageToReceive);
		
		// A dead character goes to GoKO; otherwise only a hit strength strictly above the
		// resistance calls GetHurt, so an equal strength gives no hurt reaction.
		if(IsDead())
		{
			GoKO();
		}
		else if((int)aHitData.HitStrength > (int)mHitStrenghtResistance)
		{
			GetHurt();
		}
	}

	public Color GetColorForPowerColor(EPowerColor aColor)
	{
		// Any color not listed, such as NONE, stays white.
		Color returnColor = Color.white;
		switch(aColor)
		{
		case EPowerColor.RED:
			returnColor = Color.red;
			break;
		case EPowerColor.WHITE:
			returnColor = Color.white;
			break;
		case EPowerColor.BLUE:
			returnColor = Color.blue;
			break;
		case EPowerColor.YELLOW:
			returnColor = Color.yellow;
			break;
		case EPowerColor.GREEN:
			returnColor = Color.green;
			break;		
		}
		
		return returnColor;
	}
	
	public int CalculateDamageToReceive(HitData aHitData)
	{
		// While shielded, the result is 0 and ignores flat damage and modifiers.
		if(mAmountOfHitToShield.GetRealValue() > 0)
			return 0;	
		
		// Example: Damage 10 at capped multiplier 1.3 rounds to 13, then modifiers 3 and flat 2
		// give 18.
		int damageToReceive = Mathf.RoundToInt(aHitData.Damage * mReceivedDamageMultiplier.GetCappedValue());
		damageToReceive += (aHitData.GetTotalPowerColorDamageModifierForAllColor()) + mFlatDamageToReceive;
		
		return damageToReceive;
	}
	
	#endregion
	
	protected virtual void OnUpdateCrowdControlled()
	{
		if(mCrowdControlledInfo != null && mCrowdControlledInfo.BehaviourType != null)
		{
			mCrowdControlledInfo.Behavior.OnUpdate();
		}
	}
	#region Physic
	public float GetMoveSpeed()
	{
        // Both multipliers add as offsets from 1: global 1.5 and move 0.8 give 1 + 0.5 - 0.2 =
        // 1.3.
        return 1 + (mGlobalSpeedMultiplier.GetCappedValue() - 1) + (mMoveSpeedMultiplier.GetCappedValue() - 1);
	}
	#endregion

	#region Heal
	public void Heal(int aHealAmount)
	{
		// The int overload and the float overload pick different HealEffectData constructors, so
		// Heal(1) and Heal(1f) are different calls.
		Heal(new HealEffectData(aHealAmount));
	}
	public void Heal(float aHealPerc)
	{
		Heal(new HealEffectData(aHealPerc));
	}
	public void Heal(HealEffectData aHealData)
	{
		// AddStatusEffect returns null when immune to HealEffect or dead, and the heal is then
		// skipped silently.
		HealEffect healEffect = AddStatusEffect<HealEffect>();
		
		if(healEffect == null)
		{
			return;
		}
		
		aHealData.m_StatusClass = typeof(HealEffect);
		healEffect.Init(aHealData);
	}
	#endregion


	protected bool ProcessMiss(HitData aHitData)
	{
		bool hasMiss = false;
		// Rolls only for hits that can miss and have a hitter; the hitter rolls against this
		// character's miss chance.
		if(aHitData.CanMiss && aHitData.Hitter != null)
			hasMiss = aHitData.Hitter.IsMissingAttack(GetChanceToMiss());
		
		if(hasMiss)
		{
			string missString = "Miss";
			// "Miss" is white over knights and red over enemies, with a fixed 0.02 delay.
			Color missColor = IsKnight() ? Color.white : Color.red;
			CombatManager.Instance.ShowDamage(VisualReference.OverheadTransform.transform.position, missString, missColor, 0.02f);
		}
		
		return hasMiss;
	}
	
	public void KnockBack(Vector3 aDir, float aStrength)
	{
		EnemyController enemyController = GetComponent<EnemyController>();
        // Bosses ignore knockback entirely.
        if (enemyController != null && enemyController.IsBoss)
        {
            return;
        }

		// Normalized so aStrength alone sets the size of the velocity change, which
		// ForceMode.VelocityChange applies regardless of mass.
		aDir.Normalize();
		
		GetComponent<Rigidbody>().AddForce(aDir * aStrength, ForceMode.VelocityChange);
	}
	
	public bool IsMissingAttack(float aMissChanceToCheck)
	{
		bool hasMiss = false;
		
		// Random.Range over floats includes both ends, so a chance of 0 never misses and a chance
		// of 0.25 misses about a quarter of the time.
		float missRoll = UnityEngine.Random.Range(0f, 1f);
		if(missRoll < aMissChanceToCheck)
			hasMiss = true;
		
		return hasMiss;
	}
	#region Icons
	public void AddIcon(EFX aIcon, string aPoolGroupName = "CombatGeneric")
	{
		mIconLooper.AddIcon(aIcon, aPoolGroupName);
	}
	
	public void RemoveIcon(EFX aIcon, string aPoolGroupName = "CombatGeneric")
	{
		mIconLooper.RemoveIcon(aIcon, aPoolGroupName);
	}
	#endregion		
	#region Status
	public void AddChanceToMiss(float aMissChance)
	{
		mChanceToMiss.AddValue(aMissChance);
	}
	public void AddReceivedDamageMultiplier(float aPercentage)
	{
		mReceivedDamageMultiplier.AddValue(aPercentage);
	}
	public void AddFlatDamageToReceive(int aFlatDamage)
	{
		mFlatDamageToReceive += aFlatDamage;
	}
	public void AddShieldEffect(float aAmountOfHitToShield)
	{
		mAmountOfHitToShield.AddValue(aAmountOfHitToShield);
	}
	public void AddDealtDamageMultiplier(float aPercentage)
	{
		mDealtDamageMultiplier.AddValue(aPercentage);
	}
	public void AddFlatDamage(int aFlatDamage)
	{
		mFlatDamage += aFlatDamage;
	}
	
	/// <summary>
	/// Adds a recharge bonus. (curL = (curl * value))
	/// </summary>
	/// <param name="aRechargeMultiplier">Recharge multiplier.</param>
	public void AddRechargeBonus(float aRechargeMultiplier)
	{
		// Bonuses compound: a gain of 1 times 1.5 gives 1.5, and a second 1.5 gives 2.25.
		float curL = mNormalAttackGain.GetRealValue();
		curL *= aRechargeMultiplier;
		mNormalAttackGain.SetValue(curL);
	}
	
	/// <summary>
	/// Sets the recharge rate.
	/// </summary>
	/// <param name="aRechargeValue">Sets the recharge value</param>
	public void SetRechargeRate(float aRechargeValue)
	{
		// Overwrites the rate and discards any compounded bonus.
		mNormalAttackGain.SetValue(aRechargeValue);
	}
	public void ChangeMoveSpeed(float aSpeedToAdd)
	{
		// Additive change; drag and the animator "Speed" parameter then follow the new capped
		// value.
		mMoveSpeedMultiplier.AddValue(aSpeedToAdd);
		UpdateDrag();
		mAnimator.SetFloat("Speed", mMoveSpeedMultiplier.GetCappedValue());
	}
	
	public virtual void ChangeGlobalSpeed(float aSpeedMultiplier)
	{
		mGlobalSpeedMultiplier.AddValue(aSpeedMultiplier);
		
		UpdateDrag();
		
		mAnimator.speed = mGlobalSpeedMultiplier.GetCappedValue();
	}
	
	private void UpdateDrag()
	{
		// Example: initial drag 1 at move speed 1.3 gives 1.6; at speed 0.4 it gives -0.2, clamped
		// to 0.
		GetComponent<Rigidbody>().drag = Mathf.Max(0, mInitialDrag + ((GetMoveSpeed()-1)*2));
	}
	
	protected virtual void EndAllStatusEffect()
	{
		// Ends every StatusEffect component on this object.
		StatusEffect[] effects = gameObject.GetComponents<StatusEffect>();

		foreach(StatusEffect eff in effects)
			eff.EndEffect();
	}
	
	protected virtual void EndAllPowers()
	{
		// Skipped when no PowerActivationManager instance exists.
		if(MonoSingleton<PowerActivationManager>.IsInstantiated)
			MonoSingleton<PowerActivationManager>.Instance.CancelAllPower();
	}
	#endregion
	
	public bool HasCrowdControlLock(string aID)
	{
		return mCrowdControlInfoByID.ContainsKey(aID);
	}
	
	protected void ReleaseAllCrowdControls()
	{
		while(mCrowdControlledInfo != null)
		{
			// Releasing the current control may promote a queued one, so this repeats until no
			// control is current.
			ReleaseCrowdControl(mCrowdControlledInfo.ID);
		}
		
		// Iterates over a copy of the keys because ReleaseCrowdControl removes entries, and
		// changing a Dictionary while enumerating it throws.
		foreach(string aID in new List<string>(mCrowdControlInfoByID.Keys))
		{
			ReleaseCrowdControl(aID);
		}
	}
	
	public virtual void ReleaseCrowdControl(string aID)
	{
		CrowdControlledInfo info;
		// if the key is not in mCrowdControlledInfo then it's the current controlled info
		if(mCrowdControlInfoByID.TryGetValue(aID, out info))
		{
			// A queued control is dropped and its behaviour destroyed, and the current control is
			// left untouched.
			mCrowdControlInfoByID.Remove(aID);
			
			if(info.BehaviourType != null)
			{
				Destroy(info.Behavior);
			}
		}
		else if(mCrowdControlledInfo != null && mCrowdControlledInfo.ID == aID)
		{
			// remove it from the dictionnary because it's the current controlled info
			mCrowdControlInfoByID.Remove(aID);
			
			if(mCrowdControlledInfo.BehaviourType != null)
			{
				// Unsubscribed before OnInterrupted so the behaviour finishing cannot call back
				// into a release.
				mCrowdControlledInfo.Behavior.BehaviorDone -= OnCrowdControlBehaviorDone;
				mCrowdControlledInfo.Behavior.OnInterrupted();
				Destroy(mCrowdControlledInfo.Behavior);
			}
			
			// Cleared before IsCrowdControlled is checked, so only queued controls count.
			mCrowdControlledInfo = null;
			// see if there are still some crowds control locking
			if(!IsCrowdControlled())
			{
				if(IsDead())
				{
					GoKO();
				}
				else
				{
					GoIdle();
				}
			}
			else
			{
				// Picks the highest priority; because the test is >=, ties go to the entry met
				// later in the dictionary's enumeration.
				int priority = 0;
				string idOfCrowdToChange = string.Empty;
				
				CrowdControlledInfo info2Switch = null;
				foreach(KeyValuePair<string, CrowdControlledInfo> kvp in mCrowdControlInfoByID)
				{
					if((int)kvp.Value.Priority >= priority)
					{
						priority = (int)kvp.Value.Priority;
						info2Switch = kvp.Value;
						idOfCrowdToChange = kvp.Key;
					}
				}
				
				if(info2Switch != null)
				{
					// remove it from the control crowds
					mCrowdControlInfoByID.Remove(idOfCrowdToChange);
					// switch to the new crowd control
					GetCrowdControlled(info2Switch);
				}
			}
		}
	}
	
	protected virtual void Update()
	{
        if (m_IsPaused)
        {
            return;
        }

		if(mStateMachine != null)
			mStateMachine.SMUpdate();
	}
	
	void FixedUpdate()
	{
		if(mStateMachine != null)
			mStateMachine.SMFixedUpdate();
	}
	
	void LateUpdate()
	{
		if(mStateMachine != null)
			mStateMachine.SMLateUpdate();
	}
	
	public float GetChanceToMiss()
	{
		return mChanceToMiss.GetCappedValue();
	}
	public float GetDamageMultiplier()
	{
		return mDealtDamageMultiplier.GetCappedValue();
	}
	
	public virtual void OnEnterPool()
	{
		// Clears the cache so VisualReference looks the component up again after reuse from the
		// pool.
		m_VisualReference = null;
	}
	
	public virtual void OnExitPool()
	{
	}
	
	/// <summary>
	/// Raises the routine ended event.
	/// </summary>
	protected void DestinationReached()
	{
		if(OnDestinationReached != null)
		{
			OnDestinationReached();
		}
	}
	
	public virtual void DisablePhysics()
	{
		GetComponent<Rigidbody>().isKinematic = true;
		GetComponent<Rigidbody>().useGravity = false;
		GetComponent<Collider>().enabled = false;
	}
	
	public virtual void EnablePhysics()
	{
		GetComponent<Rigidbody>().isKinematic = false;
		GetComponent<Rigidbody>().useGravity = true;
		
		GetComponent<Collider>().enabled = true;
	}
	
	/// <summary>
	/// compare if we're on the same state a the enum param
	/// </summary>
	/// <param name='aState'>
	/// A state.
	/// </param>
	public bool CompareState(System.Enum aState)
	{
		return mStateMachine.CompareState(aState);
	}
	
	public void SetLocalScale(Vector3 aScale)
	{
		// Scale changes are ignored while shield charges remain.
		if(mAmountOfHitToShield.GetRealValue() > 0)
			return;	
		
		transform.localScale = aScale;
	}
	
	
	private IEnumerator WaitingTimeImmuneIcon(float aWaitingTime)
	{
		yield return new WaitForSeconds(aWaitingTime);
		
		RemoveIcon(EFX.IMMUNE_ICON, "CombatGeneric");
	}
	
	private bool IsControlledByPower(CrowdControlledInfo aInfo)
	{
		// Resets the hit color to NONE, then sets it to YELLOW only for a tornado control.
		m_HitPowerColor = EPowerColor.NONE;
		bool bIsPower = false;
		if(aInfo.Priority == ECrowdControlPriority.TRAPPED_IN_TORNADO)
		{
			bIsPower = true;
			m_HitPowerColor = EPowerColor.YELLOW;
		}

		return bIsPower;
	}
	
	public virtual void GetCrowdControlled(CrowdControlledInfo aInfo)
	{		
		// An immune or shielded character gets no state change, only the immune icon for 1.5
		// seconds.
		if(IsImmuneToStatusEffect || mAmountOfHitToShield.GetRealValue() > 0)
		{
			AddIcon(EFX.IMMUNE_ICON, "CombatGeneric");
			StartCoroutine(WaitingTimeImmuneIcon(1.5f));
			return;
		}
		
        //always change to the new state so the effect is reapplied
        System.Enum stateToEnter = IsKnight() ? (System.Enum)KNIGHT_STATE.CROWD_CONTROLLED : (System.Enum)ENEMY_STATE.CROWD_CONTROLLED;

		// The state changes before the priority decision, so even a queued lower-priority control
		// puts the character in the CROWD_CONTROLLED state.
		ChangeState(stateToEnter);
  
		// Only a strictly higher priority preempts; the old control goes back into the queue with
		// its behaviour unsubscribed and interrupted but not destroyed.
		if(mCrowdControlledInfo == null || aInfo.Priority > mCrowdControlledInfo.Priority)
		{
			if(mCrowdControlledInfo != null)
			{
				mCrowdControlInfoByID[mCrowdControlledInfo.ID] = mCrowdControlledInfo;
				
				if(mCrowdControlledInfo.BehaviourType != null)
				{
					mCrowdControlledInfo.Behavior.BehaviorDone -= OnCrowdControlBehaviorDone;
					mCrowdControlledInfo.Behavior.OnInterrupted();
				}
			}
			
			mCrowdControlledInfo = aInfo;
			
			if(aInfo.BehaviourType != null)
			{
				// Adds the behaviour component by type, subscribes its completion and starts it
				// with the control's parameters.
				mCrowdControlledInfo.Behavior = gameObject.AddComponent(aInfo.BehaviourType) as CrowdControledBehaviour;
				mCrowdControlledInfo.Behavior.BehaviorDone += OnCrowdControlBehaviorDone;
				mCrowdControlledInfo.Behavior.OnEnter(aInfo.Params);
			}
		}
		// info is not null but the priority is lower
		else if(mCrowdControlledInfo != null && aInfo.ID != mCrowdControlledInfo.ID)
		{
			// Lower or equal priority with another ID is queued, replacing any entry with the same
			// ID.
			mCrowdControlInfoByID[aInfo.ID] = aInfo;
		}
		// info is null so it's the first one, or the current ID is reapplied
		else
		{
			if(mCrowdControlledInfo != null && mCrowdControlledInfo.BehaviourType != null)
			{
				mCrowdControlledInfo.Behavior.BehaviorDone -= OnCrowdControlBehaviorDone;
				mCrowdControlledInfo.Behavior.OnInterrupted();
				Destroy(mCrowdControlledInfo.Behavior);
			}
			
			mCrowdControlledInfo = aInfo;
			
			if(aInfo.BehaviourType != null)
			{
				mCrowdControlledInfo.Behavior = gameObject.AddComponent(aInfo.BehaviourType) as CrowdControledBehaviour;
				mCrowdControlledInfo.Behavior.BehaviorDone += OnCrowdControlBehaviorDone;
				mCrowdControlledInfo.Behavior.OnEnter(aInfo.Params);
			}
		}
	}
	
	protected void OnCrowdControlBehaviorDone()
	{
		// Always releases the current control, the only one whose behaviour is subscribed.
		ReleaseCrowdControl(mCrowdControlledInfo.ID);
	}
	
	public bool IsCrowdControlled()
	{
		return mCrowdControlledInfo != null || mCrowdControlInfoByID.Count != 0;
	}

	public T AddStatusEffect<T>(bool aBypassImmunity = false)where T : StatusEffect
	{
		// A bypass skips the immunity checks but not the death check.
		if((!IsImmuneToStatusEffect && !IsImmune(typeof(T))) || aBypassImmunity)
		{
			if(!IsDead())
			{
				return gameObject.AddComponent(typeof(T)) as T;
			}
		}

		return null;
	}
	
	public bool IsImmune(System.Type aStatus)
	{
		if(IsImmuneToStatusEffect)
		{
			return true;
		}
		
		return mStatusImmunity.ContainsKey(aStatus);
	}
	
	public void GetImmuneTo(System.Type aStatus, string aLock)
	{
		DictionaryLock dicLockImunity;
		// The first lock for a status type creates its lock set.
		if(mStatusImmunity.TryGetValue(aStatus, out dicLockImunity))
		{
			dicLockImunity.AddLock(aLock);
		}
		else
		{
			dicLockImunity = new DictionaryLock();
			mStatusImmunity[aStatus] = dicLockImunity;
			dicLockImunity.AddLock(aLock);
		}
	}
	
	public void StopImmunity(System.Type aStatus, string aLock)
	{
		// Must only be called for a type registered through GetImmuneTo, since the dictionary
		// indexer throws for a missing key.
		DictionaryLock dicLockImunity = mStatusImmunity[aStatus];
		dicLockImunity.RemoveLock(aLock);
		if(!dicLockImunity.IsLocked())
		{
			dicLockImunity.Dispose();
			mStatusImmunity.Remove(aStatus);
		}
	}

	/// <summary>
	/// Adds the weapon hit FX if the power matches its weapon power color
	/// </summary>
	/// <param name="aHitFX">The hit FX data</param>
	/// <param name="aHitFXPoolName">The name of the FX pool that will be used to instantiate the FX</param>
	public void AddWeaponHitPowerFX(FrimaEngine.RData aHitFX, string aHitFXPoolName)
	{
		m_WeaponHitPowerFX = aHitFX;
		m_WeaponHitPowerFXPoolName = aHitFXPoolName;
	}

	/// <summary>
	/// Remove the weapon hit power FX. It will not remove it if the it has been already applied to the HitData
	/// </summary>
	public void RemoveWeaponHitPowerFX()
	{
		m_WeaponHitPowerFX = null;
		m_WeaponHitPowerFXPoolName = string.Empty;
	}

	public string WeaponHitPowerFXPoolName{get{return m_WeaponHitPowerFXPoolName;}}

	public FrimaEngine.RData WeaponHitPowerFX{get{return m_WeaponHitPowerFX;}}
	
	
	protected Vector3 GetScreenCenterPos()
	{
		// The combat zone centre is flattened to y = 0, then clamped to the nearest arena position
		// for this collider.
		Vector3 startPos = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.transform.position;
		
		startPos.y = 0;
		startPos = CombatManager.Instance.GetClosestPositionInArenaForObject(GetComponent<Collider>(), startPos);
		
		return startPos;
	}
	[SerializeField]
	private CharacterStats m_FinalStats = new CharacterStats();
	public CharacterStats Stats{get{return m_FinalStats;}}

	public int MaxHP
    {
        get
        {
            return Stats.MaxHP;
        }
        set
        {
            Stats.MaxHP = value;
        }
	}
	public int HP
	{
		get
		{
			return mHP;
		}
		set
		{
			// Example: with MaxHP 100, setting 130 stores 100 and setting -5 stores 0.
			value = Mathf.Clamp(value, 0, MaxHP);
			mHP = value;
			
			if(HPChanged != null)
				HPChanged();
		}
	}
	 
	
	public virtual void GoKO()
	{
		if(DeathReached != null)
			DeathReached(this);
	}
	
	public void FreezeRotationY(bool aIsFrozen)
	{
		if(aIsFrozen)
		{
			
			// X and Z rotation are always frozen; only Y is toggled.
			GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationY 
				| RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
		}
		else
		{
			GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX 
				| RigidbodyConstraints.FreezeRotationZ;
		}
	}
	

	
	public virtual void SetPaused(bool aValue)
	{
		m_IsPaused = aValue;
	}
	



	public Animator GetAnimator(){return mAnimator;}
	
	public CharacterVisualReference VisualReference
	{
		get
		{
			// Looked up lazily, then cached until the object enters the pool.
			if(m_VisualReference == null)
			{
				m_VisualReference = gameObject.GetComponent<CharacterVisualReference>();
			}

			return m_VisualReference;
		}
	}
	
	public float GetRechargeRate()
	{
		return mNormalAttackGain.GetRealValue();
	}
	
	
	public CrowdControlledInfo CrowdControlledInfo{get{return mCrowdControlledInfo;}}
}
