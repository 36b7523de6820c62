/*
 * Runs the Mace Rain power. Through UnleashPower it spawns a launcher FX attached to the caster
 * and plays the power sound after 1 s. Three seconds later it drops m_MaceCount maces half a
 * second apart at random points in a zone around the caster, initialising each with the power
 * data. OnPowerDone runs after the last mace is spawned, not when it lands. Example with 5 maces:
 * spawns at 4.0, 4.5, 5.0, 5.5 and 6.0 s, then done at 6.5 s.
 */
using System.Collections;
using UnityEngine;
using FrimaEngine;

public class MaceRainPower : Power
{
    private MaceRainData mTypedPowerData;
    private GameObject m_Gun;

    public override void Cast()
    {
        mTypedPowerData = PowerUtil.GetPowerData(EPower.MACE_RAIN) as MaceRainData;
        SetPowerData(mTypedPowerData);

        mCaster.CastPower(EPower.MACE_RAIN, UnleashPower);
    }

    public override void UnleashPower()
    {
        StartCoroutine(SpawnFireBall());
    }

    private IEnumerator SpawnFireBall()
    {
        m_Gun = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_Activate, mCaster.transform.position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, PowerUtil.c_PowerPoolName, GetDuration(), mTypedPowerData.m_WantDissolveSpawnIn).gameObject;
        m_Gun.transform.parent = mCaster.transform;
        // The offset is in the caster's local space: 1.2 to the side, 1.9 up and 1 on the negative
        // Z axis.
        m_Gun.transform.localPosition = new Vector3(1.2f, 1.9f, -1f);
        // The world rotation tilts the launcher 270 degrees about X while keeping the caster's
        // yaw.
        m_Gun.transform.eulerAngles = new Vector3(270, mCaster.transform.eulerAngles.y, 0);

        yield return new WaitForSeconds(1f);
        MonoSingleton<AudioManager>.Instance.PlaySound("Power_MaceRain");

        yield return new WaitForSeconds(3f);
        for (int i = 0; i < mTypedPowerData.m_MaceCount; ++i)
        {
            GameObject ball = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_Maceball, CombatEnemyUtil.GetRandomZoneTarget(mCaster, mTypedPowerData.m_RainDiameter), Vector3.zero).gameObject;
            MaceRainMace mace = ball.GetComponent<MaceRainMace>();
            mace.Init(mTypedPowerData, mCaster);
            yield return new WaitForSeconds(0.5f);
        }

        OnPowerDone();
    }
}
