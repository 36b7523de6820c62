/*
 * Plants a biting plant at the caster's weapon bone, projected to ground level. Cast loads the
 * data and hands UnleashPower to the caster. UnleashPower stores the caster in the shared data for
 * the plant's hits and starts SpawnPlant. SpawnPlant plays the ground and spawn FX, waits 0.3 s,
 * spawns the plant FX and initializes its PowerPlantPlant. It then destroys this component,
 * leaving the plant to run on its own for its FX lifetime. base.UnleashPower is not called, so no
 * duration or cancel events reach this power.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

using FrimaEngine;

public class PowerPlantPower : Power {
    private const float WAIT_TIME_FOR_SPAWN = 0.3f; // Lock player during this time (For anim)

    private PowerPlantData m_PowerData;

	public override void Cast() {
        m_PowerData = PowerUtil.GetPowerData(EPower.POWER_PLANT) as PowerPlantData;
        SetPowerData(m_PowerData);

        // Call it, when the effect is re-unleashed by the knights state
        mCaster.CastPower(EPower.POWER_PLANT, UnleashPower);
    }

    public override void UnleashPower()
    {
        m_PowerData.m_Caster = mCaster;

        Vector3 spawnPos = mCaster.GetWeaponBone().position;
        spawnPos.y = 0.0f;

        StartCoroutine(SpawnPlant(spawnPos));
    }

    IEnumerator SpawnPlant(Vector3 aSpawnPos)
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_PowerData.m_ActivationSound, mCaster.transform, 1.0f, 500f, 1.0f);
        MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_GroundHitFX, aSpawnPos, Vector3.zero, 3.0f + m_PowerData.m_WaitingTimeFadeParticules, "Power", 3.0f);
        MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_SpawnFX, aSpawnPos, Vector3.zero, 3.0f + m_PowerData.m_WaitingTimeFadeParticules, "Power", 3.0f);

        // Delay the plant spawn to let FX time before
        yield return new WaitForSeconds(WAIT_TIME_FOR_SPAWN);

        // Spawn plant Grow Mesh on verlet
        float realDuration = GetDuration() + m_PowerData.m_WaitingTimeFadeParticules;
        // The lifetime is the scaled duration plus the particle fade time; for example, 10 + 2 =
        // 12 s when GetDuration returns 10 and the fade is 2.
        GameObject plantFX = MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_PlantFX, aSpawnPos, Vector3.zero, realDuration, "Power", GetDuration(), m_PowerData.m_WantDissolveSpawnIn).gameObject;
        PowerPlantPlant plant = plantFX.GetComponentInChildren<PowerPlantPlant>();
        plant.Init(m_PowerData);

        OnPowerDone();
    }
}
