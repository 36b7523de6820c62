/*
 * Serializable settings holding a video cache path and a localization flag.
 */
using UnityEngine;

[System.Serializable]
public class VideoCachingData{

	public string m_CachingPath;

	public bool m_IsLocalized = false;
}
