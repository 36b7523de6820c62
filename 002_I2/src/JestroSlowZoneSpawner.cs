/*
 * Spawns Jestro's slow vortex. Init places the moving part at the vortex position, caches the
 * controlled knight, and starts Appear. Appear dissolves in over about a second, then activates
 * the JestroSlowZone portal and initializes it. Disappear then dissolves the shell back out. While
 * the portal is active, Update pulls the knight toward it each frame; disabling the spawner
 * deactivates the portal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using FrimaEngine;


public class JestroSlowZoneSpawner : MonoBehaviour
{
	public GameObject m_PortalFX;

	public GameObject m_ToMove;

	public GameObject m_ToDissolve;

	private JestroPhase2Data mJestroData;

	private int mVortexDamage;

	private CharacterController m_knight;

	public void Init(Vector3 aStartPos, Vector3 aVortexPos, JestroPhase2Data aData, int aVortexDamage)
	{
		this.mJestroData = aData;
		this.mVortexDamage = aVortexDamage;
		// The height is fixed at 0.2 whatever aVortexPos.y is; only x and z are taken from it.
		this.m_ToMove.transform.position = new Vector3(aVortexPos.x, 0.2f, aVortexPos.z);
		this.m_knight = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
		base.StartCoroutine("Appear");
	}

	private IEnumerator Appear()
	{
		float progress = 0f;
		while (progress < 1f)
		{
			progress += Time.deltaTime;
			this.m_ToDissolve.GetComponent<Renderer>().material.SetFloat("_Dissolve", progress);
			yield return null;
		}
		this.m_PortalFX.SetActive(true);
		this.m_PortalFX.GetComponent<JestroSlowZone>().Init(this.mJestroData, this.mVortexDamage);
		base.StartCoroutine("Disappear");
		yield break;
	}

	private IEnumerator Disappear()
	{
		float progress = 1f;
		while (progress > 0f)
		{
			progress -= Time.deltaTime;
			this.m_ToDissolve.GetComponent<Renderer>().material.SetFloat("_Dissolve", progress);
			yield return null;
		}
		// Only the shell fades here; the portal stays active, so the pull in Update continues.
		yield break;
	}

	private void Update()
	{
		if (this.m_PortalFX.activeSelf)
		{
			Vector3 vector = this.m_knight.transform.position - this.m_PortalFX.transform.position;
			// Negating the vector from portal to knight points the force at the portal;
			// Acceleration mode applies 10 units regardless of the knight's mass.
			this.m_knight.transform.GetComponent<Rigidbody>().AddForce(-vector.normalized * 10f, ForceMode.Acceleration);
		}
	}

	private void OnDisable()
	{
		// Deactivating the portal here is what ends the pull in Update.
		this.m_PortalFX.SetActive(false);
	}
}
