/*
 * Casts Iron Hair. UnleashPower subscribes to the caster's hit events, starts a looping sound,
 * plays an activation FX and a hair FX attached to the caster, schedules the hair outro and adds a
 * received-damage reduction status. While the power is active, each hit from a living hitter sends
 * back damage derived from what the caster would take. ManagePowerDone stops the loop,
 * unsubscribes both handlers and finishes the power, so the subscription and this cleanup must
 * stay paired.
 */
using UnityEngine;
using FrimaEngine;
using System.Collections;

public class IronHairPower : Power
{
	private IronHairData mTypedPowerData;
	
    private IronHairSequence m_IronHairSequence;
    private PlayingFX m_ActivateFX;
    private PlayingFX m_IronHairFX;
    
	public IronHairPower() : base() {}

	public override void Cast()
	{
        mTypedPowerData = PowerUtil.GetPowerData(EPower.IRON_HAIR) as IronHairData;
	    SetPowerData(mTypedPowerData);

        mCaster.CastPower(EPower.IRON_HAIR, UnleashPower, null);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();

        // These handlers stay attached until ManagePowerDone removes them.
        mCaster.OnReceiveHit += OnReceiveHit;
        mCaster.OnHitEnemy += OnHitEnemy;
		
		MonoSingleton<AudioManager>.Instance.PlaySound("IronHair_Loop_SFX", 1f, 0f, 0f);
		// The FX lifetime is the duration plus the particle fade wait; parenting it on the next
		// line makes it follow the caster.
		m_ActivateFX = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_ActivateFX, mCaster.transform.position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, "Power", GetDuration());
		m_ActivateFX.gameObject.transform.SetParent(mCaster.transform);
		m_IronHairFX = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_IronHairFX, mCaster.GetVisorBone().position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, "Power");

		m_IronHairSequence = m_IronHairFX.gameObject.GetComponent<IronHairSequence>();

        // Parented to the visor bone with zeroed local position and rotation, so the hair sits
        // exactly on the bone.
        m_IronHairSequence.gameObject.transform.SetParent(mCaster.GetVisorBone());
        m_IronHairSequence.gameObject.transform.localPosition = Vector3.zero;
        m_IronHairSequence.gameObject.transform.localEulerAngles = Vector3.zero;

		m_IronHairSequence.Init(mCaster);
		
		StartCoroutine(PlayOutro());
		DoPowerEffet();
	}


    private void OnHitEnemy(GameObject aEnemy, int aDamage)
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("Hit_SFX", mCaster.transform, 1, 500, 1);
    }

	private IEnumerator PlayOutro()
	{
		// Starts the outro 2 seconds before the duration ends; a duration under 2 seconds plays it
		// almost at once.
		yield return new WaitForSeconds(GetDuration() - 2f);
		m_IronHairSequence.PlayOutSequence();
	}

    private void OnReceiveHit(HitData aHitData)
    {
		if(aHitData.Hitter != null && !aHitData.Hitter.IsDead())
		{			
			float lReceivedDamage = mCaster.CalculateDamageToReceive(aHitData);
			// Feeds the damage the caster would take in as the flat base, with
			// m_AttackPowerPercentToReturn (default 1.25); the result hits the attacker in the
			// power's color.
			int lDamageDealt = GetDamage((int)lReceivedDamage, mTypedPowerData.m_AttackPowerPercentToReturn);
			HitData lHit = new HitData(lDamageDealt, aHitData.Hitter, mTypedPowerData.PowerColor);
			lHit.HitSoundName = "Hit_SFX";
			aHitData.Hitter.ReceiveHit(lHit);
		}
    }

    private void DoPowerEffet() 
    {
        ReceivedDamageModifierEffect effect = mCaster.AddStatusEffect<ReceivedDamageModifierEffect>(false);
        if (effect != null) 
        {
            ReceivedDamageModifierEffectData modifierEffectData = new ReceivedDamageModifierEffectData();
            // The multiplier is negated, so the default 0.25 is passed as -0.25.
            modifierEffectData.DamageReduction = GetEffect(-mTypedPowerData.m_DefenceMultiplier);
            modifierEffectData.m_Duration = GetDuration();
            modifierEffectData.m_StatusClass = typeof(ReceivedDamageModifierEffect);
            
            effect.Init(modifierEffectData);
        }
    }

  	protected override void ManagePowerDone(bool a_IsEndPower = false)
	{ 
		MonoSingleton<AudioManager>.Instance.StopSound("IronHair_Loop_SFX", 2f);
		
		mCaster.OnReceiveHit -= OnReceiveHit;
        mCaster.OnHitEnemy -= OnHitEnemy;

		base.ManagePowerDone(a_IsEndPower);
		OnPowerDone();
    }

    protected override string[] CreateSfxLinkageList()
    { 
        return new string[] {}; 
    }  
}
