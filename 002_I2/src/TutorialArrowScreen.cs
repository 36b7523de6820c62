using FrimaEngine;
using UnityEngine;

public class TutorialArrowScreen : UIScreen
{
    public enum ArrowOrientation { Down, Up, Right, Left }

    public RectTransform ArrowContainer;
    public RectTransform PulseContainer;
    public RectTransform HoldHandIcon;

    private Transform mTrackedObject;
    private Vector2 mTrackedObjectScreenPos;
    private Vector3 mObjectWorldPosInRectangle;
    private Camera mCamera;

    private float mOffset;
    private ArrowOrientation mOrientation;

    private Camera mObjectCamera = null;

    private float mCameraDepth;

    private bool mArrowWasActive = false;
    private bool mPulseWasActive = false;
    private bool mHandWasActive = false;

    private void Awake()
    {
        MonoSingleton<CombatManager>.Instance.GamePaused += QuickHide;
        MonoSingleton<CombatManager>.Instance.GameResumed += QuickShow;
    }

    protected override void OnDestroy()
    {
        MonoSingleton<CombatManager>.Instance.GamePaused -= QuickHide;
        MonoSingleton<CombatManager>.Instance.GameResumed -= QuickShow;

        RemoveEventOnWorldMap();
    }

    private void Start()
    {
        if (mCamera == null)
        {
            SetupCamera();
        }
    }

    private void Update()
    {
        if (mTrackedObject != null)
        {
            mTrackedObjectScreenPos = RectTransformUtility.WorldToScreenPoint(mObjectCamera, mTrackedObject.position);
            RectTransformUtility.ScreenPointToWorldPointInRectangle(ArrowContainer, mTrackedObjectScreenPos, mCamera, out mObjectWorldPosInRectangle);

            ArrowContainer.position = mObjectWorldPosInRectangle;

            RectTransformUtility.ScreenPointToWorldPointInRectangle(PulseContainer, mTrackedObjectScreenPos, mCamera, out mObjectWorldPosInRectangle);

            PulseContainer.position = mObjectWorldPosInRectangle;

            HoldHandIcon.position = mObjectWorldPosInRectangle;

            SetArrowOrientation(mOrientation);
            SetOffset(mOffset);
        }
    }

    public Transform GetTarget()
    {
        return mTrackedObject;
    }

    public void SetTarget(Transform aObject, Camera aObjectCamera, ArrowOrientation aOrientation = ArrowOrientation.Down, float aOffset = 0)
    {
        mTrackedObject = aObject;
        mObjectCamera = aObjectCamera;
        mOrientation = aOrientation;
        mOffset = aOffset;
    }

    public void SetTargetAndShow(Transform aObject, Camera aObjectCamera, ArrowOrientation aOrientation = ArrowOrientation.Down, float aOffset = 0)
    {
        SetTarget(aObject, aObjectCamera, aOrientation, aOffset);
        ManageArrowVisibility();
    }

