/*
 * Implements a power with no effect of its own. Cast loads its data and hands UnleashPower to the
 * caster. UnleashPower runs the base behaviour and then forces the power to finish through
 * PowerActivationManager. ManagePowerDone completes it with OnPowerDone.
 */
using FrimaEngine;

public class MagicAntiEvilUltraArmorUpgradePower : Power
{
    MagicAntiEvilUltraArmorUpgradeData mTypedPowerData;

    public override void Cast()
    {
        mTypedPowerData = PowerUtil.GetPowerData(EPower.MAGIC_ANTI_EVIL_ULTRA_ARMOR_UPGRADE) as MagicAntiEvilUltraArmorUpgradeData;
        SetPowerData(mTypedPowerData);

        mCaster.CastPower(EPower.MAGIC_ANTI_EVIL_ULTRA_ARMOR_UPGRADE, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mTypedPowerData.PowerID);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);

        OnPowerDone();
    }
}
