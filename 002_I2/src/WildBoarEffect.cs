/*
 * Power that boosts a knight while active: flat damage, move speed and dealt damage are added when
 * it starts and taken off in EffectDone. On a matching hit it plays a sound and launches one
 * projectile effect, picked by which side of the knight the target is on. FixedUpdate pushes that
 * projectile on every physics step, and the next such hit or the end of the effect pools it.
 */
using UnityEngine;
using FrimaEngine;

public class WildBoarEffect : StatusEffect 
{
	public int				m_FlatBaseDamage;
	public float			m_SpeedMultiplier;
	public float			m_AttackDamageMultiplier;
	public float 			m_CriticalDamageMultiplier;
	public KnightController m_Knight;
	public RData			m_LeftHitFX;
	public RData			m_RightHitFX;
	public RData			m_RightProjectiletFX;
	public RData			m_LeftProjectiletFX;

	private GameObject		m_CurrentProjectile;
	private Vector3			m_StartingPos;
	private Vector3			m_toReachPos;
	private int				mHitRefNumber;
	private Rigidbody 		m_RigidBody;

	public override void Init ( StatusEffectData aStatusData )
	{
		WildBoarEffectData typedData = aStatusData as WildBoarEffectData;
		
		m_FlatBaseDamage = typedData.m_FlatBaseDamage;
		m_SpeedMultiplier = typedData.m_SpeedMultiplier;
		m_AttackDamageMultiplier = typedData.m_AttackDamageMultiplier;
		m_CriticalDamageMultiplier = typedData.m_CriticalDamageMultiplier;
		m_Knight = typedData.m_Knight;
		m_LeftHitFX = typedData.m_LeftHitFX;
		m_RightHitFX = typedData.m_RightHitFX;
		m_LeftProjectiletFX = typedData.m_LefttProjectiletFX;
		m_RightProjectiletFX = typedData.m_RightProjectiletFX;

		// The knight named in the data gets its bonuses and hit listener here, before base.Init
		// starts the timer.
		ActivateEffect();
		base.Init ( aStatusData ); 
	}

	private void ActivateEffect()
	{
		m_Knight.OnHitEnemy += new System.Action<GameObject, int>(m_Knight_OnHitEnemy);
		m_Knight.AddFlatDamage(m_FlatBaseDamage);
		m_Knight.ChangeMoveSpeed(m_SpeedMultiplier);
		m_Knight.AddDealtDamageMultiplier(m_AttackDamageMultiplier);
	}

	void m_Knight_OnHitEnemy( GameObject hitTarget, int damage)
	{
		if( m_Knight.CurrentCombo == mHitRefNumber )
		{
			// sound wild boar activation
			MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent( "Power_WildBoar", m_Knight.transform, 1f, 500f, 1.0f );

			if( m_CurrentProjectile != null )
			{
				// Only one projectile exists at a time; the old one is pooled before the new one
				// spawns.
				KillProjectile();
			}
		
			//as the fx is the trace of the projectile, don't use the fx position, it is starting at the middle
			//and the projectile is moving towards one direction only
			if( hitTarget.transform.position.x < m_Knight.transform.position.x) 
			{
				// A target with a smaller x than the knight gets the right-going effect, and any
				// other target gets the left one; both spawn at the knight's position.
				m_CurrentProjectile = MonoSingleton<FXManager>.Instance.PlayFX( m_RightProjectiletFX, m_Knight.transform.position,m_Knight.VisualReference.m_VisualParent.transform.forward,0,"Power" ).gameObject;
			}
			else
			{
				m_CurrentProjectile = MonoSingleton<FXManager>.Instance.PlayFX( m_LeftProjectiletFX, m_Knight.transform.position,m_Knight.VisualReference.m_VisualParent.transform.forward,0,"Power" ).gameObject;
			}

			m_RigidBody = m_CurrentProjectile.GetComponent<Rigidbody>();
		}
	}

	private void KillProjectile()
	{
		// Velocity is zeroed first so the pooled object does not carry speed into its next use.
		m_RigidBody.velocity = Vector3.zero;
		MonoSingleton<FXManager>.Instance.AddToPool(m_CurrentProjectile, "Power" );
		m_CurrentProjectile = null;
	}	
	
	private void FixedUpdate()
	{	
		if( m_CurrentProjectile == null )
		{
			return;
		}
		
		// A constant force of 80 along the projectile's own forward is added on every physics
		// step, so the projectile keeps speeding up until it is pooled.
		m_RigidBody.AddForce(m_CurrentProjectile.transform.forward* 80f, ForceMode.Force);
	}
	
	protected override void EffectDone ()
	{
		if( m_CurrentProjectile != null )
		{
			KillProjectile();
		}
		
		// A fresh delegate still unsubscribes, because delegates compare equal by target and
		// method.
		m_Knight.OnHitEnemy -= new System.Action<GameObject, int>(m_Knight_OnHitEnemy);
		m_Knight.AddFlatDamage(-m_FlatBaseDamage);
		m_Knight.ChangeMoveSpeed(-m_SpeedMultiplier);
		m_Knight.AddDealtDamageMultiplier(-m_AttackDamageMultiplier);
		base.EffectDone ();
	}
}

public class WildBoarEffectData : StatusEffectData
{
	public int				m_FlatBaseDamage;
	public float			m_SpeedMultiplier;
	public float			m_AttackDamageMultiplier;
	public float 			m_CriticalDamageMultiplier;
	public KnightController m_Knight;
	public RData			m_LeftHitFX;
	public RData			m_RightHitFX;
	public RData			m_RightProjectiletFX;
	public RData			m_LefttProjectiletFX;
}
