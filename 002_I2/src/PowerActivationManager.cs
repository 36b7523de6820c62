/*
 * Tracks active powers and their timed durations through locks, and broadcasts power lifecycle
 * events. A cast adds the power to the active list and locks it with this manager as owner.
 * ActivatePower then runs a timer coroutine that raises PowerDecrease each frame while the lock
 * holds. The timer stops when the duration elapses or the lock is removed, and only a timer that
 * still finds the lock releases it and raises PowerDurationDone. Locks are keyed by the power's
 * name plus an owner object, and a power is deactivated only when HasLock reports no lock left.
 */
using FrimaEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PowerActivationManager : MonoSingleton<PowerActivationManager>
{
    /// <summary>
    /// Set while a duration coroutine runs and cleared when it ends.
    /// </summary>
    public bool m_PowerCurrentlyActive = false;
    List<EPower> mPowerActivated;
    DictionaryLock mPowerLock;
    EPower mLastUsedPower;
    bool mIsLastPowerActive;
    bool mIsInstantChargingAttack;

    public event Action<EPower> PowerDeactivated;
    public event Action<EPower> PowerDurationDone;
    public event Action<EPower, float> PowerDecrease;
    public event Action<float> PowerIncrease;
    public event Action<EPower, bool> PowerActivationCompleted;
    public event Action<EPower> PowerCanceled;
    public event Action PowerCompleted;
    public event Action PowerCastStarted;

    public EPower LastUsedPower { get { return mLastUsedPower; } set { mLastUsedPower = value; } }
    public bool IsLastPowerActive { get { return mIsLastPowerActive; } set { mIsLastPowerActive = value; } }
    public bool PowerIsCurrentlyActive { get { return m_PowerCurrentlyActive; } set { m_PowerCurrentlyActive = value; } }
    public bool IsInstantChargingAttack { get { return mIsInstantChargingAttack; } set { mIsInstantChargingAttack = value; } }

    protected override void Init()
    {
        // Init must run before casting, locking or cancelling, since those use this lock and list.
        mPowerLock = new DictionaryLock();
        mPowerActivated = new List<EPower>();
        mLastUsedPower = EPower.NONE;
    }

    public void StartPowerCast(EPower aPower)
    {
        if (PowerCastStarted != null)
        {
            PowerCastStarted();
        }
        mPowerActivated.Add(aPower);
        // The lock is keyed by the enum name with this manager as owner, and the duration timer
        // checks that key each frame.
        mPowerLock.AddLock(aPower.ToString(), this);
    }
    public void ActivationPowerDone(EPower aPower,bool aSuccess)
    {
        if (PowerActivationCompleted != null)
        {
            PowerActivationCompleted(aPower,aSuccess);
        }
    }
    public void ActivatePower(EPower aPower, float aDuration, bool aUseUnscaledDeltaTime)
    {
        StartCoroutine(ExecutePowerDuration(aPower, aDuration, aUseUnscaledDeltaTime));
    }

    public void ForcePowerDone(EPower aPower)
    {
        StopCoroutine("ExecutePowerDuration");

        // Ends the power the same way the timer does on completion, but only if a lock is still
        // held.
        if (mPowerLock.HasLock(aPower.ToString()))
        {
            RemoveLockOnPower(aPower, this);


            if (PowerDurationDone != null)
            {
                PowerDurationDone(aPower);
            }

            MonoSingleton<AudioManager>.Instance.PlaySound("PowerTime_Finish_SFX", 1.0f);
        }
    }

    public void ChargePower(float aAmount)
    {
        if (PowerIncrease != null)
        {
            PowerIncrease(aAmount);
        }
    }

    public void CancelAllPower()
    {
        // Locks are cleared first, so a running timer breaks out on its next frame and, finding no
        // lock, raises no PowerDurationDone.
        mPowerLock.Clear();
        foreach (EPower lPower in mPowerActivated)
        {
            if (PowerCanceled != null)
            {
                PowerCanceled(lPower);
            }

            if (PowerDeactivated != null)
            {
                PowerDeactivated(lPower);
            }
        }
        mPowerActivated.Clear();
    }
    //Update LastUsedPower
    public void UpdateLastPower(EPower aPower)
    {
        mLastUsedPower = aPower;
        // Recording a new last power resets the active flag.
        if (mIsLastPowerActive)
        {
            mIsLastPowerActive = false;
        }
    }
    public void EndPower()
    {
        if (PowerCompleted != null)
        {
            PowerCompleted();
        }
    }

    public void CancelPower(EPower aPower)
    {
        UpdateLastPower(aPower);//Update LastUserPower
        // A locked power is not cancelled; only a warning is logged.
        if (!mPowerLock.HasLock(aPower.ToString()))
        {
            if (PowerCanceled != null)
            {
                PowerCanceled(aPower);
            }

            if (PowerDeactivated != null)
            {
                PowerDeactivated(aPower);
            }
            mPowerActivated.Remove(aPower);
        }
        else
        {
            Debug.LogWarning("You try to cancel a power locked : " + aPower.ToString());
        }
    }

    public void AddLockOnPower(EPower aPower, object aLockBy)
    {
        mPowerLock.AddLock(aPower.ToString(), aLockBy);
    }

    public bool HasLockOnPower(EPower aPower)
    {
        return mPowerLock.HasLock(aPower.ToString());
    }

    public void RemoveLockOnPower(EPower aPower, object aLockBy)
    {
        // Releases the lock held by aLockBy, and deactivates the power only when HasLock reports
        // no lock left for it.
        mPowerLock.RemoveLock(aPower.ToString(), aLockBy);
        UpdateLastPower(aPower);//Update LastUserPower
        if (!mPowerLock.HasLock(aPower.ToString()))
        {
            if (PowerDeactivated != null)
            {
                PowerDeactivated(aPower);
            }

            mPowerActivated.Remove(aPower);
        }
        else
        {
            Debug.LogWarning("You try to cancel a power locked : " + aPower.ToString());
        }
    }

    IEnumerator ExecutePowerDuration(EPower aPower, float aDuration, bool aUseUnscaledDeltaTime)
    {
        m_PowerCurrentlyActive = true;

        float lProgress = 0f;
        bool lUseUnscaledDeltaTime = aUseUnscaledDeltaTime;

        do
        {
            // While time is paused, scaled delta time is used, so progress stops even for unscaled
            // powers. The caller's choice comes back once time resumes.
            if (Time.timeScale == 0)
            {
                aUseUnscaledDeltaTime = false;
            }
            else
            {
                aUseUnscaledDeltaTime = lUseUnscaledDeltaTime;
            }

            // Removing the lock from outside ends the timer early.
            if (!mPowerLock.HasLock(aPower.ToString()))
            {
                break;
            }

            if (aUseUnscaledDeltaTime)
            {
                lProgress += Time.unscaledDeltaTime;
            }
            else
            {
                lProgress += Time.deltaTime;
            }

            // Listeners get the elapsed seconds, not the remaining time.
            if (PowerDecrease != null)
            {
                PowerDecrease(aPower, lProgress);
            }

            // The do-while gives at least one tick and PowerDecrease while the lock is held, even
            // when aDuration is zero or less.
            yield return null;
        } while (lProgress < aDuration);

        m_PowerCurrentlyActive = false;
        if (mPowerLock.HasLock(aPower.ToString()))
        {
            RemoveLockOnPower(aPower, this);


            if (PowerDurationDone != null)
            {
                PowerDurationDone(aPower);
            }

            MonoSingleton<AudioManager>.Instance.PlaySound("PowerTime_Finish_SFX", 1.0f);
        }
    }
}
/// <summary>
/// Serializable pair of a knight level and a maximum energy.
/// </summary>
[System.Serializable]
public class MaxEnergyPerKnightLevel
{
    public float m_KnightLevel;
    public float m_MaxEnergy;
}
