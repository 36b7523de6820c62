/*
 * BacklashLightningPower turns the first qualifying hit on the caster into chained lightning. When
 * a hitter strikes after unleash, that hitter takes a hit right away. Lightning then jumps to the
 * nearest enemy not yet struck, and from there onward, up to m_NbMaxEnemies targets in total.
 * Candidates are living enemies within m_Range of the caster. Each chained target is struck 0.1
 * seconds later through WaitHit, and the power is forced done right after the first trigger.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using FrimaEngine;

public class BacklashLightningData : PowerData {
    public RData m_FX_BacklashLightning_ShieldActivate;
    public RData m_FX_BacklashLightning_Activate;
    public RData m_FX_BacklashLightning_ElectricGate;
    public RData m_FX_BacklashLightning_Electrocute;

    public float m_FirstTargetAttackPowerPercent;
    public float m_OthersTargetAttackPowerPercent;
    /// <summary>
    /// This count includes the first target, so 5 means the hitter plus up to 4 chained enemies.
    /// </summary>
    public int m_NbMaxEnemies = 5;
    /// <summary>
    /// The range is measured from the caster, not from the previous link in the chain.
    /// </summary>
    public float m_Range = 15;
    public int m_TargetFlatBaseDamage = 10;
}

public partial class BacklashLightningPower : Power {

    private BacklashLightningData mTypedPowerData;

    private EnemyController m_Enemy1;
    private EnemyController m_Enemy2;
    private CharacterController m_Closest;
    private List<CharacterController> m_Available;
    private bool m_IsActive;

   public override void Cast() {
        mTypedPowerData = PowerUtil.GetPowerData(EPower.BACKLASH_LIGHTNING) as BacklashLightningData;
        SetPowerData(mTypedPowerData);

        mCaster.CastPower( EPower.BACKLASH_LIGHTNING, UnleashPower);
   }

   public override void UnleashPower() {
        base.UnleashPower();
        m_IsActive = true;
        mCaster.OnReceiveHit += OnReceiveHit;

        MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_FX_BacklashLightning_Activate, mCaster.transform.position+Vector3.up, Vector3.zero, 3f);
        MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_FX_BacklashLightning_ShieldActivate, mCaster.GetShieldTransform().position, Vector3.zero, 2f);
        // Son de l'activation du bouclier.
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("Backlash_Activate_SFX",mCaster.GetShieldTransform());
    }

    private void OnReceiveHit (HitData aHitData) {

        if(m_IsActive &&  aHitData.Hitter != null ) {
            // The candidate list is rebuilt from the current living enemies on every trigger.
            LookForAvailable();
            
            m_Enemy1 = aHitData.Hitter.GetComponent<EnemyController>();
            // Removing the hitter keeps it from being picked again as a chain target.
            m_Available.Remove(m_Enemy1);

			GameObject _go = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_FX_BacklashLightning_Electrocute, m_Enemy1.transform.position, Vector3.zero, 4f).gameObject;
            _go.transform.parent = m_Enemy1.transform;

            // The first target takes the first-target percent; every chained target uses
            // m_OthersTargetAttackPowerPercent.
            HitData _data = new HitData( GetDamage(mTypedPowerData.m_TargetFlatBaseDamage, mTypedPowerData.m_FirstTargetAttackPowerPercent), mCaster, mTypedPowerData.PowerColor );
            _data.HitStrength = EHitStrength.MEDIUM;
            _data.IsDirect = false;
            m_Enemy1.ReceiveHit( _data );

            // For example, 6 candidates with a max of 5 give 4 links, while 2 candidates give 2
            // links.
            int _nb = Mathf.Min( m_Available.Count, mTypedPowerData.m_NbMaxEnemies-1 );

            // Faire le reste des cibles
            for (int i = 0; i < _nb; ++i) {

                m_Closest = null;
                float _maxDist = float.MaxValue;
                float _dist;
                int _closest = -1;

                // A linear scan finds the candidate closest to the current link source.
                for (int j = 0; j < m_Available.Count; j++) {
                    _dist = Vector3.Distance(m_Enemy1.transform.position, m_Available[j].transform.position);
                    if (_dist < _maxDist) {
                        m_Closest = m_Available[j];
                        _maxDist = _dist;
                        _closest = j;
                    }
                }

                m_Enemy2 = m_Closest.GetComponent<EnemyController>();

				// The gate FX points from the current source toward the next target's position 2
				// units up.
				MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_FX_BacklashLightning_ElectricGate, m_Enemy1.transform.position, Vector3.zero, 2.0f, "Power").gameObject.transform.LookAt(m_Enemy2.transform.position + (Vector3.up * 2f));

                HitData _data2 = new HitData( GetDamage(mTypedPowerData.m_TargetFlatBaseDamage, mTypedPowerData.m_OthersTargetAttackPowerPercent), mCaster, mTypedPowerData.PowerColor );
                _data2.HitStrength = EHitStrength.MEDIUM;
                _data2.IsDirect = false;

                // These locals hold this link's pair for the coroutine, because m_Enemy1 is
                // reassigned at the end of the loop.
                CharacterController _temp = m_Enemy2;
                CharacterController _temp2 = m_Enemy1;

                // Each chained hit waits 0.1 seconds; all links start in the same frame, so they
                // land together.
                StartCoroutine(WaitHit(_data2, _temp, _temp2, 0.1f));

                // Les enemies qui deviendront le prochain centre de l'explosion
                m_Enemy1 = m_Enemy2;
                // Removing the chosen enemy makes the next pass pick a different one, measured
                // from this new source.
                m_Available.RemoveAt(_closest);
            }

            MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mTypedPowerData.PowerID);
        }
    }

    private IEnumerator WaitHit(HitData aHitData, CharacterController aTarget, CharacterController aPosSource,  float aWaitTime) {
        yield return new WaitForSeconds(aWaitTime);
		MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_FX_BacklashLightning_ElectricGate, aPosSource.transform.position, Vector3.zero, 2.0f, "Power").gameObject.transform.LookAt(aTarget.transform.position + (Vector3.up*2f));
        aTarget.ReceiveHit(aHitData);
    }

    private void LookForAvailable () {
        // Candidates come from the living enemies other than the caster.
        List<CharacterController> _list = CombatEnemyUtil.GetEnemyAliveListExcept(mCaster, false);
        m_Available = new List<CharacterController>();

        for (int i = 0; i < _list.Count; i++) {
            if (Vector3.Distance(mCaster.transform.position, _list[i].transform.position) <= mTypedPowerData.m_Range) {
                m_Available.Add(_list[i]);
            }
        }
    }

    private void ManageDone() {
        mCaster.OnReceiveHit -= OnReceiveHit;
        // Clearing the flag makes OnReceiveHit ignore any later hits.
        m_IsActive = false;
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled){
        base.ManagePowerDone(a_IsPowerCanceled);

        ManageDone();
        OnPowerDone();
    }
}
