/*
 * A Unity camera controller that runs one of four states each frame: it follows a target at a
 * fixed offset plus a shake offset, glides to a map location and holds there, or lets an Animator
 * drive the transform. ShowMapLocation records the start and end pose and the start time. Update
 * then lerps between them at constant speed and counts down a hold timer before returning or
 * resuming the follow. StartCameraAnimation hands control to the Animator and hides the world map
 * HUD; when the clip ends the camera glides back to the target and a self-removing handler shows
 * the HUD again. ShakeCam runs a coroutine that writes mShakeOffset, which only the follow state
 * adds.
 */
using UnityEngine;
using FrimaEngine;


public class WorldCam : MonoBehaviour
{
    public float m_CamSpeed = 22.0f;

    public Transform mTarget;

    [HideInInspector]
    public Vector3 mOffset;
	public Vector3 m_FortrexOffset = new Vector3(0f, 28, -19.0f);
	public Vector3 m_KnightVehiculeOffset = new Vector3(0.0f, 18.0f, -12.0f);

	/// <summary>
	/// Written each frame by DoShakeCam and reset to zero when the shake ends; only FOLLOW_FORTREX
	/// applies it.
	/// </summary>
	Vector3 mShakeOffset = new Vector3();

    Vector3 mTightTargetPos;

	enum EworldCameraState
	{
		INIT = 0,
		FOLLOW_FORTREX,
		SHOW_MAP_LOCATION,
		ANIMATION
	}
	/// <summary>
	/// INIT does nothing in Update; Start puts the camera straight into FOLLOW_FORTREX.
	/// </summary>
	EworldCameraState m_CurrentState;

	float m_StartTime;
	float m_JourneyLength;
	float m_FracJourney;
	
	/// <summary>
	/// Hold time in seconds after arriving. Once it drops to zero or below, the end action runs and
	/// the &gt;= 0 guard stops it from repeating. With a wait of 0, the first frame after arrival
	/// takes it slightly negative and the action fires exactly once.
	/// </summary>
	float m_ShowMapLocationTimer;
	Vector3 m_MapLocationStartPos;
	Vector3 m_MapLocationEndPos;
	Quaternion m_MapLocationStartRot;
	Quaternion m_MapLocationEndRot;
	
	bool m_MustGoBackToFortrex;
	/// <summary>
	/// Makes ANIMATION skip the end check in the frame right after SetTrigger, before the Animator
	/// has moved to the triggered clip.
	/// </summary>
	bool m_WaitCheckAnimation;

    Quaternion m_DefaultRotation;

	Animator mAnimator;

    public System.Action<ECameraAnimEvent> OnCameraAnimationEvent;
    /// <summary>
    /// Invoked each time a map-location hold ends, after the state has changed.
    /// </summary>
    System.Action OnShowMapLocationDone;

    // Use this for initialization
    void Start()
    {
		m_CurrentState = EworldCameraState.FOLLOW_FORTREX;
		mOffset = m_FortrexOffset;
		// This rotation is the end rotation of every glide, so the view is restored after an
		// animation has rotated the camera.
		m_DefaultRotation = transform.rotation;
		
		mAnimator = GetComponent<Animator>();
		// Kept disabled outside ANIMATION so the Animator does not override the transform the
		// other states set.
		mAnimator.enabled = false;
		m_WaitCheckAnimation = false;

    }


    void Update()
    {
        switch (m_CurrentState)
        {
            case EworldCameraState.INIT:

                break;

            case EworldCameraState.FOLLOW_FORTREX:

				transform.position = mTarget.transform.position + mOffset + mShakeOffset;
                break;

            case EworldCameraState.SHOW_MAP_LOCATION:

                // Constant speed: the fraction is elapsed time times m_CamSpeed over the distance.
                // For a distance of 44 and speed 22 it reaches 1 after 2 s; overshoot on the last
                // frame is clamped by both Lerp calls.
                if (m_FracJourney < 1.0f)
                {
                    float distCovered = (Time.time - m_StartTime) * m_CamSpeed;
					m_FracJourney = distCovered / m_JourneyLength;

                    transform.position = Vector3.Lerp(m_MapLocationStartPos, m_MapLocationEndPos, m_FracJourney);
					transform.rotation = Quaternion.Lerp(m_MapLocationStartRot, m_MapLocationEndRot, m_FracJourney);
                }

                else
                {
                    transform.position = m_MapLocationEndPos;
                    if (m_ShowMapLocationTimer >= 0f) // Is done once
					{
                        m_ShowMapLocationTimer -= Time.deltaTime;
                        if (m_ShowMapLocationTimer <= 0f) // have showed the map location long enough, go back to Fortrex Position
						{
							// ReturnToFortrex passes false, so the glide back ends in
							// FOLLOW_FORTREX instead of looping.
							if (m_MustGoBackToFortrex)
                        	{
                            	ReturnToFortrex();
                        	}
                        	else
                        	{
                            	m_CurrentState = EworldCameraState.FOLLOW_FORTREX;
                        	}
							
							// With aMustGoBackToFortrex set, this fires twice: at the end of the
							// first hold and again when the return glide finishes.
							if (OnShowMapLocationDone != null)
							{
								OnShowMapLocationDone();
							}
						}
                    }
                }

                break;
				
			case EworldCameraState.ANIMATION:
				if (!m_WaitCheckAnimation)
				{
					// The animation counts as finished when layer 0 is not transitioning and its
					// current state plays no clip.
					if (!mAnimator.IsInTransition(0) && mAnimator.GetCurrentAnimatorClipInfo(0).Length <= 0)
					{
						OnCameraAnimationEnded();
					}
				}
				else
				{
					m_WaitCheckAnimation = false;
				}
				break;
        }

    }

