/*
 * Casts a goo geyser ahead of the caster. UnleashPower attaches an aura to the caster, shakes the
 * camera and places the activate FX, which carries the hitzone, inside the arena. The Hitzone
 * coroutine waits, enables collision and, for a fixed window, levitates each newly touched enemy
 * with a trail attached. When a levitated enemy lands, OnEnemyGrounded removes its trail and
 * applies the impact FX, damage and a slow. On cancellation everything is pooled at once;
 * otherwise the aura stops and pooling waits for the particle fade time.
 */
using UnityEngine;
using FrimaEngine;
using System.Collections;
using System.Collections.Generic;

public class GooGeyserPower : Power 
{
    #region Fields
    private const float SLOW_FX_Y = 0.1f;
    private const float SLOW_FX_ROTATION = 270f;
    private const float ACTIVATE_FX_Y = 0.1f;
    /// <summary>
    /// Identifier given to the crowd control; keep the value as written.
    /// </summary>
    private const string LEVITATE_ID = "Levivate";
    /// <summary>
    /// Both of these are passed to StartCoroutine by name, so they must match the methods
    /// WaitUntilDone and Hitzone.
    /// </summary>
    private const string WAIT_UNTIL_DONE_ID = "WaitUntilDone";
    private const string HITZONE_ID = "Hitzone";

    private GooGeyserData mTypedPowerData;
    private PlayingFX m_AuraFx;
    private PlayingFX m_ActivateFx;
    private GooGeyserHitzone m_Hitzone;
    /// <summary>
    /// Enemies that are levitating and carry a trail. An entry is added on first contact and
    /// removed when that enemy lands.
    /// </summary>
    private List<CharacterController> m_EnemyControllerList;
    /// <summary>
    /// Counts down while the hitzone is active, so enemies caught later float for a shorter time.
    /// With the defaults of 2.5 and 2.25, an enemy hit 1 s into the window floats for 1.5 s, and
    /// the value never falls below about 0.25.
    /// </summary>
    private float m_LevitateDuration;
    #endregion

    public override void Cast()
    {
        mTypedPowerData = PowerUtil.GetPowerData(EPower.GOO_GEYSER) as GooGeyserData;
        SetPowerData(mTypedPowerData);
        mCaster.CastPower(EPower.GOO_GEYSER, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        m_LevitateDuration = mTypedPowerData.m_LevitateDuration;
        m_EnemyControllerList = new List<CharacterController>();
        m_AuraFx = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_CasterAuraFx, mCaster.transform.position, Vector3.zero, 0, "Power", -1f, false);
        m_AuraFx.gameObject.SetActive(false);
        // SetParent with worldPositionStays true keeps the aura at the caster's current position
        // while making it follow the caster afterwards.
        m_AuraFx.transform.SetParent(mCaster.transform, true);
        m_AuraFx.gameObject.SetActive(true);
        MonoSingleton<CombatManager>.Instance.GetCombatCamera.AddCameraShake(new CamShake(mTypedPowerData.m_CameraShakeDuration, mTypedPowerData.m_CameraShakeIntensity, mTypedPowerData.m_CameraShakeDamping));
        InitGeyser();
    }

