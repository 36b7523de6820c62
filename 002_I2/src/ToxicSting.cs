/*
 * Drives the toxic sting scorpion as a timed state machine. Init, called by ToxicStingPower,
 * stores the data and caster and arms the machine. Update counts mTimer down and only steps once
 * it reaches zero. The steps run from activation through a spawn FX to the scorpion unburrowing,
 * then walking, then disappearing. While walking, the scorpion finds the closest enemy, moves
 * toward it, and starts an attack animation within range. Damage, poison and slow are applied in
 * OnDamage, and OnPowerDeactivated pools the spawn FX when the power ends.
 */
using FrimaEngine;
using UnityEngine;
using System.Collections;
public class ToxicSting : MonoBehaviour
{
	private enum ToxicStingPowerState
	{
		NONE,
		INIT,
		ACTIVATE,
		SPAWN,
		SCORPION_APPEAR,
		SCORPION_WALK,
		SCORPION_ATTACK,
		SCORPION_DISAPPEAR,
		END
	}

	public GameObject m_FireScorpion;
	public SkinnedMeshRenderer m_ScorpionRenderer;

	private ToxicStingData mData;

	private CharacterController mCaster;

	private GameObject mSpawnFX;

	private GameObject mActivateOutFX;

	/// <summary>
	/// Countdown that holds the current state until it reaches zero.
	/// </summary>
	private float mTimer;

	/// <summary>
	/// The walk phase lasts this long: it starts at the power duration minus two seconds and is
	/// reduced only while walking.
	/// </summary>
	private float mDisappearTimer;

	private ToxicSting.ToxicStingPowerState mState;

	private Vector3 mSpawnPosition;

	private bool mIsInitialized;

	private Animator m_Animator;

	private GameObject m_GlowFX;

	private CharacterController mEnemyToAttack;

	/// <summary>
	/// Set when the attack trigger fires and cleared by OnEndOfAttack, so one attack animation
	/// plays at a time.
	/// </summary>
	private bool mIsAttacking;

	public ToxicSting()
	{
	}

	public void Init(ToxicStingPower aPower)
	{
		this.mData = aPower.TypedPowerData;
		this.mCaster = aPower.Caster;
		this.mTimer =aPower.TypedPowerData.ActivateTimer;
		this.mSpawnPosition = this.mCaster.VisualReference.m_VisualParent.transform.position + this.mData.SpawnLocalPos;
		this.mState = ToxicSting.ToxicStingPowerState.INIT;
		// This overwrites the activate timer set above, so INIT advances on the first Update.
		this.mTimer = 0f;
		// Example: a 12-second duration gives 10 seconds of walking.
		this.mDisappearTimer = aPower.GetDuration() - 2f;
		this.mIsInitialized = true;
		this.mIsAttacking = false;
		m_FireScorpion.SetActive(false);
		m_Animator= gameObject.GetComponent<Animator>();
		// The dissolve property starts at 1 on the scorpion material.
		m_ScorpionRenderer.material.SetFloat("_Dissolve", 1f);
	}

	private void Update()
	{
		if (!mIsInitialized)
		{
			return;
		}
		mTimer -= Time.deltaTime;
		// mTimer keeps decreasing below zero during the walk, so this gate stays open once the
		// walking state is reached.
		if (mTimer > 0f)
		{
			return;
		}

		switch (mState)
		{
			case ToxicSting.ToxicStingPowerState.INIT:
				mState = ToxicSting.ToxicStingPowerState.ACTIVATE;
				break;
			// INIT and ACTIVATE each take one frame, and then the activate timer delays the spawn.
			// The default is 2 seconds.
			case ToxicSting.ToxicStingPowerState.ACTIVATE:
				mTimer = mData.ActivateTimer;
				mState = ToxicSting.ToxicStingPowerState.SPAWN;
				break;
			case ToxicSting.ToxicStingPowerState.SPAWN:
				// The spawn point is read again here because the caster may have moved since Init.
				mSpawnPosition = mCaster.VisualReference.m_VisualParent.transform.position + mData.SpawnLocalPos;
				mSpawnFX = MonoSingleton<FXManager>.Instance.PlayFX(mData.SpawnFX, mSpawnPosition, Vector3.forward, 0f, "Power", -1f, false).gameObject;
				mTimer = mData.ScorpionAppearTimer;
				mState = ToxicSting.ToxicStingPowerState.SCORPION_APPEAR;
				break;
			case ToxicSting.ToxicStingPowerState.SCORPION_APPEAR:
				MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("ToxicSting_Unburrow", 1f, 0f, 0f);
				m_Animator.SetTrigger("Unburrow");
				mTimer = this.mData.WaitGoAttackTimer;
				m_FireScorpion.SetActive(true);
				m_FireScorpion.transform.position = mSpawnPosition;
				// The glow lasts the whole walk and starts fading two seconds before it ends.
				// Example: 10 seconds of walking fades from 8.
				m_GlowFX = MonoSingleton<FXManager>.Instance.PlayFX(this.mData.GlowFX, m_FireScorpion.transform.position, Vector3.zero, this.mDisappearTimer, "Power", this.mDisappearTimer - 2f, false).gameObject;
				m_GlowFX.transform.parent = m_FireScorpion.transform;
				mState = ToxicSting.ToxicStingPowerState.SCORPION_WALK;
				break;
			case ToxicSting.ToxicStingPowerState.SCORPION_WALK:
				// Walking repeats every frame until GoToAttack switches to the disappear state.
				GoToAttack();
				mDisappearTimer -= Time.deltaTime;
				break;
			// After the disappear sound, the state becomes END, which has no case, so Update does
			// nothing more.
			case ToxicSting.ToxicStingPowerState.SCORPION_DISAPPEAR:
				MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("ToxicSting_Disappear", 1f, 0f, 0f);
				mState = ToxicSting.ToxicStingPowerState.END;
				break;
		}
	}

