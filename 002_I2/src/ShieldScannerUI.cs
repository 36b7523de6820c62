/*
 * Drives the shield-scanning screen. It owns a fixed pool of ShieldTrackerFeedback markers, a
 * target frame the player lines a shield up with, fading title and power-name texts, and the back
 * and help actions. Callers take a free marker with GetNextShieldTracker, find the marker already
 * following a shield with GetShieldTrackerFromTrackedShieldData, and release them all with
 * ClearAllTrackedShields. Start caches the frame's RectTransform for the position and distance
 * queries, resets every marker two frames later, and hooks the hardware back button to
 * OnClickBack, which OnDestroy unhooks again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Vuforia;
using Vector2 = UnityEngine.Vector2;

public class ShieldScannerUI : UIScreen
{
	public enum ScanMode
	{
		ShieldScan,
		ShareScan
	}

	[Serializable]
	public struct ScanModeData
	{
		public GameObject m_SelectedBtn;
		public GameObject m_InactiveBtn;
	}

	private const string VIDEO_NAME = "Touchpoint_6";

	private const int MAX_RANDOM_VIDEO = 6;

	public ImageIgloo m_ShieldTargetFrame;
	/// <summary>
	/// Applied to each tracker marker when the markers are reset after Start.
	/// </summary>
	public Color m_TrackingShieldColor = new Color(0, 0, 1);
	public Color m_NearScanningShieldColor = new Color(0, 1, 0);
	/// <summary>
	/// Frame colour used both by ShowTargetFrame and by SetTargetWaitingForPositionning.
	/// </summary>
	public Color m_TargetWaitingAlignmentColor = new Color(0.5f, 0.5f, 0.5f, 0.25f);
	public TextMeshProUGUI m_ScreenTitle;
	public TextMeshProUGUI m_PowerName;
	public TextMeshProUGUI m_DebugText;
	public List<ShieldTrackerFeedback> m_ShieldTrackerList;
	public ButtonIgloo m_ButtonBack;
	public ButtonIgloo m_ButtonHelp;
	public ButtonIgloo m_ScreenTouchButton;
	public GameObject m_NexoChargeIcon;
	public TextMeshProUGUI m_NexoChargeText;
	public LocalizationID m_NexoChargeReadyLoc;
	public bool m_EnableDebugText;

	private RectTransform mShieldTargetFrameTransform;
	private Vector3 mVec3Helper = new Vector3();
	private float m_TrackingScanEnergyAtStart;

	private void Start()
	{
		m_TrackingScanEnergyAtStart = ProgressionManager.PowerProgressionManager.ScanEnergy;

		// A zero-duration fade hides both texts at once, so ShowTitleText and SetPower later fade
		// them in from fully transparent.
		m_ScreenTitle.CrossFadeAlpha(0.0f, 0.0f, true);
		m_PowerName.CrossFadeAlpha(0.0f, 0.0f, true);

		// GetTargetPosition, GetTargetFrameSize and GetDistanceFromScanningTarget read this cached
		// transform, so they need Start to have run first.
		mShieldTargetFrameTransform = m_ShieldTargetFrame.transform as RectTransform;

		HideTargetFrame();
		StartCoroutine(WaitForTrackerFeedbackInitialization());

		MonoSingleton<InputManager>.Instance.OnBackButtonPressed += OnClickBack;
	}

	private IEnumerator WaitForTrackerFeedbackInitialization()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		// Each marker is disabled so its Update stops following a shield, then tinted with the
		// tracking colour, hidden and moved to the world origin.
		foreach (ShieldTrackerFeedback trackerFeedback in m_ShieldTrackerList)
		{
			trackerFeedback.enabled = false;
			trackerFeedback.SetColor(m_TrackingShieldColor);
			trackerFeedback.gameObject.SetActive(false);
			trackerFeedback.transform.position = Vector3.zero;
		}
	}

	public void SetBusy(bool isBusy)
	{
		// OnClickBack checks the back button's interactable flag, so marking the screen busy also
		// blocks the hardware back button.
		m_ButtonBack.interactable = !isBusy;
		m_ButtonHelp.interactable = !isBusy;
	}

	public void SetTargetWaitingForPositionning()
	{
		m_ShieldTargetFrame.transform.localScale = new Vector3(1, 1, 1);
		m_ShieldTargetFrame.color = m_TargetWaitingAlignmentColor;
	}

	public void ShowTargetFrame()
	{
		m_ShieldTargetFrame.enabled = true;
		m_ShieldTargetFrame.color = m_TargetWaitingAlignmentColor;
	}

	public void HideTargetFrame()
	{
		m_ShieldTargetFrame.enabled = false;
	}

	public ImageIgloo GetTargetFrame()
	{
		return m_ShieldTargetFrame;
	}

	public Vector2 GetTargetPosition()
	{
		return mShieldTargetFrameTransform.position;
	}

	public Vector2 GetTargetFrameSize()
	{
		return mShieldTargetFrameTransform.sizeDelta;
	}

	public List<ShieldTrackerFeedback> GetShieldTrackerList()
	{
		return m_ShieldTrackerList;
	}

	public void OnClickBack()
	{
		// Actions available only during regular shield scans/tracking
		if (m_ButtonBack.interactable)
		{
			// Back is also refused while the loading screen is shown or a video is playing, for
			// example during the help video.
			if (!ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.Loading).m_Screen))
			{
				if (!MonoSingleton<VideoPlaybackManager>.Instance.IsPlaying)
				{
					// Unhooking first makes a repeated back press during the scene change do
					// nothing.
					MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnClickBack;
					MonoSingleton<AudioManager>.Instance.PlaySound(EShieldScanningSound.BUTTON_CLICK);

					m_NexoChargeIcon = null;

					QRCodeHandler.StopCodeReader();

					if (ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.NexoChargeLevel].m_Screen) != null)
					{
						MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.NexoChargeLevel);
					}

					if (ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.NexoChargePopup].m_Screen) != null)
					{
						MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.NexoChargePopup);
					}

					MonoSingleton<UnityScreenManagerGame>.Instance.GoToPreviousScene(true);
				}
			}
		}
	}

	protected override void OnDestroy()
	{
		MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnClickBack;

		base.OnDestroy();
	}

	/// <summary>
	/// Returns the first marker in list order that is not following a shield, or null when every
	/// marker is in use.
	/// </summary>
	public ShieldTrackerFeedback GetNextShieldTracker()
	{
		ShieldTrackerFeedback toReturn = null;

		foreach (ShieldTrackerFeedback shieldTracker in m_ShieldTrackerList)
		{
			if (shieldTracker.GetTrackedShieldData() == null)
			{
				toReturn = shieldTracker;
				break;
			}
		}

		return toReturn;
	}

	public Vector3 GetMainCanvasLossyScale()
	{
		return this.transform.lossyScale;
	}

	/// <summary>
	/// A marker matches only when both its MarkerID and its ID equal those of aShieldTrackable,
	/// which must not be null. Returns null when no marker follows that shield.
	/// </summary>
	public ShieldTrackerFeedback GetShieldTrackerFromTrackedShieldData (ContourMarkerResult aShieldTrackable)
	{
		ShieldTrackerFeedback toReturn = null;

		foreach (ShieldTrackerFeedback shieldTracker in m_ShieldTrackerList)
		{
			ContourMarkerResult shieldMarkerData = shieldTracker.GetTrackedShieldData();

			if (shieldMarkerData != null &&
				shieldMarkerData.ContourMarker.MarkerID == aShieldTrackable.ContourMarker.MarkerID &&
				shieldMarkerData.ContourMarker.ID == aShieldTrackable.ContourMarker.ID)
			{
				toReturn = shieldTracker;
				break;
			}
		}

		return toReturn;
	}

	public void ShowTitleText(string aTitleText)
	{
		m_ScreenTitle.text = aTitleText;
		m_ScreenTitle.CrossFadeAlpha(1.0f, 1.0f, true);
	}

	public void HideTitleText()
	{
		m_ScreenTitle.CrossFadeAlpha(0.0f, 1.0f, true);
	}

	public void SetPower(PowerData aPowerData)
	{
		// A null power empties the name but keeps the previous colours and material, and the
		// fade-in below still runs.
		if (aPowerData == null)
		{
			m_PowerName.text = string.Empty;
		}
		else
		{
			m_PowerName.text = aPowerData.m_PowerNameLocID.Text.ToUpper();
			PowerColorData powerColor = EPowerColorMap.GetPowerColorData(aPowerData.PowerColor);

			if (powerColor != null)
			{
				m_PowerName.color = powerColor.m_TextColor;
				// Both top corners take the top colour and both bottom corners take the bottom
				// colour, which gives a vertical gradient.
				m_PowerName.colorGradient = new VertexGradient(powerColor.m_TextGradientColorTop, powerColor.m_TextGradientColorTop, powerColor.m_TextGradientColorBottom, powerColor.m_TextGradientColorBottom);
				m_PowerName.fontMaterial = MonoSingleton<FontConfigManager>.Instance.GetLocalizedMaterial(powerColor.m_TextOutlineMaterial);
			}
		}

		m_PowerName.CrossFadeAlpha(1.0f, 2.0f, true);
	}

	public void AddDebugText(string aDebugInfo)
	{
		if (m_EnableDebugText)
		{
			if (!m_DebugText.gameObject.activeSelf)
			{
				m_DebugText.gameObject.SetActive(true);
			}

			// Each call appends one line, and the text keeps growing until ClearDebugText, which
			// works even when debug text is disabled.
			m_DebugText.text += aDebugInfo + "\n";
		}
	}

	public void ClearDebugText()
	{
		if (m_DebugText != null)
			m_DebugText.text = string.Empty;
	}


	public void ClearAllTrackedShields()
	{
		foreach (ShieldTrackerFeedback shieldTracker in m_ShieldTrackerList)
		{
			shieldTracker.ClearTrackedShield();
		}
	}

	public float GetDistanceFromScanningTarget(ContourMarkerResult aShieldMarker)
	{
		// The marker's world position is projected to screen pixels through the main camera, then
		// back onto the target frame's plane through the first screen camera, so both points are
		// compared in the same space.
		Vector2 positionInScreen = RectTransformUtility.WorldToScreenPoint(Camera.main, aShieldMarker.Position);
		RectTransformUtility.ScreenPointToWorldPointInRectangle(mShieldTargetFrameTransform, positionInScreen, m_ScreenCameras[0], out mVec3Helper);
		// The distance is scaled by the first marker's width, so this needs a non-empty tracker
		// list. For example, 0.02 units with a marker 150 wide gives 3.
		return Vector3.Distance(mVec3Helper, GetTargetPosition()) * m_ShieldTrackerList[0].GetSizeDelta().x;
	}

	public void OnHelpButtonClick()
	{
		string videoToPlay = VIDEO_NAME;

		// The device camera stays stopped while the video plays, and OnTouchPointVideoCompleted
		// restarts it. The same handler is also hooked to the error event, so the camera restarts
		// when playback fails too.
		CameraDevice.Instance.Stop();
		MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackCompleted += OnTouchPointVideoCompleted;
		MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackError += OnTouchPointVideoCompleted;
		MonoSingleton<VideoPlaybackManager>.Instance.PlayVideoFromDeviceCache(videoToPlay, false, false);
	}

	public void OnTouchPointVideoCompleted(string aVideoName)
	{
		MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackCompleted -= OnTouchPointVideoCompleted;
		MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackError -= OnTouchPointVideoCompleted;
		CameraDevice.Instance.Start();
	}

	public void EnableScreenButtonBlocker()
	{
		m_ScreenTouchButton.interactable = true;
	}

	public void DisableScreenButtonBlocker()
	{
		m_ScreenTouchButton.interactable = false;
	}

	public void OnScreenTouched()
	{
		ProgressionManager.PowerProgressionManager.IsPopupPoppedUp = true;
		MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.ShieldScanHelpPopup, null);
	}
}
