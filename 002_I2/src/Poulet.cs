/*
 * A pooled healing pickup. It falls under physics until it touches ground, then freezes and starts
 * its floating, tracking and lifetime coroutines. When looted it heals the controlled knight and
 * returns to its pool group.
 */
using UnityEngine;
using System;
using FrimaEngine;

public class Poulet : LootableObject 
{

	public GameObject m_Trail;
	public GameObject mIdleFX;
	
	private float mHealValue;
	
	public void Init( float aHealValue, String aPowerPool = FXManager.COMBAT_GENERIC_POOL_GROUP_NAME ) 
	{
		mPoolGroupName = aPowerPool;
		mHealValue = aHealValue;
	}
	
	public override void OnEnterPool()
	{
		if( mIdleFX != null )
			mIdleFX.SetActive(false);
		
		m_Trail.SetActive( false );
		base.OnEnterPool();
	}
	
	public override void OnExitPool()
	{
		// Turns the collider and physics back on after landing turned them off, so a reused pickup
		// falls again.
		GetComponent<Collider>().enabled = true;
		GetComponent<Rigidbody>().isKinematic = false;
		mLootDistance = 4f;
		m_Trail.SetActive( true );
		base.OnExitPool();
		
		if( mIdleFX != null )
			mIdleFX.SetActive(true);
	}
	
	protected override void OnCollisionEnter( Collision aOther ) 
	{
		// Only ground contact triggers landing; other collisions are ignored.
		if( aOther.gameObject.layer == LayerConstants.GROUND )
		{
	    	GetComponent<Collider>().enabled = false;
			GetComponent<Rigidbody>().isKinematic = true;
			
			StartCoroutine("Float");
			StartCoroutine("TrackPlayerAndMagnet");
			StartCoroutine("SpendLife");
			
			Vector3 lPos = this.transform.position;
			lPos.y = 0.05f;
		}
	}
	
	protected override void OnMagnetStart()
	{
		if( mIdleFX != null )
		{
			mIdleFX.SetActive(false);
			
			FXManager.Instance.StopParticleEmitters (gameObject);
		}
		
	}
	
	protected override void OnLooted( CharacterController aLootedBy ) 
	{
		AudioManager.Instance.PlaySound("Eating_Chicken", this.transform.position);
		// Heals the controlled knight, which is not necessarily aLootedBy.
		CombatManager.Instance.GetControlledKnight().Heal( mHealValue );
		
		StopAllCoroutines();

		FXManager.Instance.PlayFX( EFX.LOOT_COLLECT, transform.position, Vector3.one, 2, "CombatGeneric" );
		
		// Returns to the group given to Init, which is the generic combat group by default.
		FXManager.Instance.AddToPool( gameObject, mPoolGroupName );
	}
	
}
