/*
 * Traps a character in a tornado. OnEnter reads the tornado transform, the hit interval and the
 * damage, adds a death lock and turns off gravity. Each update pushes the rigidbody around the
 * tornado's axis toward a 2-unit orbit with an upward drift, using a speed that grows 5% per frame
 * up to 10, and deals yellow damage each interval. Reaching a local height of 5, or being
 * interrupted, releases the character: its velocity is cut and gravity restored. Once it is
 * grounded, the death lock is removed and the behavior reports done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrappedInTornadoBehavior : CrowdControledBehaviour
{
    private CharacterController mCharacter;
    private float mHitFrequency = 0.3f;
    private float mHitCountDown = 0.3f;
    private int mHitDamage = 2;
    private float mSpinRadius = 2.0f;
    private float mSpinSpeed = 0.4f;
    private bool mReleased;

    private Transform mTornado;

    private Rigidbody m_Body;

    public override void OnEnter(object[] aParams)
    {
        mTornado = aParams[0] as Transform;
        mHitFrequency = (float)aParams[1];
        mHitDamage = (int)aParams[2];
        m_Body = GetComponent<Rigidbody>();

        mHitCountDown = mHitFrequency;
        mCharacter = GetComponent<CharacterController>();

        mCharacter.AddDeathLock("TrappedInTornado");
        GetComponent<Rigidbody>().useGravity = false;
    }

    public override void OnUpdate()
    {
        if (mReleased)
        {
            return;
        }

        Vector3 aPos = transform.position;
        aPos.y = mTornado.position.y;
        // This is the offset from the tornado's axis, flattened to the tornado's height.
        Vector3 aThisTransform = aPos - mTornado.position;

        Vector3 aPerp = Vector3.Cross(aThisTransform, Vector3.up); ;
        // The cross product with up gives a perpendicular of the same length, so offset +
        // perpendicular points 45° around the axis. The step limits of 4 let RotateTowards reach
        // that direction, and normalizing puts the next point on the mSpinRadius circle.
        Vector3 aNextSpot = Vector3.RotateTowards(aThisTransform, aThisTransform + aPerp, 4, 4);
        aNextSpot = aNextSpot.normalized * mSpinRadius;
        // Steering toward that point both circles the character and pulls it onto the radius. y is
        // fixed at 0.3 so the character keeps rising.
        Vector3 aDirToMain = (aNextSpot - aThisTransform);
        aDirToMain.y = 0.3f;
        m_Body.velocity = aDirToMain * mSpinSpeed;
        // Example: starting from 0.4, multiplying by 1.05 each frame reaches the cap of 10 after
        // about 66 frames.
        mSpinSpeed *= 1.05f;
        mSpinSpeed = Mathf.Min(mSpinSpeed, 10);

        mHitCountDown -= Time.deltaTime;

        // Example: with a 0.3 s interval at 60 fps, a hit lands about every 18 frames.
        if (mHitCountDown <= 0f)
        {
            HitData aData = new HitData(mHitDamage, null, EPowerColor.YELLOW);
            aData.m_PowerColor = EPowerColor.YELLOW;
            mCharacter.ReceiveHit(aData);
            mHitCountDown = mHitFrequency;
        }

        // localPosition is used, so the 5-unit height is measured relative to the parent if there
        // is one.
        if(transform.localPosition.y >= 5f)
        {
            ReleaseFromTornado();
        }
    }

    public void ReleaseFromTornado()
    {
        // Repeated calls do nothing; only the first one cuts the velocity and starts the landing
        // wait.
        if (!mReleased)
        {
            mReleased = true;
            m_Body.velocity *= 0.3f;
            m_Body.useGravity = true;

            StartCoroutine(WaitAndRelease());
        }
    }

    private IEnumerator WaitAndRelease()
    {
        // The death lock is kept until the character is grounded.
        while (!mCharacter.IsGrounded())
        {
            yield return null;
        }
        mCharacter.RemoveDeathLock("TrappedInTornado");
        OnBehaviorDone();
    }

    public override void OnInterrupted()
    {
        ReleaseFromTornado();
    }

    public override void Reset()
    {
    }
}
