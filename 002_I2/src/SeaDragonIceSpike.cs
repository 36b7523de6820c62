/*
 * Ice spikes that play their appearing sound each time they are enabled. After 1.5 seconds they
 * swap the intact spikes for the shatter effect, play the exploding sound and hide the glow. After
 * another 1.5 seconds they return themselves to the "Power" pool. OnEnterPool restores the intact
 * look for the next use.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;


public class SeaDragonIceSpike : MonoBehaviour, IPoolableObject
{
	public GameObject m_ShatterFX;
	public GameObject m_Spikes;
	public GameObject m_SpikesShattered;
	public GameObject m_GlowFX;	
	public string m_SpikesAppearingSFX;
    public string m_SpikesExplodingSFX;
	
	
	void OnEnable()
	{
        m_GlowFX.SetActive(true);
		StartCoroutine(WaitAndShater());
	}
		
	IEnumerator WaitAndShater()
	{
		AudioManager.Instance.PlaySound(m_SpikesAppearingSFX, transform.position,null);
		
		yield return new WaitForSeconds(1.5f);
		
		// Shatter them
		m_ShatterFX.SetActive(true);
		m_Spikes.SetActive(false);
		AudioManager.Instance.PlaySound(m_SpikesExplodingSFX, transform);
        m_GlowFX.SetActive(false);

		// Wait and release
		StartCoroutine(WaitAndPool());
	}
	
	IEnumerator WaitAndPool()
	{
		yield return new WaitForSeconds(1.5f);
		
		FXManager.Instance.AddToPool(gameObject, "Power");
	}
	
	//Pool Engine
	public void OnEnterPool()
	{
		m_ShatterFX.SetActive(false);
		m_Spikes.SetActive(true);
	}
	public void OnExitPool()
	{
		AudioManager.Instance.PlaySound(m_SpikesAppearingSFX, transform.position,null);
	}
}
