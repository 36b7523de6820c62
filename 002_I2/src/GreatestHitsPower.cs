/*
 * Casts a power that replays another one. UnleashPower plays a sound and an FX one unit in front
 * of this object and starts a timer. Update advances the timer, and once it reaches the
 * white-colour duration of Duration plus the fade wait, it casts the last power used exactly once.
 * If no power has been used yet, a random equipped power other than greatest hits is chosen and
 * recorded as the last used power. ManagePowerDone returns the FX to the "Power" pool.
 */
using UnityEngine;
using FrimaEngine;

public class GreatestHitsData : PowerData {
	public RData m_GreatestHitsFX;
}

public class GreatestHitsPower : Power
{
    #region attributes
	private GreatestHitsData mTypedPowerData;
    private GameObject mGreatestHits;
    private float mPowerTimer;
    private bool mIsTimerValid;
    private bool mIsPowerDone;
    private EPower mLastPower;
    #endregion

    public override void Cast()
    {
        mTypedPowerData = PowerUtil.GetPowerData(EPower.GREATEST_HITS) as GreatestHitsData;
        SetPowerData(mTypedPowerData);
        mCaster.CastPower(EPower.GREATEST_HITS, UnleashPower);
    }

	public override void UnleashPower()
	{
        base.UnleashPower();
        GreatestHitsData lGreatestHitsPowerData = PowerUtil.GetPowerData(EPower.GREATEST_HITS) as GreatestHitsData;
		MonoSingleton<AudioManager>.Instance.PlaySound("Power_GreatestHits", 1f, 0f, 0f);
        mIsTimerValid = true;
        mGreatestHits = MonoSingleton<FXManager>.Instance.PlayFX(lGreatestHitsPowerData.m_GreatestHitsFX,
            transform.position + transform.forward, Vector3.zero, 0.00f, "Power").gameObject;
	}

    /// <summary>
    /// Make a copy of the last used power (except greatest hits)
    /// </summary>
    private void CastLastPower()
    {
		mLastPower = MonoSingleton<PowerActivationManager>.Instance.LastUsedPower;

		if (mLastPower == EPower.NONE) {
			mLastPower = GetRandomPower();
			// Storing the random pick makes it the recorded last used power for later casts as
			// well.
			MonoSingleton<PowerActivationManager>.Instance.LastUsedPower = mLastPower;
		}
		
		MonoSingleton<PowerActivationManager>.Instance.IsLastPowerActive = true;
        PowerData lPowerData = PowerUtil.GetPowerData(mLastPower);
        // The copy is a new component of the power's script class on the caster. It receives this
        // caster and the data, then runs its own Cast flow independently of this component.
        Power lNewPower = mCaster.gameObject.AddComponent(lPowerData.m_PowerScriptClass) as Power;
        lNewPower.SetCaster(mCaster);
        lNewPower.SetPowerData(lPowerData);
        lNewPower.Cast();
    }

    /// <summary>
    /// Get power random from the equiped list (excepte greatest hits)
    /// </summary>
	private EPower GetRandomPower() {
        int lRand;
		var lEquipedPowers = MonoSingleton<InventoryManager>.Instance.GetEquippedPowers ();

		do {
			// Random.Range with int arguments excludes the upper bound, so the index is always
			// between 0 and Count minus 1.
			lRand =	Random.Range(0, lEquipedPowers.Count);
        }
		while(lEquipedPowers[lRand] == EPower.GREATEST_HITS);

		return lEquipedPowers[lRand];
	}

    void Update()
    {
        if (mIsTimerValid)
        {
            mPowerTimer += Time.deltaTime;
        }

        // The white colour is used for this threshold whatever colour the power has, so the delay
        // is the same for every colour.
        if (mIsTimerValid && mPowerTimer >= PowerUtil.GetDuration(mTypedPowerData.Duration + mTypedPowerData.m_WaitingTimeFadeParticules, EPowerColor.WHITE))
        {
            // Clearing the flag first stops the timer and makes sure the copy is cast only once.
            mIsTimerValid = false;
            CastLastPower();
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);
        StopAllCoroutines();
        MonoSingleton<FXManager>.Instance.AddToPool(mGreatestHits, "Power");
        OnPowerDone();
    }

}
