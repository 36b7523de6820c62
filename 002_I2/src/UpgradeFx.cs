/*
 * Plays a timed upgrade effect on the parent object's renderer. On enable, it saves the glow,
 * dissolve and fresnel values of each shared material, then writes a fixed start state. It also
 * spawns the gathering and glow prefabs in every upgrade volume. Update drives dissolve from the
 * curve and spawns the main prefab once. At the end of the duration, StopEffect restores the saved
 * values, destroys the spawned objects and disables the component. Without a renderer on the
 * parent, nothing is saved or spawned.
 */
using System.Collections.Generic;
using UnityEngine;

public class UpgradeFx : MonoBehaviour
{
	public float m_AnimDuration = 5.0f;
	/// <summary>
	/// The curve maps the time fraction to a dissolve blend: 0.25 at the start, 0.8 at a quarter,
	/// and 0 at the end.
	/// </summary>
	public AnimationCurve m_AnimCurve = new AnimationCurve (
		new Keyframe (0.0f, 0.25f),
		new Keyframe (0.25f, 0.8f),
		new Keyframe (1.0f, 0.0f));

	const string GLOW_COLOR = "_GlowColor";
	const string DISSOLVE = "_Dissolve";
	const string GLOW_THICKNESS = "_GlowThickness";
	const string FRESNEL_POWER = "_FresnelPower";
	const string FRESNEL_STRENGTH = "_FresnelStrength";
	const float DISSOLVE_MIN = -0.5f;
	const float DISSOLVE_MAX = 1.5f;

	/// <summary>
	/// Fraction of m_AnimDuration before the main prefab spawns; 0.24 of 5 s is 1.2 s.
	/// </summary>
	[Range (0.0f, 1.0f)]
	public float m_FxSpawnDelay = 0.24f;
	public string m_TargetAttachPointName;
	public string m_TargetVolumeAttachPointName;
	public GameObject m_FxPrefab;
	public GameObject m_FxPrefabGlow;
	public GameObject m_FxPrefabGathering;
	public List<GameObject> m_UpgradeVolumes;

	struct UpgradeFxProperties
	{
		public Color m_Color;
		public float m_Dissolve;
		public float m_GlowThickness;
		public float m_FresnelPower;
		public float m_FresnelStrength;
	}

	/// <summary>
	/// One saved property set per shared material index, which StopEffect uses to restore each
	/// material.
	/// </summary>
	private List<UpgradeFx.UpgradeFxProperties> m_FxProperties;
	UpgradeFxProperties m_FxPropInitial = new UpgradeFxProperties ();

	private float m_StartTime;
	private GameObject m_FxGameObject;
	private bool m_FxSpawned = false;
	private List<GameObject> m_SpawnedFX;

	void Awake ()
	{
		// The volumes are hidden and serve only as anchors for spawned effects.
		foreach (GameObject lVolume in m_UpgradeVolumes) {
			lVolume.GetComponent<Renderer> ().enabled = false;
		}
	}

	void OnDisable ()
	{
		StopEffect ();
	}

	void OnEnable ()
	{
		m_StartTime = Time.time;

		m_SpawnedFX = new List<GameObject> ();

		m_FxPropInitial.m_Color = Color.white;
		m_FxPropInitial.m_Dissolve = DISSOLVE_MIN;
		m_FxPropInitial.m_GlowThickness = 20.0f;
		m_FxPropInitial.m_FresnelPower = 0.0f;
		m_FxPropInitial.m_FresnelStrength = 1.0f;

		m_FxProperties = new List<UpgradeFxProperties> ();

		Renderer lRenderer = transform.parent.GetComponent<Renderer> ();

		if (!lRenderer) {
			return;
		}

		// sharedMaterials are shared assets, so these changes reach every renderer using them
		// until StopEffect writes the saved values back.
		for (int i = 0; i < lRenderer.sharedMaterials.Length; ++i) {
			UpgradeFxProperties lProps;
			lProps = new UpgradeFxProperties ();

			lProps.m_Color = lRenderer.sharedMaterials [i].GetColor (GLOW_COLOR);
			lProps.m_Dissolve = lRenderer.sharedMaterials [i].GetFloat (DISSOLVE);
			lProps.m_GlowThickness = lRenderer.sharedMaterials [i].GetFloat (GLOW_THICKNESS);
			lProps.m_FresnelPower = lRenderer.sharedMaterials [i].GetFloat (FRESNEL_POWER);
			lProps.m_FresnelStrength = lRenderer.sharedMaterials [i].GetFloat (FRESNEL_STRENGTH);
			m_FxProperties.Add (lProps);
		}
		
		for (int i = 0; i < lRenderer.sharedMaterials.Length; ++i) {
			SetValues (m_FxPropInitial, i);
		}

		SpawnFx (m_FxPrefabGathering, false);
		SpawnFx (m_FxPrefabGlow, true);
	}

