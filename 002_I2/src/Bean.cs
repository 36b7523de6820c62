/*
 * Runs one falling bean pickup: after a delay it shows its particles and falls with growing speed
 * to a target height. It then shows a floor effect synced to the bean's particle time, raises
 * OnGrounded, waits until the caster is within a set distance and raises OnCollision once. Init
 * must run before use, and the pool hook hides both particle objects.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;
using System;

public class Bean : UnityBehaviour, IPoolableObject {	
	public ParticleSystem m_FloorAnimation;
	public ParticleSystem m_BeanAnimation;
	
	public event Action<GameObject> OnGrounded;
	public event Action<GameObject> OnCollision;
	
	private float m_CurrentY;
	private float m_NeededY;
	private float m_NeededDistance;
	private float m_StateInDelay;
	private CharacterController m_Caster;
	
	private BonkersBeansData mTypedPowerData;
	
	public void Init(BonkersBeansData a_TypedPowerData, CharacterController a_Caster, float a_NeededY, float a_NeededDistance, float a_StateInDelay)
	{
		// Stopping first lets a pooled bean be re-initialised mid-fall without two state
		// coroutines running; the string-named stops match the string-named starts.
		StopAll();
		
		mTypedPowerData = a_TypedPowerData;
		m_Caster = a_Caster;
		m_NeededY = a_NeededY;
		m_NeededDistance = a_NeededDistance;
		m_StateInDelay = a_StateInDelay;
		
		// Fall speed starts from rest on every Init.
		m_CurrentY = 0;
		
		StopCoroutine("StateIn");
		StartCoroutine("StateIn");
	}
	
	private IEnumerator StateIn()
	{
		float waitingTime = 0;
		while(waitingTime < m_StateInDelay)
		{
			waitingTime += Time.deltaTime;
			yield return 0;
		}
		
		m_BeanAnimation.gameObject.SetActive(true);
		GameAudioManager.Instance.Play3DSound(mTypedPowerData.m_SFXFallingLinkage, transform.position, 1.0f, 500.0f, 1.0f);
		
		// m_CurrentY shrinks by deltaTime each frame and is added to y, so the drop speeds up: at
		// 0.02 s per frame the first three frames move 0.02, 0.04 and 0.06, 0.12 in total. A bean
		// already below m_NeededY skips the fall.
		while(transform.position.y >= m_NeededY)
		{
			m_CurrentY -= Time.deltaTime;
			transform.position = new Vector3(transform.position.x, transform.position.y + m_CurrentY, transform.position.z);
			
			if(transform.position.y < m_NeededY)
			{
				transform.position = new Vector3(transform.position.x, m_NeededY, transform.position.z);
				break;
			}
			yield return null;
		}
		
		m_FloorAnimation.gameObject.SetActive(true);
		FXManager.Instance.SetTimeParticleEmitters(m_FloorAnimation.gameObject, m_BeanAnimation.time);
		
		if(OnGrounded != null)
		{
			OnGrounded(this.gameObject);
		}
		StopCoroutine("StateIdle");
		StartCoroutine("StateIdle");
	}
	
	private IEnumerator StateIdle()
	{
		bool collided = false;
		while(!collided)
		{
			yield return 0;
			collided = m_NeededDistance >= Vector3.Distance(transform.position, m_Caster.transform.position);
		}
		
		if(OnCollision != null)
		{
			OnCollision(this.gameObject);
		}
	}
	
	public void OnEnterPool ()
	{
		m_BeanAnimation.gameObject.SetActive(false);
		m_FloorAnimation.gameObject.SetActive(false);
	}

	public void OnExitPool ()
	{
	}
	
	public void StopAll()
	{
		StopCoroutine("StateIn");
		StopCoroutine("StateIdle");
	}
}
