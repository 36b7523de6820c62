/*
 * Runs the disco power from cast to completion. Cast loads the typed data and calls the caster's
 * CastPower with UnleashPower as the callback. UnleashPower takes the floor effect from the pool,
 * slides it until its anchor rays hit, lays out evenly spaced drop points around it and starts
 * Appear. After the appear delay, some drop points are replaced by enemy positions, and one
 * projectile falls on each point; each landing confuses and damages nearby enemies.
 * ManagePowerDone returns the floor effect to the pool, right away on cancel or after the particle
 * fade wait otherwise.
 */
using FrimaEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class DiscoFrenzyPower : Power
{
	/// <summary>
	/// Coroutines are started and stopped by these names, so the names must match the methods
	/// Appear and WaitUntilDone.
	/// </summary>
	private const string WAIT_UNTIL_DONE = "WaitUntilDone";
	private const string APPEAR = "Appear";
	private const float COMPLETE_REVOLUTION = 360f;
	/// <summary>
	/// Caps the SpawnHitZone loop at 101 iterations, so it ends even if the anchors never all hit.
	/// </summary>
	private const int BREAKER_TRIGGER = 100;

	/// <summary>
	/// Projectiles still falling; each one is removed when it lands, so on cancel only the ones
	/// that have not landed get their handler detached.
	/// </summary>
	private List<GameObject> m_ProjectileList;
	/// <summary>
	/// One target point per projectile. CreateDefaultPosition fills the list on a circle, and
	/// DetectClosestEnemy may overwrite entries with enemy positions.
	/// </summary>
	private List<Vector3> m_DefaultPositionList;
	private DiscoFrenzyData mTypedPowerData;

	private GameObject m_ActivateFx;


	public override void Cast()
	{
		mTypedPowerData = PowerUtil.GetPowerData( EPower.DISCO_FRENZY ) as DiscoFrenzyData;

		SetPowerData( mTypedPowerData );

		mCaster.CastPower( mTypedPowerData.PowerID, UnleashPower );
		
	}
	
	public override void UnleashPower()
	{
		base.UnleashPower();

		m_ActivateFx = MonoSingleton<FXManager>.Instance.GetFromPool( mTypedPowerData.m_ActivateFx, "Power" );

		SpawnHitZone();

		MonoSingleton<GameAudioManager>.Instance.Play2DSound( mTypedPowerData.m_AppearSfx );

		// Stopping first keeps a repeated unleash from running two Appear coroutines at once.
		StopCoroutine( APPEAR );
		StartCoroutine( APPEAR );
	}


	/// <summary>
	/// Starts at the caster's position and moves the floor effect until each anchor's ray, taken in
	/// m_AnchorOrderList order, hits the layer mask within m_RaycastDistance. A miss shifts the
	/// spawn point by that anchor's m_Reposition and tests the same anchor again; a hit moves on to
	/// the next anchor. For example, if the first anchor misses twice, the point moves by twice its
	/// m_Reposition before the second anchor is tried. Anchors that already hit are not tested
	/// again after later moves.
	/// </summary>
	private void SpawnHitZone()
	{
		DiscoFrenzyDetectionFloor l_Script = m_ActivateFx.GetComponent<DiscoFrenzyDetectionFloor>();

		Vector3 l_SpawnPosition = mCaster.transform.position;

		m_ActivateFx.transform.position = l_SpawnPosition;

		bool l_IsHit;
		int l_OrderIndex = 0;
		int l_AnchorIndex = 0;
		int l_BreakerTrigger = 0;
		while ( true )
		{
			l_AnchorIndex = l_Script.m_AnchorOrderList[ l_OrderIndex ];
			
			l_IsHit = Physics.Raycast( l_Script.m_AnchorList[ l_AnchorIndex ].m_Anchor.position, l_Script.m_AnchorList[ l_AnchorIndex ].m_Direction, mTypedPowerData.m_RaycastDistance, 1048576 );
			
			if ( !l_IsHit )  
			{
				l_SpawnPosition += l_Script.m_AnchorList[ l_AnchorIndex ].m_Reposition;

				m_ActivateFx.transform.position = l_SpawnPosition;
			}
			else
			{
				// Only a hit advances the order; the loop ends normally once the last anchor in
				// the order has hit.
				if ( ++l_OrderIndex >= l_Script.m_AnchorOrderList.Length )
				{
					break;
				}
			}
			
			// Counts every iteration, hit or miss, so at most 101 rays are cast.
			if ( ++l_BreakerTrigger > BREAKER_TRIGGER )
			{
				break;
			}
		}
		
		m_ActivateFx.transform.position = l_SpawnPosition;

		// This must come after the final placement, because the drop circle is centred on the
		// effect's current position.
		CreateDefaultPosition();
		
		l_Script.PlayVisual();
	}


	/// <summary>
	/// Places m_ProjectileQuantity points on a circle of radius m_ProjectileDistance around the
	/// floor effect, starting at a random angle and stepping 360 / quantity degrees. With 3
	/// projectiles, distance 4.5 and a start of 0 degrees, the x and z offsets are (4.5, 0),
	/// (-2.25, 3.90) and (-2.25, -3.90). Y stays 0 here; DropProjectile sets it later. The list is
	/// rebuilt on every call.
	/// </summary>
	private void CreateDefaultPosition()
	{
		m_DefaultPositionList = new List<Vector3>();

		float l_Degree = Random.Range( 0f, COMPLETE_REVOLUTION ); 
		float l_DegreeStep = COMPLETE_REVOLUTION / mTypedPowerData.m_ProjectileQuantity;
		Vector3 l_Position = Vector3.zero;
		for ( int i = mTypedPowerData.m_ProjectileQuantity, j = 0; j < i; j++ )
		{
			l_Position.x = Mathf.Cos( Mathf.Deg2Rad * l_Degree ) * mTypedPowerData.m_ProjectileDistance + m_ActivateFx.transform.position.x;
			l_Position.z = Mathf.Sin( Mathf.Deg2Rad * l_Degree ) * mTypedPowerData.m_ProjectileDistance + m_ActivateFx.transform.position.z;
			l_Degree += l_DegreeStep;

			m_DefaultPositionList.Add( l_Position );
		}
	}


	/// <summary>
	/// Waits m_ActivateFxAppearDuration seconds of frame time before choosing targets and dropping,
	/// so enemy positions are read at drop time, not at unleash.
	/// </summary>
	private IEnumerator Appear()
	{
		float l_Time = 0f;
		while ( l_Time < mTypedPowerData.m_ActivateFxAppearDuration )
		{
			l_Time += Time.deltaTime;

			yield return 0;
		}

		DetectClosestEnemy();

		DropProjectile();
	}


	/// <summary>
	/// For each slot, asks for a random enemy within m_DetectionRange of the floor effect, passing
	/// the enemies picked so far. When an enemy is returned, its position replaces that slot's drop
	/// point; when none is returned, the slot keeps its circle position.
	/// </summary>
	private void DetectClosestEnemy()
	{
		int l_PredictionQuantity = mTypedPowerData.m_ProjectileQuantity;
		List< CharacterController > l_EnemyList = new List< CharacterController >();
		CharacterController l_Enemy;
		for ( int i = 0; i < l_PredictionQuantity; ++i )
		{
			l_Enemy = CombatEnemyUtil.GetRandomEnemyInRange( m_ActivateFx.transform.position, mTypedPowerData.m_DetectionRange, l_EnemyList );

			if ( l_Enemy != null )
			{
				l_EnemyList.Add( l_Enemy );

				// The enemy's y is kept here, but DropProjectile replaces it with the starting
				// height.
				m_DefaultPositionList[ i ] = l_Enemy.transform.position;
			}
		}
	}


	/// <summary>
	/// Spawns one projectile effect at each drop point, raised to m_ProjectileStartingY. The
	/// OnGrounded handler is attached before Drop starts the fall, so the landing callback has a
	/// subscriber. The list is rebuilt on each call.
	/// </summary>
	private void DropProjectile()
	{
		m_ProjectileList = new List<GameObject>();
		GameObject l_Projectile;
		DiscoFrenzyProjectile l_Script;
		Vector3 l_Position;
		for ( int i = mTypedPowerData.m_ProjectileQuantity, j = 0; j < i; ++j )
		{
			l_Position = m_DefaultPositionList[ j ];
			l_Position.y = mTypedPowerData.m_ProjectileStartingY;

			l_Projectile = MonoSingleton<FXManager>.Instance.PlayFX( mTypedPowerData.m_ProjectileFx, l_Position, Vector3.forward, mTypedPowerData.m_ProjectileDestroyDelay, "Power", mTypedPowerData.m_ProjectileDroppingTime ).gameObject;

			l_Script = l_Projectile.GetComponent<DiscoFrenzyProjectile>();
			l_Script.OnGrounded += OnGrounded;
			l_Script.Init( mTypedPowerData.m_ProjectileDroppingTime );
			l_Script.Drop();

			m_ProjectileList.Add( l_Projectile );
		}
	}


	/// <summary>
	/// Runs once per landing. It detaches itself, plays the impact effect, confuses enemies within
	/// m_ProjectileHitRange and then damages enemies within m_ExplosionHitRange; an enemy inside
	/// both radii gets both. The sound played depends only on whether the confusion search found
	/// anyone.
	/// </summary>
	private void OnGrounded( DiscoFrenzyProjectile a_Projectile )
	{
		// Detaching here means a later landing of the same object does not call back into this
		// power.
		a_Projectile.OnGrounded -= OnGrounded;
		GameObject l_Projectile = a_Projectile.gameObject;

		m_ProjectileList.Remove( l_Projectile );

		MonoSingleton<FXManager>.Instance.PlayFX( mTypedPowerData.m_ImpactFx, l_Projectile.transform.position, Vector3.forward, mTypedPowerData.m_ImpactFxDuration, "Power" );

		// FOR PROJECTILES
		List<CharacterController> l_CharacterControllerList = CombatEnemyUtil.GetEnemiesInRange( l_Projectile.transform.position, mTypedPowerData.m_ProjectileHitRange, null, 65536 ); 
		int i;
		int j = l_CharacterControllerList.Count;
		for ( i = 0; i < j; ++i )
		{
			AddConfuseEffect( l_CharacterControllerList[ i ] );
		}
		MonoSingleton<GameAudioManager>.Instance.Play3DSound( j > 0 ? mTypedPowerData.m_HitEnemySfx : mTypedPowerData.m_HitFloorSfx, l_Projectile.transform.position, 1f, 500f);

		// FOR EXPLOSION
		l_CharacterControllerList = CombatEnemyUtil.GetEnemiesInRange( l_Projectile.transform.position, mTypedPowerData.m_ExplosionHitRange, null, 65536 );
		j = l_CharacterControllerList.Count;
		for ( i = 0; i < j; ++i )
		{
			AddHit( l_CharacterControllerList[ i ] );
		}
	}


	/// <summary>
	/// Skips enemies that are dead or already crowd controlled, so a second projectile landing
	/// nearby neither restarts nor stacks the confusion. The duration is computed by PowerUtil from
	/// m_EffectDuration and the power colour.
	/// </summary>
	private void AddConfuseEffect( CharacterController a_CharacterController )
	{
		if ( a_CharacterController.IsDead() || a_CharacterController.IsCrowdControlled() )
			return;

		a_CharacterController.GetCrowdControlled( new CrowdControlledInfo( mTypedPowerData.m_BehaviorId, typeof( ConfusedBehaviour ), ECrowdControlPriority.MIN, new object[] { PowerUtil.GetDuration( mTypedPowerData.m_EffectDuration, mTypedPowerData.PowerColor ), EFX.CONFUSED_ICON } ) );
	}


	/// <summary>
	/// Damage comes from GetDamage with the flat and ratio values, and the hit is sent with no
	/// hitter.
	/// </summary>
	private void AddHit( CharacterController a_CharacterController )
	{
		HitData l_HitData = new HitData( GetDamage( mTypedPowerData.m_FlatDamage, mTypedPowerData.m_RatioDamage ), null, mTypedPowerData.PowerColor  );
		
		a_CharacterController.ReceiveHit( l_HitData );
	}


	/// <summary>
	/// StopAllCoroutines cancels a pending Appear; if that happens before the first drop,
	/// m_ProjectileList is still null, hence the check. On cancel, the landing handler is detached
	/// from projectiles still falling, so they apply no effects when they land, and the floor
	/// effect is pooled at once. Otherwise its particles are stopped and WaitUntilDone pools it
	/// after the fade time.
	/// </summary>
	protected override void ManagePowerDone( bool a_IsPowerCanceled )
	{
		base.ManagePowerDone( a_IsPowerCanceled );

		StopAllCoroutines();

		if ( a_IsPowerCanceled )
		{
			if ( m_ProjectileList != null )
			{
				int l_ProjectileQuantity = m_ProjectileList.Count;
				for ( int i = 0; i < l_ProjectileQuantity; ++i )
				{
					m_ProjectileList[ i ].GetComponent<DiscoFrenzyProjectile>().OnGrounded -= OnGrounded;
				}
			}

			MonoSingleton<FXManager>.Instance.StopParticleEmitters( m_ActivateFx );
			MonoSingleton<FXManager>.Instance.AddToPool( m_ActivateFx, "Power" );

			OnPowerDone();
		}
		else
		{
			MonoSingleton<FXManager>.Instance.StopParticleEmitters( m_ActivateFx );

			StopCoroutine( WAIT_UNTIL_DONE );
			StartCoroutine( WAIT_UNTIL_DONE );
		}
	}


	/// <summary>
	/// Waits m_WaitingTimeFadeParticules seconds of frame time, a value from the base power data,
	/// then pools the floor effect and signals completion.
	/// </summary>
	private IEnumerator WaitUntilDone()
	{
		float l_Time = 0f;
		while ( l_Time < mTypedPowerData.m_WaitingTimeFadeParticules )
		{
			l_Time += Time.deltaTime;

			yield return 0;
		}

		MonoSingleton<FXManager>.Instance.AddToPool( m_ActivateFx, "Power" );

		OnPowerDone();
	}
}
