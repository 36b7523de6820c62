/*
 * Swaps the renderer's material to the one assigned for the current quality level. Awake builds
 * the lookup table, then subscribes to QualityManager and applies the current level at once;
 * OnDestroy unsubscribes. Materials are stored as RData and read through their target.
 */
using UnityEngine;
using FrimaEngine;

public class QualitySettingMaterial : MonoBehaviour
{
	public RData m_LowQualityMaterial;
	public RData m_MidQualityMaterial;
	public RData m_HighQualityMaterial;
	/// <summary>
	/// Indexed by EQualitySettings cast to int; four slots cover the four values Awake fills, with
	/// Fastest sharing the low material.
	/// </summary>
	protected RData[] m_MaterialByQuality = new RData[4];
	protected Renderer m_Renderer;

	protected virtual void Awake()
	{
		m_Renderer = GetComponent<Renderer>();
		// The table must be filled before the immediate OnQualityChanged call below, which reads
		// it.
		m_MaterialByQuality[(int)EQualitySettings.Low] = m_LowQualityMaterial;
		m_MaterialByQuality[(int)EQualitySettings.Fastest] = m_LowQualityMaterial;
		m_MaterialByQuality[(int)EQualitySettings.Mid] = m_MidQualityMaterial;
		m_MaterialByQuality[(int)EQualitySettings.High] = m_HighQualityMaterial;

		if (QualityManager.Instance != null)
		{
			QualityManager.OnQualityChange += OnQualityChanged;
			OnQualityChanged(QualityManager.Instance.CurrentQuality, null);
		}
	}

	protected virtual void OnDestroy()
	{
		if (QualityManager.Instance != null)
		{
			QualityManager.OnQualityChange -= OnQualityChanged;
		}
	}

	protected virtual void OnQualityChanged(int aQuality, FrimaEngine.QualitySettings aQualitySetting)
	{
		if (m_Renderer != null)
		{
			var newMaterial = GetMaterialFromQualitySetting((EQualitySettings)aQuality);
			var oldMaterial = m_Renderer.sharedMaterial;
			// Comparing against the current shared material means a repeated level does nothing,
			// and the old material is unloaded only after it has been replaced.
			if (oldMaterial != newMaterial)
			{
				m_Renderer.sharedMaterial = GetMaterialFromQualitySetting((EQualitySettings)aQuality);
				m_Renderer.material = m_Renderer.sharedMaterial;
				Resources.UnloadAsset(oldMaterial);
			}
		}
	}

	protected virtual Material GetMaterialFromQualitySetting(EQualitySettings aQuality)
	{
		return m_MaterialByQuality[(int)aQuality].target as Material;
	}
}
