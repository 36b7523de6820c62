/*
 * Loads the m_ScreenSoundBank resource into AudioManager as an SFX bank when the object starts,
 * and unloads it when the object is destroyed, whether or not loading has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FrimaEngine;

public class SoundbankLoader : MonoBehaviour 
{
	public RData	m_ScreenSoundBank;

	void Start () 
	{
		StartCoroutine(LoadSoundBank());
	}

	public IEnumerator LoadSoundBank()
	{
		SoundBankInfo    info = new SoundBankInfo(m_ScreenSoundBank, SoundCategory.SFX.ToString());
		yield return MonoSingleton<AudioManager>.Instance.LoadSoundBank(info);
	}

	void OnDestroy()
	{
		MonoSingleton<AudioManager>.Instance.UnloadSoundBank(m_ScreenSoundBank);
	}
}
