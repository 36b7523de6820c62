/*
 * Base component for a castable power. A subclass's Cast loads its data. UnleashPower subscribes
 * to the activation manager's duration-done and canceled events and to the audio manager's
 * sfx-mute event. Power events carry a power id and are ignored unless it matches
 * mPowerData.PowerID; matching ones route into ManagePowerDone, which subclasses override to clean
 * up, typically ending in OnPowerDone to destroy the component. SetCaster and SetPowerData must
 * run first, since these paths read mCaster and mPowerData. The Get helpers scale raw values
 * through PowerUtil by the power's color.
 */
using UnityEngine;

using FrimaEngine;

public abstract class Power : UnityBehaviour {
	protected KnightController mCaster;
	protected PowerData mPowerData;
    
    private bool m_AlreadyFade = false;

    // Sound Volume Management
    protected string[] mSfxLinkageList;

	public abstract void Cast();

    protected override void OnDestroy()
    {
        // Unsubscribing here also covers the handlers that ManagePowerDone leaves attached when a
        // power ends by duration rather than by cancel.
        MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone -= OnPowerDurationDone;
        MonoSingleton<PowerActivationManager>.Instance.PowerCanceled -= OnPowerCanceled;
        MonoSingleton<GameAudioManager>.Instance.OnPowerSfxMuted -= OnPowerSfxMuted;

        base.OnDestroy();
    }

    public virtual void UnleashPower()
    {
        MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone += OnPowerDurationDone;
        MonoSingleton<PowerActivationManager>.Instance.PowerCanceled += OnPowerCanceled;
        MonoSingleton<GameAudioManager>.Instance.OnPowerSfxMuted += OnPowerSfxMuted;
    }

    void OnPowerCanceled(EPower a_Power)
    {
        if(mPowerData.PowerID == a_Power)
        {
            ManagePowerDone(true);
        }
    }

    void OnPowerDurationDone(EPower a_Power)
    {
        if(mPowerData.PowerID == a_Power)
        {
            ManagePowerDone(false);
        }
    }

    protected virtual void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // In all case we don't need to check it anymore, once the effect has been unleashed
        MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone -= OnPowerDurationDone;

        // On a normal end, the cancel and mute handlers stay attached, so a fading power can still
        // be canceled or muted until it destroys itself.
        if(a_IsPowerCanceled)
        {
            // Stop listening to fade case, it's special case the power decide to manually call ManagePowerDone when finished
            MonoSingleton<PowerActivationManager>.Instance.PowerCanceled -= OnPowerCanceled;
            MonoSingleton<GameAudioManager>.Instance.OnPowerSfxMuted -= OnPowerSfxMuted;
        }
    }

    protected virtual string[] CreateSfxLinkageList()
    {
        return null;
    }

    void OnPowerSfxMuted()
    {
        if(MonoSingleton<GameAudioManager>.Instance.IsPowerSfxMuted)
        {
            // The list is built lazily on the first mute and kept for later mutes once non-null.
            if(mSfxLinkageList == null)
            {
                mSfxLinkageList = CreateSfxLinkageList();
            }

            MonoSingleton<GameAudioManager>.Instance.StopSounds(mSfxLinkageList);
        }
    }

	public void SetCaster(KnightController aCaster) {
		mCaster = aCaster;
	}

	public virtual void OnPowerDone() {
		// Removes only this component, not the GameObject it sits on.
		GameObject.Destroy(this);
	}

    public void SetPowerData(PowerData aPowerData) {
        mPowerData = aPowerData;
    }

    public int GetDamage(int aPowerBaseDommage, float aAttackPowerPercent) {
        return PowerUtil.GetDamage(aPowerBaseDommage, aAttackPowerPercent, mPowerData.PowerColor);
    }

    public float GetDuration() {
        return PowerUtil.GetDuration(mPowerData.Duration, mPowerData.PowerColor);
    }

    public float GetRechargeRate() {
        return PowerUtil.GetRechargeRate(mPowerData.RechargeRate, mPowerData.PowerColor);
    }

    public float GetEffect(float aPreviousEffect) {
        return PowerUtil.GetEffect(aPreviousEffect, mPowerData.PowerColor);
    }

    public float GetNegatifEffect(float aPreviousEffect) {
        return PowerUtil.GetNegatifEffect(aPreviousEffect, mPowerData.PowerColor);
    }
}
