/*
 * A pooled bomb projectile that explodes on its first trigger contact with an enemy or boss layer.
 * The explosion shakes the combat camera, gathers the enemies within the radius, deals direct red
 * damage to each and applies a burn over time. It then plays the blast effect and sound and
 * returns itself to the pool. Init must run before any contact, since both the data and the
 * rigidbody come from it.
 */
using UnityEngine;
using System.Collections.Generic;
using FrimaEngine;

public class BombBlastBomb : MonoBehaviour, IPoolableObject
{
	const string						HIT_SOUND = "Power_BombBlastExplosion";

	BombBlastData						m_Data;
	Rigidbody							m_Body;
	List<CharacterController>			m_EnemiesToHit = new List<CharacterController>();
	
	void OnTriggerEnter(Collider aCol)
	{
		// Shifts 1 by the collider's layer and tests it against the enemy and boss masks; contacts
		// on any other layer are ignored.
		if( ( ( 1 << aCol.gameObject.layer ) & ( int )ELayerMask.ENEMY ) != 0
		   || ( ( 1 << aCol.gameObject.layer ) & ( int )ELayerMask.BOSS ) != 0 )
		{
			MonoSingleton<CombatManager>.Instance.GetCombatCamera.AddCameraShake( new CamShake(m_Data.m_CamShakeDuration, m_Data.m_CamShakeIntensity, m_Data.m_CamShakeDamping) );
			m_EnemiesToHit = CombatEnemyUtil.GetEnemiesInRange(this.transform.position, m_Data.m_ExplosionRadius);
			
			ApplyDamageToAllEnemies();
			
			MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_ExplosionFX, transform.position, Vector3.zero, 3f, "Power");
			MonoSingleton<FXManager>.Instance.AddToPool(gameObject, "Power");
			MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound( HIT_SOUND );
		}
	}
	
	void ApplyDamageToAllEnemies()
	{
		for( int i = 0; i < m_EnemiesToHit.Count; ++i )
		{
			HitableObject target = m_EnemiesToHit[i].GetComponent<HitableObject>();
			int damage = PowerUtil.GetDamage(m_Data.m_DirectFlatBaseDamage, m_Data.m_DirectDamagePercent, EPowerColor.RED);
			// The direct hit carries no source character.
			HitData hitData = new HitData(damage, null, EPowerColor.RED);
			
			if(target != null)
			{
				target.ReceiveHit(hitData);
				ApllyBurn(target.GetComponent<EnemyController>());
			}
		}
	}
	
	void ApllyBurn(EnemyController aEnemy)
	{
		BurnEffect eff = aEnemy.AddStatusEffect<BurnEffect>(false);
		if(eff != null)
		{
			BurnStatusData data = new BurnStatusData();
			// Burn ticks use their own base and percent, land every m_HitFrequency and last for
			// the power's Duration.
			data.DamagePerHit = PowerUtil.GetDamage(m_Data.m_TickBurnDotBaseDamage, m_Data.m_TickBurnDamagePercent, EPowerColor.RED);
			data.HitFrequency = m_Data.m_HitFrequency;
			data.m_Duration = m_Data.Duration;
			data.m_StatusClass = typeof(BurnEffect);
			data.BurnFX = m_Data.m_BurnFX;
			data.PoolName = "Power";
			eff.Init(data);
		}
	}
	
	public void Init(BombBlastData aData)
	{
		m_Data 	= 	aData;
		m_Body	= 	gameObject.GetComponent<Rigidbody>();
	}
	
	public void OnEnterPool()
	{
		// Clears velocity and rotation so a reused bomb starts at rest.
		m_Body.velocity = Vector3.zero;
		transform.rotation = Quaternion.identity;
	}
	
	public void OnExitPool()
	{}
}
