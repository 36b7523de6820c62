/*
 * Spawns healing chickens around the caster one at a time. Cast hands UnleashPower to the caster,
 * and UnleashPower starts SpawnChicken. Each chicken is placed at a random distance taken from its
 * own band, moved into the arena if needed, then activated with the heal value. The coroutine
 * waits ChickenSpawnFrequency seconds between chickens and calls OnPowerDone after the last one.
 */
using System;
using System.Collections;

using UnityEngine;

using FrimaEngine;

public class MajesticBenevolencePower : Power
{
    private MajesticBenevolenceData mTypedPowerData;

    public override void Cast()
    {
        mTypedPowerData = PowerUtil.GetPowerData(EPower.MAJESTIC_BENEVOLENCE) as MajesticBenevolenceData;
        SetPowerData(mTypedPowerData);
        mCaster.CastPower(EPower.MAJESTIC_BENEVOLENCE, UnleashPower);
    }

    public override void UnleashPower()
    {
        StartCoroutine(SpawnChicken());
    }

    private IEnumerator SpawnChicken()
    {
        int elementCount = 0;
        // The cast to int drops any fraction of the scaled count.
        int elementMaxCount = (int)GetEffect(mTypedPowerData.ChickenCount);

        float elementAnimationDuration = PowerUtil.GetDuration(mTypedPowerData.m_ElementDuration, mPowerData.PowerColor);
        // The effect's lifetime is its animation duration plus an offset, so the object outlives
        // its animation by m_ElementDurationOffset seconds.
        float elementDuration = elementAnimationDuration + mTypedPowerData.m_ElementDurationOffset;
        while (elementCount < elementMaxCount)
        {
            GameObject element = FXManager.Instance.PlayFX(EFX.POULET,
                elementDuration,
                PowerUtil.DEFAULT_FX_POOL_NAME,
                elementAnimationDuration).gameObject;
            Poulet elementScript = element.GetComponent<Poulet>();
            // Hidden until a valid arena position is found.
            element.SetActive(false);

            // Chicken n spawns between band n−1 and band n. With the default bands this is 0–5,
            // 5–10 and 10–15. Each chicken index needs an entry in m_ElementDistanceList.
            var elementDistance = elementCount == 0
                ? UnityEngine.Random.Range(0.0f, mTypedPowerData.m_ElementDistanceList[elementCount])
                : UnityEngine.Random.Range(mTypedPowerData.m_ElementDistanceList[elementCount - 1], mTypedPowerData.m_ElementDistanceList[elementCount]);
            Vector3 spawnPosition = mCaster.transform.position + UnityEngine.Random.insideUnitSphere * elementDistance;
            // The height is replaced, so the sphere's vertical offset never matters and every
            // chicken starts at m_ElementStartingY.
            spawnPosition.y = mTypedPowerData.m_ElementStartingY;

            element.transform.position = spawnPosition;
            // Correction repeats, one frame at a time, until the arena accepts the position.
            while (!CombatManager.Instance.IsPositionInsideArena(spawnPosition))
            {
                spawnPosition = CombatManager.Instance.GetClosestPositionInArenaForObject(
                    element.GetComponent<Collider>(),
                    spawnPosition);
                yield return 0;
            }
            element.transform.position = spawnPosition;
            element.SetActive(true);

            elementScript.Init(mTypedPowerData.ChickenHealValue, PowerUtil.DEFAULT_FX_POOL_NAME);
            
            AudioManager.Instance.PlaySound("MajesticBenevolence_Chicken_SFX", transform);

            float time = 0.0f;
            while (time < mTypedPowerData.ChickenSpawnFrequency)
            {
                time += Time.deltaTime;
                yield return 0;
            }

            ++elementCount;
        }

        OnPowerDone();
    }
}
