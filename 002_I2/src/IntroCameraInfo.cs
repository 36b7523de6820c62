/*
 * Scene-placed settings for the intro camera: start and end targets for the opening tween, and the
 * final placement with its offset from the knight and tween time.
 */
using UnityEngine;
using FrimaEngine;

public class IntroCameraInfo : MonoBehaviour
{
	public Transform m_CameraIntroStartTarget;
	public Transform m_CameraIntroEndTarget;

	public Transform m_CameraFinalPlacement;

	public float m_CameraIntroTweenDuration = 2.0f;

	public Vector3 m_CameraFinalPlacementKnightOffset = new Vector3(0.0f, 8.0f, 13.0f);
	public float m_CameraFinalPlacementTweenDuration = 5.0f;
}
