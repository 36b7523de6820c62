/*
 * Serializable settings for how a tutorial step shows its screen, button marker and world click
 * blocker. The default screen is the tutorial arrow.
 */
using UnityEngine;

[System.Serializable]
public class TutorialStepScreenData
{
	public EScreen Screen = EScreen.TutorialArrow;
	public float ButtonMarkerPixelOffset;
	public TutorialArrowScreen.ArrowOrientation ButtonMarkerOrientation;
	public bool EnableWorldClickBlocker;

}
