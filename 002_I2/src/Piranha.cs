/*
 * Poolable piranha that stuns and hits a list of enemies when OnBite is called. Init must run
 * first to supply the targets and the caster and to load PiranhaBiteData, which gives the stun
 * duration. Leaving the pool plays a splash one unit behind the fish, and SplashIn plays one a
 * unit ahead of it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using FrimaEngine;

public class Piranha : MonoBehaviour, IPoolableObject
{
    #region Fields
    private List<EnemyController> mToBite;
    private PiranhaBiteData mPowerData;
    private KnightController m_Caster;
    #endregion
    public void Init(List<EnemyController> aToBite, KnightController a_Caster)
    {
        m_Caster = a_Caster;
        // A List is a reference type, so this keeps the caller's list, and changes made to it
        // later are seen at bite time.
        mToBite = aToBite;
        mPowerData = PowerUtil.GetPowerData(EPower.PIRANHA_BITE) as PiranhaBiteData;
    }
    public void OnEnterPool()
    {
    }
    public void OnExitPool()
    {
        MonoSingleton<FXManager>.Instance.PlayFX(EFX.PIRANHA_SPLASH, transform.position - transform.forward, Vector3.forward, 1.0f, "Power");
    }
    public void OnBite()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound("Piranha_Attack_SFX", transform, 1.0f);

        for(Int32 i = 0; i < mToBite.Count; ++i)
        {
            // Skips dead enemies and enemies that are already crowd-controlled, so an enemy under
            // control is neither stunned again nor damaged.
            if(mToBite[i].IsDead() == false && mToBite[i].IsCrowdControlled() == false)
            {
                // The behavior arguments are the stun duration from the data and the stun effect.
                mToBite[i].GetCrowdControlled(new CrowdControlledInfo("Stunned", typeof(StunBehavior), ECrowdControlPriority.STUNNED, new System.Object[]{mPowerData.m_StunDuration, EFX.STUNNED_FX}));

                // Damage comes from PowerUtil with base 0, multiplier 1 and the red power color,
                // and is delivered as a weak hit from the caster.
                HitData t_Hit = new HitData(PowerUtil.GetDamage(0, 1.0f, EPowerColor.RED), m_Caster, EPowerColor.RED);
                t_Hit.HitStrength = EHitStrength.WEAK;
                mToBite[i].ReceiveHit(t_Hit);
            }
        }
    }
    public void SplashIn()
    {
        MonoSingleton<FXManager>.Instance.PlayFX(EFX.PIRANHA_SPLASH, transform.position + transform.forward, Vector3.forward, 1.0f, "Power");
    }
}
