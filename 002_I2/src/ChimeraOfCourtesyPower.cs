/*
 * Ends itself as soon as it unleashes. UnleashPower asks the activation manager to force the power
 * done, and ManagePowerDone then calls OnPowerDone without waiting for any fade.
 */
using FrimaEngine;
using UnityEngine;

public class ChimeraOfCourtesyPower : Power
    {
        private ChimeraOfCourtesyData mTypedPowerData;

        public override void Cast()
        {
            mTypedPowerData = PowerUtil.GetPowerData(EPower.CHIMERA_OF_COURTESY) as ChimeraOfCourtesyData;
            SetPowerData(mTypedPowerData);
            mCaster.CastPower(EPower.CHIMERA_OF_COURTESY, UnleashPower);
        }

        public override void UnleashPower()
        {
            base.UnleashPower();
            // Forced done within the same call, so the power has no active time.
            MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mTypedPowerData.PowerID);
        }

        protected override void ManagePowerDone(bool a_IsPowerCanceled)
        {
            base.ManagePowerDone(a_IsPowerCanceled);
            OnPowerDone();
        }
    }
