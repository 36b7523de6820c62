/*
 * Gives the caster a ring of orbs that spin around them, and spends one orb to heal each time the
 * caster is hit. UltraArmourAwesomeSauceOrbContainer follows the caster, spawns the orbs one by
 * one on a circle, and hands them out oldest first. Each UltraArmourAwesomeSauceOrb slides out to
 * its slot, and when used slides back to the center, plays its FX and returns to the pool. The
 * power creates the container, starts listening for hits half a second later, and ends itself once
 * no spawned orb is left. On a normal end it waits for the last used orb to finish before
 * destroying the container.
 */
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;

public class UltraArmourAwesomeSauceData : PowerData
{
    public int OrbCount;
    public RData OrbGameObject;
    /// <summary>
    /// Passed through GetEffect to Heal once per spent orb.
    /// </summary>
    [Range(0, 1f)]
    public float HealthPercentByOrb;

    public RData m_ActivateFX;
    /// <summary>
    /// Ring center offset and radius in the container's local space.
    /// </summary>
    public Vector3 m_RotationCenter = new Vector3(0, 1, 0);
    public float m_RotationRadius = 3;

    public string m_LoopSfxLinkage = "MagicLoop_Sfx";
}

public class UltraArmourAwesomeSauceOrb : MonoBehaviour
{
    /// <summary>
    /// The activation FX lives 3 s and fades from 1 s. Both slide animations take 1 s.
    /// </summary>
    const float ACTIVATION_LIFETIME = 3.0f;
    const float ACTIVATION_FADE_START = 1.0f;
    const float GOTOPOSITION_DURATION = 1.0f;
    Vector3 mTargetPosition;
    bool mIsDone;
    RData m_ActivateFX;

    /// <summary>
    /// SetTargetPosition must be called first. SpawnAnim captures the start position when it begins
    /// and lerps toward mTargetPosition each frame.
    /// </summary>
    public void Init()
    {
        mIsDone = false;
        StartCoroutine(SpawnAnim());
    }

    public void SetTargetPosition(Vector3 aTargetPosition)
    {
        mTargetPosition = aTargetPosition;
    }

    private IEnumerator SpawnAnim()
    {
        float time = 0;
        Vector3 startPosition = transform.localPosition;
        do
        {
            time += Time.deltaTime;
            // Vector3.Lerp clamps t to 1, so the last frame lands exactly on the target even when
            // time overshoots. The do-while always moves at least one frame.
            transform.localPosition = Vector3.Lerp(startPosition, mTargetPosition, time / GOTOPOSITION_DURATION);
            yield return null;
        }
        while (time < GOTOPOSITION_DURATION);
    }

    private IEnumerator UseAnim()
    {
        float time = 0;
        Vector3 startPosition = transform.localPosition;
        do
        {
            time += Time.deltaTime;
            // Slides back to the container's origin, which sits at the caster's position.
            transform.localPosition = Vector3.Lerp(startPosition, Vector3.zero, time / GOTOPOSITION_DURATION);
            yield return null;
        }
        while (time < GOTOPOSITION_DURATION);


        // The FX plays at the orb's world position before the orb goes back to the pool. IsDone
        // turns true only after that.
        FXManager.Instance.PlayFX(m_ActivateFX, transform.position, Vector3.forward, ACTIVATION_LIFETIME, "Power", ACTIVATION_FADE_START);
        FXManager.Instance.AddToPool(this.gameObject, "Power");
        mIsDone = true;
    }

    public void UseOrb(RData aActivateFX)
    {
        m_ActivateFX = aActivateFX;
        StartCoroutine(UseAnim());
    }

    public bool IsDone { get { return mIsDone; } }
}

public class UltraArmourAwesomeSauceOrbContainer : MonoBehaviour
{
    List<UltraArmourAwesomeSauceOrb> mOrbList;
    UltraArmourAwesomeSauceData Data;
    Transform mKnightTransform;
    bool mIsDone;

    void Update()
    {
        // Follows the knight's position but not its rotation. Turning 6 degrees every frame spins
        // the ring around Y at a rate tied to frame rate.
        transform.position = mKnightTransform.position;
        transform.Rotate(0, 6, 0);
    }

    public void Init(UltraArmourAwesomeSauceData aData, Transform aKnightTransform)
    {
        Data = aData;
        mKnightTransform = aKnightTransform;
        // Starts true so that a power ending before any orb is used doesn't wait.
        mIsDone = true;
        // SetupOrb runs synchronously up to its first yield, so mOrbList exists and holds the
        // first orb when Init returns.
        StartCoroutine(SetupOrb());
    }

    public void UseOneOrb()
    {
        // Takes the oldest orb, and the list must not be empty. The orb leaves the list at once,
        // so OrbCount drops now while the orb's animation continues.
        mOrbList[0].UseOrb(Data.m_ActivateFX);
        StartCoroutine(IsOrbDone(mOrbList[0]));
        mOrbList.RemoveAt(0);
    }

    IEnumerator IsOrbDone(UltraArmourAwesomeSauceOrb orb)
    {
        mIsDone = false;
        while (!orb.IsDone)
        {
            yield return null;
        }
        mIsDone = true;
    }

    public bool IsDone { get { return mIsDone; } }

    /// <summary>
    /// Counts orbs spawned and not yet used, not the total due to spawn.
    /// </summary>
    public int OrbCount { get { return mOrbList.Count; } }

