/*
 * Pooled ground fire that, after Init, damages every knight-layer character its collision sampler
 * reports, once per hit interval. Init subscribes to the spawn manager's fight-done event, and
 * both that handler and OnDisable unsubscribe, so the subscription ends with the fight or when the
 * object is disabled. Entering the pool disables the sampler, and leaving it re-enables it.
 */
using UnityEngine;
using System.Collections.Generic;
using FrimaEngine;

public class PillarOfFlame : MonoBehaviour, IPoolableObject {

	// PROTECTED
	// protected -------------------------------------------------------------------
	protected int mLayerMask;

	// PRIVATE ---------------------------------------------------------------------
	private float 				m_HitFrequency;
	private int 				m_Damage;
	private float 				m_CurrentDelay;
	private float 				m_DamageDelay;
	private CharacterController	m_Hitter;
	
	public CollisionSampler m_CollisionSampler;
	
	// -------------------------------------------------------------------------------
	// POOL COMMANDS RELATED
	// -------------------------------------------------------------------------------

	public virtual void OnEnterPool()
	{
		mLayerMask = 0;		
		m_CollisionSampler.enabled = false;
	}
	
	public virtual void OnExitPool()
	{
		m_CollisionSampler.enabled = true;
	}
	
	// INITIALIZATION
	// -------------------------------------------------------------------------------
	public void Init( CharacterController aHitter, float aHitFrequancy, int aDamage, string aPoolGroupName )
	{
		// Starting at zero means the first damage tick comes one full interval after Init.
		m_CurrentDelay = 0.0f;
		m_DamageDelay = aHitFrequancy;
		m_Damage = aDamage;
		m_Hitter = aHitter;
		MonoSingleton<EnemySpawnManager>.Instance.OnFightDone += OnFightDone;
	}
	
	
	// -------------------------------------------------------------------------------
	// UPDATE & HANLDING EVENTS
	// -------------------------------------------------------------------------------
	protected void Update()
	{	
		// Scan for object in the effect propeller
		m_CurrentDelay += Time.deltaTime;
		if( m_CurrentDelay > m_DamageDelay )
		{
			// The timer is reset rather than reduced, so leftover time is dropped: with a 0.5 s
			// interval at 60 fps, hits land roughly every 31 frames.
			m_CurrentDelay = 0;
			
			List<GameObject> OtherCharacters = m_CollisionSampler.GetCollisions(LayerMaskConstants.KNIGHT);
			
			foreach( GameObject GO in OtherCharacters )
			{
				CharacterController CC = GO.GetComponent<CharacterController>();
				// Only objects with a CharacterController are hit; others in the layer are
				// skipped.
				if( CC )
				{
					HitData hitData = new HitData( m_Damage, m_Hitter, EPowerColor.NONE );
					CC.ReceiveHit( hitData );
				}
			}
		}
	}

	private void OnDisable()
	{
		MonoSingleton<EnemySpawnManager>.Instance.OnFightDone -= OnFightDone;
	}
	
	// called if this pillar of flame is from the firestatrer bloblin
	private void OnFightDone()
	{
		// Removing a handler that is not subscribed does nothing, so the later removal in
		// OnDisable is harmless.
		MonoSingleton<EnemySpawnManager>.Instance.OnFightDone -= OnFightDone;
	}
}
