/*
 * An effect zone that rides along with a target. Init starts the fire loop sound and adds a
 * damage-over-time status built from the fireball data. It also records the start position and the
 * offset. FixedUpdate then pins the zone to target plus offset each physics step and rolls the
 * mesh by the distance moved. OnDisable stops the loop and drops the target before the base
 * cleanup.
 */
using FrimaEngine;
using UnityEngine;

public class RollingFireball : EffectZone
{
	public Transform mFireballMesh;

    private Transform mTarget;

    private Vector3 mLastFramePos;

    private Vector3 m_OffsetBall;

    public void Init(RollingFireballData aData, Transform aTarget)
    {
        MonoSingleton<AudioManager>.Instance.PlaySound("RollingFireball_FireLoop_SFX", this.transform);
        this.mTarget = aTarget;
        DamageOverTimeData statusData = new DamageOverTimeData();
        statusData.HitFrequency = aData.DamageFrequency;
        statusData.m_StatusClass = typeof(DamageOverTimeEffect);
        // Each tick's damage uses the explosion's flat and attack-power inputs along with the
        // data's power colour.
        statusData.HitDamage = PowerUtil.GetDamage(aData.m_ExplosionFlatBaseDamage, aData.ExplosionAttackPowerPercent, aData.PowerColor);
        statusData.SoundOnHit = "RollingFireball_HitEnemy_SFX";
        this.AddStatus(statusData);
        // Seeding the last position prevents a large first-frame roll from the spawn point.
        this.mLastFramePos = this.transform.position;
        this.m_OffsetBall = aData.m_OffsetBall;
    }

    private void FixedUpdate()
    {
        // mTarget is set only by Init, so Init must come before the first FixedUpdate.
        this.transform.position = this.mTarget.position + this.m_OffsetBall;

        Vector3 currentPos = this.transform.position;
        Vector3 deltaPos = currentPos - this.mLastFramePos;
        this.mLastFramePos = currentPos;
        // Movement along z turns the mesh about x, and movement along x turns it about -z, at 25
        // degrees per unit. For example, moving 0.1 on z adds 2.5 degrees about x.
        this.mFireballMesh.Rotate(new Vector3(deltaPos.z * 25, 0f, -deltaPos.x * 25), Space.World);
    }

    public override void OnDisable()
    {
        MonoSingleton<AudioManager>.Instance.StopSound("RollingFireball_FireLoop_SFX");
        this.mTarget = null;
        base.OnDisable();
    }
}
