/*
 * While enabled, swaps the renderer to a fresh copy of the dissolve master material and sweeps its
 * dissolve value over m_AnimDuration. Each Play method first destroys the current effects, then
 * spawns one instance of a prefab in every upgrade volume. PlayFXDissolve also enables the
 * component, which resets the timer and the material copy only if it was disabled. Disabling,
 * which Update does at the end, puts back the original material and destroys the copy.
 */
using System.Collections.Generic;
using UnityEngine;

public class UpgradeFxVehicleFxSpawn : MonoBehaviour
{
	public float m_AnimDuration = 2.0f;

	public GameObject m_FxDissolve;
	public GameObject m_FxGlowOrange;
	public GameObject m_FxGlowWhite;

	public Material m_MatDissolveMaster;
	public Material m_OriginialMat;

	public List<GameObject> m_UpgradeVolumes;

	private List<GameObject> m_FX = new List<GameObject> ();
	private float m_StartTime;
	private Material m_MatDissolve;

	public void SpawnFx (GameObject aFxPrefab)
	{
		foreach (GameObject lVolume in m_UpgradeVolumes) {
			GameObject lSpawnedFx = Instantiate (aFxPrefab, lVolume.transform.position, lVolume.transform.rotation) as GameObject;
			lSpawnedFx.transform.parent = lVolume.transform;
			lSpawnedFx.transform.localScale = Vector3.one;
			lSpawnedFx.SetActive (true);
			m_FX.Add (lSpawnedFx);
		}
	}

	public void KillFX ()
	{
		foreach (var lFx in m_FX) {
			Destroy (lFx);
		}
		
		m_FX.Clear ();
	}

	public void PlayFXGlowOrange ()
	{
		KillFX ();
		SpawnFx (m_FxGlowOrange);
	}

	public void PlayFXGlowWhite ()
	{
		KillFX ();
		SpawnFx (m_FxGlowWhite);
	}

	public void PlayFXDissolve ()
	{
		KillFX ();
		SpawnFx (m_FxDissolve);
		this.enabled = true;
	}

	void OnDestroy ()
	{
		KillFX ();
	}

	void OnEnable ()
	{
		m_StartTime = Time.time;
		// The copy keeps the master's dissolve settings and takes the original's main and matcap
		// textures.
		m_MatDissolve = Object.Instantiate (m_MatDissolveMaster);
		m_MatDissolve.SetTexture ("_MainTex", m_OriginialMat.GetTexture ("_MainTex"));		
		m_MatDissolve.SetTexture ("_MatCap", m_OriginialMat.GetTexture ("_MatCap"));
		GetComponent<Renderer>().sharedMaterial = m_MatDissolve;
	}

	void OnDisable ()
	{
		GetComponent<Renderer>().sharedMaterial = m_OriginialMat;
		Destroy (m_MatDissolve);
	}

	void Update ()
	{
		float lRatio = (Time.time - m_StartTime) / m_AnimDuration;

		if (lRatio >= 1.0f) {
			this.enabled = false;
		}

		// Lerp clamps its factor, so dissolve runs from 1.5 down to -0.5; 1 s into a 2 s duration
		// it is 0.5.
		float lDissolve = Mathf.Lerp (1.5f, -0.5f, lRatio);
		m_MatDissolve.SetFloat ("_Dissolve", lDissolve);
	}
}
