/*
 * Drives a stampede wave that sweeps a collider across the field. StampedePower plays an appear FX
 * and sound, waits m_WaveFxSpawnDelay, then spawns the wave FX. It takes the wave's
 * StampedeHitzone, subscribes to its collision event and starts the collider sweep. Each character
 * the sweep touches is hit once per cast; if it survives, it also gets a vulnerability effect and
 * a squish effect from this caster. ManagePowerDone stops the coroutines, returns the FX to the
 * pool when the power is cancelled, and always unsubscribes from the hitzone.
 */
using System.Collections;
using FrimaEngine;
using UnityEngine;
using System.Collections.Generic;

public class StampedeData : PowerData
{
    public RData m_ActivateFx;
    public RData m_WaveFx;
    public int m_FlatDamage = 100;
    public float m_RatioDamage = 5f;
    /// <summary>
    /// Sets the length of both the vulnerability effect and the squish effect.
    /// </summary>
    public float m_VulnerabilityDuration = 5f;
    public float m_VulnerabilityRatio = 0.15f;
    public float m_ColliderMoverDuration = 2f;
    /// <summary>
    /// The local position the hitzone collider moves to; StampedeHitzone starts it at (18, 0, 0).
    /// </summary>
    public Vector3 m_ColliderMoverDestination = new Vector3(-27f, 0f, 0f);
    public float m_WaveFxSpawnDelay = 2f;
    public float m_ActivateFxSpawnOut = 2f;
    public float m_ActivateFxDuration = 4f;
    public string m_AppearSfxLinkage = "Stampede_Appear";
    public string m_WaveSfxLinkage = "Stampede_Wave";

    public StampedeData()
    {
    }
}

public class StampedeHitzone : UnityBehaviour, IPoolableObject
{
    private const string MOVE_COLLIDER_ID = "MoveCollider";

    public Transform m_ColliderMover;
    public CollisionSampler m_CollisionSampler;
    public Collider m_Collider;

    private readonly Vector3 DEFAULT_COLLIDER_POSITION = new Vector3(18f, 0f, 0f);
    private StampedeData m_Data;

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// Starting the coroutine by string name, which must match MoveCollider, lets StopCoroutine
    /// with the same string end an earlier sweep. A second call therefore restarts the sweep
    /// instead of running two.
    /// </summary>
    public void StartCollider(StampedeData a_Data)
    {
        m_Data = a_Data;
        StopCoroutine(MOVE_COLLIDER_ID);
        StartCoroutine(MOVE_COLLIDER_ID);
    }

    private IEnumerator MoveCollider()
    {
        // The collider and sampler are switched on here and only switched off again when the
        // object enters or leaves the pool.
        IsColliderEnabled(true);

        float time = 0f;
        float ratio = 0f;

        while (time < m_Data.m_ColliderMoverDuration)
        {
            time += Time.deltaTime;
            ratio = time / m_Data.m_ColliderMoverDuration;
            // The ratio is clamped so the last frame lands exactly on the destination. With a 2
            // second duration, 1 second in gives 0.5, a local x of -4.5 between 18 and -27.
            ratio = ratio <= 1f ? ratio : 1f;

            m_ColliderMover.localPosition = Vector3.Lerp(DEFAULT_COLLIDER_POSITION, m_Data.m_ColliderMoverDestination, ratio);
            yield return 0;
        }
    }

    #region IPoolableObject implementation

    /// <summary>
    /// Both pool hooks reset the position and disable the collider, so a pooled wave cannot hit
    /// anything before StartCollider runs.
    /// </summary>
    public void OnEnterPool()
    {
        m_ColliderMover.localPosition = DEFAULT_COLLIDER_POSITION;
        IsColliderEnabled(false);
    }

    public void OnExitPool()
    {
        m_ColliderMover.localPosition = DEFAULT_COLLIDER_POSITION;
        IsColliderEnabled(false);
    }

    #endregion

    private void IsColliderEnabled(bool a_IsColliderEnabled)
    {
        m_CollisionSampler.enabled = a_IsColliderEnabled;
        m_Collider.enabled = a_IsColliderEnabled;
    }
}

public class StampedePower : Power
{
    /// <summary>
    /// Must match the WaitActivate method name for the string-based StartCoroutine and
    /// StopCoroutine calls.
    /// </summary>
    private const string WAIT_ACTIVATE_ID = "WaitActivate";

    private StampedeData mTypedPowerData;
    private PlayingFX m_ActivateFx;
    private PlayingFX m_WaveFx;
    private StampedeHitzone m_Hitzone;
    /// <summary>
    /// Holds the characters already handled this cast, so OnCollisionStart acts on each one only
    /// once.
    /// </summary>
    private List<CharacterController> m_CharacterControllerList;

    public StampedePower()
    {
    }

    public override void Cast()
    {
        mTypedPowerData = PowerUtil.GetPowerData(EPower.STAMPEDE) as StampedeData;
        SetPowerData(mTypedPowerData);
        mCaster.CastPower(EPower.STAMPEDE, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        // A fresh list on each unleash lets enemies hit by an earlier cast be hit again.
        m_CharacterControllerList = new List<CharacterController>();

        CreateActivate();

        // Stopping first means only one wait runs if the power is unleashed again.
        StopCoroutine(WAIT_ACTIVATE_ID);
        StartCoroutine(WAIT_ACTIVATE_ID);
    }

    private IEnumerator WaitActivate()
    {
        float time = 0f;

        // Counts frame time by hand, so the wave appears once m_WaveFxSpawnDelay seconds have
        // built up.
        while (time < mTypedPowerData.m_WaveFxSpawnDelay)
        {
            time += Time.deltaTime;
            yield return 0;
        }

        CreateWave();
    }

    private void CreateActivate()
    {
        // The activation FX lasts m_ActivateFxDuration and takes m_ActivateFxSpawnOut as its last
        // argument. SetParent with true keeps its world position as it starts following the
        // caster.
        m_ActivateFx = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_ActivateFx, mCaster.transform.position, Vector3.zero, mTypedPowerData.m_ActivateFxDuration, FXManager.POOL_NAME_POWER, mTypedPowerData.m_ActivateFxSpawnOut);
        m_ActivateFx.transform.SetParent(mCaster.transform, true);

        MonoSingleton<GameAudioManager>.Instance.Play2DPowerSfx(mTypedPowerData.m_AppearSfxLinkage, 1);
    }

