/*
 * Runs the charging-attack power. Cast loads the typed data and hands UnleashPower to the caster
 * as the callback for when casting completes. UnleashPower starts the sound, a swirl effect on the
 * caster and a tinted glow on the weapon bone, and raises the activation manager's
 * instant-charging flag. ManagePowerDone tells the caster the attack is over, then either pools
 * both effects at once or stops them and waits out the fade time before pooling them and calling
 * OnPowerDone.
 */
using System.Collections;
using FrimaEngine;
using UnityEngine;

public class ChargingAttackPower : Power
    {
        /// <summary>
        /// Set in Cast; UnleashPower, SetWeaponFXColor and WaitUntilDone all read it, so Cast must
        /// run first.
        /// </summary>
        private ChargingAttackData mTypedPowerData;

        private PlayingFX mSwirlFX;
        private PlayingFX m_WeaponFXGO;

        /// <summary>
        /// Every particle system under the weapon effect, each given the data's weapon colour.
        /// </summary>
        private ParticleSystem[] m_ParticleSystems;


        public override void Cast()
        {
            mTypedPowerData = PowerUtil.GetPowerData(EPower.CHARGING_ATTACK) as ChargingAttackData;
            SetPowerData(mTypedPowerData);
            mCaster.CastPower(EPower.CHARGING_ATTACK, UnleashPower);
        }

        public override void UnleashPower()
        {
            base.UnleashPower();
            MonoSingleton<AudioManager>.Instance.PlaySound("Power_ChargingAttack", 1.0f, 0, 0.0f);
            mSwirlFX = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_SwirlFX, mCaster.transform.position, Vector3.forward, 0.0f, "Power");
            // Parenting keeps the swirl following the caster as it moves.
            mSwirlFX.transform.SetParent(mCaster.transform);
            MonoSingleton<PowerActivationManager>.Instance.IsInstantChargingAttack = true;

            SetWeaponFX();
            SetWeaponFXColor();
        }

        private void SetWeaponFX()
        {
            var pos = mCaster.GetWeaponBone().position;
            // Played at the bone's position, then parented and zeroed locally so it sits exactly
            // on the bone and turns with it.
            m_WeaponFXGO = MonoSingleton<FXManager>.Instance.PlayFX(GetWeaponFx(), pos, Vector3.zero, 0.0f, "Power");
            m_WeaponFXGO.transform.parent = mCaster.GetWeaponBone().transform;
            m_WeaponFXGO.transform.localPosition = Vector3.zero;
            m_WeaponFXGO.transform.localEulerAngles = Vector3.zero;
            // For Aaron the MeleeWeaponTrail component is left untouched; SetWeaponFXColor makes
            // the same exception.
            if (mCaster.GetKnightType() != EKnightType.Aaron)
                m_WeaponFXGO.GetComponent<MeleeWeaponTrail>().enabled = true;
        }

        private EFX GetWeaponFx()
        {
            switch (mCaster.GetKnightType())
            {
                case EKnightType.Clay:
                    return EFX.CLAY_YELLOW_WEAPON_GLOW;
                case EKnightType.Macy:
                    return EFX.MACY_YELLOW_WEAPON_GLOW;
                case EKnightType.Aaron:
                    return EFX.AARON_YELLOW_WEAPON_GLOW;
                case EKnightType.Lance:
                    return EFX.LANCE_YELLOW_WEAPON_GLOW;
                case EKnightType.Axl:
                    return EFX.AXL_YELLOW_WEAPON_GLOW;
            }
            // Any knight type outside the five cases gets Clay's glow.
            return EFX.CLAY_YELLOW_WEAPON_GLOW;
        }

        private void SetWeaponFXColor()
        {
            var obj = m_WeaponFXGO.gameObject;
            m_ParticleSystems = obj.GetComponentsInChildren<ParticleSystem>();

            if (mCaster.GetKnightType() != EKnightType.Aaron)
            {
                var weaponTrail = obj.GetComponent<MeleeWeaponTrail>();
                // The colour array is read, every entry overwritten and assigned back, so the
                // trail draws in one solid colour.
                var testColors = weaponTrail._colors;

                for (var i = 0; i < testColors.Length; i++)
                    testColors[i] = mTypedPowerData.m_WeaponFXColor;

                weaponTrail._colors = testColors;
            }

            for (var i = 0; i < m_ParticleSystems.Length; i++)
            {
                m_ParticleSystems[i].startColor = mTypedPowerData.m_WeaponFXColor;
            }
                
        }

        protected override void ManagePowerDone(bool a_IsEndPower)
        {
            base.ManagePowerDone(a_IsEndPower);
            mCaster.InstantChargingAttackFinished();
            MonoSingleton<AudioManager>.Instance.StopSound("Power_ChargingAttack");
            // Ends coroutines left by any earlier end, such as a pending WaitUntilDone, before
            // choosing between an immediate and a delayed finish.
            StopAllCoroutines();

            if (a_IsEndPower)
            {
                StopAllFx();
                OnPowerDone();
            }
            else
            {
                // Stop leaves the effects alive so their particles can fade; WaitUntilDone pools
                // them later.
                mSwirlFX.Stop();
                m_WeaponFXGO.Stop();
                StopCoroutine("WaitUntilDone");
                // Started by name so the string form of StopCoroutine can end it.
                StartCoroutine("WaitUntilDone");
            }
        }

        private void StopAllFx()
        {
            // The null checks, together with nulling after pooling, make a second call do nothing.
            if (mSwirlFX != null)
            {
                mSwirlFX.AddToPool();
                mSwirlFX = null;
            }
            if (m_WeaponFXGO != null)
            {
                m_WeaponFXGO.AddToPool();
                m_WeaponFXGO = null;
            }
        }

        private IEnumerator WaitUntilDone()
        {
            float time = 0f;
            // Counts frame time up to the fade delay; with 1.5 s at 60 fps this is about 90
            // frames.
            while (time < mTypedPowerData.m_WaitingTimeFadeParticules)
            {
                time += Time.deltaTime;
                yield return 0f;
            }
            StopAllFx();
            OnPowerDone();
        }
    }
