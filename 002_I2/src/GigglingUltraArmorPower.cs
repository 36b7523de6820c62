/*
 * Circles a set of elements around the caster, each of which absorbs one hit: UnleashPower
 * subscribes to the caster's hits and CreateElementList spawns the elements one at a time, spacing
 * them evenly around the circle. Each GigglingUltraArmorElement moves itself around the followed
 * transform through its own coroutines. When the caster is hit, the next unused element confuses
 * the hitter and stops; once all are spent the power forces itself done. ManagePowerDone either
 * pools every element at once or slows the remaining ones and pools them after the particle fade
 * time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FrimaEngine;

public class GigglingUltraArmorData : PowerData
{
    [HideInInspector] public string m_BehaviorId = "Confused";
    /// <summary>
    /// Delay between position updates of an element's revolution, and between checks while spacing
    /// new elements.
    /// </summary>
    [HideInInspector] public float m_ElementRevolutionTick = .01f;

    public RData m_ActivateFx;
    public RData m_ElementFx;
    public RData m_ImpactFx;

    public int m_ElementCount = 3;
    public float m_ConfuseDuration = 5.0f;
    public float m_ActivateFxDuration = .5f;
    public float m_ImpactFxDuration = 1.0f;
    public float m_ElementEmiterResetAt = 1.5f;
    public float m_ElementVectorDistance = 2.5f;
    public float m_ElementRotationSpeed = 270f;

    public Vector3 m_ActivateFxLocalPos = new Vector3(1.9f,1,-0.6f);

    public string m_HitSFXLinkage = "GigglingUltraArmor_Hit_SFX";
    public string m_RevolutionSFXLinkage = "GigglingUltraArmor_Revolution_SFX";

    public GigglingUltraArmorData() { }
}

public class GigglingUltraArmorElement : MonoBehaviour, IPoolableObject
{

    public MeleeWeaponTrail m_Trail;

    private GigglingUltraArmorData mTypedPowerData;
    private Vector3 m_TempPosition;
    private Transform m_TransformToFollow;
    
    /// <summary>
    /// Current angle in degrees, kept near 0 to 360 and reset to 0 when the element leaves the
    /// pool.
    /// </summary>
    private float m_Angle;
    private float m_Speed;

    public const float COMPLETE_REVOLUTION = 360f;
    private const string DO_REVOLUTION_ID = "DoRevolution";
    private const string DO_DECELERATE_ID = "DoDecelerate";

    /// <summary>
    /// Must run before StartRevolution or Decelerate, which read the data and followed transform
    /// set here; speed restarts at the data's rotation speed.
    /// </summary>
    public void Init(GigglingUltraArmorData a_TypedPowerData, Transform a_TransformToFollow)
    {
        mTypedPowerData = a_TypedPowerData;
        m_TransformToFollow = a_TransformToFollow;

        m_Speed = mTypedPowerData.m_ElementRotationSpeed;
    }

    public void StartRevolution()
    {
        m_Trail.Emit = true;
        StopCoroutine(DO_REVOLUTION_ID);
        StartCoroutine(DO_REVOLUTION_ID);
    }

    public void StopRevolution()
    {
        m_Trail.Emit = false;
        StopCoroutine(DO_REVOLUTION_ID);
    }

    public void Decelerate()
    {
        StopCoroutine(DO_DECELERATE_ID);
        StartCoroutine(DO_DECELERATE_ID);
    }

    IEnumerator DoRevolution()
    {
        while (true)
        {
            // Y stays 1 from Vector3.one; only x and z follow the target, on a circle of radius
            // m_ElementVectorDistance. At angle 0 the element sits along +z, and at 90 with a
            // distance of 2.5 it sits 2.5 units along +x.
            m_TempPosition = Vector3.one;
            m_TempPosition.x = m_TransformToFollow.position.x + Mathf.Sin(m_Angle * Mathf.Deg2Rad) * mTypedPowerData.m_ElementVectorDistance;
            m_TempPosition.z = m_TransformToFollow.position.z + Mathf.Cos(m_Angle * Mathf.Deg2Rad) * mTypedPowerData.m_ElementVectorDistance;

            transform.position = m_TempPosition;
            // The angle grows by speed times the frame's deltaTime; at the default 270 degrees per
            // second a full turn takes about 1.33 seconds.
            m_Angle += m_Speed * Time.deltaTime;
            if (m_Angle > COMPLETE_REVOLUTION)
            {
                // Wraps once past 360, so 365 becomes 5 and Angle stays in range for the spacing
                // check in CreateElementList.
                m_Angle %= COMPLETE_REVOLUTION;
            }
            yield return new WaitForSeconds(mTypedPowerData.m_ElementRevolutionTick);
        }
    }

    IEnumerator DoDecelerate()
    {
        float tSpeed = m_Speed;
        while (m_Speed > 0)
        {
            // Speed drops by the full rotation speed each second, so from 270 it reaches 0 in
            // about one second, clamped so it never turns negative.
            tSpeed -= Time.deltaTime*mTypedPowerData.m_ElementRotationSpeed;
            m_Speed = tSpeed > 0 ? tSpeed : 0;
            yield return 0;
        }
        // Once speed hits zero, the trail stops emitting and the revolution coroutine ends.
        StopRevolution();
    }


    #region IPoolable implementation

    /// <summary>
    /// Entering the pool.
    /// </summary>
    public void OnEnterPool()
    {

    }

    /// <summary>
    /// Exiting the pool.
    /// </summary>
    public void OnExitPool()
    {
        // A pooled element starts again from angle 0, which CreateElementList relies on to measure
        // spacing.
        m_Angle = 0f;
        m_TempPosition = Vector3.one;
    }
    #endregion

    public void StopAll()
    {
        StopCoroutine(DO_REVOLUTION_ID);
        StopCoroutine(DO_DECELERATE_ID);
    }
    public float Angle
    {
        get
        {
            return m_Angle;
        }
    }
}

public class GigglingUltraArmorPower : Power
{

    private const string CREATE_ELEMENT_LIST_ID = "CreateElementList";
    private const string WAIT_UNTIL_DONE_ID = "WaitUntilDone";

    private GigglingUltraArmorData mTypedPowerData;

    private List<GigglingUltraArmorElement> m_ElementList;

    /// <summary>
    /// Number of elements already spent on hits, which is also the index of the next element to
    /// spend.
    /// </summary>
    private int m_ElementCount = 0;

    /// <summary>
    /// Set when all elements were spent, so ManagePowerDone skips the fade and pools at once.
    /// </summary>
    private bool m_IsDoneForced;

    private AudioSource m_RevolutionAudioSource;

    public GigglingUltraArmorPower() {}

    public override void Cast()
    {
        mTypedPowerData = PowerUtil.GetPowerData(EPower.GIGGLING_ULTRA_ARMOR) as GigglingUltraArmorData;
        SetPowerData(mTypedPowerData);
        mCaster.CastPower(mTypedPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        // Removed again in ManagePowerDone; while the power runs, each hit the caster takes goes
        // to OnCasterReceiveHit.
        mCaster.OnReceiveHit += OnCasterReceiveHit;
        m_ElementCount = 0;
        m_IsDoneForced = false;

        MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_ActivateFx, mCaster.transform.position + mCaster.transform.up + Vector3.forward, Vector3.zero, mTypedPowerData.m_ActivateFxDuration);

        m_ElementList = new List<GigglingUltraArmorElement>();
        m_RevolutionAudioSource = MonoSingleton<GameAudioManager>.Instance.Play2DSound(mTypedPowerData.m_RevolutionSFXLinkage, 1.0f);

        StopCoroutine(CREATE_ELEMENT_LIST_ID);
        StartCoroutine(CREATE_ELEMENT_LIST_ID);
    }

    private IEnumerator CreateElementList()
    {
        int elementCount = mTypedPowerData.m_ElementCount;
        // Each new element waits until the previous one has travelled this far; 3 elements give
        // 120 degrees, so they end up evenly spaced. A count of zero skips the loop.
        float angleNeeded = GigglingUltraArmorElement.COMPLETE_REVOLUTION / elementCount;
        while (elementCount > 0)
        {
            m_ElementList.Add(CreateElement());
            elementCount--;
            if (elementCount != 0)
            {
                // The wait also ends once every created element has been spent, so a spent last
                // element does not stall creation.
                while (m_ElementCount < m_ElementList.Count && m_ElementList[(m_ElementList.Count - 1)].Angle < angleNeeded)
                {
                    yield return new WaitForSeconds(mTypedPowerData.m_ElementRevolutionTick);
                }
            }
        }
    }

    private GigglingUltraArmorElement CreateElement()
    {

        // This is only a spawn point; the first revolution step moves the element onto its circle
        // around the caster.
        Vector3 tVectorToAdd = transform.position - transform.right * mTypedPowerData.m_ElementVectorDistance;
        GameObject fx = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_ElementFx, tVectorToAdd, Vector3.zero).gameObject;

        GigglingUltraArmorElement tGigglingUltraArmorElement = fx.GetComponent<GigglingUltraArmorElement>();
        tGigglingUltraArmorElement.Init(mTypedPowerData, mCaster.transform);
        tGigglingUltraArmorElement.StartRevolution();

        return tGigglingUltraArmorElement;
    }

    private void OnCasterReceiveHit(HitData a_HitData)
    {
        // Hits taken while every created element is spent, including before the next one exists,
        // are ignored.
        if (m_ElementCount >= m_ElementList.Count)
        {
            return;
        }
        // A hitter already confused by this behaviour or under any crowd control is skipped and
        // uses no element.
        if (a_HitData.Hitter.HasCrowdControlLock(mTypedPowerData.m_BehaviorId) == true || a_HitData.Hitter.IsCrowdControlled() == true)
        {
            return;
        }
        a_HitData.Hitter.GetCrowdControlled(new CrowdControlledInfo(mTypedPowerData.m_BehaviorId, typeof(ConfusedBehaviour), ECrowdControlPriority.BLIND, mTypedPowerData.m_ConfuseDuration, EFX.CONFUSED_ICON));
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(mTypedPowerData.m_HitSFXLinkage, a_HitData.Hitter.transform.position);
        MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_ImpactFx, a_HitData.Hitter.transform.position, Vector3.forward, mTypedPowerData.m_ImpactFxDuration);

        // Elements are spent in creation order; the spent one stops moving and its particles stop,
        // but it stays in the list until pooling.
        GameObject tElement = m_ElementList[m_ElementCount].gameObject;

        m_ElementList[m_ElementCount].StopRevolution();
        MonoSingleton<FXManager>.Instance.StopParticleEmitters(tElement);
        m_ElementCount++;
        
        // Compared with the configured count, not the list size, so the power only ends early
        // after every planned element is used.
        if (m_ElementCount >= mTypedPowerData.m_ElementCount)
        {
            m_IsDoneForced = true;
            MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mTypedPowerData.PowerID);
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (m_IsDoneForced)
        {
            // A forced finish is treated like a cancel, so elements are pooled immediately.
            a_IsPowerCanceled = true;
        }

        base.ManagePowerDone(a_IsPowerCanceled);
        mCaster.OnReceiveHit -= OnCasterReceiveHit;
        // Stops CreateElementList so no more elements appear; element coroutines run on their own
        // objects and are not stopped here. WaitUntilDone is started after this call, so it is not
        // affected.
        StopAllCoroutines();

        if (m_RevolutionAudioSource != null)
        {
            m_RevolutionAudioSource.Stop();
            m_RevolutionAudioSource = null;
        }

        if (a_IsPowerCanceled == true)
        {
            AddToPoold();
            OnPowerDone();
        }
        else
        {
            StopCoroutine(WAIT_UNTIL_DONE_ID);
            StartCoroutine(WAIT_UNTIL_DONE_ID);
            StopAllElements();
        }
    }

    private IEnumerator WaitUntilDone()
    {

        float time = 0f;
        while (time < mTypedPowerData.m_WaitingTimeFadeParticules)
        {
            time += Time.deltaTime;
            yield return 0;
        }

        AddToPoold();
        OnPowerDone();
    }

    private void StopAllElements()
    {
        int tElementListCount = m_ElementList.Count;
        // Only unspent elements, from m_ElementCount on, are slowed down; spent ones were already
        // stopped in OnCasterReceiveHit.
        for (int i = m_ElementCount; i < tElementListCount; i++)
        {
            GameObject tFxObject = m_ElementList[i].gameObject;
            MonoSingleton<FXManager>.Instance.SetTimeParticleEmitters(tFxObject, mTypedPowerData.m_ElementEmiterResetAt);
            m_ElementList[i].Decelerate();
            MonoSingleton<FXManager>.Instance.StopParticleEmitters(tFxObject);
        }
    }

    private void AddToPoold()
    {
        int tElementListCount = m_ElementList.Count;

        for (int i = 0; i < tElementListCount; i++)
        {
            // Every element's coroutines are stopped before it is pooled, whether spent or not.
            m_ElementList[i].StopAll();
            MonoSingleton<FXManager>.Instance.AddToPool(m_ElementList[i].gameObject, "Power");
        }
    }
}
