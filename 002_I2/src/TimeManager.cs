/*
 * Keeps a list of persistent timers, polls each one every frame and calls Complete once it reports
 * done, and adds up unscaled session time that stops while the application is paused. Callers
 * register listeners per timer. A per-timer listener count decides when a timer leaves the list,
 * so each register call needs a matching unregister. Now and NowUTC read the clock through
 * UnbiasedTime.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using FrimaEngine;

public class TimeManager : MonoSingleton<TimeManager> {
	public const string DATE_TIME_FORMAT = "H:mm:ss";
	private const string DEBUG_DISPLAY_FORMAT = "{0}: {1}";

	private List<PersistentTimer> mRegisteredTimerList;
	/// <summary>
	/// Register calls not yet matched by an unregister, per timer. It holds the same keys as
	/// mRegisteredTimerList.
	/// </summary>
	private Dictionary<PersistentTimer, int> mListenerCountByTimer;

	private double m_CurrentGameSessionDuration;
	private bool m_PauseGameSessionDurationUpdate;

	protected override void Init ()
	{
		mRegisteredTimerList = new List<PersistentTimer>();
		mListenerCountByTimer = new Dictionary<PersistentTimer, int>();
	}

	private void OnApplicationPause(bool aPauseStatus)
	{
		m_PauseGameSessionDurationUpdate = aPauseStatus;
	}

	private void Update()
	{
		if ( mRegisteredTimerList.Count > 0 ) 
		{
			// Iterates a copy so that unregistering a timer during this loop does not change the
			// list being enumerated.
			foreach ( PersistentTimer pTimer in new List<PersistentTimer>(mRegisteredTimerList) )
			{
				ValidateTimerCompletion(pTimer);
			}
		}

		if (!m_PauseGameSessionDurationUpdate)
			m_CurrentGameSessionDuration += Time.unscaledDeltaTime;
	}

	private void ValidateTimerCompletion(PersistentTimer aTimer)
	{
		if ( aTimer.IsComplete ) 
			aTimer.Complete();
	}

	public void RegisterTimerListener( PersistentTimer aTimer, Action<PersistentTimer> aTimerListener, bool aStartTimerIfNotOnGoing = false)
	{
		if ( !mRegisteredTimerList.Contains(aTimer) )
		{
			mRegisteredTimerList.Add(aTimer);
			mListenerCountByTimer.Add(aTimer,0);
		}

		mListenerCountByTimer[aTimer]++;
		// Removing before adding keeps at most one subscription per delegate, but the count still
		// rises on each call. Registering the same listener twice gives count 2 with one handler,
		// so two unregisters are needed before the timer is dropped.
		aTimer.OnTimerCompleted -= aTimerListener;
		aTimer.OnTimerCompleted += aTimerListener;

		// Only an idle timer is started, using its own Duration.
		if ( aStartTimerIfNotOnGoing && !aTimer.Ongoing ) 
			aTimer.Start(aTimer.Duration);
	}

	public void UnregisterTimerListener( PersistentTimer aTimer, Action<PersistentTimer> aTimerListener)
	{
		if( mRegisteredTimerList.Contains(aTimer) )
		{
			aTimer.OnTimerCompleted -= aTimerListener;
			mListenerCountByTimer[aTimer]--;

			// The timer stops being polled only when its count falls to 0.
			if ( mListenerCountByTimer[aTimer] < 1 )
			{
				mListenerCountByTimer.Remove(aTimer);
				mRegisteredTimerList.Remove(aTimer);
			}
		}
		else
		{
			Debug.LogWarning("TimeManager::UnregisterTimerListener Your trying to unregister a timer that wasn't registered: " + aTimer.TimerName);
		}
	}

	public static DateTime Now
    {
		get
        {
            return UnbiasedTime.Instance.Now();
		}
	}

	public static DateTime NowUTC
	{
		get
		{
            return UnbiasedTime.Instance.Now().ToUniversalTime();
		}
	}

	public void Reset()
	{
		mRegisteredTimerList.Clear();
		mListenerCountByTimer.Clear();
	}

	public void ResetCurrentGameSessionDuration()
	{
		m_CurrentGameSessionDuration = 0;
	}

	public double CurrentGameSessionDuration
	{
		get { return m_CurrentGameSessionDuration; }
	}
}
