/*
 * Groups the transform slots a character exposes: overhead anchor, hit-effect parent, visual
 * parent and camera target.
 */
using UnityEngine;

public class CharacterVisualReference : MonoBehaviour
{
	public Transform OverheadTransform = null;
	public Transform HitFXParent = null;

    [HideInInspector]
	public Transform m_VisualParent = null;

    // CamTarget transform
    public Transform m_CamTarget = null;
}
