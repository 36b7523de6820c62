/*
 * Abstract base for things that take hits. It holds character data and HP, and raises OnDisabled
 * with its GameObject when disabled. It also tests grounding with a short downward raycast.
 * Subclasses implement ReceiveHit and own changes to mHP.
 */
using UnityEngine;
using FrimaEngine;

public abstract class HitableObject : UnityBehaviour, ICollisionSamplable
{
	private const float m_MaxGroundedHeight = 1.8f;

	public CharacterData 	m_HitableObjectData;
	protected int 			mHP;

	public event System.Action<GameObject>	OnDisabled;

	public CharacterData GetData()
	{
		return m_HitableObjectData;
	}

	public EnemyData GetEnemyData()
	{
		return m_HitableObjectData as EnemyData;
	}

	protected virtual void OnDisable()
	{
		if (OnDisabled != null)
		{
			OnDisabled(gameObject);
		}
	}

	public bool IsGrounded() 
	{
		RaycastHit lHit;
		//Return true if we hit something that isn't a character
		if (Physics.Raycast(transform.position + Vector3.up, -Vector3.up, out lHit, 3, 1 << 10))
		{
			float lGroundDistance = Vector3.Distance(transform.position + Vector3.up, lHit.point);
			// The distance is measured from the ray start, so ground counts only if it lies at
			// most 0.8 below the pivot. With the pivot at y=1 and ground at y=0, the distance is
			// 2, which exceeds 1.8, so the result is false.
			if(lGroundDistance <= m_MaxGroundedHeight)
			{
				return true;
			}
		}
		return false;
	}

	public virtual bool IsDead()
	{
		// Zero or negative HP both count as dead.
		return mHP <= 0;
	}

	public abstract void ReceiveHit(HitData aHitData);
}
