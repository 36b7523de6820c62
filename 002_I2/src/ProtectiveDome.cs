/*
 * Attaches a timed damage modifier to a protected enemy. Init applies the multiplier and registers
 * the receiver with the sending sorcerer. Each frame the timer counts down, and when it expires or
 * the receiver dies, the dome removes the multiplier and destroys itself. OnDestroy unregisters
 * the receiver. Init assumes the dome is already parented to the receiver.
 */
using UnityEngine;

public class ProtectiveDome : MonoBehaviour
{
	GameObject mReceiver;
	GameObject mSender;
	EnemyController m_EnemyController;

	float mDamageReduction;
	float mDuration;

	public void Init(GameObject aReceiver, GameObject aSender, float aDamageReduction, float aDuration )
	{	
		mReceiver = aReceiver;
		mSender = aSender;
		mDamageReduction = aDamageReduction;
		mDuration = aDuration;
		m_EnemyController = mReceiver.GetComponent<EnemyController>();
			
		mSender.GetComponent<LavaSorcerer>().AddDomedAllie(transform.parent.gameObject.GetComponent<EnemyController>());
		
		m_EnemyController.AddReceivedDamageMultiplier(mDamageReduction);
		
	}

	private void Update()
	{	
		DomeLifeTimer();
	}

	private void DomeLifeTimer()
	{
		if(mDuration > 0f && !m_EnemyController.IsDead() )
		{
			mDuration = mDuration - Time.deltaTime;
		}
		else
		{
			RemoveDome();
		}
	}
	
	private void RemoveDome()
	{
		if(mReceiver != null)
		{
			// Adding the opposite value cancels the one added in Init; for example, -0.25 is
			// undone by +0.25.
			m_EnemyController.AddReceivedDamageMultiplier(-mDamageReduction);
		}
		Destroy(gameObject);
	}
	
	private void OnDestroy()
	{
		if(mSender != null)
		{
			mSender.GetComponent<LavaSorcerer>().RemoveDomedAllie(transform.parent.gameObject.GetComponent<EnemyController>());
		}
	}
}
