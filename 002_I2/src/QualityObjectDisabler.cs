/*
 * Turns its GameObject off when the quality level is at or below m_DisabledMinQuality, checked
 * once in Awake and again on each change; nothing here turns it back on.
 */
using UnityEngine;
using FrimaEngine;

public class QualityObjectDisabler : MonoBehaviour
{
	public EQualitySettings m_DisabledMinQuality = EQualitySettings.Low;

	protected virtual void Awake()
	{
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
		if (aQuality <= (int)m_DisabledMinQuality)
		{
			gameObject.SetActive(false);
		}
	}
}
