/*
 * Tracks a countdown as a start time plus a duration, reading the UnbiasedTime clock whenever
 * Elapsed is queried, so Progress, RemainingTime and IsComplete are worked out on demand. Nothing
 * here calls Complete. Calling it clears Ongoing and raises OnTimerCompleted whether or not
 * IsComplete is true, because IsComplete only compares elapsed time with Duration. Only Ongoing,
 * Duration and the start time are serialized.
 */
using System;
using UnityEngine;
using OptimizedSerialization;
using FrimaEngine;

// Persistent timer that requires "Update"ing for completion.
// In contrast to "PowerColldownTimer", which calculates the
// remaining time upon request.
public class PersistentTimer : IOptzSerializable
{
    public bool Ongoing;
    public TimeSpan Duration;
    private DateTime mStartTime;
    private string mTimerName;

    public event Action<PersistentTimer> OnTimerCompleted;

    public virtual void Reset()
    {
        Ongoing = false;
        mStartTime = DateTime.MinValue;
        Duration = TimeSpan.Zero;
    }

    public virtual void Start(TimeSpan duration)
    {
		DateTime now = UnbiasedTime.Instance.Now();

		// A second Start while the timer is running is ignored, so the first start time and
		// duration are kept.
		if ( !Ongoing )
        {
            Ongoing = true;
            mStartTime = now;
            Duration = duration;
        }
    }

    public virtual void Complete()
    {
        Ongoing = false;

        if (OnTimerCompleted != null)
            OnTimerCompleted(this);
    }


    // Utilities

    public PersistentTimer(string aTimerName = "UnnamedTimer")
    {
        mTimerName = aTimerName;
    }

    public string TimerName { get { return mTimerName; } }

    /// <summary>
    /// Example: a timer started 4 minutes ago with a 10-minute Duration has an Elapsed of 4
    /// minutes, a Progress of 0.4 and a RemainingTime of 6 minutes. RemainingTime turns negative
    /// once the duration has passed.
    /// </summary>
    public TimeSpan Elapsed { get { return UnbiasedTime.Instance.Now() - mStartTime; } }
    public float Progress { get { return Mathf.Clamp((float)Elapsed.Ticks / (float)Duration.Ticks, 0, 1); } }
    public TimeSpan RemainingTime { get { return Duration - Elapsed; } }
    public DateTime CompletionTime { get { return mStartTime + Duration; } }
    public bool IsComplete { get { return Elapsed >= Duration; } }


    // Serialization

    public int CurVersion
    {
        get { return 0; }
    }

    public IOptzSerializable ReadBinary(System.IO.BinaryReader aInput, int aVersion)
    {
        // An unknown version reads nothing and leaves every field as it was.
        switch (aVersion)
        {
            case 0:
                ReadV0(aInput);
                break;
        }

        return this;
    }

    public virtual void ReadV0(System.IO.BinaryReader aInput)
    {
        OptzSerializer<bool>.Read(aInput, out Ongoing);

        // Duration is read before the start time because WriteBinary writes them in that order
        // after Ongoing.
        long temp;
        OptzSerializer<long>.Read(aInput, out temp);

        long ticksForDT;
        OptzSerializer<long>.Read(aInput, out ticksForDT);
        mStartTime = DateTime.FromBinary(ticksForDT);

        Duration = TimeSpan.FromTicks(temp);
    }

    public virtual void WriteBinary(System.IO.BinaryWriter aOutput)
    {
        OptzSerializer<bool>.Write(aOutput, Ongoing);
        OptzSerializer<long>.Write(aOutput, Duration.Ticks);
        OptzSerializer<long>.Write(aOutput, mStartTime.ToBinary());
    }
}
