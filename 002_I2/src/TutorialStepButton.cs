using UnityEngine;

/// <summary>
/// Data holder for a tutorial step's button. It has no behaviour of its own.
/// </summary>
[RequireComponent( typeof(RectTransform))]
public class TutorialStepButton : MonoBehaviour 
{
	public ETutorialStep TutorialStep;
	public Camera UICamera;
	public RectTransform Target;
	
	//Will only show marker when the button is active (ie: SetInactiveIfNotForScreen is enabled, and the screen is active
	//Only works for RectTransform
	public bool m_ShowMarkerOnlyWhenActive;
}