    public void ReturnToFortrex()
    {
        // Glides to target plus m_FortrexOffset at the default rotation, with no hold, then
        // follows.
        ShowMapLocation(mTarget, false, 0);
    }

	public void ShowMapLocation(Transform aTarget, bool aMustGoBackToFortrex = true, float aWaitTime = 1)
    {
        m_CurrentState = EworldCameraState.SHOW_MAP_LOCATION;
        m_MapLocationStartPos = transform.position;
		m_MapLocationEndPos = aTarget.position + m_FortrexOffset;
		m_MapLocationStartRot = transform.rotation;
		m_MapLocationEndRot = m_DefaultRotation;
        m_StartTime = Time.time;
		m_JourneyLength = Vector3.Distance(m_MapLocationStartPos, m_MapLocationEndPos);
		m_FracJourney = 0;
		m_MustGoBackToFortrex = aMustGoBackToFortrex;
		m_ShowMapLocationTimer = aWaitTime;
	}
	
	public void GoToTarget()
	{
		transform.position = mTarget.transform.position + m_FortrexOffset;
		// Throws if no child named AudioListener exists.
		transform.FindChild("AudioListener").position = mTarget.transform.position;
		
		
	}
	
	public void StartCameraAnimation(string aAnimation)
	{
		mAnimator.enabled = true;
		// The string must name a trigger parameter of the Animator.
		mAnimator.SetTrigger (aAnimation);
		m_WaitCheckAnimation = true;
		
		m_CurrentState = EworldCameraState.ANIMATION;
		
		var hud = FrimaEngine.ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.WorldMapHUD].m_Screen) as WorldMapHUD;
		if (hud != null)
		{
			hud.HideHud();
		}
	}
	
	public void CameraAnimationEvent(ECameraAnimEvent aEvent)
	{
		if (OnCameraAnimationEvent != null)
		{
			OnCameraAnimationEvent(aEvent);
		}
	}
	
	void OnCameraAnimationEnded()
	{
		// Subscribed before the glide starts so the handler runs when the return hold ends; the
		// handler unsubscribes itself.
		OnShowMapLocationDone += OnCamAnimReturnToFortrex;
		ReturnToFortrex();
		// Disabled so the Animator no longer overwrites the lerped transform.
		mAnimator.enabled = false;
	}

	private void OnCamAnimReturnToFortrex()
	{
		OnShowMapLocationDone -= OnCamAnimReturnToFortrex;
		
		var hud = FrimaEngine.ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.WorldMapHUD].m_Screen) as WorldMapHUD;
		if (hud != null)
		{
			hud.ShowHud();
		}

	}

	public void ShakeCam(float aIntensity)
	{
		// Stopping first lets a new shake replace a running one; the new coroutine overwrites the
		// offset every frame.
		StopCoroutine("DoShakeCam");
		StartCoroutine("DoShakeCam", aIntensity);
	}
	
	public bool IsShowingMapLocation()
	{
		return m_CurrentState == EworldCameraState.SHOW_MAP_LOCATION;
	}
	
	public bool IsFollowingFortrex()
	{
		return m_CurrentState == EworldCameraState.FOLLOW_FORTREX;
	}

	System.Collections.IEnumerator DoShakeCam(float aIntensity)
	{
		// Duration scales with intensity: intensity 2 gives 1 s of offsets up to 2 units. Zero or
		// negative intensity skips the loop and only zeroes the offset.
		float duration = 0.5f * aIntensity;
		
		while (duration > 0)
		{
			mShakeOffset = Random.insideUnitSphere * aIntensity;
			duration -= Time.deltaTime; 

			yield return null;
		}
		
		mShakeOffset = UnityEngine.Vector3.zero;
	}

}
