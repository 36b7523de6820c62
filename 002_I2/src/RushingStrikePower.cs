using UnityEngine;
using System.Collections;
using FrimaEngine;

// --------------------------------------------------------
// Rushing Strike Power - On activation, the player dashes towards the closest enemy or
// towards the Row direction and hits the enemies encountered.
// --------------------------------------------------------

public class RushingStrikePower : Power
{	
	const string RUSHING_ACTIVATED_ID = "RushingActivated";
    const string RUSHING_STRIKE_SFX_LINKAGE = "Power_RushingStrike";

	//For fail safe
	private const float FAIL_SAFE_TIMER = 3f;


	private RushingStrikeData mTypedPowerData;

	//Controller
	CharacterController m_NearestEnemy = null;
	GameObject			m_Trail;
	
	//Direction
	Vector3                      m_StartingPos;
	Vector3				  m_toReachPos;
	
	// Rigidbody
	Rigidbody			  m_rigidBody;
		
	// Collider stuff
	RushingStrikeTrigger                m_rushingTrigger;
    GameObject                          m_TriggerRef;

	StatusEffect        m_Effect;
	private float m_LastDeltaTime;

	float m_RushingTimer;

	public RushingStrikePower():base()
	{
	}
	
	/// <summary>
	/// Loads the typed data, then hands UnleashPower to CastPower as its callback; nothing past
	/// setup runs here.
	/// </summary>
	public override void Cast()
	{

        mTypedPowerData = PowerUtil.GetPowerData(EPower.RUSHING_STRIKE) as RushingStrikeData;
		SetPowerData(mTypedPowerData);

		mCaster.CastPower(EPower.RUSHING_STRIKE,UnleashPower);
        //Play anim End callback will handle the rest ...
    }

	public override void UnleashPower()
	{
		base.UnleashPower();
		// Sentinel meaning the time scale has not been changed yet, so ManagePowerDone restores
		// Time.timeScale only if the coroutine reached the slow-motion step.
		m_LastDeltaTime = float.MinValue;

		// The id "Rushing" must match the ReleaseCrowdControl call in ManagePowerDone, or the
		// caster stays crowd-controlled.
		mCaster.GetCrowdControlled(new CrowdControlledInfo("Rushing", null, ECrowdControlPriority.MIN,null));

		// Started by name, so the string must match the RushingActivated method name. Stopping
		// first keeps a single rush running if the power is unleashed again.
		StopCoroutine(RUSHING_ACTIVATED_ID);
		StartCoroutine(RUSHING_ACTIVATED_ID);
	}

