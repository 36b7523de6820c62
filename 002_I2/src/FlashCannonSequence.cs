/*
 * Plays a two-stage cannon effect. On each enable it turns emission on for every particle system
 * under m_FxIn and hides m_FxOut. A coroutine then waits m_FiretimeOut seconds, stops that
 * emission and shows m_FxOut.
 */
using System.Collections;
using UnityEngine;

public class FlashCannonSequence : MonoBehaviour
{

	private ParticleSystem[] m_ParticleSystems;
	private float m_StartTime;
	private float m_FireTime;

	public GameObject m_FxIn;
	public GameObject m_FxOut;
	public float m_FiretimeOut;
	//----------
	// Functions
	//----------
	void OnEnable()
	{
		// Init para
		m_StartTime = Time.time;
		// For example, an enable at time 12.0 with m_FiretimeOut 0.8 switches stages at 12.8.
		m_FireTime = m_StartTime + m_FiretimeOut;
		// SEARCH THE PARTICLES SYSTEMS THEN STOP THEIR EMITION WITH FireTime PARAMS
		m_ParticleSystems = m_FxIn.GetComponentsInChildren<ParticleSystem>(true);
		// The true argument above also collects particle systems on inactive children.
		foreach (ParticleSystem PS in m_ParticleSystems)
			PS.enableEmission = true;


		m_FxOut.SetActive(false);
		StartCoroutine(PlayFx());
	}

	IEnumerator PlayFx()
	{
		while (Time.time < m_FireTime)
        {
			yield return null;
		}

		foreach (ParticleSystem PS in m_ParticleSystems)
			PS.enableEmission = false;

		m_FxOut.SetActive(true);
	}
}
