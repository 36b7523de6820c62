/*
 * Runs a power that swings a fist effect in a circle around the caster while a looping sound
 * follows the caster, then fades that sound before it reports completion. Cast loads the typed
 * data and gives UnleashPower to the caster as a callback. UnleashPower spawns the effects through
 * SpawnFist and starts the loop. From then on, Update moves the fist each frame and keeps the
 * spawn effect in front of the caster. ManagePowerDone either stops the sound and finishes at once
 * on cancel, or starts WaitUntilDone, which fades the loop before it calls OnPowerDone.
 */
using System.Collections;
using UnityEngine;

public class CyclonicStrikePower : Power
{
    private GameObject m_SpawnFistFXGO;
    private GameObject m_FistFXGO;
    private GameObject m_FistExplosionFXGO;

    private CyclonicStrikeFist m_CyclonicStrikeFist;
    /// <summary>
    /// Reused every frame as the fist's target point on its circle.
    /// </summary>
    private Vector3 m_DesiredPos;

    private Vector3 m_CasterRotation;

    private CyclonicStrikeData mTypedPowerData;

    private AudioSource m_LoopingSFX = null;
    /// <summary>
    /// Angle passed to Mathf.Cos and Mathf.Sin in Update. SpawnFist seeds it from the caster's Y
    /// Euler angle, and Update lowers it every frame.
    /// </summary>
    private float m_angle;

    public override void Cast()
    {
        // UnleashPower, Update and WaitUntilDone all read mTypedPowerData, so it must be set here
        // first. The as-cast yields null if the stored data is another type.
        mTypedPowerData = PowerUtil.GetPowerData(EPower.CYCLONIC_STRIKE) as CyclonicStrikeData;
        SetPowerData(mTypedPowerData);
        mCaster.CastPower(EPower.CYCLONIC_STRIKE, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        SpawnFist();
        // The source is parented to the caster so the loop moves with it. The reference is kept so
        // that a cancel, or the fade in WaitUntilDone, can stop it.
        m_LoopingSFX = FrimaEngine.MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("CyclonicStrike_FistLoop_SFX", mCaster.transform, 1, 500, 1);
    }

    void Update()
    {
        // Unity's bool conversion on a GameObject is false when the object is null or destroyed,
        // so the orbit stops once the fist effect is gone.
        if (m_FistFXGO)
        {
            Vector3 askedReferential = new Vector3(mCaster.transform.position.x, mCaster.transform.position.y + mTypedPowerData.m_FistHeight, mCaster.transform.position.z);

            // The step scales with frame time. For example, m_FistSpeed 2 over a 0.5 s frame
            // lowers the angle by 1.
            m_angle -= mTypedPowerData.m_FistSpeed * Time.deltaTime;

            // Places the fist on a circle of m_RotationRadius around a point m_FistHeight above
            // the caster. For example, radius 2 and angle 0 put it 2 units along +x from the
            // caster.
            m_DesiredPos.x = askedReferential.x + mTypedPowerData.m_RotationRadius * Mathf.Cos(m_angle);
            m_DesiredPos.y = askedReferential.y;
            m_DesiredPos.z = askedReferential.z + mTypedPowerData.m_RotationRadius * Mathf.Sin(m_angle);

            // The fist's position is only moved on the last line of this block, so the fist aims
            // from last frame's position.
            Vector3 lookingDirection = mCaster.transform.position - m_FistFXGO.transform.position;
            Quaternion desiredOrientation = Quaternion.LookRotation(lookingDirection);
            desiredOrientation *= Quaternion.Euler(0, mTypedPowerData.m_RotationOffset, 0);
            // Slerp moves only a fraction of the way each frame, set by m_FistRotationSpeed times
            // deltaTime. The fist therefore eases toward facing the caster, turned by
            // m_RotationOffset degrees.
            m_FistFXGO.transform.rotation = Quaternion.Slerp(m_FistFXGO.transform.rotation, desiredOrientation, mTypedPowerData.m_FistRotationSpeed * Time.deltaTime);
            m_FistFXGO.transform.position = m_DesiredPos;
        }

        if (m_SpawnFistFXGO)
        {
            // Uses world forward, not the caster's forward. An m_SpawnDistance of 4 puts the
            // effect 2 units along +z.
            m_SpawnFistFXGO.transform.position = mCaster.transform.position + Vector3.forward * mTypedPowerData.m_SpawnDistance / 2;
        }
    }

    private void SpawnFist()
    {
        Vector3 eulerAngles = new Vector3(0, 0, 270);
        Vector3 creationPositionSpawnFx = mCaster.transform.position;
        Vector3 creationPositionFistFx = mCaster.transform.position;
        creationPositionFistFx.y += 1;

        // The spawn effect lives for the power duration plus m_WaitingTimeFadeParticules, so it
        // outlasts the fist.
        m_SpawnFistFXGO = FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_SpawnFX, creationPositionSpawnFx, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, "Power", GetDuration(), true).gameObject;
        m_SpawnFistFXGO.transform.eulerAngles = eulerAngles;
        m_SpawnFistFXGO.transform.position = mCaster.transform.position + Vector3.forward * mTypedPowerData.m_SpawnDistance / 2;

        // The fist effect lives exactly GetDuration seconds.
        m_FistFXGO = FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_FistFX, creationPositionFistFx, Vector3.zero, GetDuration(), "Power", GetDuration() - mTypedPowerData.m_WaitingTimeFadeParticules).gameObject;
        m_FistFXGO.transform.eulerAngles = eulerAngles;

        // The fist prefab must carry CyclonicStrikeFist. Init gives it the caster and the data.
        m_CyclonicStrikeFist = m_FistFXGO.GetComponent<CyclonicStrikeFist>();
        m_CyclonicStrikeFist.Init(mCaster, mTypedPowerData);

        m_angle = mCaster.transform.eulerAngles.y;
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);

        // Ends any running WaitUntilDone before this call either restarts it or finishes at once.
        StopAllCoroutines();

        if (a_IsPowerCanceled)
        {
            if(m_LoopingSFX != null)
            {
                m_LoopingSFX.Stop();
                m_LoopingSFX = null;
            }

            StopCoroutine("WaitUntilDone");

            OnPowerDone();
        }
        else
        {
            StopCoroutine("WaitUntilDone");
            // Started by name, which lets the StopCoroutine calls above find it by that same name.
            StartCoroutine("WaitUntilDone");
        }
    }

    private IEnumerator WaitUntilDone()
    {
        float time = 0f;
        // Reads the volume at the moment the fade begins, so the fade starts from whatever level
        // the loop had.
        float startingVolume = m_LoopingSFX.volume;
        float currentVolume = 0;

        while (time < mTypedPowerData.m_LoopingSfxSpawnOutDelay)
        {
            time += Time.deltaTime;

            // The volume drops linearly with elapsed seconds. For example, a starting volume of 1
            // after 0.25 s gives 0.75.
            currentVolume = startingVolume - (startingVolume * (time / 1));
            m_LoopingSFX.volume = currentVolume;

            yield return 0;
        }

        // A cancel can clear m_LoopingSFX in the meantime, so it is checked before it is stopped.
        if (m_LoopingSFX != null)
        {
            m_LoopingSFX.Stop();
            m_LoopingSFX = null;
        }

        OnPowerDone();
    }
}
