/*
 * Spawns a water puddle ahead of the caster and hands it to WaterPuddle. UnleashPower clamps the
 * target point into the arena, raycasts down on layer 10 to find the ground height, and calls
 * Spawn with the target and caster points. ManagePowerDone pools the puddle at once on cancel.
 * Otherwise it lets the puddle disappear and pools it after m_WaitingTimeFadeParticules through
 * WaitUntilDone.
 */
using System;
using UnityEngine;
using System.Collections;
using FrimaEngine;

public class PiranhaBitePower : Power
{
    /// <summary>
    /// Used with the string forms of StartCoroutine and StopCoroutine, so it must match the
    /// WaitUntilDone method name.
    /// </summary>
    private const String WAIT_UNTIL_DONE = "WaitUntilDone";
    #region Fields
    PiranhaBiteData mTypedPowerData;
    GameObject m_WaterPuddle;
    #endregion
    public override void Cast()
    {
        mTypedPowerData = PowerUtil.GetPowerData(EPower.PIRANHA_BITE) as PiranhaBiteData;
        SetPowerData(mTypedPowerData);

        mCaster.CastPower(EPower.PIRANHA_BITE, UnleashPower);
    }
    public override void UnleashPower()
    {
        base.UnleashPower();

        // The puddle is spawned first so its Collider can be used for the arena clamp below.
        m_WaterPuddle = MonoSingleton<FXManager>.Instance.PlayFX(EFX.WATER_PUDDLE, new Vector3(0.0f, 0.1f, 0.0f), Vector3.zero, 0.0f, "Power").gameObject;

        Vector3 t_CasterPos = mCaster.transform.position;
        Vector3 t_SpawnPos = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(m_WaterPuddle.GetComponent<Collider>(), mCaster.transform.position + mCaster.transform.forward * mTypedPowerData.m_SpawningDistance);

        // The ray starts 1 unit above the spot and points down. With m_RaycastDistance 2 it finds
        // ground up to 1 unit below the spot.
        Ray t_Ray = new Ray(t_SpawnPos + Vector3.up, -Vector3.up);

        RaycastHit t_HitData;

        // The mask 1 << 10 limits the ray to layer 10.
        Physics.Raycast(t_Ray, out t_HitData, mTypedPowerData.m_RaycastDistance, 1 << 10);

        // The spawn point and caster point both take the hit height plus 0.1, so they share one
        // height just above the ground.
        t_SpawnPos.y = t_HitData.point.y + 0.1f;
        t_CasterPos.y = t_HitData.point.y + 0.1f;

        m_WaterPuddle.GetComponent<WaterPuddle>().Spawn(t_SpawnPos, t_CasterPos, mCaster);
    }
    protected override void ManagePowerDone(Boolean a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);

        // Stops any earlier wait so the puddle is not pooled twice.
        StopAllCoroutines();

        // A canceled power pools the puddle and finishes at once. A normal end lets the puddle
        // disappear and waits for the fade before pooling it.
        if(a_IsPowerCanceled == true)
        {
            if(m_WaterPuddle != null)
            {
                MonoSingleton<FXManager>.Instance.AddToPool(m_WaterPuddle, "Power");
            }
            OnPowerDone();
        }
        else
        {
            m_WaterPuddle.GetComponent<WaterPuddle>().Disappear();

            // Stopping before starting makes a repeated call restart the wait instead of running
            // two waits.
            StopCoroutine(WAIT_UNTIL_DONE);
            StartCoroutine(WAIT_UNTIL_DONE);
        }
    }
    private IEnumerator WaitUntilDone()
    {
        Single t_Time = 0;
        // Adds up frame time until the fade wait has passed. Yielding 0 waits one frame, the same
        // as null.
        while(t_Time < mTypedPowerData.m_WaitingTimeFadeParticules)
        {
            t_Time += Time.deltaTime;
            yield return 0;
        }
        MonoSingleton<FXManager>.Instance.AddToPool(m_WaterPuddle, "Power");

        OnPowerDone();
    }
}