    private void InitGeyser()
    {
        // The collider is enabled only so the arena query can use its bounds, and it is disabled
        // again right after.
        m_ActivateFx = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_ActivateFx, mTypedPowerData.m_ActivateFxDuration, "Power", -1.0f, false);
        Collider lCollider = m_ActivateFx.GetComponent<Collider>();
        lCollider.enabled = true;
        // The target is the caster's position plus its forward direction times the spawning
        // distance, so a caster at the origin facing +z aims at (0, 0, 4). CombatManager then
        // returns the closest valid arena position, and y is forced to ACTIVATE_FX_Y.
        Vector3 lSpawningPosition = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(lCollider, mCaster.transform.position + (mCaster.transform.forward * mTypedPowerData.m_HitzoneSpawningDistance), 0f);
        lSpawningPosition.y = ACTIVATE_FX_Y;
        lCollider.enabled = false;
        // The object is deactivated while it is moved and then reactivated at the new position.
        m_ActivateFx.gameObject.SetActive(false);
        m_ActivateFx.transform.position = lSpawningPosition;
        m_ActivateFx.gameObject.SetActive(true);
        m_Hitzone = m_ActivateFx.gameObject.GetComponent<GooGeyserHitzone>();
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(mTypedPowerData.m_CrackSfxLinkage, m_ActivateFx.transform.position, 1.0f, 500.0f);
        // Clears any earlier Hitzone run that was started by name before starting a fresh one.
        StopCoroutine(HITZONE_ID);
        StartCoroutine(HITZONE_ID);
    }

    private IEnumerator Hitzone()
    {
        float lDeltaTime = 0;
        float lTime = 0f;
        while (lTime < mTypedPowerData.m_HitzoneSpawnDuration)
        {
            lTime += Time.deltaTime;
            yield return 0;
        }
        
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(mTypedPowerData.m_GeyserSfxLinkage, m_ActivateFx.transform.position, 1.0f, 500.0f);
        m_Hitzone.IsCollisionEnabled(true);
        m_Hitzone.m_CollisionSampler.GetCollisions((int)ELayerMask.ENEMY);
        // The handler is attached only after collision is enabled. It is detached when the window
        // ends, or in ManagePowerDone on cancellation.
        m_Hitzone.m_CollisionSampler.OnCollisionStart += OnCollisionStart;

        lTime = 0f;
        while (lTime < mTypedPowerData.m_HitzoneDuration)
        {
            lDeltaTime = Time.deltaTime;
            lTime += lDeltaTime;
            // Each frame of the active window shortens the levitation that later enemies receive.
            m_LevitateDuration -= lDeltaTime;
            yield return 0;
        }

        m_Hitzone.m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
        m_Hitzone.IsCollisionEnabled(false);
    }

    /// <summary>
    /// Called for each enemy contact. The list check stops an enemy that is already airborne from
    /// getting a second trail or levitation; once it lands and is removed, a later contact can
    /// catch it again.
    /// </summary>
    private void OnCollisionStart(GameObject a_Enemy)
    {
        CharacterController lCharacterController = a_Enemy.GetComponent<CharacterController>();
        
        if (!m_EnemyControllerList.Contains(lCharacterController))
        {
            PlayingFX lTrailFx = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_TrailFx, lCharacterController.transform.position, Vector3.zero, 0f, "Power");
            lTrailFx.gameObject.SetActive(false);
            lTrailFx.transform.SetParent(lCharacterController.transform, true);
            lTrailFx.gameObject.SetActive(true);

            m_EnemyControllerList.Add(lCharacterController);
            // The arguments are the ascension time, the remaining levitate time clamped to between
            // 0 and the configured maximum, and the levitation height.
            lCharacterController.GetCrowdControlled(new CrowdControlledInfo(LEVITATE_ID, typeof(LevitateBahavior), ECrowdControlPriority.BLIND, new object[] { mTypedPowerData.m_AscensionDuration, Mathf.Clamp(m_LevitateDuration, 0f, mTypedPowerData.m_LevitateDuration), mTypedPowerData.m_LevitationY }));
            // Requires a LevitateBahavior component on the enemy after the crowd control is
            // applied; otherwise GetComponent returns null and this line throws.
            lCharacterController.GetComponent<LevitateBahavior>().OnEnemyGrounded += OnEnemyGrounded;
        }
    }

    /// <summary>
    /// Runs once per landing because the handler unsubscribes first. It pools the first PlayingFX
    /// found in the enemy's hierarchy, where OnCollisionStart parented the trail.
    /// </summary>
    private void OnEnemyGrounded(CharacterController a_CharacterController, LevitateBahavior a_LevitateBahavior)
    {
        a_LevitateBahavior.OnEnemyGrounded -= OnEnemyGrounded;
        PlayingFX lPlayingFx = a_CharacterController.GetComponentInChildren<PlayingFX>();
        lPlayingFx.AddToPool();

        m_EnemyControllerList.Remove(a_CharacterController);

        MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_ImpactFx, a_CharacterController.transform.position, Vector3.zero, 1f);
        AddHitData(a_CharacterController);
        AddSlowEffect(a_CharacterController);
    }

    private void AddHitData(CharacterController a_CharacterController)
    {
        // The damage comes from GetDamage with the flat and ratio values (75 and 9 by default),
        // and no source object is set.
        HitData lHitData = new HitData(GetDamage(mTypedPowerData.m_FlatDamage, mTypedPowerData.m_RatioDamage), null, mTypedPowerData.PowerColor);
        a_CharacterController.ReceiveHit(lHitData);
    }

    /// <summary>
    /// If this caster already has a speed effect on the enemy, that effect is reset instead of a
    /// second one being added. If AddStatusEffect returns null, no slow is applied.
    /// </summary>
    private void AddSlowEffect(CharacterController a_CharacterController)
    {
        ChangeGlobalSpeedEffect lStatusEffect = a_CharacterController.gameObject.GetComponent<ChangeGlobalSpeedEffect>();

        if (lStatusEffect != null && lStatusEffect.Caster == mCaster)
        {
            lStatusEffect.Reset();
            return;
        }

        lStatusEffect = a_CharacterController.AddStatusEffect<ChangeGlobalSpeedEffect>();

        if (lStatusEffect != null)
        {
            ChangeGlobalSpeedEffectData lPowerStatusData = new ChangeGlobalSpeedEffectData();
            // With the default m_SlowDown of -0.3, the multiplier is whatever GetNegatifEffect
            // derives for the power colour; the duration is adjusted by colour in the same way.
            lPowerStatusData.m_SpeedMultiplier = PowerUtil.GetNegatifEffect(mTypedPowerData.m_SlowDown, mTypedPowerData.PowerColor);
            lPowerStatusData.m_Duration = PowerUtil.GetDuration(mTypedPowerData.m_SlowDownDuration, mTypedPowerData.PowerColor);
            lPowerStatusData.m_Caster = mCaster.gameObject;
            lPowerStatusData.m_SlowFX = mTypedPowerData.m_SlowFx;
            lPowerStatusData.m_SlowFXLocalPosition = new Vector3(0f, SLOW_FX_Y, 0f);
            lPowerStatusData.m_SlowFXLocalEulerAngle = new Vector3(SLOW_FX_ROTATION, 0f, 0f);
            lPowerStatusData.m_PoolName = "Power";
            lPowerStatusData.m_StatusClass = typeof(ChangeGlobalSpeedEffect);
            lStatusEffect.Init(lPowerStatusData);
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);
        // StopAllCoroutines must run before WaitUntilDone is started below, or it would stop that
        // wait as well.
        StopAllCoroutines();

        // Cancellation detaches the collision handler and pools everything immediately. A normal
        // end only stops the aura and defers pooling.
        if (a_IsPowerCanceled)
        {
            if (m_Hitzone != null)
            {
                m_Hitzone.m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
                m_Hitzone = null;
            }

            AddAllToPool();
            OnPowerDone();
        }
        else
        {
            m_AuraFx.Stop();
            StartCoroutine(WAIT_UNTIL_DONE_ID);
        }
    }

    /// <summary>
    /// Lists the crack and geyser sound names so the base class can work with this power's sounds.
    /// </summary>
    protected override string[] CreateSfxLinkageList()
    {
        string[] lSfxLinkageList = {
            mTypedPowerData.m_CrackSfxLinkage,
            mTypedPowerData.m_GeyserSfxLinkage
        };

        return lSfxLinkageList;
    }

    /// <summary>
    /// Enemies still airborne here have their grounded handler removed and their trail pooled. They
    /// therefore receive no damage or slow from this cast.
    /// </summary>
    private void AddAllToPool()
    {
        if (m_AuraFx != null)
        {
            m_AuraFx.AddToPool();
            m_AuraFx = null;
        }

        if (m_ActivateFx != null)
        {
            m_ActivateFx.AddToPool();
            m_ActivateFx = null;
        }

        for (int i = 0, lMaxCount = m_EnemyControllerList.Count; i < lMaxCount; ++i)
        {
            LevitateBahavior lLevitateBahavior = m_EnemyControllerList[i].GetComponent<LevitateBahavior>();
            if (lLevitateBahavior != null)
            {
                lLevitateBahavior.OnEnemyGrounded -= OnEnemyGrounded;
            }

            PlayingFX lPlayingFx = m_EnemyControllerList[i].GetComponentInChildren<PlayingFX>();
            if (lPlayingFx != null)
            {
                lPlayingFx.AddToPool();
            }
        }

        m_EnemyControllerList.Clear();
    }

    /// <summary>
    /// Waits m_WaitingTimeFadeParticules seconds after the aura is stopped, then pools the FX and
    /// reports the power done.
    /// </summary>
    private IEnumerator WaitUntilDone()
    {
        float lTime = 0f;

        while (lTime < mTypedPowerData.m_WaitingTimeFadeParticules)
        {
            lTime += Time.deltaTime;
            yield return 0;
        }

        AddAllToPool();
        OnPowerDone();
    }
    
}
