/*
 * Drops one big dynamite on the nearest enemy, or in front of the caster if there is no enemy.
 * UnleashPower plays the fuse sound and starts SpawnDynamite. That coroutine shows a shadow at the
 * target, waits 1.5 s, then spawns the big dynamite 10 units above the target, looked up again at
 * that moment. DynamightyDynamite handles the fall and the explosion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class DynamightyPower : Power {
	private DynamightyData m_PowerData;
	private const float Y_OFFSET = 10f;

	public override void Cast()
	{
		m_PowerData = PowerUtil.GetPowerData( EPower.DYNAMIGHTY ) as DynamightyData;

		SetPowerData( m_PowerData );
		
		mCaster.CastPower( EPower.DYNAMIGHTY, UnleashPower );
	}
	
	public override void UnleashPower()
	{
		base.UnleashPower();

		MonoSingleton<GameAudioManager>.Instance.Play3DSound("Dynamighty_Fuse", mCaster.transform.position, 1f, 500f);

		StartCoroutine( SpawnDynamite() );
	}
	
	private IEnumerator SpawnDynamite()
	{
		// GetSpawnPosition adds Y_OFFSET, so subtracting it here puts the shadow at the target's
		// own height.
		Vector3 spawnPos = GetSpawnPosition();
		spawnPos.y = spawnPos.y - Y_OFFSET;
		MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_Shadow, spawnPos, Vector3.zero, 2f, "Power" );
		
		yield return new WaitForSeconds( 1.5f );
		
		// The target is looked up again, so the dynamite lands where the enemy is after the 1.5 s
		// wait, or on another enemy if that one is now closer.
		MonoSingleton<FXManager>.Instance.PlayFX( m_PowerData.m_BigDynamite, GetSpawnPosition(), new Vector3(45f,45f,45f), 0f, "Power"  );
	}

	private Vector3 GetFrontalSpawnPosition()
	{
		Vector3 frontHeroDirection = mCaster.transform.forward;
		
		Vector3 spawnPos = frontHeroDirection * m_PowerData.m_DistanceSpawnPosition + mCaster.transform.position;
		
		return spawnPos;
	}
	
	private Vector3 GetSpawnPosition() 
	{
		Vector3 spawnPos = GetFrontalSpawnPosition();
		
		CharacterController lClosestEnemy = CombatEnemyUtil.GetClosestEnemy( mCaster.transform.position );
		
		if( lClosestEnemy != null )
		{
			spawnPos = lClosestEnemy.transform.position;
		}

		spawnPos.y += Y_OFFSET;

		return spawnPos;
	}

	protected override void ManagePowerDone( bool a_IsPowerCanceled )
	{
		base.ManagePowerDone( a_IsPowerCanceled );
		
		OnPowerDone();
	}
}
