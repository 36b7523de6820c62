/*
 * Editor-assigned renderer, mouth, flame-base transform and self-destruct material for an enemy.
 */
using UnityEngine;

public class FireSpitterGloblinVisualReference : EnemyVisualReference
{
	public Renderer MainRenderer;
	public Transform m_Mouth;
	public Transform m_FlameBase;
	public Material m_SelfDestructMat;
}
