using UnityEngine;
using FrimaEngine;

// --------------------------------------------------------
// Rushing Trigger, controlls what is touch and what is not ...
// --------------------------------------------------------

public class RushingStrikeTrigger : UnityBehaviour, IPoolableObject
{
	private HitData m_HitData;
	/// <summary>
	/// False until Init; both pool callbacks clear it again, so each reuse needs a fresh Init
	/// before hits count.
	/// </summary>
	public bool m_IsTriggerable = false;

	//Event is done
	public bool m_IsPowerDone = false;

    public RData m_ImpactFx;
	
	protected override void OnDestroy()
	{
		m_HitData = null;
        m_ImpactFx = null;
		base.OnDestroy();
	}

    /// <summary>
    /// aData is null when the rush found no target enemy.
    /// </summary>
    public void Init(HitData aData, RData aImpact)
	{
		m_IsPowerDone = false;
		m_HitData = aData;    
        m_ImpactFx = aImpact;
		m_IsTriggerable = true;
	}
	
	/// <summary>
	/// This class only sets m_IsPowerDone; it never ends the power itself.
	/// </summary>
	void OnTriggerEnter(Collider aCol)
	{
		// If not properly init
		if(m_IsTriggerable == false)
		{
			Debug.LogError("The rushingStrikeTrigger has not been init yet...so...init it :)");
			return;
		}
		
		//Oh shoot a wall...
        if((1 << aCol.gameObject.layer & 1048576) != 0
            || (1 << aCol.gameObject.layer & 16384) != 0
			||  (1 << aCol.gameObject.layer & 134217728) != 0)
		{
			m_IsPowerDone = true;
		}
		else if( (1 << aCol.gameObject.layer & 65536)!= 0 )
        { 
			EnemyController aEnemy = aCol.gameObject.GetComponent<EnemyController>();
			FXManager.Instance.PlayFX(m_ImpactFx, aEnemy.transform.position, Vector3.zero, 3f, "Power");

			//don t hurt the little one !
            if (aEnemy.IsElite || aEnemy.IsBoss || aEnemy.GetData().TargetType != ETargetType.SMALL)
            {
                aEnemy.ReceiveHit(m_HitData);
                //If we hit a big one, stop the power

                if (aEnemy.GetData().TargetType == ETargetType.BIG)
                {
                    m_IsPowerDone = true;
                }
			}
			else
			{
				aEnemy.GoKO();
			}
        }
	}
	
	// Pool
	public void OnEnterPool()
	{

		m_IsPowerDone = false;
		m_IsTriggerable = false;
		
		//to release
		m_HitData = null;
        m_ImpactFx = null;
	}
	
	public void OnExitPool()
	{
		m_IsPowerDone = false;
		m_IsTriggerable = false;
	}
}
