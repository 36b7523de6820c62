/*
 * Sea dragon trail. Each dropped collider plays a footstep sound. Characters entering the trail
 * get a ChangeGlobalSpeedEffect, which is ended when they leave. EffectDone stops dropping
 * colliders and sends a wave from the first collider toward the second. The base EffectDone is
 * held back until the wave raises OnWaveCrush.
 */
using UnityEngine;
using FrimaEngine;

public class SeaDragonTrailEffect : TrailEffect
{
    SeaDragonData m_Data;
    GameObject m_Wave;
    SeaDragonWave m_WaveScript;
    float m_SpeedModifier;

    public SeaDragonTrailEffect()
    {
    }

    public override void Init(StatusEffectData aData)
    {
        m_Data = PowerUtil.GetPowerData(EPower.SEA_DRAGON) as SeaDragonData;
        m_SpeedModifier = PowerUtil.GetEffect(m_Data.SpeedModifier, m_Data.PowerColor);
        // Set before base.Init, and the same m_Data object is later handed to the wave.
        m_Data.m_Caster = m_Parent;
        base.Init(aData);

        ParticleLifetimeOverDuration[] lParticles = mTrailFX.GetComponentsInChildren<ParticleLifetimeOverDuration>();
        for(int i = lParticles.Length - 1; i >= 0; i--)
        {
            // Every trail particle lives twice the power's BLUE duration, whatever the power's
            // actual color.
            lParticles[i].SetLifeTimeDuration(PowerUtil.GetDuration(m_Data.Duration, EPowerColor.BLUE) * 2f);
        }
    }

    protected override void ColliderDropped(TrailCollider aCollider)
    {
        MonoSingleton<AudioManager>.Instance.PlaySound("SeaDragon_Footstep_SFX", transform, 1f, 0f, 0f);
    }

    protected override void CharacterEnteredTrail(CharacterController aEnemy)
    {
        // A null result is skipped, and the character then gets no speed change.
        ChangeGlobalSpeedEffect lSpeedEffect = aEnemy.AddStatusEffect<ChangeGlobalSpeedEffect>(false);
        if (lSpeedEffect != null)
        {
            ChangeGlobalSpeedEffectData lData = new ChangeGlobalSpeedEffectData();
            lData.m_SpeedMultiplier = m_SpeedModifier;
            // A duration of -1 leaves the ending to CharacterLeavedTrail.
            lData.m_Duration = -1f;
            lData.m_StatusClass = typeof(ChangeGlobalSpeedEffect);
            lSpeedEffect.Init(lData);
        }
    }

    protected override void CharacterLeavedTrail(CharacterController aEnemy)
    {
        ChangeGlobalSpeedEffect lSpeedEffect = aEnemy.gameObject.GetComponent<ChangeGlobalSpeedEffect>();
        if (lSpeedEffect != null)
        {
            lSpeedEffect.EndEffect();
        }
    }

    protected override void EffectDone()
    {
        StopDroppingColliders();
        SpawnWave();
    }

    void SpawnWave()
    {
        // Needs two colliders: the first is the spawn point and the second sets the direction.
        // With fewer, no wave spawns and the effect completes at once.
        if (mColliderList.Count > 1)
        {
            Vector3 lSpawnPos = mColliderList[0].transform.position;
            m_Wave = FXManager.Instance.PlayFX(m_Data.m_WaveFX, lSpawnPos, Vector3.forward, 0f, "Power", -1).gameObject;
            m_Wave.transform.LookAt(mColliderList[1].transform.position);
            mColliderList[0].DestroyCollider();
            m_WaveScript = m_Wave.GetComponent<SeaDragonWave>();
            m_WaveScript.OnWaveCrush += OnWaveCrush;
            // The wave receives the same collider list after its first collider has been
            // destroyed.
            m_WaveScript.Init(m_Data, mColliderList);
        }
        else
        {
            base.EffectDone();
        }
    }

    void OnWaveCrush()
    {
        // Unsubscribed first so a repeated crush event cannot finish the effect a second time.
        m_WaveScript.OnWaveCrush -= OnWaveCrush;
        base.EffectDone();
    }
}
