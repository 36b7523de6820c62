/*
 * Tints a character's renderers with one colour and pulses its alpha between 0.5 and 1. Init
 * collects renderer indexes from the knight's five visual parts, or from the enemy's renderer
 * list, and colours their instance materials. Update then moves the alpha by m_GlowSpeed per
 * second and rewrites every material each frame. EffectDone reverts the materials and removes only
 * this component. Init must run before Update, which reads the list it builds.
 */
using UnityEngine;
using System.Collections.Generic;
using FrimaEngine;

public class ColorModifier : MonoBehaviour 
{
	private float	m_GlowSpeed = 1.0f;
	Color	m_CurrentColor;
	Color 	m_WantedColor;
	List<FxRendererIndex>	m_FxRendererIndexes;
	bool	m_IsAlphaGrowing 					= false; 
	CharacterController m_Owner;

	public void Init(Color aColor)
	{
		m_Owner = GetComponent<CharacterController>();
		m_WantedColor = aColor;
		// Knights and enemies keep their renderers on different visual reference components, so
		// the list is built differently for each.
		if (m_Owner.IsKnight())
		{
			KnightVisualReference knightRef = gameObject.GetComponent<KnightVisualReference>();
			m_FxRendererIndexes = FxRendererIndex.FromRenderer(knightRef.m_BasePart);
			m_FxRendererIndexes.AddRange(FxRendererIndex.FromRenderer(knightRef.m_HelmetPart));
			m_FxRendererIndexes.AddRange(FxRendererIndex.FromRenderer(knightRef.m_ChestPart));
			m_FxRendererIndexes.AddRange(FxRendererIndex.FromRenderer(knightRef.m_ShieldPart));
			m_FxRendererIndexes.AddRange(FxRendererIndex.FromRenderer(knightRef.m_WeaponPart));
		}
		else
		{
			EnemyVisualReference enemyRef = gameObject.GetComponent<EnemyVisualReference>();
			m_FxRendererIndexes = FxRendererIndex.FromRendererList(enemyRef.RendererList);
		}
		
		foreach(FxRendererIndex	fx in m_FxRendererIndexes)
		{
			fx.AssignWithInstantiateSelf();
			// This assignment sits inside the loop, so with an empty renderer list m_CurrentColor
			// is never set from aColor.
			m_CurrentColor = m_WantedColor;
			fx.GetInstanceMaterial().color = m_CurrentColor;
		}
	}
	
	protected void Update()
	{
		// While the flag is set, alpha falls to 0.5, then rises to 1 and flips back. At speed 1
		// each half takes 0.5 seconds, so a full pulse takes about one second.
		if(m_IsAlphaGrowing)
		{
			m_CurrentColor.a -= m_GlowSpeed * Time.deltaTime;	// varies between 0.5 and 1 at speed per second
			if (m_CurrentColor.a <= 0.5f)		// minimum translucency is 0.5
			{
				m_CurrentColor.a = 0.5f;
				m_IsAlphaGrowing = false;
			}
		}
		else
		{
			m_CurrentColor.a += m_GlowSpeed * Time.deltaTime;	// varies between 0.5 and 1 at speed per second
			if (m_CurrentColor.a >= 1f)
			{
				m_CurrentColor.a = 1;
				m_IsAlphaGrowing = true;
			}
		}
		
		foreach (FxRendererIndex	fx in m_FxRendererIndexes)
		{
			// AssignWithInstantiateSelf is called again each frame before the colour is written.
			fx.AssignWithInstantiateSelf();
			fx.GetInstanceMaterial().color = m_CurrentColor;
		}
	}
	
	public void EffectDone()
	{
		foreach (FxRendererIndex	fx in m_FxRendererIndexes)
		{
			fx.RevertMaterial();
		}
		// Removes only this component; the game object stays.
		Destroy (this);
	}
}
