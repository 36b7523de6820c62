/*
 * Casts the ground pound. UnleashPower plays the activation sound on the caster, then spawns the
 * explosion FX on the ground under a bone of the caster. It passes the damage from the flat and
 * percent values, together with the caster, to that FX's GroundPoundExplosion.
 */
using UnityEngine;
using FrimaEngine;

public class GroundPoundPower : Power
{
    private GroundPoundData mTypedPowerData;
    private const string POWER_ACTIVATION_SOUND_NAME = "Power_GroundPound";

    public override void Cast()
    {
        mTypedPowerData = PowerUtil.GetPowerData(EPower.GROUND_POUND) as GroundPoundData;
        SetPowerData(mTypedPowerData);
        mCaster.CastPower(EPower.GROUND_POUND, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        // AaronCharacterController casters use the shield bone; every other caster uses the weapon
        // bone.
        Vector3 lPosition = (mCaster is AaronCharacterController) ? mCaster.GetShieldBone().position : mCaster.GetWeaponBone().position;
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(POWER_ACTIVATION_SOUND_NAME, mCaster.transform, 1.0f, 500.0f);
        // Only the bone's x and z are kept, so the explosion is always placed at y 0.
        GameObject go = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_GroundPoundExplosion, new Vector3(lPosition.x, 0, lPosition.z), Vector3.forward, 4f, "Power", 2f).gameObject;
        go.GetComponent<GroundPoundExplosion>().Explode(GetDamage(mTypedPowerData.m_ExplosionFlatBaseDamage, mTypedPowerData.m_AttackPowerPercent), mCaster);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);
        OnPowerDone();
    }
}