	private void LookForEnemy()
	{
		// No enemy may be found. The reference is then null and the next frame searches again.
		this.mEnemyToAttack = CombatEnemyUtil.GetClosestEnemy(base.transform.position, null);
	}

	private IEnumerator ActivateScorpionAfter(float aDelay)
	{
		yield return new WaitForSeconds(aDelay);
		this.m_FireScorpion.SetActive(true);
	}

	private void GoToAttack()
	{
		// When the walk time runs out, the scorpion stops hunting and disappears.
		if (this.mDisappearTimer > 0f)
		{
			// A dead or missing target sends the scorpion back to searching, with the find flag
			// cleared in the animator.
			if (this.mEnemyToAttack != null && !this.mEnemyToAttack.IsDead())
			{
				this.m_Animator.SetBool("OnFindEnemy", true);
				this.MoveToEnemy();
			}
			else
			{
				this.m_Animator.SetBool("OnFindEnemy", false);
				this.LookForEnemy();
			}
		}
		else
		{
			this.mState = ToxicSting.ToxicStingPowerState.SCORPION_DISAPPEAR;
		}
	}

	private void MoveToEnemy()
	{
		// Outside attack range, it faces the enemy and steps toward it. Example: a move speed of 5
		// and a 0.02-second frame move it 0.1 units.
		if (Vector3.Distance(this.m_FireScorpion.transform.position, this.mEnemyToAttack.transform.position) > this.mData.AttackDistance)
		{
			this.m_FireScorpion.transform.forward = this.mEnemyToAttack.transform.position - this.m_FireScorpion.transform.position;
			this.m_FireScorpion.transform.position = Vector3.MoveTowards(this.m_FireScorpion.transform.position, this.mEnemyToAttack.transform.position, this.mData.MoveSpeed * Time.deltaTime);
			return;
		}
		// Within range, the attack trigger fires once and stays locked until OnEndOfAttack clears
		// the flag.
		if (!this.mIsAttacking)
		{
			this.m_Animator.SetTrigger("OnAttack");
			this.mIsAttacking = true;
		}
	}

	public void PlayAttackSFX()
	{
		MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("ToxicSting_Strike", 1f, 0f, 0f);
	}

	public void OnEndOfAttack()
	{
		this.mIsAttacking = false;
	}

	/// <summary>
	/// Nothing in this class calls this method.
	/// </summary>
	private void OnDamage()
	{
		if (this.mEnemyToAttack != null && !this.mEnemyToAttack.IsDead())
		{
			int num = PowerUtil.GetDamage(this.mData.HitFlatDamage, this.mData.HitPercentDamage, this.mData.PowerColor);
			// The hit has no attacker, and it uses the power pool for its FX.
			HitData hitData = new HitData(num, null, this.mData.PowerColor);
			hitData.FxPoolName = "Power";
			this.mEnemyToAttack.ReceiveHit(hitData);
			PoisonEffect poisonEffect = this.mEnemyToAttack.GetComponent<PoisonEffect>();
			// An enemy that is already poisoned only has its poison reset. The method returns
			// early, so the slow is not applied again.
			if (poisonEffect != null)
			{
				poisonEffect.Reset();
				return;
			}
			poisonEffect = this.mEnemyToAttack.AddStatusEffect<PoisonEffect>(false);
			if (poisonEffect != null)
			{
				PoisonStatusData poisonStatusData = new PoisonStatusData();
				poisonStatusData.HitFrequency = this.mData.PoisonFrequency;
				// The poison duration is scaled by power color, but the slow below uses the raw
				// PoisonDuration.
				poisonStatusData.m_Duration = PowerUtil.GetDuration(this.mData.PoisonDuration, this.mData.PowerColor);
				poisonStatusData.DamagePerHit = PowerUtil.GetDamage(this.mData.PoisonFlatDamage, this.mData.PoisonRatioDamage, this.mData.PowerColor);
				poisonEffect.Init(poisonStatusData);
			}
			ChangeMoveSpeedEffect changeMoveSpeedEffect = this.mEnemyToAttack.AddStatusEffect<ChangeMoveSpeedEffect>(false);
			if (changeMoveSpeedEffect != null)
			{
				ChangeMoveSpeedEffectData changeMoveSpeedEffectData = new ChangeMoveSpeedEffectData();
				// The speed multiplier is taken straight from the data, which defaults to -0.1.
				changeMoveSpeedEffectData.SpeedMultiplier = this.mData.SpeedModifierAttackPowerPercent;
				changeMoveSpeedEffectData.m_Duration = this.mData.PoisonDuration;
				changeMoveSpeedEffectData.m_StatusClass = typeof(ChangeMoveSpeedEffect);
				changeMoveSpeedEffect.Init(changeMoveSpeedEffectData);
			}
		}
	}

	public void OnPowerDeactivated()
	{
		MonoSingleton<FXManager>.Instance.AddToPool(mSpawnFX, "Power");
		mSpawnFX = null;
	}
}
