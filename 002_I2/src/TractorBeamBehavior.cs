/*
 * Lifts a character with a beam and then slams it down. OnEnter reads the damage and power data,
 * picks a random lift time and starts UpdateBehavior. That coroutine waits 0.5 s, runs
 * MoveCharacterUp for the lift time, plays the down effect at ground level and waits 0.3 s. It
 * then re-enables physics, applies a downward velocity change, waits 0.15 s, deals the hit and
 * reports done. The coroutines are started and stopped by name so that OnInterrupted can cancel
 * both and restore physics.
 */
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;

public class TractorBeamBehavior : CrowdControledBehaviour
{
    private CharacterController mCharacter;
    private int mDamageUpgraded;
    private TractorBeamData mTypedPowerData;
    private float mBeamUpTime;

    public override void OnEnter(object[] aParams)
    {
        mDamageUpgraded = (int)aParams[0];
        mTypedPowerData = aParams[1] as TractorBeamData;
        mCharacter = GetComponent<CharacterController>();

        // The upper bound is the maximum lift time passed through PowerUtil.GetEffect with the
        // power color; the lower bound is used as it is.
        mBeamUpTime = Random.Range(mTypedPowerData.BeamUpTimeMin, PowerUtil.GetEffect(mTypedPowerData.BeamUpTimeMax, mTypedPowerData.PowerColor));
        StartCoroutine("UpdateBehavior");
    }

    IEnumerator MoveCharacterUp()
    {
        mCharacter.DisablePhysics();

        MonoSingleton<AudioManager>.Instance.PlaySound("Power_TractorBeam");

        MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.FXTractorBeamUp, mCharacter.transform.position, Vector3.forward, mBeamUpTime, "Power");
        // The loop does not end by itself; UpdateBehavior or OnInterrupted stops it by name.
        while (true)
        {
            // The per-frame step is force / lift time * deltaTime, so the total rise over the lift
            // time is about the beam-up force. For example, a force of 6 over 2 s at 60 fps gives
            // 0.05 units per frame, or 6 units over 120 frames.
            float aMoveSpeed = mTypedPowerData.m_BeamUpForce / mBeamUpTime * Time.deltaTime;
            mCharacter.transform.Translate(new Vector3(0, aMoveSpeed, 0));
            yield return null;
        }
    }
    
    IEnumerator UpdateBehavior()
    {
        yield return new WaitForSeconds(.5f);
        StartCoroutine("MoveCharacterUp");
        yield return new WaitForSeconds(mBeamUpTime);
        StopCoroutine("MoveCharacterUp");

        Vector3 aSpawnPos = mCharacter.transform.position;
        // The down effect is placed directly under the character at y = 0.
        aSpawnPos.y = 0;
        MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.FXTractorBeamDown, aSpawnPos, Vector3.forward, mTypedPowerData.BeamDownTime, "Power");


        yield return new WaitForSeconds(.3f);

        mCharacter.EnablePhysics();

        // VelocityChange applies the downward change directly, regardless of the body's mass.
        mCharacter.GetComponent<Rigidbody>().AddForce(Vector3.down * mTypedPowerData.BeamDownForce, ForceMode.VelocityChange);

        yield return new WaitForSeconds(.15f);

        MonoSingleton<AudioManager>.Instance.PlaySound("TractorBeam_Hit_SFX");

        HitData aHit = new HitData(mDamageUpgraded, null, mTypedPowerData.PowerColor);
        // The hit strength is set to MEDIUM after the hit data is constructed.
        aHit.HitStrength = EHitStrength.MEDIUM;
        mCharacter.ReceiveHit(aHit);

        OnBehaviorDone();
    }

    public override void OnUpdate()
    {
    }
    
    public override void OnInterrupted()
    {
        StopCoroutine("UpdateBehavior");
        StopCoroutine("MoveCharacterUp");
        mCharacter.EnablePhysics();
        OnBehaviorDone();
    }
    
    public override void Reset()
    {
    }
}
