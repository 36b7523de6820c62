/*
 * On Awake, loads a sound bank and plays every listed sound as soon as it is ready. OnCutsceneEnd
 * unloads the bank and calls m_OnCutsceneEnd, which MissionEvent uses to finish its event.
 */
using UnityEngine;
using FrimaEngine;

public class KnightCelebrationCutscene : MonoBehaviour
{
	public System.Action	m_OnCutsceneEnd;
	public SoundBankInfo	m_SoundBankInfo;
	public string[]			m_SoundNames;

	public void Awake()
	{
		AudioManager.Instance.LoadSoundBank(m_SoundBankInfo, PlaySoundsOnLoad);
	}

	public void PlaySoundsOnLoad(SoundBankInfo aLoadedSoundBank)
	{
		// All sounds start in the same frame; an empty array plays nothing.
		for (int i = 0; i < m_SoundNames.Length; i++)
		{
			AudioManager.Instance.PlaySound(m_SoundNames[i], 1f, 0f, 0f);
		}
	}

	public void OnCutsceneEnd()
	{
		AudioManager.Instance.UnloadSoundBank(m_SoundBankInfo.m_RData);
			
		if (m_OnCutsceneEnd != null)
			m_OnCutsceneEnd();
	}
}
