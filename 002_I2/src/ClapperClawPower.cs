/*
 * Strikes one random enemy with a burst of claw hits. UnleashPower plays the activation effect and
 * sound, then starts HitTarget. HitTarget waits m_WaitingTimeBeforeSlash, lands m_AmountOfHit hits
 * 0.2 s apart and forces the power done; ManagePowerDone then calls OnPowerDone.
 */
using System.Collections;
using FrimaEngine;
using UnityEngine;

public class ClapperClawPower : Power
    {
        private ClapperClawData mTypedPowerData;

        public override void Cast()
        {
            mTypedPowerData = PowerUtil.GetPowerData(EPower.CLAPPER_CLAW) as ClapperClawData;
            SetPowerData(mTypedPowerData);
            mCaster.CastPower(EPower.CLAPPER_CLAW, UnleashPower);
        }

        public override void UnleashPower()
        {
            base.UnleashPower();
            MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_FX_ClapperClaw_Activate, mCaster.transform.position, Vector3.zero, mTypedPowerData.Duration, "Power");
            MonoSingleton<GameAudioManager>.Instance.Play2DSound("Power_ClapperClaw", 1);

            // The as cast gives null for a result that is not an EnemyController; HitTarget then
            // skips the hits.
            var enemy = CombatEnemyUtil.GetRandomEnemy() as EnemyController;
            StartCoroutine(HitTarget(enemy));
        }

        private IEnumerator HitTarget(EnemyController aEnemyController)
        {
            // Damage is fixed once, before the wait, and the same HitData is reused for every
            // strike.
            var damage = GetDamage(mTypedPowerData.m_FlatBaseDamagePerHit, mTypedPowerData.m_AttackPowerPercent_PerHit);
            var hit = new HitData(damage, mCaster, EPowerColor.RED);
            hit.HitStrength = EHitStrength.STRONG;
            hit.HitSoundName = "ClapperClaw_Hit";

            yield return new WaitForSeconds(mTypedPowerData.m_WaitingTimeBeforeSlash);

            if (aEnemyController != null)
            {
                for (int i = 0; i < mTypedPowerData.m_AmountOfHit; i++)
                {
                    // Checked before each strike, since the enemy can be destroyed during the 0.2
                    // s gaps; Unity's == treats destroyed objects as null.
                    if (aEnemyController == null)
                        break;

                    var pos = aEnemyController.transform.position;
                    // Effects appear half a unit up and toward +z from the enemy's origin.
                    pos.z += .5f;
                    pos.y += .5f;

                    // Vfx
                    MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_FX_ClapperClaw_Hit, pos, Vector3.zero, mTypedPowerData.Duration, "Power");
                    MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_FX_ClapperClaw_Slash, pos, Vector3.zero, mTypedPowerData.Duration, "Power");

                    aEnemyController.ReceiveHit(hit);

                    // With the defaults, hits land at 2.25, 2.45, 2.65, 2.85 and 3.05 s, and the
                    // power ends after about 3.25 s.
                    yield return new WaitForSeconds(.2f);
                }
            }

            yield return null;
            MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mTypedPowerData.PowerID);
        }

        protected override void ManagePowerDone(bool a_IsPowerCanceled)
        {
            base.ManagePowerDone(a_IsPowerCanceled);
            OnPowerDone();
        }
    }
