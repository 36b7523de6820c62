/*
 * Runs the knight-summon sequence. Init builds one effect set per knight, initializes each
 * EachKnightScript with its set and index, plays a beam effect on the caster and starts
 * OrderKnights. That coroutine plays the knights one after another, m_hologrameTimer seconds
 * apart, and after the last one adds speed, damage-dealt and damage-taken status effects to the
 * caster. Because knight i reads m_KnightsFX[i], m_Knights must hold no more than the five effect
 * sets built here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;

public class OrderOfKnight : MonoBehaviour
{
    /// <summary>
    /// A knight's index selects both its effect set and its 72 degree slot around the caster.
    /// </summary>
    public List<EachKnightScript> m_Knights;
    GameObject m_Beam_Casting;
    List<KnightAnim> m_KnightsFX;

    public void Init(OrderOfTheKnightsCodePower aPower)
    {
        InitResources(aPower);

        for (Int32 i = 0; i < m_Knights.Count; ++i)
        {
            m_Knights[i].Init(m_KnightsFX[i], aPower, i);
        }

        PlayBeamCasting(aPower);
        StartCoroutine(OrderKnights(aPower));
    }
    /// <summary>
    /// All five knights use the same rise trail resource.
    /// </summary>
    public void InitResources(OrderOfTheKnightsCodePower aPower)
    {
        OrderOfTheKnightsCodeData t_Data = aPower.TypedPowerData;

        m_KnightsFX = new List<KnightAnim>();

        m_KnightsFX.Add(new KnightAnim(t_Data.m_ArronPortal_FX, t_Data.m_ArronTrail_FX, t_Data.m_LanceTrail_FX));
        m_KnightsFX.Add(new KnightAnim(t_Data.m_AxlPortal_FX, t_Data.m_AxlTrail_FX, t_Data.m_LanceTrail_FX));
        m_KnightsFX.Add(new KnightAnim(t_Data.m_ClayPortal_FX, t_Data.m_ClayTrail_FX, t_Data.m_LanceTrail_FX));
        m_KnightsFX.Add(new KnightAnim(t_Data.m_LancePortal_FX, t_Data.m_LancePortal_FX, t_Data.m_LanceTrail_FX));
        m_KnightsFX.Add(new KnightAnim(t_Data.m_MacyPortal_FX, t_Data.m_MacyTrail_FX, t_Data.m_LanceTrail_FX));

    }
    void PlayBeamCasting(OrderOfTheKnightsCodePower aPower)
    {
        // The beam lives for the power duration plus 2 seconds, with GetDuration() passed as the
        // last argument.
        m_Beam_Casting = MonoSingleton<FXManager>.Instance.PlayFX(aPower.TypedPowerData.m_Beam_Casting_FX, aPower.Caster.transform.position, Vector3.forward, aPower.GetDuration() + 2.0f, "Power", aPower.GetDuration()).gameObject;
        // Parented to the caster so the beam follows it.
        m_Beam_Casting.gameObject.transform.parent = aPower.Caster.transform;
    }
    IEnumerator OrderKnights(OrderOfTheKnightsCodePower aPower)
    {
        yield return new WaitForSeconds(0.2f);

        for (Int32 i = 0; i < m_Knights.Count; ++i)
        {
            m_Knights[i].PlayKnightAnim();
            // The buffs start after 0.2 + count × m_hologrameTimer seconds, because the loop also
            // waits after the last knight. For example, five knights at 0.5 seconds each give 2.7
            // seconds.
            yield return new WaitForSeconds(aPower.TypedPowerData.m_hologrameTimer);
        }

        DoPowerEffet(aPower);
    }
    void DoPowerEffet(OrderOfTheKnightsCodePower aPower)
    {
        // AddStatusEffect can return null, so each effect is set up only when it was actually
        // added.
        ChangeMoveSpeedEffect t_Effect = aPower.Caster.AddStatusEffect<ChangeMoveSpeedEffect>(false);
        if (t_Effect != null)
        {
            ChangeMoveSpeedEffectData t_Data = new ChangeMoveSpeedEffectData();
            // The speed value goes through GetEffect, while the damage multiplier below is used as
            // it is.
            t_Data.SpeedMultiplier = aPower.GetEffect(aPower.TypedPowerData.m_SpeedMultiplier);
            t_Data.m_Duration = aPower.GetDuration();
            t_Data.m_StatusClass = typeof(ChangeMoveSpeedEffect);
            t_Effect.Init(t_Data);
        }

        DamageDealtModifier t_Effect2 = aPower.Caster.AddStatusEffect<DamageDealtModifier>(false);
        if (t_Effect2 != null)
        {
            DamageDealtModifierEffectData t_Data = new DamageDealtModifierEffectData();
            t_Data.m_Duration = aPower.GetDuration();
            t_Data.m_pool = "Power";
            t_Data.DamageMultiplier = aPower.TypedPowerData.m_DamageMultiplier;
            t_Data.m_StatusClass = typeof(DamageDealtModifier);
            t_Effect2.Init(t_Data);
        }

        ReceivedDamageModifierEffect t_Effect3 = aPower.Caster.AddStatusEffect<ReceivedDamageModifierEffect>(false);
        if (t_Effect3 != null)
        {
            ReceivedDamageModifierEffectData t_Data = new ReceivedDamageModifierEffectData();
            // The defence value is negated before GetEffect and stored as DamageReduction.
            t_Data.DamageReduction = aPower.GetEffect(-aPower.TypedPowerData.m_DefenceMultiplier);
            t_Data.m_Duration = aPower.GetDuration();
            t_Data.m_StatusClass = typeof(ReceivedDamageModifierEffect);
            t_Effect3.Init(t_Data);
        }
    }
    /// <summary>
    /// Passes the deactivation on to every knight in the list.
    /// </summary>
    public void OnPowerDeactivated()
    {
        for (Int32 i = 0; i < m_Knights.Count; ++i)
        {
            m_Knights[i].OnPowerDeactivated();
        }
    }
}