    private void ManageArrowVisibility()
    {
        WorldMapHUD lWorldMapHUD = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.WorldMapHUD].m_Screen) as WorldMapHUD;

        if (lWorldMapHUD != null)
        {
            if (lWorldMapHUD.m_IsShown)
            {
                Show(true, false);
            }
            else
            {
                lWorldMapHUD.WorldMapHUDVisible += ShowArrowInWorldMapAfterCameraEvent;
            }
        }
        else
        {
            Show(true, false);
        }
    }

    private void ShowArrowInWorldMapAfterCameraEvent()
    {
        Show(true, false);
        RemoveEventOnWorldMap();
    }

    private void RemoveEventOnWorldMap()
    {
        WorldMapHUD lWorldMapHUD = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.WorldMapHUD].m_Screen) as WorldMapHUD;

        if (lWorldMapHUD != null)
        {
            lWorldMapHUD.WorldMapHUDVisible -= ShowArrowInWorldMapAfterCameraEvent;
        }
    }

    public void Show(bool aShowPulseEffect = true, bool aShowHoldHandIcon = false)
    {
        MonoSingleton<AnalyticsManager>.Instance.BeginLogEvent(AnalyticsEvent.TutorialArrow);
        this.gameObject.SetActive(true);
        ArrowContainer.gameObject.SetActive(true);

        PulseContainer.gameObject.SetActive(aShowPulseEffect);

        HoldHandIcon.gameObject.SetActive(aShowHoldHandIcon);

        SetValidCameraDepth();
    }

    public void ShowOnlyScreenTouch(bool aShowHoldHandIcon = false)
    {
        MonoSingleton<AnalyticsManager>.Instance.BeginLogEvent(AnalyticsEvent.TutorialArrow);
        this.gameObject.SetActive(true);
        ArrowContainer.gameObject.SetActive(false);

        PulseContainer.gameObject.SetActive(true);

        HoldHandIcon.gameObject.SetActive(aShowHoldHandIcon);

        SetValidCameraDepth();
    }

    public void ShowOnlyArrow()
    {
        MonoSingleton<AnalyticsManager>.Instance.BeginLogEvent(AnalyticsEvent.TutorialArrow);
        this.gameObject.SetActive(true);
        ArrowContainer.gameObject.SetActive(true);

        PulseContainer.gameObject.SetActive(false);

        HoldHandIcon.gameObject.SetActive(false);

        SetValidCameraDepth();
    }

    public void Hide()
    {
        
#if ENABLE_ANALYTICS

        string[] lParameters;
        MonoSingleton<AnalyticsManager>.Instance.CreateParameterArray(3, out lParameters, true);
        MonoSingleton<AnalyticsManager>.Instance.SetupParameter("Duration", MonoSingleton<AnalyticsManager>.Instance.GetEventDuration(AnalyticsEvent.TutorialArrow).ToString(), 2, ref lParameters);
        MonoSingleton<AnalyticsManager>.Instance.SetupParameter("Tutorial Step ID", MonoSingleton<TutorialManager>.Instance.GetCurrentSubStep().ToString(), 3, ref lParameters);
        MonoSingleton<AnalyticsManager>.Instance.EndLogEventWithParameters(AnalyticsEvent.TutorialArrow, lParameters);

#endif
        PulseContainer.gameObject.SetActive(false);
        this.gameObject.SetActive(false);
        HoldHandIcon.gameObject.SetActive(false);

        RemoveEventOnWorldMap();
    }

    private void QuickHide()
    {
        mArrowWasActive = ArrowContainer.gameObject.activeInHierarchy;
        mPulseWasActive = PulseContainer.gameObject.activeInHierarchy;
        mHandWasActive = HoldHandIcon.gameObject.activeInHierarchy;

        ArrowContainer.gameObject.SetActive(false);
        PulseContainer.gameObject.SetActive(false);
        HoldHandIcon.gameObject.SetActive(false);
    }

    private void QuickShow()
    {
        ArrowContainer.gameObject.SetActive(mArrowWasActive);
        PulseContainer.gameObject.SetActive(mPulseWasActive);
        HoldHandIcon.gameObject.SetActive(mHandWasActive);
    }

    public void SetArrowOrientation(ArrowOrientation aOrientation)
    {
        Vector3 lRotation = Vector3.zero;

        mOrientation = aOrientation;

        switch (aOrientation)
        {
            case ArrowOrientation.Down:
                lRotation.z = 90;
                break;
            case ArrowOrientation.Up:
                lRotation.z = -90;
                break;
            case ArrowOrientation.Right:
                lRotation.z = 180;
                break;
        }

        ArrowContainer.localRotation = Quaternion.Euler(lRotation);
    }

    public void SetOffset(float aOffset)
    {
        Vector2 lCurrentPosition = ArrowContainer.anchoredPosition;
        mOffset = aOffset;

        switch (mOrientation)
        {
            case ArrowOrientation.Down:
                lCurrentPosition.y += aOffset;
                break;
            case ArrowOrientation.Up:
                lCurrentPosition.y -= aOffset;
                break;
            case ArrowOrientation.Right:
                lCurrentPosition.x -= aOffset;
                break;
            case ArrowOrientation.Left:
                lCurrentPosition.x += aOffset;
                break;
        }

        ArrowContainer.anchoredPosition = lCurrentPosition;
    }

    private float ValidateOffset(float aOffset)
    {
        ImageIgloo lImage = mTrackedObject.gameObject.GetComponent<ImageIgloo>();
        if (lImage != null)
        {
            if (mOrientation == ArrowOrientation.Left || mOrientation == ArrowOrientation.Right)
            {
                aOffset = lImage.flexibleWidth;
            }
            else
            {
                aOffset = lImage.flexibleHeight;
            }
        }
        return aOffset;
    }

    private void SetValidCameraDepth()
    {
        if (mCamera == null)
        {
            SetupCamera();
        }

        if (MonoSingleton<VideoPlaybackManager>.Instance.IsPlaying || MonoSingleton<VideoPlaybackManager>.Instance.IsPaused)
        {
            mCamera.depth = MonoSingleton<VideoPlaybackManager>.Instance.VideoCameraDepth + 1;
        }
    }

    private void SetupCamera()
    {
        mCamera = m_ScreenCameras[0];
    }
}
