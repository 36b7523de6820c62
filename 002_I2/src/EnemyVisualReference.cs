/*
 * Extends character visuals with a renderer list and burn-effect anchor.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyVisualReference : CharacterVisualReference
{
	public List<Renderer> RendererList;
	
	public Transform BurnFXParent;
}
