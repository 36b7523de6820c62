/*
 * Supplies the renderer and self-destruct material that KamikazeGoblin passes to its explosion
 * setup.
 */
using UnityEngine;


public class KamikazeGoblinVisualReference : EnemyVisualReference
{
	public Renderer MainRenderer;

	public Material m_SelfDestructMaterial;
}
