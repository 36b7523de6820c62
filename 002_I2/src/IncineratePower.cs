/*
 * Casts Incinerate. UnleashPower starts a coroutine that spawns m_FireBallCount fireballs at
 * random spots in a zone of m_RainDiameter around the caster, one every 0.5 seconds, and
 * initializes each with the power data. OnPowerDone runs only after the last wait, so 6 fireballs
 * end the power after about 3 seconds.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;

public class IncineratePower : Power
{
	private const float Y_OFFSET = 20;
	private IncinerateData m_Data;
	private Vector3 m_RandomPos;

	public IncineratePower() : base() {}

	public override void Cast()
	{
        m_Data = PowerUtil.GetPowerData(EPower.INCINERATE) as IncinerateData; 
		SetPowerData(m_Data);
		
		mCaster.CastPower(EPower.INCINERATE, UnleashPower, null);
	}

	public override void UnleashPower()
	{
		StartCoroutine(SpawnFireBall());
	}

	private IEnumerator SpawnFireBall()
	{
		for(int i = 0 ; i < m_Data.m_FireBallCount ; i++)
		{
			Vector3 targetPos = CombatEnemyUtil.GetRandomZoneTarget(mCaster, m_Data.m_RainDiameter, LayerMaskConstants.ENEMY, 15f);
			GameObject ball = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_fireball, targetPos, Vector3.forward, 0, "Power").gameObject;
			IncinerateFireBall fireBall = ball.GetComponent<IncinerateFireBall>();

            // Without this, the fireball has no data when it hits something.
            fireBall.Init(m_Data);

			MonoSingleton<AudioManager>.Instance.PlaySound("Incinerate_SFX", 1f, 0f, 0f);

			yield return new WaitForSeconds(0.5f);
		}

		OnPowerDone();
	}
}