    private void CreateWave()
    {
        m_WaveFx = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_WaveFx, mCaster.transform.position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, FXManager.POOL_NAME_POWER, GetDuration());
        m_WaveFx.gameObject.SetActive(false);
        m_Hitzone = m_WaveFx.gameObject.GetComponent<StampedeHitzone>();
        m_WaveFx.gameObject.SetActive(true);

        // The handler stays subscribed until ManagePowerDone removes it.
        m_Hitzone.m_CollisionSampler.OnCollisionStart += OnCollisionStart;
        m_Hitzone.StartCollider(mTypedPowerData);

        MonoSingleton<GameAudioManager>.Instance.Play3DPowerSfx(mTypedPowerData.m_WaveSfxLinkage, m_Hitzone.m_CollisionSampler.transform);
    }

    private void OnCollisionStart(GameObject a_Collision)
    {
        CharacterController enemyController = a_Collision.GetComponent<CharacterController>();

        if (enemyController == null)
        {
            return;
        }

        // Characters already in the list are ignored, so repeated collisions deal damage only
        // once.
        if(!m_CharacterControllerList.Contains(enemyController))
        {
            // Non-targetable characters return without being listed, so they can still be hit if
            // they touch the collider again once targetable.
            if (!enemyController.IsTargetable())
            {
                return;
            }

            AddHit(enemyController);
            
            // A character killed by this hit is not listed and gets no effects.
            if (enemyController.IsDead())
            {
                return;
            }
            
            m_CharacterControllerList.Add(enemyController);
            AddVulnerabilityEffect(enemyController);
            AddSquashEffect(enemyController);
        }
    }

    private void AddHit(CharacterController a_EnemyController)
    {
        // Damage comes from the flat damage and ratio through GetDamage. The HitData carries the
        // power color but no caster.
        HitData hitData = new HitData(GetDamage(mTypedPowerData.m_FlatDamage, mTypedPowerData.m_RatioDamage), null, mTypedPowerData.PowerColor);
        a_EnemyController.ReceiveHit(hitData);
    }

    private void AddVulnerabilityEffect(CharacterController a_EnemyController)
    {
        ReceivedDamageModifierEffect damageModifierEffect = a_EnemyController.gameObject.GetComponent<ReceivedDamageModifierEffect>();
        
        // If this caster already applied the effect, it is reset instead of a second one being
        // added.
        if (damageModifierEffect != null && damageModifierEffect.Caster == this.mCaster)
        {
            damageModifierEffect.Reset();
            return;
        }
        

        damageModifierEffect = a_EnemyController.AddStatusEffect<ReceivedDamageModifierEffect>(false);
        if (damageModifierEffect != null)
        {
            ReceivedDamageModifierEffectData data = new ReceivedDamageModifierEffectData();
            // The vulnerability ratio, scaled by power color, is stored in DamageReduction; the
            // default before scaling is 0.15.
            data.DamageReduction = PowerUtil.GetEffect(mTypedPowerData.m_VulnerabilityRatio, mTypedPowerData.PowerColor);
            data.m_Duration = mTypedPowerData.m_VulnerabilityDuration;
            data.PoolName = FXManager.POOL_NAME_POWER;

            data.m_StatusClass = typeof(ReceivedDamageModifierEffect);

            damageModifierEffect.Init(data);
        }
    }

    private void AddSquashEffect(CharacterController a_EnemyController)
    {
        SquishedEffect squishedEffect = a_EnemyController.gameObject.GetComponent<SquishedEffect>();

        // Follows the same rule as the vulnerability effect: an existing squish from this caster
        // is reset rather than added again.
        if (squishedEffect != null && squishedEffect.Caster == this.mCaster)
        {
            squishedEffect.Reset();
            return;
        }

        squishedEffect = a_EnemyController.AddStatusEffect<SquishedEffect>(false);

        if (squishedEffect != null)
        {
            StatusEffectData data = new StatusEffectData();
            data.m_StatusClass = typeof(SquishedEffect);
            data.m_Duration = mTypedPowerData.m_VulnerabilityDuration;
            squishedEffect.Init(data);
        }
    }
    #region implemented abstract members of Power

    protected override string[] CreateSfxLinkageList()
    {
        // Returns only the wave linkage; the appear sound is not part of this list.
        return new string[] { mTypedPowerData.m_WaveSfxLinkage };
    }

    #endregion

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);

        StopAllCoroutines();

        // Only a cancel returns the FX to the pool early; on normal completion they are not
        // touched here.
        if (a_IsPowerCanceled)
        {
            if (m_ActivateFx != null)
            {
                m_ActivateFx.AddToPool();
                m_ActivateFx = null;
            }

            if (m_WaveFx != null)
            {
                m_WaveFx.AddToPool();
                m_WaveFx = null;
            }
        }

        if (m_Hitzone != null)
        {
            // Unsubscribing and stopping the hitzone's coroutines keeps a reused wave from calling
            // back into this power.
            m_Hitzone.m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
            m_Hitzone.StopAllCoroutines();
            m_Hitzone = null;
        }

        OnPowerDone();
    }
}