	void Update ()
	{
		Renderer lRenderer = transform.parent.GetComponent<Renderer> ();
		
		if (!lRenderer) {
			return;
		}

		float lRatio = (Time.time - m_StartTime) / m_AnimDuration;

		// Spawn effect when fading open.
		if (lRatio >= m_FxSpawnDelay && !m_FxSpawned) {
			SpawnFx (m_FxPrefab, true);
			m_FxSpawned = true;
		}

		// End effect.
		if (lRatio >= 1.0f) {
			StopEffect ();
			return;
		}
		
		for (int i = 0; i < lRenderer.sharedMaterials.Length; ++i) {
			// At ratio 0.25 the curve gives 0.8, so dissolve is -0.5 + 2 * 0.8 = 1.1; at ratio 1
			// it would be -0.5.
			float dissolve = Mathf.Lerp (DISSOLVE_MIN, DISSOLVE_MAX, m_AnimCurve.Evaluate (lRatio));
			lRenderer.sharedMaterials [i].SetFloat (DISSOLVE, dissolve);
		}
	}
	
	void StopEffect ()
	{
		Renderer lRenderer = transform.parent.GetComponent<Renderer> ();

		if (lRenderer) {
			for (int i = 0; i < lRenderer.sharedMaterials.Length; ++i) {
				SetValues (m_FxProperties [i], i);
			}
		}

		for (int i = 0; i < m_SpawnedFX.Count; ++i) {
			if (m_SpawnedFX [i] != null) {
				Destroy (m_SpawnedFX [i]);
				m_SpawnedFX [i] = null;
			}
		}

		// Disabling triggers OnDisable, which runs StopEffect a second time; by then the effect
		// entries are null, so only the restore repeats. Resetting m_FxSpawned lets the next
		// enable spawn the main prefab again.
		this.enabled = false;
		m_FxSpawned = false;
	}

	private void SetValues (UpgradeFxProperties aFxProperties, int aIndex)
	{
		Renderer lRenderer = transform.parent.GetComponent<Renderer> ();

		if (!lRenderer) {
			return;
		}

		lRenderer.sharedMaterials [aIndex].SetColor (GLOW_COLOR, aFxProperties.m_Color);
		lRenderer.sharedMaterials [aIndex].SetFloat (DISSOLVE, aFxProperties.m_Dissolve);
		lRenderer.sharedMaterials [aIndex].SetFloat (GLOW_THICKNESS, aFxProperties.m_GlowThickness);
		lRenderer.sharedMaterials [aIndex].SetFloat (FRESNEL_POWER, aFxProperties.m_FresnelPower);
		lRenderer.sharedMaterials [aIndex].SetFloat (FRESNEL_STRENGTH, aFxProperties.m_FresnelStrength);
	}

	private void SpawnFx (GameObject aGameObject, bool aScaleToParent)
	{
		foreach (GameObject lVolume in m_UpgradeVolumes) {
			GameObject lSpawnedFx = Instantiate (aGameObject, lVolume.transform.position, lVolume.transform.rotation) as GameObject;
			lSpawnedFx.transform.parent = lVolume.transform;

			if (aScaleToParent) {
				// Assigning the parent keeps world scale, so without this the prefab keeps its
				// world size; with it, the prefab takes on the volume's scale.
				lSpawnedFx.transform.localScale = Vector3.one;
			}

			lSpawnedFx.SetActive (true);
			m_SpawnedFX.Add (lSpawnedFx);
		}
	}
}