    private IEnumerator SetupOrb()
    {
        // Orb lifetime is the YELLOW duration plus the fade time, fading at the base duration. The
        // orb count uses the power's own color.
        float duration = PowerUtil.GetDuration(Data.Duration, EPowerColor.YELLOW);
        float realDuration = duration + Data.m_WaitingTimeFadeParticules;

        mOrbList = new List<UltraArmourAwesomeSauceOrb>();

        int orbToSpawn = (int)PowerUtil.GetEffect(Data.OrbCount, Data.PowerColor);

        for (int i = 0; i < orbToSpawn; i++)
        {
            GameObject orbGameObject = FXManager.Instance.PlayFX(Data.OrbGameObject, transform.position, Vector3.zero, realDuration, "Power", duration).gameObject;
            orbGameObject.transform.SetParent(transform);

            UltraArmourAwesomeSauceOrb orb = orbGameObject.GetComponent<UltraArmourAwesomeSauceOrb>();
            // Integer division sets the step. With 4 orbs the step is 90, giving angles 90, 180,
            // 270 and 360. With 7 orbs the step is 51, giving 51 up to 357.
            orb.SetTargetPosition(GetPositionOnCircle(Data.m_RotationCenter, Data.m_RotationRadius, 360 / orbToSpawn + 360 / orbToSpawn * i));
            orb.Init();

            mOrbList.Add(orb);

            // speed needed for animation (UA-3005)
            yield return new WaitForSeconds(0.4f);
        }
    }

    private Vector3 GetPositionOnCircle(Vector3 aCenter, float aRadius, float aAngle)
    {
        // Places points on a circle in the XZ plane at the center's height. For example, center
        // (0,1,0), radius 3 and angle 90 give about (0,1,3).
        Vector3 vector = new Vector3();
        vector.x = aCenter.x + aRadius * Mathf.Cos(aAngle * Mathf.Deg2Rad);
        vector.y = aCenter.y;
        vector.z = aCenter.z + aRadius * Mathf.Sin(aAngle * Mathf.Deg2Rad);
        return vector;
    }
}

public class UltraArmourAwesomeSaucePower : Power
{
    UltraArmourAwesomeSauceData mTypedPowerData;
    UltraArmourAwesomeSauceOrbContainer mOrbContainer;

    AudioSource m_LoopSfx;

    //-------------------------------------------------------------
    // Public Methods
    //-------------------------------------------------------------

    public override void Cast()
    {
        mTypedPowerData = PowerUtil.GetPowerData(EPower.ULTRA_ARMOUR_AWESOME_SAUCE) as UltraArmourAwesomeSauceData;
        SetPowerData(mTypedPowerData);
        mCaster.CastPower(EPower.ULTRA_ARMOUR_AWESOME_SAUCE, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        // Play Sound
        AudioManager.Instance.PlaySound("Power_UltraArmourAwesomeSauce");
        // Kept so ManagePowerDone can stop the loop.
        m_LoopSfx = GameAudioManager.Instance.Play2DSound(mTypedPowerData.m_LoopSfxLinkage);

        AddOrbOnKnight();
    }

    void AddOrbOnKnight()
    {
        // The container lives on its own GameObject rather than under the caster, and tracks the
        // caster in its Update.
        GameObject gObj = new GameObject("UltraArmourAwesomeSaucePower");
        mOrbContainer = gObj.AddComponent<UltraArmourAwesomeSauceOrbContainer>();
        mOrbContainer.Init(mTypedPowerData, mCaster.transform);

        // Wait to overlap enemy Light on hit
        StartCoroutine(WaitAndContinueSequence());
    }

    IEnumerator WaitAndContinueSequence()
    {
        yield return new WaitForSeconds(0.5f);
        // Hits in the first half second spend no orb.
        mCaster.OnReceiveHit += OnReceiveHit;
    }

    void OnReceiveHit(HitData aHitData)
    {
        // Every hit spends one orb, whatever its damage.
        GiveOneOrbToKnight();

        // After the last spawned orb is spent, the power unsubscribes and forces its own end.
        if (mOrbContainer.OrbCount == 0)
        {
            mCaster.OnReceiveHit -= OnReceiveHit;

            // Stop power
            PowerActivationManager.Instance.ForcePowerDone(mTypedPowerData.PowerID);
        }
    }

    void GiveOneOrbToKnight()
    {
        // On received damage, get on orb
        mOrbContainer.UseOneOrb();

        mCaster.Heal(GetEffect(mTypedPowerData.HealthPercentByOrb));

        mCaster.AddGlowEffect(false, 1.0f, Color.blue, 1.0f, 1.0f);
        AudioManager.Instance.PlaySound("UltraArmourAwesomeSauce_GiveHP_SFX", transform);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);

        StopAllCoroutines();
        mCaster.OnReceiveHit -= OnReceiveHit;

        // Nulled after stopping, so a later call doesn't touch the stopped source.
        if (m_LoopSfx != null)
        {
            m_LoopSfx.Stop();
            m_LoopSfx = null;
        }

        // Cancel calls base.OnPowerDone directly and skips the wait for the container. A normal
        // end goes through the override below.
        if (a_IsPowerCanceled)
        {
            base.OnPowerDone();
        }
        else
        {
            OnPowerDone();
        }
    }

    public override void OnPowerDone()
    {
        // The named restart keeps a single CheckEffectDone. It is started after StopAllCoroutines
        // in ManagePowerDone, so it isn't stopped.
        StopCoroutine(CHECK_EFFECT_DONE);
        StartCoroutine(CHECK_EFFECT_DONE);
    }

    const string CHECK_EFFECT_DONE = "CheckEffectDone";

    IEnumerator CheckEffectDone()
    {
        // wait until the effect is done
        while (!mOrbContainer.IsDone)
        {
            yield return 0;
        }

        // Destroying the container also destroys any orb still parented to it.
        Destroy(mOrbContainer.gameObject);
        base.OnPowerDone();
    }
}
