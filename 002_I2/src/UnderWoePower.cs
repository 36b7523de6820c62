/*
 * Rains underwear objects around the caster on a timer for as long as the power runs. Cast loads
 * UnderWoeData and stores the caster on it, so each UnderWoeUnderwear can credit its effects to
 * that caster. UnleashPower starts an endless drop loop. ManagePowerDone stops the loop and clears
 * the hit list shared by all underwear instances.
 */
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;

public class UnderWoeData : PowerData
{
    /* Sound */
    public string m_FallSoundName = "UnderWoe_Fall_SFX";
    public string m_ShrinkSoundName = "UnderWoe_V2_SFX";

    /* FX */
    public RData m_ScaleUpFX;
    public RData m_ScaleDownFX;
    public RData m_UnderwareFX;

    public string m_GrowthSoundName = "UnderWoe_Warning_SFX";

    /* Data */
    public float m_FallCooldown = 1f;
    public float m_AttackReducePercent = -0.33f;
    public float m_MovementSpeedPercent = -0.2f;
    public float m_ShrinkDuration = 5f;
    public float m_RainRange = 5f;
    public float m_UnderwareDiameter = 1f;
    public Vector3 m_ShrinkSpeed = new Vector3(0.1f, 0.1f, 0.1f);
    public Vector3 m_ShrinkScale = new Vector3(0.5f, 0.5f, 0.5f);
    public float m_m_ShrinkGrowthDelay = 0.5f;

    /// <summary>
    /// Filled by UnderWoePower.Cast rather than set in the inspector.
    /// </summary>
    [HideInInspector]
    public CharacterController m_Caster;
}

public class UnderWoePower : Power
{
    UnderWoeData m_PowerData;
    Vector3 m_Target;

    /*------------------------------------------------------------------- 
     * Public Methods
     --------------------------------------------------------------------*/

    public override void Cast()
    {
        m_PowerData = PowerUtil.GetPowerData(EPower.UNDER_WOE) as UnderWoeData;
        SetPowerData(m_PowerData);
        mCaster.CastPower(EPower.UNDER_WOE, UnleashPower);
        // Underwear read m_Caster when they apply effects, not when they spawn.
        m_PowerData.m_Caster = mCaster;
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        StartCoroutine(DropUnderwearEachCooldownTime());
    }

    /*------------------------------------------------------------------- 
     * Cooldown
     --------------------------------------------------------------------*/

    IEnumerator DropUnderwearEachCooldownTime()
    {
        // Runs until StopAllCoroutines in ManagePowerDone. Each pass plays the fall sound on the
        // caster, picks a target and spawns one underwear.
        while (true)
        {
            GameAudioManager.Instance.Play3DSoundWithParent(m_PowerData.m_FallSoundName, mCaster.transform);
            GetTarget();
            // The FX lives 4 s plus the fade time and fades at 4 s. Its collider arms at 3.5 s,
            // leaving half a second to catch an enemy.
            GameObject underwareFX = FXManager.Instance.PlayFX(m_PowerData.m_UnderwareFX, m_Target, Vector3.zero, 4f + m_PowerData.m_WaitingTimeFadeParticules, "Power", 4f).gameObject;
            UnderWoeUnderwear underwear = underwareFX.GetComponent<UnderWoeUnderwear>();
            underwear.Init(m_PowerData, m_Target);
            // The interval is GetEffect of m_FallCooldown.
            yield return new WaitForSeconds(GetEffect(m_PowerData.m_FallCooldown));
        }
    }

    /*------------------------------------------------------------------- 
     * Get Randoms
     --------------------------------------------------------------------*/

    private void GetTarget()
    {
        // Picks a random point within m_RainRange of the caster, using the same layer mask that
        // the underwear test in OnTriggerEnter.
        m_Target = CombatEnemyUtil.GetRandomZoneTarget(mCaster, m_PowerData.m_RainRange, 65536, 0f);
    }

    /*------------------------------------------------------------------- 
     * Signals callback
     --------------------------------------------------------------------*/

    protected override void ManagePowerDone(bool a_IsPowerCanceled) {
        base.ManagePowerDone(a_IsPowerCanceled);
        // Cleared so that enemies hit during this cast can be hit again on the next cast.
        UnderWoeUnderwear.ResetEnemyHitList();
        StopAllCoroutines();
        OnPowerDone();
    }
}
