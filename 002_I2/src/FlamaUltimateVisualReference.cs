/*
 * Transform anchors for launching hammer bombs and fire cyclones, fire effects and a sword.
 */
using UnityEngine;

public class FlamaUltimateVisualReference : EnemyVisualReference
{
    public Transform m_HammerBombLaunchPos;
	public Transform m_FireCycloneLaunchPos;
	public Transform m_FlyingFireHeadPosition;
	public Transform m_FlyingFireTrailPosition;
	public Transform m_FlameWreckSword;
}
