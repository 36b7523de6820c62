/*
 * WhiplashData holds the FX references and the damage multiplier. WhiplashPower spawns a Whips
 * object that marks every enemy and raises OnHitEnemy on a timer. Each time it is raised, every
 * enemy in the combat gets a DamageDealtModifier lasting the power's duration with that
 * multiplier. ManagePowerDone unbinds the handler and asks Whips to pool its FX.
 */
using FrimaEngine;
using System.Collections.Generic;
using UnityEngine;

public class WhiplashData : PowerData
{
    public RData m_Whips;
    public RData m_WhiplashFX;
    public RData m_WhiplashOutcomFX;

    public float m_DamageMultiplier;
}
public class WhiplashPower : Power
{
    WhiplashData mTypedPowerData;

    private Whips mWhips;

    public override void Cast()
    {
        mTypedPowerData = PowerUtil.GetPowerData(EPower.WHIPLASH) as WhiplashData;
        SetPowerData(mTypedPowerData);
        mCaster.CastPower(EPower.WHIPLASH, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        var typedPowerData = (WhiplashData)mPowerData;

        MonoSingleton<AudioManager>.Instance.PlaySound("Power_Whiplash");

        GameObject aWhipsGO = MonoSingleton<FXManager>.Instance.PlayFX(typedPowerData.m_Whips, base.transform.position, Vector3.forward, 0f, "Power").gameObject;
        mWhips = aWhipsGO.GetComponent<Whips>();
        // Subscribing before Initialize matters because Whips raises OnHitEnemy without a null
        // check.
        mWhips.OnHitEnemy += DoPowerDamage;

        // Initialize must come before SpawnWhips, because it creates the lists and captures the
        // enemy list that SpawnWhips walks.
        mWhips.Initialize(this);
        mWhips.SpawnWhips();
    }


    void DoPowerDamage()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound("Whiplash_AttackHit");

        List<CharacterController> aEnemyList = MonoSingleton<CombatManager>.Instance.GetEnemyList();

        // The foreach casts each CharacterController to EnemyController, so any entry of another
        // type throws InvalidCastException.
        foreach (EnemyController enemy in aEnemyList)
        {
            DamageDealtModifier aDamageMofifier = enemy.AddStatusEffect<DamageDealtModifier>();
            if (aDamageMofifier != null)
            {
                DamageDealtModifierEffectData aDamageData = new DamageDealtModifierEffectData();
                // Each modifier lasts the full power duration from the moment of the hit.
                aDamageData.m_Duration = GetDuration();
                aDamageData.m_pool = "Power";
                aDamageData.DamageMultiplier = mTypedPowerData.m_DamageMultiplier;
                aDamageMofifier.Init(aDamageData);
            }
        }
    }

    override protected void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);

        // unbind the event
        mWhips.OnHitEnemy -= DoPowerDamage;

        // After the handler is removed, no later Whips hit can add modifiers for this cast.
        StopAllCoroutines();

        mWhips.OnPowerDone();
    }
}
