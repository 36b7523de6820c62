/*
 * Drops m_DropQuantity boils in a ring around the caster; each one explodes on contact and hits
 * and poisons every enemy in m_ExplosionAOE. Cast gets the data and gives UnleashPower to the
 * caster, and UnleashPower resets the counters and spawns the boils. OnDetectEnemy counts
 * explosions and forces the power done once all have exploded. When the power ends, either
 * everything is pooled at once, or the remaining boils are forced to explode and are pooled after
 * m_WaitingTimeFadeParticules. m_ElementList is null after either path.
 */
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;

public class BadBoilsPower : Power
{
    private const string WAIT_UNTIL_DONE_ID = "WaitUntilDone";

    private List<BadBoilsElement> m_ElementList;
    private BadBoilsData mTypedPowerData;
    private int m_ElementCount;
    private bool m_IsDoneForced;

    public override void Cast()
    {
        mTypedPowerData = PowerUtil.GetPowerData(EPower.BAD_BOILS) as BadBoilsData;
        SetPowerData(mTypedPowerData);
        mCaster.CastPower(mTypedPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_ElementCount = 0;
        m_IsDoneForced = false;
        MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_ActivateFX, transform.position, Vector3.forward, mTypedPowerData.m_ActivateFXDuration, "Power");
        CreateElementList();
    }

    private void CreateElementList()
    {
        m_ElementList = new List<BadBoilsElement>();

        List<Vector3> l_PositionList = CreatePositionList();

        GameObject l_Element;
        // c holds the drop quantity, and the position list has exactly that many entries.
        for (int c = mTypedPowerData.m_DropQuantity, l_Index = 0; l_Index < c; l_Index++)
        {
            l_Element = MonoSingleton<FXManager>.Instance.GetFromPool(mTypedPowerData.m_ElementObj, "Power");
            l_Element.transform.position = l_PositionList[l_Index];
            MonoSingleton<GameAudioManager>.Instance.Play3DSound(mTypedPowerData.m_EmergesSFXLinkage, l_Element.transform.position);
            m_ElementList.Add(l_Element.GetComponent<BadBoilsElement>());
            m_ElementList[l_Index].Init(mTypedPowerData);
            // The handler is removed again when the boil explodes or in AddToPool.
            m_ElementList[l_Index].OnDetectEnemy += OnDetectEnemy;
            m_ElementList[l_Index].PlayActivate();
        }
    }

    /// <summary>
    /// The first angle is random and each next one adds 2π/n. With n = 5 the boils are 72° apart,
    /// each at a random distance between the min and max and at the caster's height. The arena
    /// clamp can then move any point, so the final spacing may differ.
    /// </summary>
    private List<Vector3> CreatePositionList()
    {
        Vector3 l_Origin = mCaster.gameObject.transform.position;

        List<Vector3> l_PositionList = new List<Vector3>();
        float c = 2f * Mathf.PI;
        float l_Increment = c / (float)mTypedPowerData.m_DropQuantity;
        float l_Angle = UnityEngine.Random.Range(0, c);

        while (l_PositionList.Count < mTypedPowerData.m_DropQuantity)
        {
            float l_SpawnDistance = UnityEngine.Random.Range(mTypedPowerData.m_MinSpawnDistance, mTypedPowerData.m_MaxSpawnDistance);
            Vector3 l_PositionToAdd = new Vector3(l_Origin.x + Mathf.Cos(l_Angle) * l_SpawnDistance, l_Origin.y, l_Origin.z + Mathf.Sin(l_Angle) * l_SpawnDistance);
            l_PositionToAdd = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(null, l_PositionToAdd);
            l_Angle += l_Increment;
            l_PositionList.Add(l_PositionToAdd);
        }

        return l_PositionList;
    }

    private void OnDetectEnemy(BadBoilsElement a_Element)
    {
        a_Element.OnDetectEnemy -= OnDetectEnemy;

        Vector3 l_Position = a_Element.transform.position;

        MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_ExplosionFX, l_Position, Vector3.forward, mTypedPowerData.m_ExplosionDisappearTime, "Power");
        int layerMask = 65536;
        List<CharacterController> l_List = CombatEnemyUtil.GetEnemiesInRange(l_Position, mTypedPowerData.m_ExplosionAOE, null, layerMask);

        for (int c = l_List.Count, l_Index = 0; l_Index < c; l_Index++)
        {
            CharacterController l_Character = l_List[l_Index].GetComponent<CharacterController>();

            if (l_Character != null)
            {
                Hit(l_Character);
                AddPoisonEffect(l_Character);
            }
        }