    public IEnumerator RushingActivated()
	{
		// Applied before the focus phase so the caster cannot be hurt during slow motion or the
		// dash. It has no duration and is ended only in ManagePowerDone.
		SetInvulnarableEffect();
		
		//decalared as 2D bcause the sfx releated to the player remains on this abstraction
        GameAudioManager.Instance.Play2DPowerSfx(RUSHING_STRIKE_SFX_LINKAGE,1f);
		
		m_rigidBody = mCaster.GetComponent<Rigidbody>();
		
		//Visual when player is focused
		FXManager.Instance.PlayFX(mTypedPowerData.m_ChargeFX, mCaster.transform.position, Vector3.zero, 0.24f, "Power", 0.2f, false);

		m_NearestEnemy = CombatEnemyUtil.GetClosestEnemy(mCaster.transform.position);

		if(m_NearestEnemy != null)
		{
			mCaster.transform.LookAt(m_NearestEnemy.transform.position);
		}
		else
		{
			mCaster.transform.eulerAngles = new Vector3(0, 270.0f, 0);
		}

	
		mCaster.AddGlowEffect(true,0.2f,	Color.white,-1);
		
		// SLOW motion
		m_LastDeltaTime  = Time.timeScale;
		Time.timeScale = 0.2f;
		
		float time = 0;
		
		// Time.deltaTime is scaled, so 0.25 scaled seconds at a 0.2 time scale lasts about 1.25
		// real seconds.
		while(time < 0.25f)
		{	
			time+=Time.deltaTime;
			yield return null;
		}
	
		// Resets to 1 here. The value saved in m_LastDeltaTime is applied again when the power
		// ends.
		Time.timeScale = 1f;
		
		//New trigger
		m_TriggerRef = FXManager.Instance.PlayFX(mTypedPowerData.m_RushingTrigger, 0, "Power").gameObject;
		m_rushingTrigger = m_TriggerRef.GetComponent<RushingStrikeTrigger>();
		// to set up the correct values
		m_rushingTrigger.gameObject.SetActive(false);
		m_rushingTrigger.transform.parent = mCaster.transform;
		m_rushingTrigger.transform.localPosition = Vector3.zero;
		m_rushingTrigger.transform.forward = mCaster.VisualReference.m_VisualParent.transform.forward;
		m_rushingTrigger.gameObject.SetActive(true);
		
		Vector3 trailPos = m_rushingTrigger.transform.forward.normalized;
		
		// Trail
		m_Trail = FXManager.Instance.PlayFX(mTypedPowerData.m_TrailFX, Vector3.zero, trailPos, 1f, "Power").gameObject;
		m_Trail.transform.parent = mCaster.VisualReference.m_VisualParent;
		m_Trail.transform.localPosition = Vector3.zero; 
		
		// *******   PATH CALCULATION ******	
		
		//Reset positions ...
		m_StartingPos = mCaster.transform.position;
		// With a yaw of 270 the caster faces -X, so this point lies m_MaxRange ahead in the row
		// direction.
		m_toReachPos = new Vector3(m_StartingPos.x - mTypedPowerData.m_MaxRange,  m_StartingPos.y, m_StartingPos.z);
		
		if(m_NearestEnemy != null)
		{
			//Reset data ...
			m_rushingTrigger.transform.forward = mCaster.VisualReference.m_VisualParent.transform.forward;
			// Normalized so the impulse depends only on m_RushSpeed, not on the distance to the
			// enemy.
			m_toReachPos = m_NearestEnemy.transform.position - mCaster.transform.position;
			
			//nomalized dor speed;
			m_toReachPos = m_toReachPos.normalized;
			
			int damage = 0;
			
			//retrieve the attackPower ...
			damage = GetDamage(mCaster.GetComponent<KnightController>().ComputeMeleeHitDamage(false,true, false, m_NearestEnemy.Stats.Defense), mTypedPowerData.m_DecimalPercentDamage);
			
			// The cast truncates: damage 200, modifier 1.5 and flat 50 give (int)(300 + 50) = 350.
			HitData aDataHit = new HitData( (int)(damage * mTypedPowerData.m_AttackPercentModifierBoss + mTypedPowerData.m_FlatBaseDamage),mCaster, EPowerColor.RED);
			
			m_rushingTrigger.Init(aDataHit, mTypedPowerData.m_ImpactFX);
		}
		else
		{
			//No data are provided so we just handle enemies that are encounter.
			m_rushingTrigger.Init(null, mTypedPowerData.m_ImpactFX);
		}
		
        
        FXManager.Instance.PlayFX(mTypedPowerData.m_VortexFX, mCaster.transform.position, mCaster.transform.forward, 3f,"Power");
		
		// These are global physics settings, so every object on these layers passes through the
		// other layer until ManagePowerDone clears them.
		if (!Physics.GetIgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.ENEMY))
		{
			Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.ENEMY, true);
		}
        if (!Physics.GetIgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.PROJECTILE))
        {
            Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.PROJECTILE, true);
        }
		
		m_RushingTimer = 0.0f;

		if(m_NearestEnemy != null)
		{
			RushTowardEnemy();			
		}
		else
		{
			RushToShowOff();
		}
	}
	


	/// <summary>
	/// Zeroing velocity first makes the dash speed m_RushSpeed / mass whatever the prior motion;
	/// RushSpeed 40 with mass 2 gives 20 units per second.
	/// </summary>
	private void RushTowardEnemy()
	{
		// Reset velo
		ResetVelocity();
		
		// Then rush toward enemy
		m_rigidBody.AddForce(m_toReachPos * mTypedPowerData.m_RushSpeed , ForceMode.Impulse);
	}
	
	//Just for show off and rush in the row direction by default
	private void RushToShowOff()
	{
		mCaster.transform.eulerAngles = new Vector3(0, 270.0f, 0);
		
		ResetVelocity();
		
		// Then rush in the row direction
		m_rigidBody.AddForce(mCaster.transform.forward * mTypedPowerData.m_RushSpeed , ForceMode.Impulse);
	}
	
	//Player is invulnrable here and so can't die during the motion of rushing
	private void SetInvulnarableEffect()
	{
		m_Effect = mCaster.AddStatusEffect<InvincibilityEffect>();
		
		if(m_Effect != null)
		{
			StatusEffectData statusEffectData= new StatusEffectData();
			// No timed end; the effect lasts until EndEffect in ManagePowerDone.
			statusEffectData.m_Duration = -1;
			statusEffectData.m_StatusClass = typeof(InvincibilityEffect);
			m_Effect.Init(statusEffectData);
		}
	}
	
	private void ResetVelocity()
	{
		m_rigidBody.velocity = Vector3.zero;
		m_rigidBody.angularVelocity = Vector3.zero;
	}
	
	
	/// <summary>
	/// Coroutines stop first so RushingActivated cannot reapply slow motion or the layer ignores
	/// after they are restored below.
	/// </summary>
	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		base.ManagePowerDone(a_IsPowerCanceled);
		
		//Wtih only coroutine, we are more ensure to stop it all.
		StopAllCoroutines();

		// Restore the time scale
		if(m_LastDeltaTime != float.MinValue)
		{
			Time.timeScale= m_LastDeltaTime;
		}
		
		// Restore layer collisions
		if (Physics.GetIgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.ENEMY))
		{
        	Physics.IgnoreLayerCollision(LayerConstants.KNIGHT,LayerConstants.ENEMY, false);
		}
		
        if (Physics.GetIgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.PROJECTILE))
        {
            Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.PROJECTILE, false);
        }
		//Reset velo
		if(m_rigidBody !=null)
		{
			ResetVelocity();
			// Cleared so a repeated call skips the velocity reset.
			m_rigidBody = null;
		}		

		if(m_TriggerRef != null)
		{
            FXManager.Instance.AddToPool(m_TriggerRef,"Power");
            // Nulled so a second call cannot return the same trigger to the pool twice.
            m_TriggerRef = null;
		}
		
		if(m_Effect != null)
		{
			m_Effect.EndEffect();
			m_Effect = null;
		}

        //NEVER MISS THAT
        if (mCaster != null)
        {
            mCaster.ReleaseCrowdControl("Rushing");
        }

        // Called last, after time scale, collisions, invincibility and crowd control are restored.
        OnPowerDone();


		
	}
}
