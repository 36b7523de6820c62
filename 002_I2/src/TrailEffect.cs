/*
 * Leaves a trail behind a parent character: a trail effect follows the parent while a coroutine
 * drops collider segments. Segments report characters to the enter and leave methods, which count
 * overlaps per character. Because of that count, subclasses see one enter and one leave no matter
 * how many segments overlap. EffectDone stops the dropping, then tears down the segments, the
 * tracked characters and the trail effect.
 */
using UnityEngine;
using FrimaEngine;
using System.Collections;
using System.Collections.Generic;


public class TrailEffect : StatusEffect 
{
	protected CharacterController			m_Parent				= null;
	protected List<TrailCollider>			mColliderList 			= new List<TrailCollider>();
	protected LayerMaskConstants			m_HitLayer;
	protected GameObject					mTrailFX;
	protected RData 						m_ColliderRData;
	protected float							m_DestroyColliderFrequency				= 0.0f;

	/// <summary>
	/// Holds the number of segments each character is in; a character has an entry only while that
	/// count is at least one.
	/// </summary>
	private Dictionary<CharacterController, int> mCharacterOnTrailList 		= new Dictionary<CharacterController, int>();
	protected float							m_MinDistBetweenDrops 	= 0.1f;
	protected float 						m_DropFrequency			= 0.5f;
	
	public override void Init( StatusEffectData aData )
	{
		TrailEffectData typedData = aData as TrailEffectData;
		
		m_HitLayer = typedData.m_HitLayer;
		m_ColliderRData = typedData.m_ColliderRData;
		m_Parent = typedData.m_Parent;
		m_DestroyColliderFrequency = typedData.m_DestroyColliderFrequency;
		
		// The trail effect starts 0.1 above the parent and is parented to it, so it moves with the
		// character.
		Vector3 adjustedPos = new Vector3(m_Parent.transform.position.x, m_Parent.transform.position.y+0.1f, m_Parent.transform.position.z);

		mTrailFX = MonoSingleton<FXManager>.Instance.PlayFX (typedData.m_TrailRData, adjustedPos, Vector3.zero,0,"Power" ).gameObject;
		mTrailFX.transform.parent = m_Parent.transform;
		base.Init (aData); 

		StartCoroutine("DropColliders");
	}
	
	private IEnumerator DropColliders()
	{
		// This starts at the origin, so the first check drops a segment unless the trail is at the
		// origin.
		Vector3 lastColliderPos= new Vector3(0.0f,0.0f,0.0f);
		
		while (true) 
		{
			Vector3 newColliderPos = this.transform.position;

			// Every 0.5 s, a segment is dropped only if this object has moved more than 0.1 since
			// the last drop.
			if (Vector3.Distance(newColliderPos,lastColliderPos) > m_MinDistBetweenDrops)
			{
				GameObject colliderGameObject = MonoSingleton<FXManager>.Instance.PlayFX(m_ColliderRData, m_DestroyColliderFrequency, "Power").gameObject;
				colliderGameObject.transform.position = newColliderPos;
				colliderGameObject.transform.LookAt(newColliderPos);

				lastColliderPos = m_Parent.transform.position;
				TrailCollider trailCollider = colliderGameObject.GetComponent<TrailCollider>();
				trailCollider.Init( this, m_HitLayer );

				mColliderList.Add(trailCollider);
				ColliderDropped( trailCollider );
			}

			yield return new WaitForSeconds(m_DropFrequency);
		}
	}
	
	protected virtual void ColliderDropped( TrailCollider aCollider )
	{
	}

	public void OnCharacterEnterTrailCollider( CharacterController aCharacter )
	{
		// A second overlapping segment only raises the count; the enter hook fires on the first
		// one only.
		if( mCharacterOnTrailList.ContainsKey(aCharacter) )
			mCharacterOnTrailList[aCharacter]++;
		else
		{
			CharacterEnteredTrail(aCharacter);
			mCharacterOnTrailList.Add(aCharacter, 1);
		}
	}

	protected virtual void CharacterEnteredTrail(CharacterController aCharacter)
	{		
	}

	public void OnCharacterLeavesTrailCollider( CharacterController aCharacter )
	{
		// A count above 1 drops by one. A count of 1, or a character that is not tracked, reaches
		// the leave hook and is removed. For example, a character in two segments goes to 1 when
		// leaving one, and the hook fires when it leaves the other.
		if( mCharacterOnTrailList.ContainsKey(aCharacter) && mCharacterOnTrailList[aCharacter] > 1 )
			mCharacterOnTrailList[aCharacter]--;
		else
		{
			CharacterLeavedTrail(aCharacter);
			mCharacterOnTrailList.Remove(aCharacter);
		}
	}

	protected virtual void CharacterLeavedTrail(CharacterController aCharacter)
	{		
	}

	public bool IsCharacterOnTrail( CharacterController aCharacter)
	{
		return (mCharacterOnTrailList.ContainsKey(aCharacter) && mCharacterOnTrailList[aCharacter] > 0) ;
	}
	
	protected override void EffectDone ()
	{		
		// Stopping the coroutine first keeps new segments from appearing during teardown.
		StopDroppingColliders();	
		DestroyTrail();

		base.EffectDone ();
	}


	private void DestroyTrail()
	{
		// clear all the colliders of the list
		if( m_DestroyColliderFrequency == 0 )
		{
			// Segments are walked backwards, skipping entries whose objects are already destroyed
			// and so compare equal to null; with a nonzero value here, the segments are left in
			// place.
			for (int i = mColliderList.Count -1; i >= 0 ; --i) 		 
			{	
				if( mColliderList[i] == null )
				{
					continue;
				}

				mColliderList[i].DestroyCollider();
				MonoSingleton<FXManager>.Instance.AddToPool( mColliderList[i].gameObject, "Power");
			}
			mColliderList.Clear();
		}
		
		// clear the characters on the trail list
		foreach( KeyValuePair<CharacterController, int> pair in mCharacterOnTrailList)
		{
			// Every remaining character gets its leave hook, whatever its count.
			CharacterLeavedTrail( pair.Key );
		}
		mCharacterOnTrailList.Clear();

		// pool the fx
		MonoSingleton<FXManager>.Instance.AddToPool(mTrailFX, "Power" );
	}

	
	protected virtual void StopDroppingColliders()
	{
		StopCoroutine("DropColliders");
		MonoSingleton<FXManager>.Instance.StopParticleEmitters(mTrailFX);
	}
}


public class TrailEffectData : StatusEffectData
{
	public LayerMaskConstants 	m_HitLayer;
	public RData				m_TrailRData;
	public RData				m_ColliderRData;
	public CharacterController 	m_Parent;
	public float				m_DestroyColliderFrequency;
}
