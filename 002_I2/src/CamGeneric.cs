/*
 * Plain data holders for camera requests: a shake with a timer, a follow target, and a timed
 * move-to tween. The follow and move-to requests each pair a position part with an orientation
 * part, so the camera can drive each axis separately. Every part carries a CAM_PRIORITY through
 * CamDataBase, defaulting to LOW. Nothing here moves a camera; MissionEvent and IntroSequence
 * build these objects and hand them to CombatCamera.
 */
using UnityEngine;

[System.Serializable]
public class CamShake
{
	public float m_Duration;
	public float m_Intensity;
	public float m_Damping;

	/// <summary>
	/// Runtime state, hidden from the inspector; Reset copies the configured duration and intensity
	/// back into these two fields.
	/// </summary>
	[HideInInspector]
	public float m_CurTimeLeft;
	[HideInInspector]
	public float m_CurIntensity;

	/// <summary>
	/// Reset is called here so a new shake starts with its current values equal to its configured
	/// ones.
	/// </summary>
	public CamShake(float aDuration, float aIntensity, float aDamping)
	{
		m_Duration = aDuration;
		m_Intensity = aIntensity;
		m_Damping = aDamping;
		Reset();
	}

	public void Reset()
	{
		m_CurIntensity = m_Intensity;
		m_CurTimeLeft = m_Duration;
	}
}

[System.Serializable]
public class CamFollowTarget
{
	public CamFollowTargetPos	m_Pos;
	public CamFollowTargetOri	m_Ori;

	/// <summary>
	/// Both parts get the same target and priority but are separate objects, so they can be
	/// retargeted one at a time, as MissionEvent.StartCam does.
	/// </summary>
	public CamFollowTarget(Transform aTarget, Vector3 aOffset, float aMoveMaxSpeed, float aRotMaxSpeed, CAM_PRIORITY aPriority = CAM_PRIORITY.LOW, bool aTeleportOnStart = false)
	{
		m_Pos = new CamFollowTargetPos(aTarget, aOffset, aMoveMaxSpeed, aPriority, aTeleportOnStart);
		m_Ori = new CamFollowTargetOri(aTarget, aRotMaxSpeed, aPriority, aTeleportOnStart);
	}
}

[System.Serializable]
public class CamFollowTargetPos : CamFollowTargetBase
{
	public Vector3	m_Offset;
	public float 	m_MoveMaxSpeed;

	public CamFollowTargetPos(Transform aTarget, Vector3 aOffset, float aMoveMaxSpeed, CAM_PRIORITY aPriority = CAM_PRIORITY.LOW, bool aTeleportOnStart = false) : base(aTarget, aPriority)
	{
		m_Offset = aOffset;
		m_MoveMaxSpeed = aMoveMaxSpeed;
	}
}

[System.Serializable]
public class CamFollowTargetOri : CamFollowTargetBase
{
	public float	m_RotMaxSpeed;

	public CamFollowTargetOri(Transform aTarget, float aRotMaxSpeed, CAM_PRIORITY aPriority = CAM_PRIORITY.LOW, bool aTeleportOnStart = false) : base(aTarget, aPriority)
	{
		m_RotMaxSpeed = aRotMaxSpeed;
	}
}

[System.Serializable]
public class CamFollowTargetBase : CamDataBase
{
	public Transform 	m_Target;

	public CamFollowTargetBase(Transform aTarget, CAM_PRIORITY aPriority = CAM_PRIORITY.LOW, bool aTeleportOnStart = false) : base(aPriority)
	{
		m_Target = aTarget;
	}
}

[System.Serializable]
public class CamMoveTo
{
	public CamMoveToBase m_Pos;
	public CamMoveToBase m_Ori;

	/// <summary>
	/// Position and orientation get separate instances built from the same destination, duration,
	/// priority and curve; a null curve becomes the default ease in each.
	/// </summary>
	public CamMoveTo(Transform aDest, float aDuration, CAM_PRIORITY aPriority = CAM_PRIORITY.LOW, AnimationCurve aCurve = null)
	{
		m_Pos = new CamMoveToBase(aDest, aDuration, aPriority, aCurve);
		m_Ori = new CamMoveToBase(aDest, aDuration, aPriority, aCurve);
	}

	public CamMoveTo(CamMoveToBase aPos, CamMoveToBase aOri)
	{
		m_Pos = aPos;
		m_Ori = aOri;
	}

	/// <summary>
	/// The orientation part is a copy of the given data, so both parts share the destination
	/// Transform and curve instance but are distinct objects.
	/// </summary>
	public CamMoveTo(CamMoveToBase aPosAndOri)
	{
		m_Pos = aPosAndOri;
		m_Ori = new CamMoveToBase(aPosAndOri);
	}
}

[System.Serializable]
public class CamMoveToBase : CamDataBase
{
	public AnimationCurve	m_Curve;
	public float			m_Duration;
	public Transform		m_To;

	/// <summary>
	/// A null curve is replaced by an ease-in-out from (0,0) to (1,1), so every tween has a curve
	/// to sample.
	/// </summary>
	public CamMoveToBase (Transform aDest, float aDuration, CAM_PRIORITY aPriority = CAM_PRIORITY.LOW, AnimationCurve aCurve = null) : base(aPriority)
	{
		if (aCurve == null)
			aCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

		m_To = aDest;
		m_Duration = aDuration;
		m_Curve = aCurve;
	}

	/// <summary>
	/// This runs the parameterless base constructor, which sets LOW; the priority is copied at the
	/// end. A missing curve is also written back into the source, so source and copy share one
	/// curve instance.
	/// </summary>
	public CamMoveToBase (CamMoveToBase aCamMoveToBase)
	{
		if (aCamMoveToBase.m_Curve == null)
			aCamMoveToBase.m_Curve = AnimationCurve.EaseInOut(0, 0, 1, 1);

		m_To = aCamMoveToBase.m_To;
		m_Duration = aCamMoveToBase.m_Duration;
		m_Curve = aCamMoveToBase.m_Curve;
		m_Priority = aCamMoveToBase.m_Priority;
	}
}

[System.Serializable]
public class CamDataBase
{
	public CAM_PRIORITY	m_Priority;

	/// <summary>
	/// Used by the copy constructor, which overwrites this default afterwards.
	/// </summary>
	public CamDataBase()
	{
		m_Priority = CAM_PRIORITY.LOW;
	}

	public CamDataBase (CAM_PRIORITY aPriority)
	{
		m_Priority = aPriority;
	}
}
