/*
 * Pooled physics dynamite. Any dynamite deals area damage when it collides with an object on
 * either of two layers. Only big dynamite then throws m_SubDynamiteNb small dynamites at random
 * velocities, plays the big explosion and returns itself to the pool. Only small dynamite reacts
 * to trigger contact on those layers, by exploding and returning itself to the pool. Entering the
 * pool resets its motion and disables the collider; leaving it plays the fuse sound and enables
 * the collider again.
 */
using UnityEngine;
using FrimaEngine;

public class DynamightyDynamite : MonoBehaviour , IPoolableObject
{
	public bool m_IsBigDynamite;

	/// <summary>
	/// Loaded once in Awake, so the power data must be available when the object is first created.
	/// </summary>
	private DynamightyData m_PowerData;
	public int m_SubDynamiteNb = 5;
	public float m_HitZoneRadius = 2f;
	public int m_FlatBaseDamage = 10;
	public float m_AttackPowerPercent = 1f;

	private void Awake()
	{
		m_PowerData = PowerUtil.GetPowerData(EPower.DYNAMIGHTY) as DynamightyData;
	}

	/// <summary>
	/// Resets rotation and velocities so a reused dynamite starts at rest, and disables the
	/// collider so a pooled object cannot cause explosions.
	/// </summary>
	public virtual void OnEnterPool()
	{
		transform.rotation = Quaternion.identity;
		GetComponent<Rigidbody>().velocity = Vector3.zero;
		GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
		
		GetComponent<Collider>().enabled = false;
	}

	public virtual void OnExitPool()
	{
		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("Dynamighty_Fuse", transform, 1f, 500f);

		GetComponent<Collider>().enabled = true;
	}

	private void OnTriggerEnter( Collider aCol )
	{
		// Checks the contact's layer against two single-bit masks; contacts on any other layer are
		// ignored.
		if( ( 1 << aCol.gameObject.layer & 1024 ) != 0 || ( 1 << aCol.gameObject.layer & 65536 ) != 0 )
		{
			if( !m_IsBigDynamite )
			{
				Explode ();

				MonoSingleton<FXManager>.Instance.PlayFX( m_PowerData.m_SmallExplosion, transform.position, Vector3.zero, 1.5f, "Power" );
				
				MonoSingleton<FXManager>.Instance.AddToPool( gameObject, "Power" );
			}
		}
	}

	private void OnCollisionEnter( Collision aCol )
	{		
		if( ( 1 << aCol.gameObject.layer & 1024 ) != 0 || ( 1 << aCol.gameObject.layer & 65536 ) != 0 )
		{
			Explode ();

			if( m_IsBigDynamite )
			{
				// Six horizontal launch speeds offset by m_SmallDynamiteDistanceX; with the
				// default of 4, they are -6, 6, -7, -1, 8 and -8.
				float[] xPosition = new float[6] { -2f - m_PowerData.m_SmallDynamiteDistanceX , 2f + m_PowerData.m_SmallDynamiteDistanceX , -3f - m_PowerData.m_SmallDynamiteDistanceX , 3f - m_PowerData.m_SmallDynamiteDistanceX , 4f + m_PowerData.m_SmallDynamiteDistanceX , -4f - m_PowerData.m_SmallDynamiteDistanceX } ;

				int currentIndexPosition = 0;

				for ( int i = 0 ; i < m_SubDynamiteNb ; i++ )
				{

					// Integer Random.Range excludes its upper bound, so with Length - 1 = 5 the
					// index runs from 0 to 4 and the last entry is not picked.
					currentIndexPosition = Random.Range(0, xPosition.Length-1) ;

					GameObject lSplinter = MonoSingleton<FXManager>.Instance.PlayFX( m_PowerData.m_SmallDynamite, transform.position, Vector3.zero, 0f, "Power"  ).gameObject;

					// The vertical and depth speeds are drawn from the data ranges; with the
					// defaults, that is 5 to 8 upward and -5 to 5 in z.
					lSplinter.GetComponent<Rigidbody>().velocity = new Vector3( xPosition[ currentIndexPosition ] , Random.Range(m_PowerData.m_MinSmallDynamiteHeight, m_PowerData.m_MaxSmallDynamiteHeight)  , Random.Range(m_PowerData.m_MinSmallDynamiteDepth, m_PowerData.m_MaxSmallDynamiteDepth) );
				}

				MonoSingleton<FXManager>.Instance.PlayFX( m_PowerData.m_BigExplosion , transform.position, Vector3.zero, 1.5f, "Power" );
				
				MonoSingleton<FXManager>.Instance.AddToPool( gameObject, "Power" );
			}
		}
	}

	/// <summary>
	/// Stops the fuse sound, plays the explosion sound, and sends GREEN-colour damage from
	/// PowerUtil to each collider on the target mask within m_HitZoneRadius that has a
	/// HitableObject. A new HitData is built per collider, so a target with several colliders in
	/// range is hit once for each.
	/// </summary>
	private void Explode()
	{
		MonoSingleton<FrimaEngine.AudioManager>.Instance.StopSound("Dynamighty_Fuse");
		MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("Power_Dynamighty");

		Collider[] hitTargets = Physics.OverlapSphere( transform.position, m_HitZoneRadius, 65536 );
		for( int i = 0; i < hitTargets.Length; ++i )
		{
			HitableObject l_Target = hitTargets[ i ].GetComponent<HitableObject>();
			HitData l_HitData = new HitData( PowerUtil.GetDamage( m_FlatBaseDamage, m_AttackPowerPercent, EPowerColor.GREEN ) , null , EPowerColor.GREEN);

			if( l_Target != null )
			{
				l_Target.ReceiveHit( l_HitData );
			}
		}
	}
}
