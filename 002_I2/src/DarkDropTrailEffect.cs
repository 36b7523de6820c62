/*
 * Holds the per-cast values for the dark trail and reacts to characters that cross it. Init starts
 * the footstep sound, pauses it, then resumes it with the fade-in time. A character that enters
 * hears a hit sound and gets two effects: a blind-type crowd control, unless already controlled or
 * dead, and a damage-over-time effect, unless it already has one. A character that leaves loses
 * its damage-over-time effect. EffectDone fades the footstep, stops dropping colliders, and calls
 * the base EffectDone only after m_TrailDurationAdded seconds.
 */
using System;
using System.Collections;
using UnityEngine;

public class DarkDropTrailEffectData : TrailEffectData
{
    public float m_TrailDurationAdded = 3;
    public float m_HitFrequency;
    public float m_EffectDuration;
    public int m_Damage;
    public float m_FX_TrailFadeIn = 1.5f;
    public EPowerColor m_PowerColor;
    public EPower m_PowerID;
}

public class DarkDropTrailEffect : TrailEffect, ICollisionSamplable
{
    private DarkDropTrailEffectData m_TypedData;

    public event Action<GameObject> OnDisabled;

    public override void Init(StatusEffectData aData)
    {
        base.Init(aData);

        m_TypedData = aData as DarkDropTrailEffectData;

        string linkage = "DarkDrop_Footstep_SFX";
        FrimaEngine.MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound(linkage);
        // The sound is paused right after it starts, then resumed with m_FX_TrailFadeIn passed to
        // UnPauseSound.
        FrimaEngine.MonoSingleton<FrimaEngine.AudioManager>.Instance.PauseSound(linkage);
        FrimaEngine.MonoSingleton<FrimaEngine.AudioManager>.Instance.UnPauseSound(linkage, m_TypedData.m_FX_TrailFadeIn);
    }

    protected override void CharacterEnteredTrail(CharacterController aCharacter)
    {
        FrimaEngine.MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("DarkDrop_Hit_SFX", aCharacter.transform, 1, 500, 1);

        AddBlindEffect(aCharacter);
        AddDamageOverTimeEffect(aCharacter);
        // The crowd control and damage effects are added before the base class handles the entry.
        base.CharacterEnteredTrail(aCharacter);
    }

    private void AddBlindEffect(CharacterController aCharacter)
    {
        // A character that is already crowd-controlled keeps its current control, and dead
        // characters are skipped.
        if(aCharacter.IsCrowdControlled() == false && aCharacter.IsDead() == false)
        {
            // The blind lasts m_EffectDuration as adjusted by PowerUtil.GetDuration for the
            // power's color.
            aCharacter.GetCrowdControlled(new CrowdControlledInfo("Confused", typeof(ConfusedBehaviour), ECrowdControlPriority.BLIND,
                                                                  PowerUtil.GetDuration(m_TypedData.m_EffectDuration, m_TypedData.m_PowerColor), EFX.BLIND_ICON));
        }
    }

    private void AddDamageOverTimeEffect(CharacterController aCharacter)
    {
        DamageOverTimeEffect lDamageOvertimeEffect = aCharacter.gameObject.GetComponent<DamageOverTimeEffect>();
        // A character holds at most one DamageOverTimeEffect. Entering the trail again while one
        // exists neither stacks it nor refreshes it.
        if (lDamageOvertimeEffect != null)
            return;

        lDamageOvertimeEffect = aCharacter.AddStatusEffect<DamageOverTimeEffect>();

        if (lDamageOvertimeEffect != null)
        {
            DamageOverTimeData lDamageOverTimeInfo = new DamageOverTimeData();
            lDamageOverTimeInfo.m_Duration = PowerUtil.GetDuration(m_TypedData.m_EffectDuration, m_TypedData.m_PowerColor);
            lDamageOverTimeInfo.HitFrequency = m_TypedData.m_HitFrequency;
            // Each tick deals the damage the power computed at unleash, every m_HitFrequency.
            lDamageOverTimeInfo.HitDamage = m_TypedData.m_Damage;
            lDamageOverTimeInfo.m_StatusClass = typeof(DamageOverTimeEffect);

            lDamageOvertimeEffect.Init(lDamageOverTimeInfo);
        }
    }

    protected override void CharacterLeavedTrail(CharacterController aCharacter)
    {
        RemoveDamageOverTimeEffect(aCharacter);
        base.CharacterLeavedTrail(aCharacter);
    }

    private void RemoveDamageOverTimeEffect(CharacterController aCharacter)
    {
        // The lookup is by type, so this ends whatever DamageOverTimeEffect the character has when
        // it leaves.
        DamageOverTimeEffect lDamageOvertimeEffect = aCharacter.gameObject.GetComponent<DamageOverTimeEffect>();
        if (lDamageOvertimeEffect != null)
        {
            lDamageOvertimeEffect.EndEffect();
        }
    }

    protected override void EffectDone()
    {
        // The footstep stops over m_TrailDurationAdded, which matches the delay in WaitUntilDone.
        FrimaEngine.MonoSingleton<FrimaEngine.AudioManager>.Instance.StopSound("DarkDrop_Footstep_SFX", m_TypedData.m_TrailDurationAdded);

        StopDroppingColliders();

        StopCoroutine("WaitUntilDone");
        // Restarted by name, so a second EffectDone call resets the wait rather than running two
        // waits.
        StartCoroutine("WaitUntilDone");
    }

    private IEnumerator WaitUntilDone()
    {
        yield return new WaitForSeconds(m_TypedData.m_TrailDurationAdded);

        base.EffectDone();
    }
}