        MonoSingleton<GameAudioManager>.Instance.Play3DSound(mTypedPowerData.m_ExplodesSFXLinkage, l_Position);

        // Only when every boil has exploded is the power forced done, with m_IsDoneForced set so
        // that ManagePowerDone takes the immediate pooling branch.
        m_ElementCount++;

        if (m_ElementCount >= mTypedPowerData.m_DropQuantity)
        {
            m_IsDoneForced = true;
            MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mTypedPowerData.PowerID);
        }
    }

    private void Hit(CharacterController a_Character)
    {
        // Damage combines the flat value and the percent, scaled by the power color. The hit has
        // no source character.
        int totalBaseDamage = PowerUtil.GetDamage(mTypedPowerData.m_HitFlatDamage, mTypedPowerData.m_HitPercentDamage, mTypedPowerData.PowerColor);
        HitData l_HitData = new HitData(totalBaseDamage, null, mTypedPowerData.PowerColor);
        l_HitData.FxPoolName = "Power";
        a_Character.ReceiveHit(l_HitData);
    }

    private void AddPoisonEffect(CharacterController a_Character)
    {
        // An enemy that is already poisoned has its poison reset rather than stacked, and its new
        // duration and damage are not applied.
        PoisonEffect l_PoisonEffect = a_Character.GetComponent<PoisonEffect>();

        if (l_PoisonEffect != null)
        {
            l_PoisonEffect.Reset();

            return;
        }

        l_PoisonEffect = a_Character.AddStatusEffect<PoisonEffect>(false);

        if (l_PoisonEffect != null)
        {
            PoisonStatusData l_StatusData = new PoisonStatusData();
            l_StatusData.HitFrequency = mTypedPowerData.m_PoisonFrequency;
            l_StatusData.m_Duration = PowerUtil.GetDuration(mTypedPowerData.m_PoisonDuration, mTypedPowerData.PowerColor);
            l_StatusData.DamagePerHit = PowerUtil.GetDamage(mTypedPowerData.m_PoisonFlatDamage, mTypedPowerData.m_PoisonRatioDamage, mTypedPowerData.PowerColor);
            l_PoisonEffect.Init(l_StatusData);
        }
    }

    private void ForceExplosion()
    {
        for (int c = m_ElementList.Count, l_Index = 0; l_Index < c; l_Index++)
        {
            m_ElementList[l_Index].ForceExplosion();
        }
    }

    private void StopAll()
    {
        for (int c = m_ElementList.Count, l_Index = 0; l_Index < c; l_Index++)
        {
            m_ElementList[l_Index].StopAll();
        }
    }

    private void AddToPool()
    {
        for (int c = m_ElementList.Count, l_Index = 0; l_Index < c; l_Index++)
        {
            m_ElementList[l_Index].PoolAll();
            m_ElementList[l_Index].OnDetectEnemy -= OnDetectEnemy;
            MonoSingleton<FXManager>.Instance.AddToPool(m_ElementList[l_Index].gameObject, "Power");
        }
    }

    /// <summary>
    /// A power ended by the last explosion is treated as canceled, so nothing is left to
    /// force-explode and everything is pooled at once.
    /// </summary>
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (m_IsDoneForced)
        {
            a_IsPowerCanceled = true;
        }

        base.ManagePowerDone(a_IsPowerCanceled);

        if (a_IsPowerCanceled)
        {
            StopCoroutine(WAIT_UNTIL_DONE_ID);
            StopAll();
            AddToPool();
            m_ElementList.Clear();
            m_ElementList = null;
            base.OnPowerDone();
        }
        else
        {
            // The boils are first stopped so that no inert timer can re-enable them, and then
            // every active one is made to explode before pooling waits for the fade.
            StopAll();
            ForceExplosion();
            StopCoroutine(WAIT_UNTIL_DONE_ID);
            StartCoroutine(WAIT_UNTIL_DONE_ID);
        }
    }

    /// <summary>
    /// This runs the same steps as the non-canceled branch; the base OnPowerDone is called only
    /// once WaitUntilDone has finished.
    /// </summary>
    public override void OnPowerDone()
    {
        StopAll();
        ForceExplosion();
        StopCoroutine(WAIT_UNTIL_DONE_ID);
        StartCoroutine(WAIT_UNTIL_DONE_ID);
    }

    private IEnumerator WaitUntilDone()
    {
        // The wait lets the explosion particles fade before the boils go back to the pool.
        yield return new WaitForSeconds(mTypedPowerData.m_WaitingTimeFadeParticules);

        AddToPool();

        m_ElementList.Clear();
        m_ElementList = null;

        base.OnPowerDone();
    }
}
