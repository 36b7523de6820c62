/*
 * Brings an enemy over to the caster's side by copying the caster's layer and attaching a glow
 * under its hit effect parent. When the effect ends, the glow is pooled, a death effect is
 * prepared if the enemy has none, the layer returns to enemy, and the enemy is knocked out.
 */
using UnityEngine;
using FrimaEngine;

public class SummonedAllyEffect : StatusEffect
{
	private GameObject 				m_GlowEffect;
	private SummonedAllyEffectData	m_Data;
	private EnemyController			m_EnemyController;

	public override void Init( StatusEffectData aStatusData )
	{
		// The data must be a SummonedAllyEffectData; any other type leaves m_Data null, and the
		// next access throws.
		m_Data 				= aStatusData as SummonedAllyEffectData;
		m_EnemyController 	= gameObject.GetComponent<EnemyController>();
		
		if( m_Data.m_Caster != null )
		{
			gameObject.layer = m_Data.m_Caster.layer;
		}
		
		m_GlowEffect = MonoSingleton<FXManager>.Instance.PlayFX( m_Data.m_GlowEffect, transform.position,Vector3.zero,0,"Power").gameObject;
		m_GlowEffect.transform.SetParent(transform.GetComponent<EnemyVisualReference>().HitFXParent);
		m_GlowEffect.transform.localPosition = Vector3.zero;
		
		base.Init ( aStatusData ); 
	}
	
	protected override void EffectDone()
	{
		MonoSingleton<FXManager>.Instance.AddToPool( m_GlowEffect, "Power" );
		m_GlowEffect = null;
		
		if( m_EnemyController.m_EnemyDeathFX == null )
		{
			GameObject deathFX = MonoSingleton<FXManager>.Instance.PlayFX( m_Data.m_DeathFX,m_EnemyController.VisualReference.HitFXParent.position,Vector3.zero,0,"Power").gameObject;
			// The death effect is kept inactive and handed to the enemy controller to use later.
			deathFX.SetActive( false );
			m_EnemyController.m_EnemyDeathFX = deathFX;
		}
		
		gameObject.layer = LayerConstants.ENEMY;
		m_EnemyController.GoKO();
		
		base.EffectDone (); 
	}
}

public class SummonedAllyEffectData : StatusEffectData
{
	public RData m_DeathFX;
	public RData m_GlowEffect;
}
