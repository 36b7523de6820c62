/*
 * Saved options: music, FX and VO volumes plus a language code.
 */
using UnityEngine;
using System;

[Serializable]
public struct OptionsData
{
    public float m_MusicVolume;
    public float m_FXVolume;
    public float m_VOVolume;
    public string m_LanguageCode;
}
