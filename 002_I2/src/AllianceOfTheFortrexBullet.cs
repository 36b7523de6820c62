/*
 * Pooled projectile fired by the fortrex. Init places it at its spawn point and gives it one
 * impulse toward a destination. A trigger contact either explodes and damages every enemy in a
 * radius, or puffs smoke, and both cases return the object to the FX pool. OnEnterPool clears
 * velocity and moves it back to spawn, so a reused bullet starts at rest.
 */
using UnityEngine;
using System.Collections.Generic;
using FrimaEngine;



	public class AllianceOfTheFortrexBullet : MonoBehaviour, IPoolableObject
	{
		private const string EXPLOSION_SOUND = "AllianceOfTheFortrex_Explode_SFX";
		private const string HIT_GROUND_SOUND = "AllianceOfTheFortrex_GroundHit_SFX";
		private const float EXPLOSION_DURATION = 2.0f;

		private const float GROUND_EXPLOSION_DURATION = 3.5f;
		private const float EXPLOSION_FADE_TIME = 1.0f;
		

	    private AllianceOfTheFortrexData m_Data = null;

	    private Vector3 m_Destination;
	    private Vector3 m_SpawnPos;
	    private Rigidbody m_Body;

		public void Init(AllianceOfTheFortrexData aData, Vector3 aSpawnPos, Vector3 aDestination)
		{
			m_Data = aData;
			m_Destination = aDestination;
			m_SpawnPos = aSpawnPos;
			// The position is set before GetDirection, so the impulse points from the spawn point
			// to the destination.
			transform.position = aSpawnPos;
			m_Body = GetComponent<Rigidbody>();
			m_Body.AddForce(GetDirection() * m_Data.m_BulletSpeed, ForceMode.Impulse);
		}
		
		private void OnTriggerEnter (Collider aCol)
		{
			// A layer maps to a single bit, so at most one of these two mask tests passes for a
			// collider.
			if( (1 << aCol.gameObject.layer & 65536) != 0) 
			{  
				GameAudioManager.Instance.Play3DSoundWithParent(EXPLOSION_SOUND, transform);
				FXManager.Instance.PlayFX(m_Data.m_FX_Explosion, transform.position, Vector3.zero, EXPLOSION_DURATION, "Power", EXPLOSION_FADE_TIME);
				
				List<CharacterController> lEnemies = CombatEnemyUtil.GetEnemiesInRange(transform.position, m_Data.m_BulletExplosionRadius);
				
				// Every enemy in range takes the same red damage, credited to the caster stored on
				// the shared data.
				foreach(CharacterController lController in lEnemies){
					HitData lHitData = new HitData( PowerUtil.GetDamage( m_Data.m_AttackFlatBaseDamage, m_Data.m_AttackPowerPercentDamage, EPowerColor.RED), m_Data.m_Caster, EPowerColor.RED);
				    lController.ReceiveHit(lHitData);
				}

				FXManager.Instance.AddToPool( gameObject, "Power" );
			}
			if( (1 << aCol.gameObject.layer & 1024) != 0) 
			{  
				GameAudioManager.Instance.Play3DSoundWithParent(HIT_GROUND_SOUND, transform);
				FXManager.Instance.PlayFX(m_Data.m_SmokeFX, transform.position, Vector3.zero, GROUND_EXPLOSION_DURATION, "Power", EXPLOSION_FADE_TIME);
				FXManager.Instance.AddToPool(gameObject, "Power");
			}
		}

		private Vector3 GetDirection(){
			return (m_Destination - transform.position).normalized;
		}
		
		public void OnEnterPool()
		{
			m_Body.velocity = Vector3.zero;
			transform.position = m_SpawnPos;
		}

		public void OnExitPool()
		{
		}
	}
