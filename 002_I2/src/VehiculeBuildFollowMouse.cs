/*
 * Moves a spawned vehicle part with the mouse at the camera-to-target distance and clamps its
 * height to the garage's Y range. It snaps the part onto the target when close enough and raises
 * PartBuilded when the part is clicked while snapped.
 */
using FrimaEngine;
using System;
using UnityEngine;

public class VehiculeBuildFollowMouse : MonoBehaviour
{
    #region fields
    private const float STICK_ON_TARGET_DISTANCE = 0.6f;
    public Camera MainCamera;
    public Transform TargetPosition;
    public VehiculePart VehiculePart;
    public bool IsInPosition;
    private float m_DistanceToTarget;

    public event Action<VehiculePart> PartBuilded;
    #endregion

    #region privateMethods
    private void Update()
    {
        m_DistanceToTarget = Vector3.Distance(MainCamera.transform.position, TargetPosition.position);

        // The z value is the depth from the camera, so the part moves on a plane as far from the
        // camera as the target.
        Vector3 lMousePos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, m_DistanceToTarget);
        transform.position = MainCamera.ScreenToWorldPoint(lMousePos);

        transform.position = new Vector3(transform.position.x, 
                                         Mathf.Clamp(transform.position.y, MonoSingleton<GarageManager>.Instance.m_MinMovePartY, MonoSingleton<GarageManager>.Instance.m_MaxMovePartY),
                                         transform.position.z);

        // Within 0.6 units the part snaps onto the target, lifted by 0.001 on Y, and becomes
        // clickable.
        if (Vector3.Distance(transform.position, TargetPosition.position) < STICK_ON_TARGET_DISTANCE)
        {
            IsInPosition = true;
            transform.position = TargetPosition.position + new Vector3(0, 0.001f, 0);
        }
        else
        {
            IsInPosition = false;
        }
    }

    private void OnMouseDown()
    {
        // Clicks while the part is not snapped are ignored.
        if (IsInPosition)
        {
            MonoSingleton<AudioManager>.Instance.PlaySound("Upgrade_Vehicle");
            if (PartBuilded != null)
            {
                PartBuilded(this.VehiculePart);
            }
        }
    }
    #endregion
}
