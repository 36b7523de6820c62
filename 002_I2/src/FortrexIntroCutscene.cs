/*
 * On Awake, loads a sound bank and plays the Fortrex entrance sound once it is ready.
 * OnCutsceneEnd unloads that bank, destroys the character and cutscene camera objects, and then
 * invokes m_OnCutsceneEnd if anything subscribed.
 */
using UnityEngine;
using FrimaEngine;

public class FortrexIntroCutscene : MonoBehaviour
{
	private const string INTROSFX = "FortrexEntrance";


	public System.Action	m_OnCutsceneEnd;

	public GameObject		m_CutsceneCamera;
	public GameObject		m_CharacterGO;

	public SoundBankInfo	m_SoundBankInfo;

	public void Awake()
	{
		AudioManager.Instance.LoadSoundBank(m_SoundBankInfo, PlayIntroSFX);
	}
	
	public void PlayIntroSFX(SoundBankInfo aLoadedSoundBank)
	{
		AudioManager.Instance.PlaySound(INTROSFX, 1f, 0f, 0f);
	}
	
	public void OnCutsceneEnd()
	{
		Debug.Log("OnCutsceneEnd Called");
		AudioManager.Instance.UnloadSoundBank(m_SoundBankInfo.m_RData);
		
		Destroy(m_CharacterGO);
		Destroy(m_CutsceneCamera);

		if (m_OnCutsceneEnd != null)
			m_OnCutsceneEnd();
	}
}
