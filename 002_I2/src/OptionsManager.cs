/*
 * Holds the player's audio volumes and language in an Options object and applies them to the audio
 * categories and the localization system. Init takes the language from the current localization
 * code before InitOptions applies every setting. Each update method changes one setting and
 * applies it at once.
 */
using FrimaEngine;
using UnityEngine;
using I2.Loc;
using System;

public class OptionsManager : MonoSingleton<OptionsManager>
{
    public Action OnLanguageChangedEvent;

    private Options mOptions = new Options();

    public Options Options { get { return mOptions; } }

    protected override void Init()
    {
        mOptions.LanguageCode = LocalizationManager.CurrentLanguageCode;
        InitOptions();
    }

    public void InitOptions()
    {
        MonoSingleton<AudioManager>.Instance.SetCategoryVolume(SoundCategory.MUSIC.ToString(), mOptions.MusicVolume);
        MonoSingleton<AudioManager>.Instance.SetCategoryVolume(SoundCategory.SFX.ToString(), mOptions.FXVolume);
        MonoSingleton<AudioManager>.Instance.SetCategoryVolume(SoundCategory.VO.ToString(), mOptions.VOVolume);
        LocalizationManager.CurrentLanguageCode = mOptions.LanguageCode;
    }

    public void UpdateMusicVolume(float aValue)
    {
        mOptions.MusicVolume = aValue;
        MonoSingleton<AudioManager>.Instance.SetCategoryVolume(SoundCategory.MUSIC.ToString(), aValue);
    }

    /// <summary>
    /// One slider drives both SFX and VO, so both stored volumes and both audio categories get the
    /// same value.
    /// </summary>
    public void UpdateSFXValume( float aValue)
    {
        mOptions.FXVolume = aValue;
        mOptions.VOVolume = aValue;
        MonoSingleton<AudioManager>.Instance.SetCategoryVolume(SoundCategory.SFX.ToString(), aValue);
        MonoSingleton<AudioManager>.Instance.SetCategoryVolume(SoundCategory.VO.ToString(), aValue);
    }

    public void SetLanguageCode(string aLanguageCode)
    {
        mOptions.LanguageCode = aLanguageCode;
        LocalizationManager.CurrentLanguageCode = aLanguageCode;
    }

    /// <summary>
    /// SetLanguageCode does not raise this event, so callers invoke this method to notify
    /// listeners.
    /// </summary>
    public void OnLanguageChanged()
    {
        if (OnLanguageChangedEvent != null)
        {
            OnLanguageChangedEvent();
        }
    }

    public void SaveSettings()
    {
        MonoSingleton<SaveManager>.Instance.SaveGameData();
    }
}

/// <summary>
/// Plain settings holder whose defaults are full volume and en-US.
/// </summary>
public class Options
{
    public float MusicVolume = 1f;
    public float FXVolume = 1f;
    public float VOVolume = 1f;
    public string LanguageCode = "en-US";
}
