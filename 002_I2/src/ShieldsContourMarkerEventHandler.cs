using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vuforia;

public class ShieldsContourMarkerEventHandler : MonoBehaviour, IContourMarkerTrackerEventHandler

{
    #region PUBLIC_MEMBER_VARIABLES

    public ContourMarkerTrackerBehaviour m_ContourMarkerBehaviour;

    #endregion // PUBLIC_MEMBER_VARIABLES    
    
    #region PRIVATE_MEMBER_VARIABLES
    
    const float AUTO_FOCUS_TRIGGER_TIMER_IN_SEC = 10f;
    ShieldScanner mShieldScanner;
    float mLastAutoFocusTimeDone = 0;
    /// <summary>
    /// Rises on each shield the scanner accepts and falls on each lost marker; periodic refocus
    /// runs only while it is zero.
    /// </summary>
    int m_ShieldDetected = 0; // to know that a shield is detected and that the auto focus shouldn't trigger

    Dictionary<uint, uint> hashTableAppID = new Dictionary<uint, uint>();

    ContourMarkerResult m_PendingContourMarkerResult = null;
    #endregion // PRIVATE_MEMBER_VARIABLES



    #region UNTTY_MONOBEHAVIOUR_METHODS

    void Start()
    {
        mShieldScanner = GetComponent<ShieldScanner>();
		// Registered here and unregistered in OnDestroy; an unassigned tracker is skipped both
		// times.
		if (m_ContourMarkerBehaviour)
        {
            m_ContourMarkerBehaviour.RegisterContourMarkerTrackerEventHandler(this);
        }

        hashTableAppID[100761696u] = 0u;
        hashTableAppID[2819721237u] = 1u;
        hashTableAppID[2148534273u] = 2u;

        // To avoid Blur
        if (!CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO))
        {
            Debug.LogError("Can't set continuous autofocus");
        }
    }


    void OnDestroy()
    {
		if (m_ContourMarkerBehaviour)
        {
            m_ContourMarkerBehaviour.UnregisterContourMarkerTrackerEventHandler(this);
        }
    }

    void Update()
    {
        // The timer starts at zero, so the first refocus can come ten seconds after start, then at
        // most once every ten seconds.
        float durationinSecLastAutoFocus = Time.time  - mLastAutoFocusTimeDone;
        if (durationinSecLastAutoFocus >= AUTO_FOCUS_TRIGGER_TIMER_IN_SEC)
        {
            if(m_ShieldDetected == 0)
               AutoFocus();
        }

        // A result the scanner refused is retried every frame until it is accepted or its marker
        // is lost.
        if(m_PendingContourMarkerResult != null)
        {
            OnContourMarkerDetected(m_PendingContourMarkerResult);
        }
    }
    #endregion // UNTTY_MONOBEHAVIOUR_METHODS


    #region IContourMarkerTrackerEventHandler IMPLEMENTATION

    public void OnInitialized()
    {
    }

	/// <summary>
	/// Called to let us know the ContourMarker which was detected
	/// aContourMarkerResult is the detected contour marker
	/// </summary>
	public void OnContourMarkerDetected(ContourMarkerResult aContourMarkerResult) {
        // Only an accepted result counts as detected; a refused one is kept for retry from Update.
        if(mShieldScanner.OnShieldFound(aContourMarkerResult))
        {
            m_PendingContourMarkerResult = null;
            m_ShieldDetected++;
        }
        else
        {
            m_PendingContourMarkerResult = aContourMarkerResult;
        }
            
    }

	/// <summary>
	/// Called to let us know the ContourMarker which was lost
	/// aContourMarker is the marker which was lost
	/// </summary>
	public void OnContourMarkerLost(ContourMarker aContourMarker) {
        // Drop the pending result of this marker so a lost marker is not retried.
        if (m_PendingContourMarkerResult != null && m_PendingContourMarkerResult.ContourMarker.MarkerID == aContourMarker.MarkerID)
            m_PendingContourMarkerResult = null;
        mShieldScanner.OnShieldLost(aContourMarker.MarkerID);
        if (m_ShieldDetected > 0)
            m_ShieldDetected--;
    }

    #endregion // IContourMarkerTrackerEventHandler IMPLEMENTATION


    #region PRIVATE_MEMBER_METHODS

    /// <summary>
    /// Auto Focus
    /// </summary>
    void AutoFocus()
    {
        // To avoid Blur
        mLastAutoFocusTimeDone = Time.time;
        StartCoroutine(TriggerAutoFocus());
    }

    IEnumerator TriggerAutoFocus()
    {
        // A single triggered focus pass, then continuous focus is restored after one second.
        if (!CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO))
        {
            Debug.LogError("Can't autofocus");
        }

        yield return new WaitForSeconds(1f);

        if (!CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO))
        {
            Debug.LogError("Can't continuous autofocus");
        }
    }

    #endregion // PRIVATE_MEMBER_METHODS
}
