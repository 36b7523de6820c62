using UnityEngine;
using System.Collections;
using FrimaEngine;

public class ZapZapPower : Power
{

    ZapZapData mTypedPowerData;
    private GameObject m_traps;

	public override void Cast()
	{
        mTypedPowerData = PowerUtil.GetPowerData(EPower.ZAP_ZAP) as ZapZapData;
        SetPowerData(mTypedPowerData);
        mCaster.CastPower(EPower.ZAP_ZAP, UnleashPower);
	}

	public override void UnleashPower()
	{
        base.UnleashPower();
		MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("Appear_SFX", 1.0f, 0f, 0f);
        // The traps FX outlives the power by m_WaitingTimeFadeParticules, which gives the
        // particles time to fade.
        m_traps = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_ZapZap, mCaster.transform.position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, "Power", GetDuration()).gameObject;
	}

	private IEnumerator SpawnOut()
	{
		// Sinks the traps toward a point 2 units lower, moving at most 0.1 per frame. It stops
		// once y is -1.2 or below or the point is reached, then reports the power done.
		Vector3 target = new Vector3(m_traps.transform.position.x, m_traps.transform.position.y - 2, m_traps.transform.position.z);
		while(m_traps.transform.position.y > -1.2f && m_traps.transform.position.y > target.y)
		{
			m_traps.transform.position = Vector3.MoveTowards(m_traps.transform.position, target, 0.1f);
			yield return null;
		}
		OnPowerDone();
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		base.ManagePowerDone(a_IsPowerCanceled);
		// A cancel skips the sink. StopAllCoroutines also ends a SpawnOut that is already running.
		if(a_IsPowerCanceled)
		{
			StopAllCoroutines();
			OnPowerDone();
		}
		else
		{
			StartCoroutine(SpawnOut());
		}
	}
}
