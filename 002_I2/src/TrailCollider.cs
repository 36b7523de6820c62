/*
 * One segment of a trail. It reports characters on the hit layers to its owning TrailEffect as
 * they arrive and leave, and keeps its own list so each is reported once per stay.
 */
using UnityEngine;
using System.Collections.Generic;


public class TrailCollider : MonoBehaviour 
{
	public event System.Action<CharacterController> OnCharacterOnTrail;
	public event System.Action<CharacterController> OnCharacterOutOfTrail;
	
	private TrailEffect				mTrail;
	private LayerMaskConstants		mHitLayer;
	private List<CharacterController> mCurrentTargets;
	
	public void Init( TrailEffect aTrail, LayerMaskConstants aHitLayer )
	{
		mTrail = aTrail;
		mHitLayer = aHitLayer;
		mCurrentTargets 		= new List<CharacterController>();
	}
	
	void OnTriggerStay( Collider aOther )
	{
		// A layer passes when its bit is set in the mask; for example, layer 8 gives 1 << 8 = 256.
		if( ((1 << aOther.gameObject.layer) & (int)mHitLayer) != 0 )
		{
			CharacterController controller = aOther.GetComponent<CharacterController>();
			
			// Stay fires on every physics step while colliders overlap, so a character already
			// inside when the segment is dropped is still caught; the list prevents repeats.
			if( controller != null && mCurrentTargets.Contains(controller) == false )
			{
				mCurrentTargets.Add(controller);
				mTrail.OnCharacterEnterTrailCollider( controller );
			}
		}
	}
	
	void OnTriggerExit( Collider aOther )
	{
		if( ((1 << aOther.gameObject.layer) & (int)mHitLayer) != 0 )
		{	
			CharacterController controller = aOther.GetComponent<CharacterController>();
			
			if( controller != null )
			{
				RemoveEffect(controller);
			}
		}
	}

	public void DestroyCollider()
	{
		for( int i = mCurrentTargets.Count - 1; i >= 0; --i )
		{
			RemoveEffect(mCurrentTargets[i]);
		}
		
	}


	private void RemoveEffect( CharacterController controller) 
	{
		if( mCurrentTargets.Contains (controller))
		{
			mTrail.OnCharacterLeavesTrailCollider( controller );
			mCurrentTargets.Remove(controller);
		}
	}
}
