/*
 * Serializable class holding one public string field, an asset bundle identifier.
 */
using UnityEngine;
using System;

[Serializable]
public class AssetBundleID
{
	public string m_AssetBundleID;
};
