using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// This class holds the asset bundle names used to load addressable bundles.
/// Edit this class to add any new asset bundle name that needs to be loaded.
/// Please be careful with your changes since this can affect important parts of the pipeline (addressibles, assigning bundle references).
/// </summary>
public class AssetBundleRegex : ScriptableObject
{
    private const string RETINA_HD = "HD";
    private const string RETINA_SD = "SD";

    [SerializeField]
    public List<AssetBundleInfo> m_AssetBundleInfoList = new List<AssetBundleInfo>();

    /// <summary>
    /// One result per entry, in list order. For RETINA and LANGUAGE, regexValue is a format string:
    /// "ui_{0}" becomes "ui_HD". Literal braces there must be doubled.
    /// </summary>
    public List<string> GetAllAssetBundleRegex()
    {
        List<string> ReturnValue = new List<string>();

        // Declared outside the loop, so an unhandled type repeats the previous entry's value, or
        // empty for the first.
        string localRegex = string.Empty;

        for (int i = 0; i < m_AssetBundleInfoList.Count; i++)
        {
            switch (m_AssetBundleInfoList[i].assetBundleType)
            {
                case EAssetBundleType.NORMAL:
                    localRegex = m_AssetBundleInfoList[i].regexValue;
                    break;
                case EAssetBundleType.RETINA:
                    localRegex = string.Format(m_AssetBundleInfoList[i].regexValue, CurrentRetinaValue);
                    break;
                case EAssetBundleType.LANGUAGE:
                    localRegex = string.Format(m_AssetBundleInfoList[i].regexValue, I2.Loc.LocalizationManager.CurrentLanguageCode);
                    break;
            }

            ReturnValue.Add(localRegex);
        }
        return ReturnValue;
    }

    public string CurrentRetinaValue
    {
        get
        {
            // Resolution 0 means HD; any other value means SD.
            if(FrimaEngine.ResolutionIglooConfig.CurrentResolution == 0) 
			{
				return RETINA_HD;
			} 
			else 
			{
				return RETINA_SD;
			}
		}
    }
}

[Serializable]
public class AssetBundleInfo
{
    public string regexValue;
    public EAssetBundleType assetBundleType;
}
