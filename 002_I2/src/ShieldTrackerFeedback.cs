/*
 * Each ShieldTrackerFeedback is a UI marker that moves every frame to the on-screen position of
 * the ContourMarkerResult it has been given. ShieldScannerUI hands the markers out and takes them
 * back. ShieldTrackedData pairs a tracked shield with its distance to the target, which defaults
 * to float.MaxValue.
 */
using Vuforia;
using UnityEngine;
using UnityEngine.UI;

public class ShieldTrackedData
{
	public ContourMarkerResult m_TrackedShield;
	public int m_TrackedIndex = -1;
	public float m_DistanceToTarget;

	public ShieldTrackedData(ContourMarkerResult aTrackedShield, float aDistanceToTarget = float.MaxValue)
	{
		m_TrackedShield = aTrackedShield;
		m_DistanceToTarget = aDistanceToTarget;
	}
}

public class ShieldTrackerFeedback : MonoBehaviour
{
	private ContourMarkerResult mShieldToTrack;
	private RectTransform mScreenTransform;
	private ImageIgloo mImage;
	private Vector2 mInitialPos;
	private ShieldScannerUI mUIScreen;
	private Camera mCamera;

	private Vector3 mVec3Helper = new Vector3();

	void Awake()
	{
		mScreenTransform = transform as RectTransform;
		mImage = GetComponent<ImageIgloo>();
		// The marker must be a direct child of the ShieldScannerUI, whose first screen camera is
		// used for projection.
		mUIScreen = transform.parent.gameObject.GetComponent<ShieldScannerUI>();
		mCamera = mUIScreen.m_ScreenCameras[0];
		mInitialPos = new Vector2(mScreenTransform.anchoredPosition.x, mScreenTransform.anchoredPosition.y);
	}

	void Update()
	{
		UpdatePositionFromTrackedShield();
	}

	private void UpdatePositionFromTrackedShield()
	{
		if (mShieldToTrack != null)
		{
			// Uses the same two-step projection as ShieldScannerUI.GetDistanceFromScanningTarget:
			// world to screen with the main camera, then screen to a point on this marker's plane.
			Vector2 positionInScreen = RectTransformUtility.WorldToScreenPoint(Camera.main, mShieldToTrack.Position);
			RectTransformUtility.ScreenPointToWorldPointInRectangle(mScreenTransform, positionInScreen, mCamera, out mVec3Helper);
			mScreenTransform.position = mVec3Helper;
		}
	}

	public void SetTrackedShield(ContourMarkerResult aShieldToTrack)
	{
		mShieldToTrack = aShieldToTrack;
		enabled = true;
		gameObject.SetActive(true);
		// Positions the marker at once instead of waiting for the next Update.
		UpdatePositionFromTrackedShield();
	}

	public void ClearTrackedShield()
	{
		mShieldToTrack = null;

		if (mScreenTransform != null)
		{
			// Restores the anchored position recorded in Awake, undoing the world positions set
			// while tracking.
			mScreenTransform.anchoredPosition = new Vector2(mInitialPos.x, mInitialPos.y);
		}
		enabled = false;
		gameObject.SetActive(false);
	}

	public ContourMarkerResult GetTrackedShieldData()
	{
		return mShieldToTrack;
	}

	public void SetColor(Color aColor)
	{
		if (mImage != null)
		{
			mImage.color = aColor;
		}
	}

	public Vector2 GetViewportPosition()
	{
		return mScreenTransform.anchorMax;
	}

	public Vector3 GetPosition()
	{
		return mScreenTransform.position;
	}

	public Vector2 GetSizeDelta()
	{
		return mScreenTransform.sizeDelta;
	}
}
